// The start: does the host's part and no more. It loads the plug-ins, creates the detector whose
// export attribute names the platform, prints each detected connection's proxy settings and, given a
// JSON file of ProxySettings, first sets those on each connection.
using System.Reflection;
using System.Text.Json;
using Telerik.NetworkConnections;

if (args.Length == 0)
{
    Console.WriteLine("usage: example LINUX|OSX [settings.json]");
    return 1;
}

var detectorType = new[] { "Telerik.NetworkConnections.Linux", "Telerik.NetworkConnections.Mac" }
    .SelectMany(assemblyName => Assembly.Load(assemblyName).GetTypes())
    .Single(type => type.GetCustomAttribute<NetworkConnectionsDetectorExportAttribute>()?.Platform == args[0]);
var detector = (INetworkConnectionsDetector)Activator.CreateInstance(detectorType);
var connections = detector.Detect();
if (connections == null)
{
    Console.WriteLine($"No network connection was detected on {args[0]}.");
    return 0;
}

var jsonOptions = new JsonSerializerOptions { WriteIndented = true };
foreach (var connection in connections)
{
    if (args.Length > 1)
    {
        connection.SetProxySettings(JsonSerializer.Deserialize<ProxySettings>(File.ReadAllText(args[1])));
    }

    Console.WriteLine(connection.FullName);
    Console.WriteLine(JsonSerializer.Serialize(connection.GetCurrentProxySettings(), jsonOptions));
}

return 0;
