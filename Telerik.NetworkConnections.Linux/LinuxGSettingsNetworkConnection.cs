/*
 * Reads and writes the GNOME desktop proxy configuration through the gsettings command line tool.
 * GetCurrentProxySettings runs eleven gsettings get commands in one bash call and maps the output
 * lines into a ProxySettings by position. SetProxySettings uses the ProxySettingsExtensions
 * helpers to format the settings into eleven gsettings set commands. The order of the get commands
 * fixes the indexes used when parsing, so the command list and the indexes must change together.
 */
using System;

namespace Telerik.NetworkConnections.Linux
{
    internal class LinuxGSettingsNetworkConnection : NetworkConnection
    {
        public LinuxGSettingsNetworkConnection() : base (new NetworkConnectionFullName("Linux", "GSettings"))
        {
        }

        public override ProxySettings GetCurrentProxySettings()
        {
            // GNOME-specific. values - respectively [httpHost, httpPort, httpsHost, httpsPort, ftpHost, ftpPort, socksHost, socksPort, proxyMode, proxyAutoConfigUrl, ignoreHosts]
            var response = Extensions.ExecuteBash(
                $"gsettings get org.gnome.system.proxy.http host\n" +
                $"gsettings get org.gnome.system.proxy.http port\n" +
                $"gsettings get org.gnome.system.proxy.https host\n" +
                $"gsettings get org.gnome.system.proxy.https port\n" +
                $"gsettings get org.gnome.system.proxy.ftp host\n" +
                $"gsettings get org.gnome.system.proxy.ftp port\n" +
                $"gsettings get org.gnome.system.proxy.socks host\n" +
                $"gsettings get org.gnome.system.proxy.socks port\n" +
                $"gsettings get org.gnome.system.proxy mode\n" +
                $"gsettings get org.gnome.system.proxy autoconfig-url\n" +
                $"gsettings get org.gnome.system.proxy ignore-hosts").NormalizeStringResponse().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            // Each output line holds one gsettings value with its quotes already removed; the line
            // order follows the command order above. The mode is parsed first because every
            // per-protocol enabled flag depends on it.
            var proxyMode = response[8].ToProxyMode();
            // A protocol counts as enabled only when its host is non-empty and the mode is manual.
            // For example, in auto mode with an http host set, the flag is false.
            var httpProxyEnabled = IsProxyEnabled(response[0], proxyMode);
            var httpsProxyEnabled = IsProxyEnabled(response[2], proxyMode);
            var ftpProxyEnabled = IsProxyEnabled(response[4], proxyMode);
            var socksProxyEnabled = IsProxyEnabled(response[6], proxyMode);

            // In auto mode, an empty autoconfig-url selects WPAD discovery and a non-empty one
            // selects the PAC script; the none and manual modes leave both flags false.
            var useWebProxyAutoDiscovery = false;
            var proxyAutoConfigEnabled = false;
            // The URL is passed on whatever the mode; only the two flags depend on it.
            var proxyAutoConfigUrl = response[9];
            if (proxyMode == ProxyMode.Auto)
            {
                // automatic configuration script can be invalid - we can't know for sure when it's used
                if (string.IsNullOrEmpty(proxyAutoConfigUrl))
                {
                    useWebProxyAutoDiscovery = true;
                }
                else
                {
                    proxyAutoConfigEnabled = true;
                }
            }

            // For example, [localhost, ::1] becomes localhost;::1, and [] gives null.
            var bypassHosts = response[10].ToFiddlerBypassedHosts();

            // Hosts are passed as read even when their protocol is disabled. Each port must parse
            // as a ushort or the call throws.
            return new ProxySettings(
                useWebProxyAutoDiscovery: useWebProxyAutoDiscovery,
                proxyAutoConfigEnabled: proxyAutoConfigEnabled,
                proxyAutoConfigUrl: proxyAutoConfigUrl,
                bypassHosts: bypassHosts,

                httpProxyEnabled: httpProxyEnabled,
                httpProxyHost: response[0],
                httpProxyPort: response[1].ToPortUshort(),

                httpsProxyEnabled: httpsProxyEnabled,
                httpsProxyHost: response[2],
                httpsProxyPort: response[3].ToPortUshort(),

                ftpProxyEnabled: ftpProxyEnabled,
                ftpProxyHost: response[4],
                ftpProxyPort: response[5].ToPortUshort(),

                socksProxyEnabled: socksProxyEnabled,
                socksProxyHost: response[6],
                socksProxyPort: response[7].ToPortUshort());
        }

        /// <summary>
        /// Each host and URL argument comes single-quoted from its helper, so bash passes it as one
        /// word. Ports are numbers and the mode is a bare word. The commands are separated by
        /// newlines in one bash -c call, so one failing line does not stop the later ones, and
        /// their output is discarded.
        /// </summary>
        public override void SetProxySettings(ProxySettings proxySettings)
        {
            // GNOME-specific. values - respectively [host, port, host, port, host, port, host, port, mode, autoconfig-url, ignore-hosts]
            Extensions.ExecuteBash(
                $"gsettings set org.gnome.system.proxy.http host {proxySettings.GetHttpHostIfPresent()}\n" +
                $"gsettings set org.gnome.system.proxy.http port {proxySettings.HttpProxyPort}\n" +
                $"gsettings set org.gnome.system.proxy.https host {proxySettings.GetHttpsHostIfPresent()}\n" +
                $"gsettings set org.gnome.system.proxy.https port {proxySettings.HttpsProxyPort}\n" +
                $"gsettings set org.gnome.system.proxy.ftp host {proxySettings.GetFtpHostIfPresent()}\n" +
                $"gsettings set org.gnome.system.proxy.ftp port {proxySettings.FtpProxyPort}\n" +
                $"gsettings set org.gnome.system.proxy.socks host {proxySettings.GetSocksHostIfPresent()}\n" +
                $"gsettings set org.gnome.system.proxy.socks port {proxySettings.SocksProxyPort}\n" +
                $"gsettings set org.gnome.system.proxy mode {proxySettings.GetProxyMode()}\n" +
                $"gsettings set org.gnome.system.proxy autoconfig-url {proxySettings.GetAutoConfigUrlIfPresent()}\n" +
                $"gsettings set org.gnome.system.proxy ignore-hosts {proxySettings.GetBypassedHostsIfAny()}");
        }

        /// <summary>
        /// True only when the host is non-empty and the mode is manual.
        /// </summary>
        private bool IsProxyEnabled(string proxyHost, ProxyMode proxyMode)
        {
            return !string.IsNullOrEmpty(proxyHost) && proxyMode == ProxyMode.Manual;
        }
    }
}
