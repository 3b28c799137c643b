// Stand-in for the library that loads the plug-ins: only the members the plug-ins and the example call.
namespace Telerik.NetworkConnections
{
    /// <summary>
    /// Bypass hosts are one string, the hosts separated by semicolons.
    /// </summary>
    public sealed class ProxySettings
    {
        public ProxySettings(
            bool useWebProxyAutoDiscovery,
            bool proxyAutoConfigEnabled,
            string proxyAutoConfigUrl,
            string bypassHosts,
            bool httpProxyEnabled,
            string httpProxyHost,
            ushort httpProxyPort,
            bool httpsProxyEnabled,
            string httpsProxyHost,
            ushort httpsProxyPort,
            bool ftpProxyEnabled,
            string ftpProxyHost,
            ushort ftpProxyPort,
            bool socksProxyEnabled,
            string socksProxyHost,
            ushort socksProxyPort)
        {
            this.UseWebProxyAutoDiscovery = useWebProxyAutoDiscovery;
            this.ProxyAutoConfigEnabled = proxyAutoConfigEnabled;
            this.ProxyAutoConfigUrl = proxyAutoConfigUrl;
            this.BypassHosts = bypassHosts;
            this.HttpProxyEnabled = httpProxyEnabled;
            this.HttpProxyHost = httpProxyHost;
            this.HttpProxyPort = httpProxyPort;
            this.HttpsProxyEnabled = httpsProxyEnabled;
            this.HttpsProxyHost = httpsProxyHost;
            this.HttpsProxyPort = httpsProxyPort;
            this.FtpProxyEnabled = ftpProxyEnabled;
            this.FtpProxyHost = ftpProxyHost;
            this.FtpProxyPort = ftpProxyPort;
            this.SocksProxyEnabled = socksProxyEnabled;
            this.SocksProxyHost = socksProxyHost;
            this.SocksProxyPort = socksProxyPort;
        }

        public bool UseWebProxyAutoDiscovery { get; }

        public bool ProxyAutoConfigEnabled { get; }

        public string ProxyAutoConfigUrl { get; }

        public string BypassHosts { get; }

        public bool HttpProxyEnabled { get; }

        public string HttpProxyHost { get; }

        public ushort HttpProxyPort { get; }

        public bool HttpsProxyEnabled { get; }

        public string HttpsProxyHost { get; }

        public ushort HttpsProxyPort { get; }

        public bool FtpProxyEnabled { get; }

        public string FtpProxyHost { get; }

        public ushort FtpProxyPort { get; }

        public bool SocksProxyEnabled { get; }

        public string SocksProxyHost { get; }

        public ushort SocksProxyPort { get; }
    }
}
