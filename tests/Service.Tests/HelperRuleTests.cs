using System;
using CMIOBHelper;
using Fendavel.MInfraIS2.Info;
using Fendavel.Transferrate;
using Shared.Tests;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// The rules the network items' texts and lists rest on.
    /// </summary>
    public class HelperRuleTests
    {
        [Fact]
        public void RouterTextsAndDeviceLookups()
        {
            CMIOBHelpers helper = new CMIOBHelpers(new Tracer(), null);

            Assert.Equal("1 Tage 00:00:00 Std.", helper.TR64RouterUptime2String(86400));
            Assert.Equal("01:01:01 Std.", helper.TR64RouterUptime2String(3661));
            Assert.Equal(WideAreaNetworkType.DSL, helper.ExtractWideConnectionType(new CMIOB_TR64Router() { WANAccessMode = "ADSL" }));

            CMIOB_IPMac described = new CMIOB_IPMac() { UserInfo = new UserInfo() { Description = "printer" } };
            Assert.True(helper.UserDataIsSet(described));
            Assert.False(helper.UserDataIsSet(new CMIOB_IPMac() { UserInfo = new UserInfo() }));

            Assert.Null(helper.GetFriendlyNameOfRootDevice(new CMIOB_UPnPDevice() { EmbeddedDevices = new UPnPEmbeddedDeviceList() { Devices = new UPnPEmbeddedDevice[0] } }));

            // A router at the address its own devices sit on lists each device once.
            CMIOB_IPMac router = new CMIOB_IPMac() { IPAddress = "192.168.178.1", NodeTyp = IPMacType.Router };
            CMIOB_UPnPDevice device = new CMIOB_UPnPDevice() { IPAddress = "192.168.178.1", isSignaled = true };
            device.Visibility = Visibility.Detected;
            Assert.Single(helper.GetAssociatedUPnPs(router, new[] { device }));
        }
    }
}
