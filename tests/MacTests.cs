/*
 * Runs the macOS detector and connection with stubs/macos placed first on PATH, so their
 * networksetup calls and the ones the tests make go to scripts there, which keep state in a fresh
 * temporary folder for each test instance. Tests seed values with networksetup or SetProxySettings
 * and read them back through GetCurrentProxySettings. In this setup the service on the default
 * route is Wi-Fi.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Telerik.NetworkConnections.Mac;
using Xunit;

namespace Telerik.NetworkConnections.Tests
{
    /// <summary>
    /// Runs the macOS part against the stand-ins in stubs/macos, first on PATH, with a temporary
    /// state folder.
    /// </summary>
    public sealed class MacTests : IDisposable
    {
        /// <summary>
        /// Saved so that the constructor can prepend to PATH and Dispose can restore it.
        /// </summary>
        private readonly string path = Environment.GetEnvironmentVariable("PATH");
        private readonly string stateFolder = Directory.CreateTempSubdirectory().FullName;

        public MacTests()
        {
            // Walks up from the test binaries' folder until one of its folders contains stubs.
            // TrimEnd removes the trailing slash, so GetDirectoryName goes up one level instead of
            // only stripping the slash.
            var root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }

            // The Unix path separator is a colon. Placing stubs/macos first makes its commands
            // shadow any of the same name that are installed.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs", "macos") + ":" + this.path);
            // Each test gets its own state folder, so values set in one test never carry over to
            // the next.
            Environment.SetEnvironmentVariable("NETWORKSETUP_STATE", this.stateFolder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", this.path);
            Directory.Delete(this.stateFolder, true);
        }

        [Fact]
        public void DetectsTheConnectionOfTheDefaultRouteService()
        {
            "networksetup -setwebproxy Wi-Fi wifi.local 3128; networksetup -setwebproxy 'Thunderbolt Bridge' bridge.local 8080".ExecuteBash();

            Assert.Equal("OSX", typeof(MacNetworkConnectionsDetector).GetCustomAttribute<NetworkConnectionsDetectorExportAttribute>().Platform);
            Assert.Equal("wifi.local", Detect().GetCurrentProxySettings().HttpProxyHost);
        }

        [Fact]
        public void DetectsNothingWithoutNetworksetup()
        {
            // The original PATH lacks stubs/macos, so the detector must return null, which holds
            // where networksetup is not on the machine's own PATH.
            Environment.SetEnvironmentVariable("PATH", this.path);

            Assert.Null(new MacNetworkConnectionsDetector().Detect());
        }

        [Fact]
        public void ReadsMacDefaultsAsNothingSet()
        {
            // From fresh state, every flag reads false, and unset hosts, bypass hosts and URL read
            // as null rather than as empty strings.
            var settings = Detect().GetCurrentProxySettings();

            Assert.False(settings.UseWebProxyAutoDiscovery || settings.ProxyAutoConfigEnabled);
            Assert.False(settings.HttpProxyEnabled || settings.HttpsProxyEnabled || settings.FtpProxyEnabled || settings.SocksProxyEnabled);
            Assert.All(new[] { settings.HttpProxyHost, settings.HttpsProxyHost, settings.FtpProxyHost, settings.SocksProxyHost }, Assert.Null);
            Assert.Null(settings.BypassHosts);
            Assert.Null(settings.ProxyAutoConfigUrl);
        }

        [Fact]
        public void WritesThroughOsascriptAndReadsBack()
        {
            var connection = Detect();

            // https is disabled but its host and port still round-trip, so they are written apart
            // from the on/off state. Ports are cast to int so that both tuples have the same type.
            connection.SetProxySettings(new ProxySettings(true, true, "http://wpad.local/proxy.pac", "localhost;*.internal", true, "http.local", 8080, false, "https.local", 8443, true, "ftp.local", 2121, true, "socks.local", 1080));
            var settings = connection.GetCurrentProxySettings();

            Assert.True(settings.UseWebProxyAutoDiscovery);
            Assert.True(settings.ProxyAutoConfigEnabled);
            Assert.Equal("http://wpad.local/proxy.pac", settings.ProxyAutoConfigUrl);
            Assert.Equal("localhost;*.internal", settings.BypassHosts);
            Assert.Equal((true, "http.local", 8080), (settings.HttpProxyEnabled, settings.HttpProxyHost, (int)settings.HttpProxyPort));
            Assert.Equal((false, "https.local", 8443), (settings.HttpsProxyEnabled, settings.HttpsProxyHost, (int)settings.HttpsProxyPort));
            Assert.Equal((true, "ftp.local", 2121), (settings.FtpProxyEnabled, settings.FtpProxyHost, (int)settings.FtpProxyPort));
            Assert.Equal((true, "socks.local", 1080), (settings.SocksProxyEnabled, settings.SocksProxyHost, (int)settings.SocksProxyPort));
        }

        [Fact]
        public void WritesNothingSetAsClearedBypassHostsAndAutoConfigUrl()
        {
            var connection = Detect();
            connection.SetProxySettings(new ProxySettings(false, true, "http://wpad.local/proxy.pac", "localhost", true, "http.local", 8080, false, null, 0, false, null, 0, false, null, 0));

            // Clears the values set just above; the last assert reads networksetup directly to
            // show the URL itself was cleared, not merely read back as null.
            connection.SetProxySettings(new ProxySettings(false, false, null, null, false, null, 0, false, null, 0, false, null, 0, false, null, 0));
            var settings = connection.GetCurrentProxySettings();

            Assert.Null(settings.BypassHosts);
            Assert.Null(settings.ProxyAutoConfigUrl);
            Assert.Null(settings.HttpProxyHost);
            Assert.Equal("URL: (null)", "networksetup -getautoproxyurl Wi-Fi | head -n 1".ExecuteBash().Trim());
        }

        [Fact]
        public void RejectsABlankInterfaceName()
        {
            // A name of only whitespace is refused in the constructor.
            Assert.Throws<ArgumentException>(() => new MacDefaultNetworkConnection(" "));
        }

        /// <summary>
        /// Single requires exactly one detected connection.
        /// </summary>
        private static NetworkConnection Detect() => new MacNetworkConnectionsDetector().Detect().Single();
    }
}
