using System;
using System.Collections.Generic;

using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.Web;
using Fendavel.MSystemHlp.WMI;
using Microsoft.Win32;
using Xunit;

namespace Foundation.Tests
{
    /// <summary>
    /// Fendavel.MSystemHlp under Mono: the registry is Mono's file-backed one, and the Windows
    /// libraries (wininet.dll) are absent.
    /// </summary>
    public class MSystemHlpTests
    {
        private const string CpuKey = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";

        /// <summary>
        /// J9: the CPU tile's name is the registry's processor name with the clock in GHz.
        /// </summary>
        [Fact]
        public void GetProcessor_ReadsNameAndClockFromRegistry()
        {
            // Mono's machine registry has no HARDWARE branch of its own; one made here is removed again.
            bool madeHardware = Registry.LocalMachine.OpenSubKey("HARDWARE") == null;
            RegistryKey key = Registry.LocalMachine.CreateSubKey(CpuKey);
            object oldName = key.GetValue("ProcessorNameString");
            object oldMhz = key.GetValue("~MHz");
            try
            {
                key.SetValue("ProcessorNameString", "Test CPU 4000", RegistryValueKind.String);
                key.SetValue("~MHz", 2394, RegistryValueKind.DWord);
                key.Flush();

                string[] cpu = SystemInfos.GetProcessor();

                Assert.Equal(new[] { "Test CPU 4000  " + (2.394).ToString("N2") + "GHz" }, cpu);
            }
            finally
            {
                Restore(key, "ProcessorNameString", oldName);
                Restore(key, "~MHz", oldMhz);
                key.Close();
                if (madeHardware)
                {
                    Registry.LocalMachine.DeleteSubKeyTree("HARDWARE");
                }
            }
        }

        [Fact]
        public void RegistryHelper_MissingKeyIsInvalidAndKeepsDefault()
        {
            string value;
            RegistryError re = RegistryHelper.GetValueHKLM(@"SOFTWARE\NoSuchKey" + Guid.NewGuid().ToString("N"), "Name", "default", out value);

            Assert.Equal(RegistryError.INVALID_REGKEY, re);
            Assert.Equal("default", value);
        }

        /// <summary>
        /// The proxy read for a scan: without WinINet the call fails with a code, and the settings
        /// handed back are still an object the scan parameters can carry.
        /// </summary>
        [Fact]
        public void GetProxySettings_WithoutWinInet_FailsWithCodeAndEmptySettings()
        {
            InternetProxySettings proxy;

            SystemErrorCodes ec = IpRoutingHelper.GetProxySettings(out proxy);

            Assert.Equal(SystemErrorCodes.ERROR_DLL_NOT_FOUND, ec);
            Assert.NotNull(proxy);
            Assert.Null(proxy.ProxyServer);
        }

        [Fact]
        public void GenerateWebProxy_UsesTheServerOfTheTargetScheme()
        {
            InternetProxySettings settings = new InternetProxySettings();
            settings.ProxyServerHttp = "httpproxy:8080";
            settings.ProxyServerHttps = "httpsproxy:8443";

            // Without PROXY_TYPE_PROXY no proxy is used even when servers are filled in.
            Assert.Null(settings.GenerateWebProxy4(new Uri("http://example.org/")));

            settings.Flags = ProxyTypeFlags.PROXY_TYPE_PROXY;
            Assert.Equal(new Uri("http://httpsproxy:8443/"), settings.GenerateWebProxy4(new Uri("https://example.org/")).Address);
            Assert.Equal(new Uri("http://httpproxy:8080/"), settings.GenerateWebProxy4(new Uri("http://example.org/")).Address);
        }

        [Fact]
        public void MACAddress_ParseFormatAndEqualityAsKey()
        {
            MACAddress mac = MACAddress.Parse("00-1a:2B-3c-4D-5e");

            Assert.Equal("00-1A-2B-3C-4D-5E", mac.ToString());
            Assert.Equal("00:1A:2B:3C:4D:5E", mac.ToString(':'));
            Assert.False(mac.IsNull());
            Assert.True(MACAddress.Null.IsNull());

            Dictionary<MACAddress, string> byMac = new Dictionary<MACAddress, string>();
            byMac[mac] = "router";
            Assert.Equal("router", byMac[MACAddress.Parse("001A2B3C4D5E")]);
            Assert.NotEqual(mac, MACAddress.Parse("00-1A-2B-3C-4D-5F"));

            Assert.Throws<FormatException>(() => MACAddress.Parse("00-1A-2B"));
        }

        private static void Restore(RegistryKey key, string name, object old)
        {
            if (old == null)
            {
                if (key.GetValue(name) != null)
                {
                    key.DeleteValue(name);
                }
            }
            else
            {
                key.SetValue(name, old);
            }
        }
    }
}
