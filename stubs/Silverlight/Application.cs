// Stand-in for the Silverlight runtime, which does not run here: the application and its host.
using System;
using System.Collections.Generic;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Host = new SilverlightHost();
            Current = this;
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; }

        /// <summary>Host-side: the real runtime reports this; here the host program sets it.</summary>
        public bool IsRunningOutOfBrowser { get; set; }
    }

    /// <summary>Host-side: the real plug-in fills Source and InitParams; here the host program sets them.</summary>
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            InitParams = new Dictionary<string, string>();
        }

        public Uri Source { get; set; }

        public IDictionary<string, string> InitParams { get; set; }
    }
}
