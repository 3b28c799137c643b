/*
 * Shared tokens: the Linux platform key plus the quote and empty literals used to read and write
 * gsettings values.
 */
namespace Telerik.NetworkConnections.Linux
{
    internal static class Constants
    {
        public const string OSPlatformLinux = "LINUX";

        public const string StringDelimiter = "'";

        public const string EmptyString = "''";

        public const string EmptyArray = "[]";
    }
}
