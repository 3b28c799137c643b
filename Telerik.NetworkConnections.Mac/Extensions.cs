/*
 * Runs a command string through /bin/bash -c and returns everything it wrote to standard output;
 * the proxy reader and the interface detector both use it to query system state.
 */
using System.Diagnostics;

namespace Telerik.NetworkConnections.Mac
{
    internal static class Extensions 
    {
        public static string ExecuteBash(this string cmd)
        {
            // Double quotes are escaped so that the command stays one argument inside the
            // double-quoted -c string built below.
            var escapedCommand = cmd.Replace("\"", "\\\"");

            var process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = $"-c \"{escapedCommand}\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                }
            };

            process.Start();

            // Output is read to the end before WaitForExit, so a full pipe cannot stall the child
            // while the parent waits on it.
            var result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            process.Dispose();

            return result;
        }
    }
}
