/*
 * Acts as a Media Center add-in whose launch starts the external program MMCEDT3.exe, while setup
 * and teardown do nothing.
 */
using System;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.AddIn;

namespace AlvoLia.TotalMediaTheatre
{
    public class MCEDTAddIn3 : MarshalByRefObject, IAddInModule, IAddInEntryPoint
    {
         public  void Initialize(System.Collections.IDictionary appInfo,
                        System.Collections.IDictionary entryPointInfo)  { }
        public void Uninitialize() { }
        public void Launch(AddInHost host) { 
            MediaExperience me = host.CurrentExperience;
            MediaTransport mt = null;
            // The host may have no current experience, so the transport is read only when one
            // exists.
            if (me != null)
                mt = me.Transport;
            if (mt != null)
            {
                if (mt.PlayRate > 0.9f)
                {
                }
            }
            // Runs on every launch, whatever the experience or transport state.
            System.Diagnostics.Process.Start("MMCEDT3.exe");
        }
    }
}
