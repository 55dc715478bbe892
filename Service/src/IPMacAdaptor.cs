using System;
using System.Collections.Generic;
using CarrierServiceInterface;
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2.Info;
using Interfaces;
using MInfraIS3IF.Info;
using ValmeRen.MInfraIS3IFProxy;

namespace Service
{
    /// <summary>
    /// Turns the service's lists into the data of the network items: each IP/MAC entry becomes a
    /// router (it has a TR-064 router), an internet gateway device (it has an IGD UPnP reference)
    /// or a plain network device; the shares come from the entries' share lists. The transfer
    /// rates the MInfraIS3 service sends for an IGD are passed to the handlers registered for the
    /// entry and kept for late charts.
    /// </summary>
    public sealed class IPMacAdaptor : IIPMacAdaptor
    {
        /// <summary>
        /// Number of transfer rates kept per router.
        /// </summary>
        private const int MaxCachedRates = 200;

        private readonly object m_lock = new object();
        private IAsyncService m_service;
        private ICMIOBHelper m_helper;
        private IUtilities m_utils;
        private IConnectionInformation m_connInfo;
        private ITrace m_tracer;
        private Dictionary<Guid, List<BwInfoHandler>> m_rateHandlers = new Dictionary<Guid, List<BwInfoHandler>>();
        private Dictionary<Guid, List<TransferRate>> m_rates = new Dictionary<Guid, List<TransferRate>>();

        public event EventHandler Data_Changed;
        public event EventHandler SourceResetted;

        public IPMacAdaptor(IAsyncService service, ICMIOBHelper helper, IUtilities utils, IConnectionInformation connInfo, ITraceFactory tFactory)
        {
            ParameterTester.TestObjectArgumentsOnNull(service, helper, utils, connInfo, tFactory);
            m_service = service;
            m_helper = helper;
            m_utils = utils;
            m_connInfo = connInfo;
            m_tracer = tFactory.GetDebugTracer();
            m_service.RegisterOrCallInitializationHandler(MInfraIS2StateChanged);
            m_service.RegisterOrCallInitializationHandlerForMInfraIS3(MInfraIS3StateChanged);
        }

        private void MInfraIS2StateChanged(ServiceConnectionState state)
        {
            if (state != ServiceConnectionState.Initialized)
            {
                return;
            }
            IServiceEvents events = m_service.ServiceEvents;
            events.InfoCMIOB_IPMac_Changed += (sender, e) => RaiseDataChanged();
            events.InfoCMIOB_TR64Router_Changed += (sender, e) => RaiseDataChanged();
            events.InfoCMIOB_UPnPDevice_Changed += (sender, e) => RaiseDataChanged();
            events.InfoCMIOB_ComputerExtended_Changed += (sender, e) => RaiseDataChanged();
            events.InfoCMIOB_Connection_Changed += (sender, e) => RaiseDataChanged();
            RaiseDataChanged();
        }

        private void MInfraIS3StateChanged(ServiceConnectionState state)
        {
            if (state != ServiceConnectionState.Initialized)
            {
                return;
            }
            lock (m_lock)
            {
                m_rates.Clear();
            }
            m_service.MInfraIS3Events.UPnPRtrReceived_Changed += UPnPRtrReceived;
            EventHandler handler = SourceResetted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            RaiseDataChanged();
        }

