/*
 * Offers the GSettings proxy connection on Linux only when gsettings --version prints something
 * that looks like a dotted version. Otherwise Detect returns null, not an empty set.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Telerik.NetworkConnections.Linux
{
    [NetworkConnectionsDetectorExport(Constants.OSPlatformLinux)]
    internal class LinuxNetworkConnectionsDetector : INetworkConnectionsDetector
    {
        public ISet<NetworkConnection> Detect()
        {
            if (!this.IsGSettingsPresentOnSystem())
            {
                return null;
            }

            return new HashSet<NetworkConnection>
            {
                new LinuxGSettingsNetworkConnection()
            };
        }

        private bool IsGSettingsPresentOnSystem()
        {
            // Trim removes the trailing newline. If bash cannot run gsettings, stdout stays empty
            // and the check fails.
            string gsettingsVersion = Extensions.ExecuteBash("gsettings --version").Trim();

            return this.IsGSettingsVersionValid(gsettingsVersion);
        }

        private bool IsGSettingsVersionValid(string gsettingsVersion)
        {
            // The unescaped dots match any character, and the match may fall anywhere in the text;
            // for example, 2.72.4 matches.
            var regexPattern = "\\d+.\\d+.\\d+";
            if (Regex.Match(gsettingsVersion, regexPattern).Success)
            {
                return true;
            }

            return false;
        }
    }
}
