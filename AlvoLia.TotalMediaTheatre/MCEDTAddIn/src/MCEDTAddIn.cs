/*
 * Media Center add-in entry point that, when launched, resets any play rate above 1.0 to 0.0 and
 * then starts MMCEDT.exe. Launch builds two candidate paths from install folders read from the
 * registry by GetAlvoLiaAppPath, under the "TotalMedia Theatre" and "Digital Theatre" names. It
 * starts the first path that exists, and otherwise the bare file name.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;

using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter;

namespace AlvoLia.TotalMediaTheatre
{
    public partial class MCEDTAddIn : IAddInModule, IAddInEntryPoint
    {
        #region IAddInModule Members

        /// <summary>
        /// Initialize and Uninitialize keep no state, so Launch does all the work on each call.
        /// </summary>
        void IAddInModule.Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo)
        {

        }

        void IAddInModule.Uninitialize()
        {

        }
        #endregion

        #region IAddInEntryPoint Members

        void IAddInEntryPoint.Launch(AddInHost host)
        {
            MediaCenterEnvironment mce = host.MediaCenterEnvironment;
            MediaExperience me = null;
            MediaTransport transport = null;

            string MMCEDT_Path;
            string MMCEDT_Path_For_32bits;

            // Each link of host, environment, experience and transport is checked for null, so the
            // play rate is changed only when every link exists.
            if (null != mce)
            {
                me = mce.MediaExperience;

                if (null != me)
                {
                    transport = me.Transport;
                    if (null != transport
                     && transport.PlayRate > 1.0f)
                    {
                        transport.PlayRate = 0.0f;
                    }
                }
            }

            // When the lookup returns null, C# treats null as empty in concatenation, so the path
            // becomes just "\MMCEDT.exe".
            MMCEDT_Path = GetAlvoLiaAppPath("TotalMedia Theatre");
            MMCEDT_Path += "\\MMCEDT.exe";

            MMCEDT_Path_For_32bits = GetAlvoLiaAppPath("Digital Theatre");
            MMCEDT_Path_For_32bits += "\\MMCEDT.exe";

            // The "TotalMedia Theatre" install is tried before the "Digital Theatre" one, and each
            // successful start returns at once, so at most one process starts.
            if (File.Exists(MMCEDT_Path))
            {
                Process.Start(MMCEDT_Path);
                return;
            }

            if (File.Exists(MMCEDT_Path_For_32bits))
            {
                Process.Start(MMCEDT_Path_For_32bits);
                return;
            }

            // Reached only when neither path exists; the bare name is left to the system's own
            // program lookup.
            Process.Start("MMCEDT.exe");

            return;
        }
        #endregion

        /// <summary>
        /// Returns the AppPath of the first subkey under the Alvolia key for this app name, or null
        /// if the name, key or value is absent.
        /// </summary>
        private string GetAlvoLiaAppPath(string szAppName)
        {
            string szAppPath = null;
            RegistryKey appKey = null;
            String szSubKeyName;

            if (null == szAppName)
                return null;

            szSubKeyName = @"Software\Alvolia\";
            szSubKeyName += szAppName;
            // The plain key path is tried first, and the Wow6432Node path only when it is absent.
            appKey = Registry.LocalMachine.OpenSubKey(szSubKeyName);
            if (null == appKey)
            {
                szSubKeyName = @"Software\Wow6432Node\Alvolia\";
                szSubKeyName += szAppName;
                appKey = Registry.LocalMachine.OpenSubKey(szSubKeyName);
            }
            if (null != appKey)
            {
                int iSub = 0;
                iSub = appKey.SubKeyCount;
                string[] subNames = appKey.GetSubKeyNames();
                // Subkeys are visited in the order GetSubKeyNames returns them, and the first one
                // that has an AppPath value wins.
                for (int ii = 0; ii < iSub; ii++)
                {
                    RegistryKey subHKLM = appKey.OpenSubKey(subNames[ii]);
                    if (null != subHKLM)
                    {
                        object appPathValue = subHKLM.GetValue("AppPath");
                        if (null != appPathValue)
                        {
                            string szPathString = appPathValue.ToString();
                            if (null != szPathString)
                            {
                                szAppPath = szPathString;
                                // The key is closed here because the break skips the Close call
                                // below.
                                subHKLM.Close();
                                break;
                            }
                        }
                        subHKLM.Close();
                    }
                }
                appKey.Close();
            }
            return szAppPath;
        }
    }
}