        private void RaiseDataChanged()
        {
            EventHandler handler = Data_Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// An IGD's rates go to every entry whose UPnP references hold the IGD.
        /// </summary>
        private void UPnPRtrReceived(object sender, MISCBCustomEventArgs<MIO_UPnPRtr> e)
        {
            MIO_UPnPRtr igd = e.Data;
            if (igd == null)
            {
                return;
            }
            RaiseDataChanged();
            CMIOB_IPMac[] ipmacs = m_service.DoOnlyIfMInfraIS2IsInitialized(s => s.Lists.GetCMIOB_IPMacList(), null);
            if (ipmacs == null)
            {
                return;
            }
            foreach (CMIOB_IPMac ipmac in ipmacs)
            {
                if (ipmac.UPnP_RefList != null && ipmac.UPnP_RefList.Find(igd.UDN) != null)
                {
                    NewRate(ipmac.ID, new TransferRate(igd.ByteSendRate, igd.ByteReceiveRate));
                }
            }
        }

        private void NewRate(Guid routerID, TransferRate rate)
        {
            BwInfoHandler[] handlers;
            lock (m_lock)
            {
                List<TransferRate> rates;
                if (!m_rates.TryGetValue(routerID, out rates))
                {
                    rates = new List<TransferRate>();
                    m_rates.Add(routerID, rates);
                }
                rates.Add(rate);
                if (rates.Count > MaxCachedRates)
                {
                    rates.RemoveAt(0);
                }
                List<BwInfoHandler> registered;
                handlers = m_rateHandlers.TryGetValue(routerID, out registered) ? registered.ToArray() : new BwInfoHandler[0];
            }
            foreach (BwInfoHandler handler in handlers)
            {
                handler(rate.Up, rate.Down);
            }
        }

        /// <summary>
        /// The lists the data are built from, read once per call.
        /// </summary>
        private sealed class Snapshot
        {
            public CMIOB_IPMac[] IPMacs;
            public CMIOB_TR64Router[] Routers;
            public CMIOB_UPnPDevice[] UPnPs;
            public MIO_UPnPRtr[] IGDInfos;
            public CMIOB_Connection BestRoute;
            public WANState WANState;
        }

        private Snapshot TakeSnapshot()
        {
            Snapshot snap = m_service.DoOnlyIfMInfraIS2IsInitialized(s => new Snapshot
            {
                IPMacs = s.Lists.GetCMIOB_IPMacList(),
                Routers = s.Lists.GetCMIOB_TR64RouterList(),
                UPnPs = s.Lists.GetCMIOB_UPnPDeviceList(),
                BestRoute = m_helper.GetBestRouteConnection(s.Lists.GetCMIOB_ConnectionList())
            }, null);
            if (snap == null || snap.IPMacs == null)
            {
                return null;
            }
            snap.IGDInfos = m_service.DoOnlyIfMInfraIS3IsInitialized(s => s.MInfraIS3Lists.GetMIO_UPnPRtrList(), null);
            snap.WANState = m_connInfo.GetWANState();
            return snap;
        }

        private static bool IsNetworkGateway(CMIOB_IPMac ipmac)
        {
            return !string.IsNullOrEmpty(ipmac.IPAddress) && string.Equals(ipmac.IPAddress, ipmac.DefaultIPGatewayIPv4);
        }

        private static ImagesEnum ImageFor(CMIOB_IPMac ipmac)
        {
            switch (ipmac.NodeTyp)
            {
                case IPMacType.LocalMachine_LocalHost:
                    return ImagesEnum.i12a_eigener_Computer;
                case IPMacType.HomePlug:
                    return ImagesEnum.i301_PowerLAN;
                case IPMacType.Router:
                case IPMacType.TR064Router:
                    return ImagesEnum.i14_ModemRouter;
                default:
                    return ImagesEnum.i12_Computer;
            }
        }

        private List<CMIOB_UPnPDevice> UPnPsOf(CMIOB_IPMac ipmac, Snapshot snap)
        {
            return m_helper.GetAssociatedUPnPs(ipmac, snap.UPnPs) ?? new List<CMIOB_UPnPDevice>();
        }

        /// <summary>
        /// The helper's Visible is the Detected that the device data shows; InVisible and Removed
        /// show as not detected.
        /// </summary>
        private ItemDetectionState DetectionStateOf(CMIOB_IPMac ipmac)
        {
            return m_helper.DetermineDetectionState(ipmac) == ItemDetectionState.Visible ? ItemDetectionState.Detected : ItemDetectionState.NotDetected;
        }

        private CMIOB_TR64Router RouterOf(CMIOB_IPMac ipmac, Snapshot snap)
        {
            return ipmac.MacAddress != null ? m_helper.GetAssociatedRouter(ipmac, snap.Routers) : null;
        }

        #region IIPMacAdaptor
        /// <summary>
        /// The plain network devices: entries that are neither a router nor an IGD.
        /// </summary>
        public List<NWDData> GetNWDData()
        {
            List<NWDData> result = new List<NWDData>();
            Snapshot snap = TakeSnapshot();
            if (snap == null)
            {
                return result;
            }
            foreach (CMIOB_IPMac ipmac in snap.IPMacs)
            {
                if (RouterOf(ipmac, snap) != null || m_helper.GetUPnPIGDRef(ipmac.UPnP_RefList) != null)
                {
                    continue;
                }
                result.Add(new NWDData(m_helper.UserDataIsSet(ipmac), IsNetworkGateway(ipmac), DetectionStateOf(ipmac),
                    ipmac, UPnPsOf(ipmac, snap), ImageFor(ipmac), m_helper, snap.BestRoute, snap.WANState));
            }
            return result;
        }

        public NWDData GetNWDData(Guid id)
        {
            return GetNWDData().Find(data => data.ID.Value == id);
        }

        public List<RouterNWDData> GetRouterNWDData()
        {
            List<RouterNWDData> result = new List<RouterNWDData>();
            Snapshot snap = TakeSnapshot();
            if (snap == null)
            {
                return result;
            }
            foreach (CMIOB_IPMac ipmac in snap.IPMacs)
            {
                CMIOB_TR64Router router = RouterOf(ipmac, snap);
                if (router == null)
                {
                    continue;
                }
                result.Add(new RouterNWDData(m_helper.UserDataIsSet(ipmac), IsNetworkGateway(ipmac), DetectionStateOf(ipmac),
                    ipmac, router, snap.BestRoute, UPnPsOf(ipmac, snap), m_utils, m_helper, snap.WANState));
            }
            return result;
        }

        public List<IGDNWDData> GetIGDNWDData()
        {
            List<IGDNWDData> result = new List<IGDNWDData>();
            Snapshot snap = TakeSnapshot();
            if (snap == null)
            {
                return result;
            }
            foreach (CMIOB_IPMac ipmac in snap.IPMacs)
            {
                UPnP_Ref igdRef = m_helper.GetUPnPIGDRef(ipmac.UPnP_RefList);
                if (igdRef == null || RouterOf(ipmac, snap) != null)
                {
                    continue;
                }
                result.Add(new IGDNWDData(m_helper.UserDataIsSet(ipmac), IsNetworkGateway(ipmac), DetectionStateOf(ipmac),
                    ipmac, igdRef, m_helper.GetAssociatedIGDInfo(ipmac, snap.IGDInfos), m_helper.GetAssociatedUPnP(igdRef, snap.UPnPs),
                    UPnPsOf(ipmac, snap), snap.BestRoute, m_utils, m_helper, snap.WANState));
            }
            return result;
        }

        /// <summary>
        /// The shares of every entry (a router entry holds the local machine's shares).
        /// </summary>
        public List<ShareData> GetShareData()
        {
            List<ShareData> result = new List<ShareData>();
            Snapshot snap = TakeSnapshot();
            if (snap == null)
            {
                return result;
            }
            foreach (CMIOB_IPMac ipmac in snap.IPMacs)
            {
                result.AddRange(m_helper.GetShareFrom(ipmac, m_utils));
            }
            return result;
        }

        public void RegisterForRouterTransferrate(BwInfoHandler handler, Guid routerID)
        {
            lock (m_lock)
            {
                List<BwInfoHandler> handlers;
                if (!m_rateHandlers.TryGetValue(routerID, out handlers))
                {
                    handlers = new List<BwInfoHandler>();
                    m_rateHandlers.Add(routerID, handlers);
                }
                handlers.Add(handler);
            }
        }

        public void Unregister(Guid routerID, BwInfoHandler handler)
        {
            lock (m_lock)
            {
                List<BwInfoHandler> handlers;
                if (m_rateHandlers.TryGetValue(routerID, out handlers))
                {
                    handlers.Remove(handler);
                }
            }
        }

        public List<TransferRate> GetCachedRouterTransferRateEntries(Guid routerID)
        {
            lock (m_lock)
            {
                List<TransferRate> rates;
                return m_rates.TryGetValue(routerID, out rates) ? new List<TransferRate>(rates) : new List<TransferRate>();
            }
        }
        #endregion
    }
}
