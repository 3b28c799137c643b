namespace Telerik.NetworkConnections.Mac
{
    /// <summary>
    /// Shell commands run by the connection and the detector. The service name goes in single quotes;
    /// the set script runs inside AppleScript's do shell script "...", so it holds no double quote or
    /// backslash.
    /// </summary>
    internal static class Scripts
    {
        /// <summary>
        /// Prints the network service whose device carries the default route, or nothing.
        /// </summary>
        public const string ActiveNetworkInterface =
            "networksetup -listnetworkserviceorder | grep -B 1 \"Device: $(route -n get default | awk '/interface:/ { print $2 }'))\" | head -n 1 | sed 's/^([0-9*]*) //'";

        /// <summary>
        /// The order is the one the parsing relies on: discovery first, then the auto-config URL and
        /// its Enabled line, the bypass domains, and the http, https, ftp and socks proxies.
        /// </summary>
        public const string ProxySettingsForNetworkInterfaceFormat =
            "networksetup -getproxyautodiscovery '{0}'; " +
            "networksetup -getautoproxyurl '{0}'; " +
            "networksetup -getproxybypassdomains '{0}'; " +
            "networksetup -getwebproxy '{0}'; " +
            "networksetup -getsecurewebproxy '{0}'; " +
            "networksetup -getftpproxy '{0}'; " +
            "networksetup -getsocksfirewallproxy '{0}'";

        public const string SetProxySettingsForNetworkInterfaceFormat =
            "networksetup -setproxyautodiscovery '{0}' {1}; " +
            "networksetup -setautoproxyurl '{0}' {2}; " +
            "networksetup -setautoproxystate '{0}' {3}; " +
            "networksetup -setwebproxy '{0}' {4} {5}; " +
            "networksetup -setwebproxystate '{0}' {6}; " +
            "networksetup -setsecurewebproxy '{0}' {7} {8}; " +
            "networksetup -setsecurewebproxystate '{0}' {9}; " +
            "networksetup -setftpproxy '{0}' {10} {11}; " +
            "networksetup -setftpproxystate '{0}' {12}; " +
            "networksetup -setsocksfirewallproxy '{0}' {13} {14}; " +
            "networksetup -setsocksfirewallproxystate '{0}' {15}; " +
            "networksetup -setproxybypassdomains '{0}' {16}";
    }
}
