/*
 * Asks a bash script for the active network interface and wraps it as the only
 * MacDefaultNetworkConnection in the returned set. The attribute registers this detector under the
 * OSX platform key. When the script reports nothing, Detect returns null rather than an empty set.
 */
using System.Collections.Generic;

namespace Telerik.NetworkConnections.Mac
{
    [NetworkConnectionsDetectorExport(Constants.OSPlatformMac)]
    internal class MacNetworkConnectionsDetector : INetworkConnectionsDetector
    {
        public ISet<NetworkConnection> Detect()
        {
            var activeNetworkConnection = this.DetectActiveNetworkConnection();
            if (activeNetworkConnection == null)
            {
                return null;
            }

            return new HashSet<NetworkConnection>
            {
                activeNetworkConnection
            };
      }

        private NetworkConnection DetectActiveNetworkConnection()
        {
            // Trim strips the trailing newline of the bash output, so the bare name is used as the
            // interface.
            var result = Scripts.ActiveNetworkInterface.ExecuteBash()?.Trim();
            if (string.IsNullOrWhiteSpace(result))
            {
                return null;
            }

            return new MacDefaultNetworkConnection(result);
        }
    }
}
