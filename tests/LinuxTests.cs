/*
 * Runs the Linux detector against the real gsettings, using the keyfile backend in a temporary
 * XDG_CONFIG_HOME so the user's own proxy settings stay untouched. xUnit builds a fresh instance
 * for each test, so each test starts from gsettings defaults in its own empty folder. Tests either
 * seed keys with gsettings set and read them through GetCurrentProxySettings, or call
 * SetProxySettings and read the keys back with gsettings get. Environment variables are shared by
 * the whole process, so parallel runs are turned off for the entire test assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Telerik.NetworkConnections.Linux;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telerik.NetworkConnections.Tests
{
    /// <summary>
    /// Runs the real gsettings with the key-file backend in a temporary XDG_CONFIG_HOME.
    /// </summary>
    public sealed class LinuxTests : IDisposable
    {
        /// <summary>
        /// Saved so that Dispose can restore PATH after DetectsNothingWithoutGSettings has replaced
        /// it.
        /// </summary>
        private readonly string path = Environment.GetEnvironmentVariable("PATH");
        private readonly string configFolder = Directory.CreateTempSubdirectory().FullName;

        public LinuxTests()
        {
            // With the keyfile backend, gsettings keeps its values in a file under
            // XDG_CONFIG_HOME, which is the folder set on the next line.
            Environment.SetEnvironmentVariable("GSETTINGS_BACKEND", "keyfile");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.configFolder);
        }

        public void Dispose()
        {
            // PATH is restored before the folder is deleted, so later tests find gsettings again.
            Environment.SetEnvironmentVariable("PATH", this.path);
            Directory.Delete(this.configFolder, true);
        }

        [Fact]
        public void DetectsTheGSettingsConnectionForLinux()
        {
            // The host picks a detector by this platform string, so it must match the argument
            // that the example takes.
            Assert.Equal("LINUX", typeof(LinuxNetworkConnectionsDetector).GetCustomAttribute<NetworkConnectionsDetectorExportAttribute>().Platform);
            // Detect() calls Single, so this also fails unless exactly one connection is found.
            Assert.IsType<LinuxGSettingsNetworkConnection>(Detect());
        }

        [Fact]
        public void DetectsNothingWithoutGSettings()
        {
            // PATH now holds only the empty temporary folder, so gsettings cannot be found; the
            // detector must then return null, not an empty set and not an exception.
            Environment.SetEnvironmentVariable("PATH", this.configFolder);

            Assert.Null(new LinuxNetworkConnectionsDetector().Detect());
        }

        [Fact]
        public void ReadsManualProxiesFromGSettings()
        {
            ("gsettings set org.gnome.system.proxy.http host proxy.local\n" +
            "gsettings set org.gnome.system.proxy.http port 8888\n" +
            "gsettings set org.gnome.system.proxy.socks host socks.local\n" +
            "gsettings set org.gnome.system.proxy.socks port 1080\n" +
            "gsettings set org.gnome.system.proxy mode manual\n" +
            "gsettings set org.gnome.system.proxy ignore-hosts \"['localhost', '*.internal']\"").ExecuteBash();

            var settings = Detect().GetCurrentProxySettings();

            // In manual mode each Enabled flag follows whether a host is set: https has no host,
            // so it reads as disabled. The ignore-hosts list is joined with semicolons into one
            // string.
            Assert.True(settings.HttpProxyEnabled);
            Assert.Equal("proxy.local", settings.HttpProxyHost);
            Assert.Equal(8888, settings.HttpProxyPort);
            Assert.False(settings.HttpsProxyEnabled);
            Assert.True(settings.SocksProxyEnabled);
            Assert.Equal("socks.local", settings.SocksProxyHost);
            Assert.Equal(1080, settings.SocksProxyPort);
            Assert.Equal("localhost;*.internal", settings.BypassHosts);
            Assert.False(settings.UseWebProxyAutoDiscovery || settings.ProxyAutoConfigEnabled);
        }

        /// <summary>
        /// In auto mode, an empty autoconfig-url ('' in the shell) reads as discovery and a URL
        /// reads as a PAC script. Either way the http proxy reads as disabled while its host is
        /// still returned.
        /// </summary>
        [Theory]
        [InlineData("''", true, false)]
        [InlineData("http://wpad.local/proxy.pac", false, true)]
        public void ReadsAutoModeAsDiscoveryOrScriptAndDisablesHosts(string url, bool discovery, bool script)
        {
            ("gsettings set org.gnome.system.proxy.http host proxy.local\n" +
            "gsettings set org.gnome.system.proxy mode auto\n" +
            $"gsettings set org.gnome.system.proxy autoconfig-url {url}").ExecuteBash();

            var settings = Detect().GetCurrentProxySettings();

            Assert.Equal(discovery, settings.UseWebProxyAutoDiscovery);
            Assert.Equal(script, settings.ProxyAutoConfigEnabled);
            Assert.False(settings.HttpProxyEnabled);
            Assert.Equal("proxy.local", settings.HttpProxyHost);
        }

        [Fact]
        public void WritesEveryKeyToGSettings()
        {
            // Only http is enabled, so the mode becomes manual, yet the PAC URL is written anyway.
            // gsettings get prints strings in single quotes, and the semicolon-separated bypass
            // hosts come back as a list.
            Detect().SetProxySettings(Settings(http: true, bypassHosts: "localhost;*.internal"));

            Assert.Equal("'manual'", Get("org.gnome.system.proxy mode"));
            Assert.Equal("'proxy.local'", Get("org.gnome.system.proxy.http host"));
            Assert.Equal("8888", Get("org.gnome.system.proxy.http port"));
            Assert.Equal("'http://wpad.local/proxy.pac'", Get("org.gnome.system.proxy autoconfig-url"));
            Assert.Equal("['localhost', '*.internal']", Get("org.gnome.system.proxy ignore-hosts"));
        }

        [Fact]
        public void WritesAutoModeBeforeManualProxies()
        {
            // Both a PAC script and an http proxy are enabled here, and the mode written is auto.
            Detect().SetProxySettings(Settings(http: true, autoConfig: true));

            Assert.Equal("'auto'", Get("org.gnome.system.proxy mode"));
        }

        [Fact]
        public void WritesEmptyHostsAndNoBypassHostsAsEmptyValues()
        {
            var connection = Detect();
            connection.SetProxySettings(Settings(http: true, bypassHosts: "localhost"));

            // Applied after real values, so the asserts show that every key is overwritten. A null
            // host becomes an empty string, and null bypass hosts become an empty typed string
            // array (@as []).
            connection.SetProxySettings(new ProxySettings(false, false, null, null, false, null, 0, false, null, 0, false, null, 0, false, null, 0));

            Assert.Equal("'none'", Get("org.gnome.system.proxy mode"));
            Assert.Equal("''", Get("org.gnome.system.proxy.http host"));
            Assert.Equal("''", Get("org.gnome.system.proxy autoconfig-url"));
            Assert.Equal("@as []", Get("org.gnome.system.proxy ignore-hosts"));
        }

        [Fact]
        public void RejectsAnUnknownProxyMode()
        {
            Assert.Throws<ArgumentException>(() => "bogus".ToProxyMode());
        }

        /// <summary>
        /// Single throws if Detect returns null or more than one connection.
        /// </summary>
        private static NetworkConnection Detect() => new LinuxNetworkConnectionsDetector().Detect().Single();

        /// <summary>
        /// Trim drops the newline that ends the gsettings output.
        /// </summary>
        private static string Get(string key) => $"gsettings get {key}".ExecuteBash().Trim();

        /// <summary>
        /// Fixes the http proxy at proxy.local:8888 and the PAC URL; discovery is off, and https,
        /// ftp and socks are disabled with null hosts and port 0.
        /// </summary>
        private static ProxySettings Settings(bool http, string bypassHosts = null, bool autoConfig = false) =>
            new ProxySettings(false, autoConfig, "http://wpad.local/proxy.pac", bypassHosts, http, "proxy.local", 8888, false, null, 0, false, null, 0, false, null, 0);
    }
}
