/*
 * Turns a ProxySettings into bash-ready argument text for the gsettings set commands. Each host
 * and URL getter single-quotes a present value. A null or empty value becomes the quoted pair '',
 * so the argument never drops out of the command. GetProxyMode reduces the enabled flags to one
 * mode, and GetBypassedHostsIfAny builds the list literal.
 */
namespace Telerik.NetworkConnections.Linux
{
    internal static class ProxySettingsExtensions
    {
        public static string GetHttpHostIfPresent(this ProxySettings settings)
        {
            // For example, proxy.local gives 'proxy.local', while null gives '', which bash passes
            // as an empty argument.
            if (string.IsNullOrEmpty(settings.HttpProxyHost))
            {
                return Constants.EmptyString;
            }

            return settings.HttpProxyHost.ToBashSingleQuoted();
        }

        public static string GetHttpsHostIfPresent(this ProxySettings settings)
        {
            if (string.IsNullOrEmpty(settings.HttpsProxyHost))
            {
                return Constants.EmptyString;
            }

            return settings.HttpsProxyHost.ToBashSingleQuoted();
        }

        public static string GetFtpHostIfPresent(this ProxySettings settings)
        {
            if (string.IsNullOrEmpty(settings.FtpProxyHost))
            {
                return Constants.EmptyString;
            }

            return settings.FtpProxyHost.ToBashSingleQuoted();
        }

        public static string GetSocksHostIfPresent(this ProxySettings settings)
        {
            if (string.IsNullOrEmpty(settings.SocksProxyHost))
            {
                return Constants.EmptyString;
            }

            return settings.SocksProxyHost.ToBashSingleQuoted();
        }

        public static string GetAutoConfigUrlIfPresent(this ProxySettings settings)
        {
            if (string.IsNullOrEmpty(settings.ProxyAutoConfigUrl))
            {
                return Constants.EmptyString;
            }

            return settings.ProxyAutoConfigUrl.ToBashSingleQuoted();
        }

        /// <summary>
        /// Auto wins: WPAD or PAC gives auto even when protocol proxies are also enabled. Otherwise
        /// any enabled protocol gives manual, and if none is enabled the result is none.
        /// </summary>
        public static string GetProxyMode(this ProxySettings settings)
        {
            if (settings.UseWebProxyAutoDiscovery || settings.ProxyAutoConfigEnabled)
            {
                return ProxyMode.Auto.ToBashArgumentProxyMode();
            }

            if (settings.HttpProxyEnabled || settings.HttpsProxyEnabled || settings.FtpProxyEnabled || settings.SocksProxyEnabled)
            {
                return ProxyMode.Manual.ToBashArgumentProxyMode();
            }

            return ProxyMode.None.ToBashArgumentProxyMode();
        }

        public static string GetBypassedHostsIfAny(this ProxySettings settings)
        {
            if (string.IsNullOrEmpty(settings.BypassHosts))
            {
                // With no bypass hosts, the literal [] is written, which sets an empty list.
                return Constants.EmptyArray;
            }

            return settings.BypassHosts.ToBashArgumentBypassedHosts();
        }
    }
}
