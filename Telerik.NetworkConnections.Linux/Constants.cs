namespace Telerik.NetworkConnections.Linux
{
    internal static class Constants
    {
        public const string OSPlatformLinux = "LINUX";

        /// <summary>
        /// Single quote that gsettings puts around string values.
        /// </summary>
        public const string StringDelimiter = "\u0027";

        /// <summary>
        /// Two single quotes, which bash passes as one empty argument.
        /// </summary>
        public const string EmptyString = "\u0027\u0027";

        public const string EmptyArray = "[]";
    }
}
