/*
 * Shared string literals: the platform key under which the detector is registered, the protocol
 * names that select a parsed block, the on/off words for the setup script, and the placeholders
 * written when a value is blank.
 */
namespace Telerik.NetworkConnections.Mac
{
    internal static class Constants
    {
        public const string OSPlatformMac = "OSX";
        public const string HttpProtocol = "http";
        public const string HttpsProtocol = "https";
        public const string FtpProtocol = "ftp";
        public const string SocksProtocol = "socks";
        public const string On = "on";
        public const string Off = "off";
        public const string EmptyString = "''";
        public const string ProxyAutoConfigUrlEmptyString = "'(null)'";
        public const string BypassHostsEmptyString = "Empty";
    }
}
