/*
 * Bridges proxy values and bash text. ExecuteBash runs a command string under bash and returns
 * whatever it writes to standard output. The other helpers convert in both directions. Reading
 * goes through NormalizeStringResponse, then ToProxyMode, ToPortUshort or ToFiddlerBypassedHosts.
 * Writing goes through ToBashSingleQuoted, ToBashArgumentProxyMode and
 * ToBashArgumentBypassedHosts.
 */
using System.Diagnostics;
using System.Linq;

namespace Telerik.NetworkConnections.Linux
{
    internal static class Extensions
    {
        public static string ExecuteBash(this string cmd)
        {
            // Double quotes are escaped because the whole command is placed inside a double-quoted
            // -c argument.
            var escapedArgs = cmd.Replace("\"", "\\\"");

            var process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = $"-c \"{escapedArgs}\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                }
            };

            process.Start();
            // Standard output is read to the end before WaitForExit, so the child cannot block on
            // a full pipe. Only stdout is captured; error text goes to the parent's stderr.
            string result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            process.Dispose();

            return result;
        }

        public static string ToBashSingleQuoted(this string value)
        {
            // Closes the quote, adds an escaped quote and reopens it: O'Brien becomes
            // 'O'\''Brien', which bash reads as one word.
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        public static string NormalizeStringResponse(this string str)
        {
            // Removes every single quote, not only the outer pair, so 'host' becomes host and
            // ['a', 'b'] becomes [a, b].
            return str.Replace(Constants.StringDelimiter, string.Empty);
        }

        public static ushort ToPortUshort(this string str)
        {
            // Throws on empty or non-numeric text and on values above 65535.
            return ushort.Parse(str);
        }

        public static ProxyMode ToProxyMode(this string str)
        {
            // Empty text is treated as None; any value other than the three lowercase names
            // throws.
            if (string.IsNullOrEmpty(str))
            {
                return ProxyMode.None;
            }

            switch (str)
            {
                case "none":
                    return ProxyMode.None;
                case "auto":
                    return ProxyMode.Auto;
                case "manual":
                    return ProxyMode.Manual;
                default:
                    throw new System.ArgumentException("Non existent proxy mode!");
            }
        }

        public static string ToBashArgumentProxyMode(this ProxyMode proxyMode)
        {
            // Lowercases the enum name, e.g. Manual gives manual, which matches the strings
            // ToProxyMode accepts.
            return proxyMode.ToString().ToLower();
        }

        public static string ToFiddlerBypassedHosts(this string gsettingsIgnoredHosts)
        {
            // Any text containing [] counts as an empty list and maps to null, the same as empty
            // text.
            if (gsettingsIgnoredHosts.Contains(Constants.EmptyArray) || string.IsNullOrEmpty(gsettingsIgnoredHosts))
            {
                return null;
            }

            // Remove leading '[' & trailing ']' chars
            gsettingsIgnoredHosts = gsettingsIgnoredHosts.Trim('[', ']');

            // Split on ',' and ' ', and drop the quotes around each host
            var result = gsettingsIgnoredHosts
                .Split(new char[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim('\''));

            // Join with ';'
            return string.Join(";", result);
        }

        /// <summary>
        /// Reverses ToFiddlerBypassedHosts: it quotes each host, builds a list literal and
        /// single-quotes the whole literal for bash.
        /// </summary>
        public static string ToBashArgumentBypassedHosts(this string fiddlerIgnoredHosts)
        {
            if (string.IsNullOrEmpty(fiddlerIgnoredHosts))
            {
                return null;
            }

            // Split by ';'
            var ignoredHosts = fiddlerIgnoredHosts.Split(';').Select(x => $"'{x}'");

            // Example: a;b builds ['a', 'b'] and is quoted as '['\''a'\'', '\''b'\'']', which bash
            // passes to gsettings as ['a', 'b'].
            return $"[{string.Join(", ", ignoredHosts)}]".ToBashSingleQuoted();
        }
    }
}
