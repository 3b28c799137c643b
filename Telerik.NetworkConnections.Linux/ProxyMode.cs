/*
 * Proxy modes whose lowercased names equal the gsettings mode values.
 */
namespace Telerik.NetworkConnections.Linux
{
    internal enum ProxyMode
    {
        None = 1,
        Auto = 2,
        Manual = 3
    }
}
