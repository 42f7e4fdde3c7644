// Stand-in for the newer Windows Media Center host (a host program, not rebuilt): only the members
// the add-ins call, and a Main that does the host's part. Usage:
// Microsoft.MediaCenter.exe ADDIN.dll CLASS [PLAYRATE]; with no rate, nothing is playing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.MediaCenter
{
    public class MediaTransport
    {
        public float PlayRate { get; set; }
    }

    public class MediaExperience
    {
        public MediaTransport Transport { get; set; }
    }

    public class MediaCenterEnvironment
    {
        public MediaExperience MediaExperience { get; set; }
    }
}

namespace Microsoft.MediaCenter.Hosting
{
    public interface IAddInModule
    {
        void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo);
        void Uninitialize();
    }

    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }

    public class AddInHost
    {
        public MediaCenterEnvironment MediaCenterEnvironment { get; set; }

        static void Main(string[] args)
        {
            AddInHost host = new AddInHost { MediaCenterEnvironment = new MediaCenterEnvironment() };
            if (args.Length > 2)
                host.MediaCenterEnvironment.MediaExperience = new MediaExperience { Transport = new MediaTransport { PlayRate = float.Parse(args[2]) } };
            object addIn = Activator.CreateInstance(Assembly.LoadFrom(args[0]).GetType(args[1], true));
            ((IAddInModule)addIn).Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
            ((IAddInEntryPoint)addIn).Launch(host);
            ((IAddInModule)addIn).Uninitialize();
            Console.WriteLine("PlayRate after launch: " + (args.Length > 2 ? host.MediaCenterEnvironment.MediaExperience.Transport.PlayRate.ToString() : "nothing playing"));
        }
    }
}
