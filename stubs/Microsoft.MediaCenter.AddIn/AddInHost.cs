// Stand-in for the older Windows Media Center add-in host (a host program, not rebuilt): only the
// members the add-ins call, and a Main that does the host's part. Usage:
// Microsoft.MediaCenter.AddIn.exe ADDIN.dll CLASS [PLAYRATE]; with no rate, nothing is playing.
using System;
using System.Collections;
using System.Reflection;

namespace Microsoft.MediaCenter.AddIn
{
    public interface IAddInModule
    {
        void Initialize(IDictionary appInfo, IDictionary entryPointInfo);
        void Uninitialize();
    }

    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }

    public class MediaTransport
    {
        public float PlayRate { get; set; }
    }

    public class MediaExperience
    {
        public MediaTransport Transport { get; set; }
    }

    public class AddInHost
    {
        public MediaExperience CurrentExperience { get; set; }

        static void Main(string[] args)
        {
            AddInHost host = new AddInHost();
            if (args.Length > 2)
                host.CurrentExperience = new MediaExperience { Transport = new MediaTransport { PlayRate = float.Parse(args[2]) } };
            object addIn = Activator.CreateInstance(Assembly.LoadFrom(args[0]).GetType(args[1], true));
            ((IAddInModule)addIn).Initialize(new Hashtable(), new Hashtable());
            ((IAddInEntryPoint)addIn).Launch(host);
            ((IAddInModule)addIn).Uninitialize();
            Console.WriteLine("PlayRate after launch: " + (args.Length > 2 ? host.CurrentExperience.Transport.PlayRate.ToString() : "nothing playing"));
        }
    }
}
