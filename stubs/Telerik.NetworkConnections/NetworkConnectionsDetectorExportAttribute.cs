// Stand-in for the library that loads the plug-ins: only the members the plug-ins and the example call.
using System;

namespace Telerik.NetworkConnections
{
    /// <summary>
    /// Marks a detector and names the platform it serves, so that the host can choose it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NetworkConnectionsDetectorExportAttribute : Attribute
    {
        public NetworkConnectionsDetectorExportAttribute(string platform)
        {
            this.Platform = platform;
        }

        public string Platform { get; }
    }
}
