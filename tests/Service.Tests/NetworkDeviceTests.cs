using System;
using System.Collections.Generic;
using CMIOBHelper;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.MSystemHlp.Container;
using Interfaces;
using Shared.Tests;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// J8 data: the service's IP/MAC entries, routers and UPnP devices come out of the IP/MAC
    /// adaptor as the devices, routers, gateway devices and shares the network items show.
    /// </summary>
    public class NetworkDeviceTests
    {
        static CMIOB_IPMac Entry(string mac, string ip)
        {
            CMIOB_IPMac entry = new CMIOB_IPMac() { MacHash = mac, MacAddress = MACAddress.Parse(mac), IPAddress = ip, NBName = "pc-" + ip, isSignaled = true };
            entry.Adapter_RefList.adapters = new Adapter_Ref[0];
            return entry;
        }

        [Fact]
        public void EntriesBecomeDevicesRoutersGatewaysAndShares()
        {
            Factory factory = new Factory();
            CMIOB_IPMac pc = Entry("001122334401", "10.0.0.2");
            pc.Visibility = Visibility.Detected;
            pc.NBShareList = new NBShareList() { SharesEx = new[] { new NBShare() { Name = "music", IsSeen = true }, new NBShare() { Name = "old", IsSeen = false } } };
            CMIOB_IPMac router = Entry("001122334402", "10.0.0.1");
            CMIOB_IPMac igd = Entry("001122334403", "10.0.0.254");
            igd.UPnP_RefList = new UPnP_RefList();
            igd.UPnP_RefList.Add(new UPnP_Ref("uuid:igd") { Device = UPnPDetectType.InternetGatewayDevice, FriendlyName = "gateway" });
            factory.Side.IPMacs = new[] { pc, router, igd };
            factory.Side.Routers = new[] { new CMIOB_TR64Router() { MacAddressRtr = MACAddress.Parse("001122334402") } };
            AsyncService service = Connected.Start(factory);
            CMIOBHelpers helper = new CMIOBHelpers(new Tracer(), service);
            ConnectionInformation info = new ConnectionInformation(service, helper, new Tracer());
            IPMacAdaptor adaptor = new IPMacAdaptor(service, helper, new Utilities.Utilities(new Tracer(), null), info, new Tracer());

            List<NWDData> devices = adaptor.GetNWDData();
            Assert.Equal(new[] { "pc-10.0.0.2" }, devices.ConvertAll(d => d.Name.Value));
            Assert.Equal(ItemDetectionState.Detected, devices[0].DetectionState.Value);
            Assert.Equal(router.ID, Assert.Single(adaptor.GetRouterNWDData()).ID.Value);
            Assert.Equal(igd.ID, Assert.Single(adaptor.GetIGDNWDData()).ID.Value);
            Assert.Equal(new[] { "music" }, adaptor.GetShareData().ConvertAll(s => s.Name));

            int changes = 0;
            adaptor.Data_Changed += delegate { changes++; };
            factory.Side.Callback.InfoCMIOB_IPMac(SignalTyp.New, Entry("001122334404", "10.0.0.5"));
            Assert.Equal(1, changes);
            Assert.Equal(2, adaptor.GetNWDData().Count);
            service.Stop();
        }

        [Fact]
        public void ADslRouterWithoutRatesShowsTheLimitedBuffersOverlay()
        {
            Factory factory = new Factory();
            CMIOB_IPMac router = Entry("001122334402", "10.0.0.1");
            router.Visibility = Visibility.Detected;
            // an adapter entry the service left empty, beside the one that saw the router
            router.Adapter_RefList.adapters = new[] { null, new Adapter_Ref("adapter", DateTime.Now, Visibility.Detected, "001122334402", true, "001122334499", "10.0.0.2", "255.255.255.0") };
            factory.Side.IPMacs = new[] { router };
            factory.Side.Routers = new[] { new CMIOB_TR64Router() { MacAddressRtr = MACAddress.Parse("001122334402"), Visibility = Visibility.Detected, WANAccessMode = "ADSL" } };
            factory.Side.Connections = new[] { new CMIOB_Connection() { IsBestRoute = true } };
            AsyncService service = Connected.Start(factory);
            CMIOBHelpers helper = new CMIOBHelpers(new Tracer(), service);
            IPMacAdaptor adaptor = new IPMacAdaptor(service, helper, new Utilities.Utilities(new Tracer(), null), new ConnectionInformation(service, helper, new Tracer()), new Tracer());

            RouterNWDData data = Assert.Single(adaptor.GetRouterNWDData());
            Assert.StartsWith("Ihr DSL-Anschluss kann neue Informationen", data.OverlayText.Value);
            service.Stop();
        }

        [Fact]
        public void GatewayRatesFromMInfraIS3ReachTheRouterChart()
        {
            Factory factory = new Factory();
            CMIOB_IPMac igd = Entry("001122334403", "10.0.0.254");
            igd.UPnP_RefList.Add(new UPnP_Ref("uuid:igd") { Device = UPnPDetectType.InternetGatewayDevice, FriendlyName = "gateway" });
            factory.Side.IPMacs = new[] { igd };
            IS3 is3 = new IS3();
            is3.IGDs = new[] { new MInfraIS3IF.Info.MIO_UPnPRtr() { UDN = "uuid:igd", Visibility = true, ExternalIPAddress = "203.0.113.7" } };
            AsyncService service = Connected.Start(factory, is3);
            CMIOBHelpers helper = new CMIOBHelpers(new Tracer(), service);
            IPMacAdaptor adaptor = new IPMacAdaptor(service, helper, new Utilities.Utilities(new Tracer(), null), new ConnectionInformation(service, helper, new Tracer()), new Tracer());

            Assert.Equal("203.0.113.7", Assert.Single(adaptor.GetIGDNWDData()).ExternalIPAddress.Value);

            List<string> rates = new List<string>();
            adaptor.RegisterForRouterTransferrate((up, down) => rates.Add(up + "/" + down), igd.ID);
            ((MInfraIS3IF.IClientInfoCallback)is3.Dispatcher).UPnPRtrReceived(new MInfraIS3IF.Info.MIO_UPnPRtr() { UDN = "uuid:igd", ByteSendRate = 100, ByteReceiveRate = 900 });
            ((MInfraIS3IF.IClientInfoCallback)is3.Dispatcher).UPnPRtrReceived(new MInfraIS3IF.Info.MIO_UPnPRtr() { UDN = "uuid:other", ByteSendRate = 1, ByteReceiveRate = 1 });
            Assert.Equal(new[] { "100/900" }, rates);
            Assert.Equal(900, Assert.Single(adaptor.GetCachedRouterTransferRateEntries(igd.ID)).Down);
            service.Stop();
        }
    }
}
