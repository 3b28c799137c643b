/*
 * Reads and writes the proxy settings of one macOS network interface. Reading runs one bash script
 * and parses its text output with multiline regexes, where the order in which the Enabled, Server
 * and Port lines appear decides which protocol each line belongs to. Writing formats every
 * ProxySettings field into a shell script and runs it through osascript with an administrator
 * prompt. The interface name given to the constructor goes into both scripts and into the prompt.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Telerik.NetworkConnections.Mac
{

    internal sealed class MacDefaultNetworkConnection : NetworkConnection
    {
        /// <summary>
        /// Matches every "Enabled: Yes|No" line. The first match is read as the auto-config state,
        /// and the later matches, in order, as http, https, ftp and socks, which is why
        /// GetProtocolProxyEnabled adds one to the protocol index.
        /// </summary>
        private static readonly Regex EnabledRegex = new Regex("^Enabled: (Yes|No)$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Multiline);
        private static readonly Regex ProxyAutoConfigUrlRegex = new Regex("^URL: (.*)$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Multiline);
        /// <summary>
        /// Group 1 captures the run of newline-terminated lines after the first Enabled line that
        /// is followed by at least one line that is not itself an Enabled line. For example,
        /// "Enabled: No\nlocalhost\n*.local\n" captures "localhost\n*.local\n".
        /// </summary>
        private static readonly Regex BypassHostsRegex = new Regex(@"(?:^Enabled: (?:Yes|No)$\n)((?:^(?!Enabled: (?:Yes|No))(?:.+)$\n)+)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Multiline);
        private static readonly Regex ServerRegex = new Regex("^Server: (.*)$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Multiline);
        private static readonly Regex PortRegex = new Regex(@"^Port: (\d+)$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// The {0} placeholder takes the interface name.
        /// </summary>
        private const string AdminPromptForSettingProxySettingsFormat = "Your {0} proxy settings will be set.";

        private readonly string networkInterface;

        /// <summary>
        /// A blank interface is rejected here because the name is substituted into every script
        /// this class runs.
        /// </summary>
        internal MacDefaultNetworkConnection(string networkInterface)
            : base(new NetworkConnectionFullName("OSX", "Default"))
        {
            if (string.IsNullOrWhiteSpace(networkInterface))
            {
                throw new ArgumentException($"{nameof(networkInterface)} cannot be null or whitespace.", nameof(networkInterface));
            }

            this.networkInterface = networkInterface;
        }

        public override ProxySettings GetCurrentProxySettings()
        {
            // One bash call produces the text that all sixteen getters below parse, so every value
            // comes from the same snapshot.
            var proxySettingsString = string.Format(Scripts.ProxySettingsForNetworkInterfaceFormat, networkInterface).ExecuteBash();
            return new ProxySettings(
                this.IsWebProxyAutoDiscoveryEnabled(proxySettingsString),
                this.IsProxyAutoConfigEnabled(proxySettingsString),
                this.GetProxyAutoConfigUrl(proxySettingsString),
                this.GetBypassHosts(proxySettingsString),
                this.GetProtocolProxyEnabled(Constants.HttpProtocol, proxySettingsString),
                this.GetProtocolProxyHost(Constants.HttpProtocol, proxySettingsString),
                this.GetProtocolProxyPort(Constants.HttpProtocol, proxySettingsString),
                this.GetProtocolProxyEnabled(Constants.HttpsProtocol, proxySettingsString),
                this.GetProtocolProxyHost(Constants.HttpsProtocol, proxySettingsString),
                this.GetProtocolProxyPort(Constants.HttpsProtocol, proxySettingsString),
                this.GetProtocolProxyEnabled(Constants.FtpProtocol, proxySettingsString),
                this.GetProtocolProxyHost(Constants.FtpProtocol, proxySettingsString),
                this.GetProtocolProxyPort(Constants.FtpProtocol, proxySettingsString),
                this.GetProtocolProxyEnabled(Constants.SocksProtocol, proxySettingsString),
                this.GetProtocolProxyHost(Constants.SocksProtocol, proxySettingsString),
                this.GetProtocolProxyPort(Constants.SocksProtocol, proxySettingsString)
           );
        }

        public override void SetProxySettings(ProxySettings proxySettings)
        {
            // The argument order must follow the placeholders: {0} is the interface, {1} is
            // discovery on/off, {2} and {3} are the auto-config URL and its state, {4} through
            // {15} are host, port and on/off for http, https, ftp and socks, and {16} is the
            // bypass list. Stored "a;b" becomes "'a, b'", and blank values use the unquoted
            // Constants placeholders.
            var script = string.Format(Scripts.SetProxySettingsForNetworkInterfaceFormat,
                networkInterface,
                this.BoolToOnOffString(proxySettings.UseWebProxyAutoDiscovery),
                this.GetValueInSingleQuotesOrDefaultIfNullOrWhiteSpace(proxySettings.ProxyAutoConfigUrl, Constants.ProxyAutoConfigUrlEmptyString),
                this.BoolToOnOffString(proxySettings.ProxyAutoConfigEnabled),
                this.GetValueInSingleQuotesOrDefaultIfNullOrWhiteSpace(proxySettings.HttpProxyHost, Constants.EmptyString),
                proxySettings.HttpProxyPort,
                this.BoolToOnOffString(proxySettings.HttpProxyEnabled),
                this.GetValueInSingleQuotesOrDefaultIfNullOrWhiteSpace(proxySettings.HttpsProxyHost, Constants.EmptyString),
                proxySettings.HttpsProxyPort,
                this.BoolToOnOffString(proxySettings.HttpsProxyEnabled),
                this.GetValueInSingleQuotesOrDefaultIfNullOrWhiteSpace(proxySettings.FtpProxyHost, Constants.EmptyString),
                proxySettings.FtpProxyPort,
                this.BoolToOnOffString(proxySettings.FtpProxyEnabled),
                this.GetValueInSingleQuotesOrDefaultIfNullOrWhiteSpace(proxySettings.SocksProxyHost, Constants.EmptyString),
                proxySettings.SocksProxyPort,
                this.BoolToOnOffString(proxySettings.SocksProxyEnabled),
                this.GetValueInSingleQuotesOrDefaultIfNullOrWhiteSpace(proxySettings.BypassHosts?.Replace(";", ", "), Constants.BypassHostsEmptyString)
                );

            // The prompt shown in the administrator dialog names the interface being changed.
            var prompt = string.Format(AdminPromptForSettingProxySettingsFormat, networkInterface);

            // The script runs with elevated rights, and its output is never read.
            this.RunShellWithAdminRights(script, prompt);
        }

        private bool IsWebProxyAutoDiscoveryEnabled(string proxySettingsString)
        {
            // Only the very start of the output is checked, so discovery reads as on only when
            // that line comes first.
            return proxySettingsString.StartsWith("Auto Proxy Discovery: On", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsProxyAutoConfigEnabled(string proxySettingsString)
        {
            // Match takes the first Enabled line. With no match, Groups[1].Value is empty, which
            // gives false.
            return EnabledRegex.Match(proxySettingsString).Groups[1].Value.Equals("Yes", StringComparison.OrdinalIgnoreCase);
        }

        private string GetProxyAutoConfigUrl(string proxySettingsString)
        {
            var url = ProxyAutoConfigUrlRegex.Match(proxySettingsString).Groups[1].Value;
            // A blank URL and the literal "(null)" both mean unset and are returned as null,
            // matching the "'(null)'" placeholder used when writing.
            if (string.IsNullOrWhiteSpace(url) || url.Equals("(null)", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return url;
        }

        private string GetBypassHosts(string proxySettingsString)
        {
            // With no match the captured value is empty, and RemoveEmptyEntries then yields zero
            // entries.
            var bypassHostsArray = BypassHostsRegex.Match(proxySettingsString).Groups[1].Value.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (bypassHostsArray.Length == 0)
            {
                return null;
            }

            // A single line holding this message means no domains are set, not one domain.
            if (bypassHostsArray.Length == 1 && bypassHostsArray[0].StartsWith("There aren't any bypass domains set on ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // For example, the lines "localhost" and "*.local" become "localhost;*.local", and
            // SetProxySettings turns each ';' back into ", ".
            return string.Join(";", bypassHostsArray);
        }

        private bool GetProtocolProxyEnabled(string protocol, string proxySettingsString)
        {
            var index = this.GetMatchIndexForProtocol(protocol);
            if (index == -1)
            {
                return false;
            }

            // The offset skips the auto-config Enabled line, so https (index 1) reads the third
            // Enabled match. With fewer matches than that, the indexer throws.
            var enabledMatchIndex = index + 1;
            return EnabledRegex.Matches(proxySettingsString)[enabledMatchIndex].Groups[1].Value.Equals("Yes", StringComparison.OrdinalIgnoreCase);
        }

        private string GetProtocolProxyHost(string protocol, string proxySettingsString)
        {
            var index = this.GetMatchIndexForProtocol(protocol);
            if (index == -1)
            {
                return null;
            }

            // Server lines have no auto-config entry in front of them, so the index is used
            // directly; socks reads the fourth Server match.
            var match = ServerRegex.Matches(proxySettingsString)[index].Groups[1].Value;
            if (string.IsNullOrWhiteSpace(match))
            {
                return null;
            }

            return match;
        }

        private ushort GetProtocolProxyPort(string protocol, string proxySettingsString)
        {
            var index = this.GetMatchIndexForProtocol(protocol);
            if (index == -1)
            {
                return 0;
            }

            var match = PortRegex.Matches(proxySettingsString)[index].Groups[1].Value;
            // A failed parse leaves result at 0. "8080" gives 8080, but "70000" is above ushort
            // range and gives 0.
            ushort.TryParse(match, out var result);
            return result;
        }

        /// <summary>
        /// Maps a protocol to its block position in the output; the order http, https, ftp, socks
        /// must match the order the output lists them. Any other name returns -1, and callers then
        /// return false, null or 0.
        /// </summary>
        private int GetMatchIndexForProtocol(string protocol)
        {
            switch (protocol)
            {
                case Constants.HttpProtocol:
                    return 0;
                case Constants.HttpsProtocol:
                    return 1;
                case Constants.FtpProtocol:
                    return 2;
                case Constants.SocksProtocol:
                    return 3;
                default:
                    return -1;
            }
        }

        private string BoolToOnOffString(bool value) => value ? Constants.On : Constants.Off;

        /// <summary>
        /// Single quotes, double quotes and backslashes are removed before the value is wrapped, so
        /// a'b"c becomes 'abc' and holds none of the quoting characters used by the script and
        /// osascript strings.
        /// </summary>
        private string EncloseWithSingleQuotes(string str) => $"'{str.Replace("'", string.Empty).Replace("\"", string.Empty).Replace("\\", string.Empty)}'";

        /// <summary>
        /// Blank input returns the given placeholder exactly as it is, without adding quotes.
        /// </summary>
        private string GetValueInSingleQuotesOrDefaultIfNullOrWhiteSpace(string str, string defaultResult) =>
            string.IsNullOrWhiteSpace(str) ? defaultResult : this.EncloseWithSingleQuotes(str);

        private void RunShellWithAdminRights(string script, string prompt)
        {
            var process = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                    FileName = "osascript",
                    Arguments = $"-e \"do shell script \\\"{script}\\\" with administrator privileges with prompt \\\"{prompt}\\\"\"",
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                    }
                };

                process.Start();
                // Waits for the elevated script to finish, so settings are applied by the time
                // SetProxySettings returns.
                process.WaitForExit();
                process.Dispose();
            }

    }
}
