/*
 * Acts as a Media Center add-in whose launch step starts the external program MMCEDT.exe. Its
 * initialize and uninitialize hooks do nothing.
 */
namespace AlvoLia.TotalMediaTheatre
{
    using System;
    using System.Collections;
    using Microsoft.MediaCenter.AddIn;
    using System.Diagnostics;

    public partial class MCEDTAddIn : MarshalByRefObject, IAddInModule, IAddInEntryPoint
    {
        // Methods
        public void Initialize(IDictionary appInfo, IDictionary entryPointInfo)
        {
        }

        /// <summary>
        /// No state is held between calls, so there is nothing to release here.
        /// </summary>
        public void Uninitialize()
        {
        }

        public void Launch(AddInHost host)
        {
            // CurrentExperience can be null, so the transport is read only when an experience
            // exists.
            MediaExperience mex = host.CurrentExperience;
            MediaTransport transPort = null;
            if (mex != null)
            {
                transPort = mex.Transport;
            }
            if ((transPort != null) && (transPort.PlayRate > 0.9f))
            {
            }
            // This runs on every launch, whatever the transport state is.
            Process.Start("MMCEDT.exe");
        }
    }
}
