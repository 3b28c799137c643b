// Stand-in for the library that loads the plug-ins: only the members the plug-ins and the example call.
using System.Collections.Generic;

namespace Telerik.NetworkConnections
{
    public interface INetworkConnectionsDetector
    {
        ISet<NetworkConnection> Detect();
    }
}
