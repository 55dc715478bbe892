using System;
using System.Collections.Generic;
using CarrierServiceInterface;
using CMIOBHelper;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.Transferrate;
using Interfaces;
using NMRemoteCommand;
using Shared.Tests;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// J19 and the data of J7/J8: what the service sends through the callback contract reaches
    /// the program's cache and dispatcher and comes out of the adaptors the items read.
    /// </summary>
    public class ServiceTests
    {
        static CMIOB_IPMac Device(string mac, string ip)
        {
            return new CMIOB_IPMac() { MacHash = mac, IPAddress = ip, NBName = "pc-" + ip, isSignaled = true };
        }

        static CMIOB_Connection Connection(string key, bool checkedAccess, bool available)
        {
            return new CMIOB_Connection()
            {
                eConnectionTypeSNrOrBSSIDOrMACOrRuidHash = key, eConnectionType = ConnectionType.Router, WLANSSID = key,
                IsBestRoute = true, isSignaled = true, bHttpINetAccessChecked = checkedAccess, bHttpINetAvailable = available
            };
        }

        [Fact]
        public void ServiceListsAndSignalsReachTheCacheAndTheEvents()
        {
            Factory factory = new Factory();
            factory.Side.IPMacs = new[] { Device("m1", "10.0.0.2") };
            AsyncService service = Connected.Start(factory);

            Assert.Equal(1, factory.Control.Scans);
            Assert.Null(service.DoOnlyIfMInfraIS3IsInitialized(s => s.MInfraIS3Lists, null));
            Assert.Single(service.Lists.GetCMIOB_IPMacList());
            Assert.Single(service.Lists.GetCMIOB_IPMacList());
            Assert.Equal(1, factory.Side.IPMacListReads);

            List<CMIOB_IPMac> signaled = new List<CMIOB_IPMac>();
            service.ServiceEvents.InfoCMIOB_IPMac_Changed += (sender, e) => signaled.Add(e.Data);
            CMIOB_IPMac added = Device("m2", "10.0.0.3");
            factory.Side.Callback.InfoCMIOB_IPMac(SignalTyp.New, added);
            factory.Side.Callback.InfoCMIOB_IPMac(SignalTyp.Update, Device("m2", "10.0.0.4"));
            Assert.Equal(2, signaled.Count);
            Assert.Equal(new[] { "10.0.0.2", "10.0.0.4" }, Array.ConvertAll(service.Lists.GetCMIOB_IPMacList(), i => i.IPAddress));
            Assert.Equal(1, factory.Side.IPMacListReads);

            // A removed object makes the list read anew from the service.
            factory.Side.Callback.InfoCMIOB_IPMac(SignalTyp.Remove, added);
            Assert.Single(service.Lists.GetCMIOB_IPMacList());
            Assert.Equal(2, factory.Side.IPMacListReads);

            factory.Side.Callback.RequestAlive(new ServiceState());
            Assert.Equal(1, factory.Side.IsAliveCalls);

            service.Stop();
            Assert.Null(service.DoOnlyIfMInfraIS2IsInitialized(s => s.Lists, null));
        }

        [Fact]
        public void ClearingTheCacheSignalsEveryObjectAsRemoved()
        {
            Factory factory = new Factory();
            factory.Side.IPMacs = new[] { Device("m1", "10.0.0.2"), Device("m2", "10.0.0.3") };
            AsyncService service = Connected.Start(factory);
            service.Lists.GetCMIOB_IPMacList();
            int removed = 0;
            service.ServiceEvents.InfoCMIOB_IPMac_Changed += (sender, e) => removed++;
            service.Lists.ClearListsWithSignal();
            Assert.Equal(2, removed);
            service.Stop();
        }

        sealed class NM : INMInteraction
        {
            public NMProcessAvailability Availability;
            public NMProcessAvailability GetNMProcessAvailability() { return Availability; }
            public event EventHandler<NMProcessAvailabilityChangedArgs> NMProcessAvailabilityChecked;
            public bool StartBrowserWithDialing() { return false; }
            public bool TryToSwitchToKompaktAnsicht() { return false; }
            public bool TryToSwitchToMainWindow() { return false; }
            public bool PageChange(NMRemoteCommandPageID pageID) { return false; }
            public CommandDelegate StartNetzManager() { return null; }
        }

        [Fact]
        public void ConnectionStateFollowsTheBestRoute()
        {
            Factory factory = new Factory();
            factory.Side.Connections = new[] { Connection("box", true, true) };
            AsyncService service = Connected.Start(factory);
            CMIOBHelpers helper = new CMIOBHelpers(new Tracer(), service);
            ConnectionInformation info = new ConnectionInformation(service, helper, new Tracer());
            ConnectionInformationStateMachine states = new ConnectionInformationStateMachine(info, service, new NM() { Availability = NMProcessAvailability.NotInstalled });

            Assert.Equal(WANState.UP_FULL_INFO, info.GetWANState());
            Assert.True(info.IsConnected);
            Assert.Equal("box", info.GetDefaultRoute().ConnectionInfo.GetName());
            Assert.Equal(LocalAreaNetworkType.HOMEPLUG, info.GetDefaultRoute().ConnectionInfo.GetLocalAreaConnectionType());

            List<string> seen = new List<string>();
            info.SignalDown += delegate { seen.Add("down"); };
            info.SignalUp += (sender, e) => seen.Add("up " + e.NewConnection);
            states.StateOfflineNMUnavailable += delegate { seen.Add("offline, no NM"); };

            // The service finds no internet access over it any more.
            factory.Side.Callback.InfoCMIOB_Connection(SignalTyp.Update, Connection("box", true, false));
            Assert.Equal(ReducedWanState.Offline, info.GetReducedWANState());
            Assert.Null(info.GetDefaultRoute().ConnectionInfo);

            // The best route moves to another connection, access not yet checked.
            CMIOB_Connection old = Connection("box", true, false);
            old.IsBestRoute = false;
            factory.Side.Callback.InfoCMIOB_Connection(SignalTyp.Update, old);
            factory.Side.Callback.InfoCMIOB_Connection(SignalTyp.New, Connection("wlan", false, false));
            Assert.Equal(WANState.UP, info.GetWANState());
            Assert.Equal(new[] { "offline, no NM", "down", "up True" }, seen);
            service.Stop();
        }

        [Fact]
        public void AWiFiConnectionInInfrastructureModeIsReadFromTheServicesList()
        {
            // DOT11_BSS_TYPE infrastructure, as the service sends it (by name) in its connection list
            CMIOB_Connection wlan = Connection("wlan", true, true);
            wlan.WLANInfrastructureMode = (Fendavel.MSystemHlp.WLAN.Dot11BssType)1;
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(CMIOB_Connection[]));
            var stream = new System.IO.MemoryStream();
            serializer.WriteObject(stream, new[] { wlan });
            Assert.Contains(">Infrastructure<", System.Text.Encoding.UTF8.GetString(stream.ToArray()));

            stream.Position = 0;
            CMIOB_Connection read = Assert.Single((CMIOB_Connection[])serializer.ReadObject(stream));
            Assert.Equal(wlan.WLANInfrastructureMode, read.WLANInfrastructureMode);
        }

        [Fact]
        public void WithoutTheServiceNothingIsDoneAndTheStateSaysSo()
        {
            AsyncService service = new AsyncService(new NoIS2(), new NoIS3(), new Tracer());
            ConnectionInformation info = new ConnectionInformation(service, new CMIOBHelpers(new Tracer(), service), new Tracer());
            ConnectionInformationStateMachine states = new ConnectionInformationStateMachine(info, service, new NM());
            System.Threading.ManualResetEvent unavailable = new System.Threading.ManualResetEvent(false);
            states.StateServiceUnavailable += delegate { unavailable.Set(); };
            service.StartAsync();
            Assert.True(unavailable.WaitOne(5000));

            bool called = false;
            service.DoOnlyIfMInfraIS2IsInitialized(s => { called = true; });
            Assert.False(called);
            Assert.Equal(-1, service.DoOnlyIfMInfraIS2IsInitialized(s => 1, -1));
            Assert.Equal(ReducedWanState.Unknown, info.GetReducedWANState());
            Assert.Null(info.GetDefaultRoute().ConnectionInfo);
            service.Stop();
        }

        [Fact]
        public void TransferRatesReachHandlersNormalizedAndAreCached()
        {
            ConnectionInformation noConnection = new ConnectionInformation(new AsyncService(new Factory(), new NoIS3(), new Tracer()), new CMIOBHelpers(new Tracer(), null), new Tracer());
            RegisterForTransferRate rates = new RegisterForTransferRate(noConnection, new Tracer());
            List<string> got = new List<string>();
            BwInfoHandler handler = (up, down) => got.Add(up + "/" + down);
            rates.RegisterWithSource(handler, new Tracer(), v => v / 1000, v => v / 1000, e => got.Add("error"), "test");

            rates.PokeWithRate(8000, 2000);
            rates.Poke(100000, 50000);
            Assert.Equal(new[] { "2/8" }, got);
            Assert.Single(rates.GetCachedRates());
            Assert.Equal(8000, rates.GetCachedRates()[0].Down);

            Assert.True(rates.UnregisterFromSource(handler));
            Assert.False(rates.UnregisterFromSource(handler));
            rates.PokeWithRate(1, 1);
            Assert.Single(got);
            rates.ClearCache();
            Assert.Empty(rates.GetCachedRates());
            rates.Dispose();
        }
    }
}
