// Stand-in for the library that loads the plug-ins: only the members the plug-ins and the example call.
namespace Telerik.NetworkConnections
{
    public abstract class NetworkConnection
    {
        protected NetworkConnection(NetworkConnectionFullName fullName)
        {
            this.FullName = fullName;
        }

        public NetworkConnectionFullName FullName { get; }

        public abstract ProxySettings GetCurrentProxySettings();

        public abstract void SetProxySettings(ProxySettings proxySettings);
    }
}
