using System;
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.SELROLIA.Firmware;
using CMIOBCacheCapsule;

namespace CarrierServiceInterface
{
    /// <summary>
    /// Keeps the service's object lists: a list is read through the getter the first time it is
    /// asked for, then kept up to date from the service's signals, which are passed on to the
    /// callback after the list is updated. A removed object makes its list read anew.
    /// </summary>
    public sealed class CMIOBCache : CompareIdentifier, IClientInfoCallback, IGetCMIOBLists
    {
        private IClientInfoCallback m_callback;
        private ListGetter m_getter;
        private CacheList<CMIOB_Adapter> m_Adapter = new CacheList<CMIOB_Adapter>();
        private CacheList<CMIOB_IPMac> m_IPMac = new CacheList<CMIOB_IPMac>();
        private CacheList<CMIOB_ComputerExtended> m_ComputerExtended = new CacheList<CMIOB_ComputerExtended>();
        private CacheList<CMIOB_Connection> m_Connection = new CacheList<CMIOB_Connection>();
        private CacheList<CMIOB_TR64Router> m_TR64Router = new CacheList<CMIOB_TR64Router>();
        private CacheList<CMIOB_RASEntry> m_RASEntry = new CacheList<CMIOB_RASEntry>();
        private CacheList<CMIOB_WLanBssid> m_WLanBssid = new CacheList<CMIOB_WLanBssid>();
        private CacheList<CMIOB_WLanProfile> m_WLanProfile = new CacheList<CMIOB_WLanProfile>();
        private CacheList<CMIOB_UPnPDevice> m_UPnPDevice = new CacheList<CMIOB_UPnPDevice>();
        private CacheList<CMIOB_MedienCenter> m_MedienCenter = new CacheList<CMIOB_MedienCenter>();

        private CMIOBCache(Guid g, IClientInfoCallback callback)
            : base(g)
        {
            ParameterTester.TestObjectArgumentsOnNull(callback);
            m_callback = callback;
        }

        public static CMIOBCache CreateCMIOBCache(Guid clientId, IClientInfoCallback callback)
        {
            return new CMIOBCache(clientId, callback);
        }

        public void SetGetter(ListGetter getter)
        {
            m_getter = getter;
        }

        private static void Update<C>(CacheList<C> list, SignalTyp typ, C item) where C : CMIOB_BaseOb, IDBHelper<C>, new()
        {
            if (typ == SignalTyp.Remove)
            {
                list.Reset();
            }
            else if (item != null)
            {
                list.AddOrReplace(item);
            }
        }

        private C[] Read<C>(CacheList<C> list, Func<ListGetter, C[]> get) where C : CMIOB_BaseOb, IDBHelper<C>, new()
        {
            ListGetter getter = m_getter;
            if (!list.GotList && getter != null)
            {
                list.AddOrReplace(get(getter));
            }
            return list.ToArray();
        }

        private static void Clear<C>(CacheList<C> list, Action<C> signal) where C : CMIOB_BaseOb, IDBHelper<C>, new()
        {
            C[] items = list.ToArray();
            list.Reset();
            foreach (C item in items)
            {
                signal(item);
            }
        }

        private void Refresh<C>(CacheList<C> list, Func<ListGetter, C[]> get) where C : CMIOB_BaseOb, IDBHelper<C>, new()
        {
            list.Reset();
            Read(list, get);
        }

        #region IGetCMIOBLists
        public CMIOB_Adapter[] GetCMIOB_AdapterList()
        {
            return Read(m_Adapter, getter => getter.GetCMIOB_AdapterList());
        }

        public CMIOB_IPMac[] GetCMIOB_IPMacList()
        {
            return Read(m_IPMac, getter => getter.GetCMIOB_IPMacList());
        }

        public CMIOB_ComputerExtended[] GetCMIOB_ComputerExtendedList()
        {
            return Read(m_ComputerExtended, getter => getter.GetCMIOB_ComputerExtendedList());
        }

        public CMIOB_Connection[] GetCMIOB_ConnectionList()
        {
            return Read(m_Connection, getter => getter.GetCMIOB_ConnectionList());
        }

        public CMIOB_TR64Router[] GetCMIOB_TR64RouterList()
        {
            return Read(m_TR64Router, getter => getter.GetCMIOB_TR64RouterList());
        }

        public CMIOB_RASEntry[] GetCMIOB_RASEntryList()
        {
            return Read(m_RASEntry, getter => getter.GetCMIOB_RASEntryList());
        }

        public CMIOB_WLanBssid[] GetCMIOB_WLanBssidList()
        {
            return Read(m_WLanBssid, getter => getter.GetCMIOB_WLanBssidList());
        }

        public CMIOB_WLanProfile[] GetCMIOB_WLanProfileList()
        {
            return Read(m_WLanProfile, getter => getter.GetCMIOB_WLanProfileList());
        }

        public CMIOB_UPnPDevice[] GetCMIOB_UPnPDeviceList()
        {
            return Read(m_UPnPDevice, getter => getter.GetCMIOB_UPnPDeviceList());
        }

        public CMIOB_MedienCenter[] GetCMIOB_MedienCenterList()
        {
            return Read(m_MedienCenter, getter => getter.GetCMIOB_MedienCenterList());
        }

        /// <summary>
        /// Empties every list and signals each object it held as removed.
        /// </summary>
        public void ClearListsWithSignal()
        {
            Clear(m_Adapter, item => m_callback.InfoCMIOB_Adapter(SignalTyp.Remove, item));
            Clear(m_IPMac, item => m_callback.InfoCMIOB_IPMac(SignalTyp.Remove, item));
            Clear(m_ComputerExtended, item => m_callback.InfoCMIOB_ComputerExtended(SignalTyp.Remove, item));
            Clear(m_Connection, item => m_callback.InfoCMIOB_Connection(SignalTyp.Remove, item));
            Clear(m_TR64Router, item => m_callback.InfoCMIOB_TR64Router(SignalTyp.Remove, item));
            Clear(m_RASEntry, item => m_callback.InfoCMIOB_RASEntry(SignalTyp.Remove, item));
            Clear(m_WLanBssid, item => m_callback.InfoCMIOB_WLanBssid(SignalTyp.Remove, item));
            Clear(m_WLanProfile, item => m_callback.InfoCMIOB_WLanProfile(SignalTyp.Remove, item));
            Clear(m_UPnPDevice, item => m_callback.InfoCMIOB_UPnPDevice(SignalTyp.Remove, item));
            Clear(m_MedienCenter, item => m_callback.InfoCMIOB_MedienCenter(SignalTyp.Remove, item));
        }

        /// <summary>
        /// Reads every list anew from the service.
        /// </summary>
        public void RefreshCache()
        {
            Refresh(m_Adapter, getter => getter.GetCMIOB_AdapterList());
            Refresh(m_IPMac, getter => getter.GetCMIOB_IPMacList());
            Refresh(m_ComputerExtended, getter => getter.GetCMIOB_ComputerExtendedList());
            Refresh(m_Connection, getter => getter.GetCMIOB_ConnectionList());
            Refresh(m_TR64Router, getter => getter.GetCMIOB_TR64RouterList());
            Refresh(m_RASEntry, getter => getter.GetCMIOB_RASEntryList());
            Refresh(m_WLanBssid, getter => getter.GetCMIOB_WLanBssidList());
            Refresh(m_WLanProfile, getter => getter.GetCMIOB_WLanProfileList());
            Refresh(m_UPnPDevice, getter => getter.GetCMIOB_UPnPDeviceList());
            Refresh(m_MedienCenter, getter => getter.GetCMIOB_MedienCenterList());
        }
        #endregion

        #region IClientInfoCallback
        public void InfoCMIOB_Adapter(SignalTyp typ, CMIOB_Adapter cMIOB_Adapter)
        {
            Update(m_Adapter, typ, cMIOB_Adapter);
            m_callback.InfoCMIOB_Adapter(typ, cMIOB_Adapter);
        }

        public void InfoCMIOB_IPMac(SignalTyp typ, CMIOB_IPMac cMIOB_IPMac)
        {
            Update(m_IPMac, typ, cMIOB_IPMac);
            m_callback.InfoCMIOB_IPMac(typ, cMIOB_IPMac);
        }

        public void InfoCMIOB_ComputerExtended(SignalTyp typ, CMIOB_ComputerExtended cMIOB_ComputerExtended)
        {
            Update(m_ComputerExtended, typ, cMIOB_ComputerExtended);
            m_callback.InfoCMIOB_ComputerExtended(typ, cMIOB_ComputerExtended);
        }

        public void InfoCMIOB_Connection(SignalTyp typ, CMIOB_Connection cMIOB_Connection)
        {
            Update(m_Connection, typ, cMIOB_Connection);
            m_callback.InfoCMIOB_Connection(typ, cMIOB_Connection);
        }

        public void InfoCMIOB_TR64Router(SignalTyp typ, CMIOB_TR64Router cMIOB_TR64Router)
        {
            Update(m_TR64Router, typ, cMIOB_TR64Router);
            m_callback.InfoCMIOB_TR64Router(typ, cMIOB_TR64Router);
        }

        public void InfoCMIOB_RASEntry(SignalTyp typ, CMIOB_RASEntry cMIOB_RASEntry)
        {
            Update(m_RASEntry, typ, cMIOB_RASEntry);
            m_callback.InfoCMIOB_RASEntry(typ, cMIOB_RASEntry);
        }

        public void InfoCMIOB_WLanBssid(SignalTyp typ, CMIOB_WLanBssid cMIOB_WLanBssid)
        {
            Update(m_WLanBssid, typ, cMIOB_WLanBssid);
            m_callback.InfoCMIOB_WLanBssid(typ, cMIOB_WLanBssid);
        }

        public void InfoCMIOB_WLanProfile(SignalTyp typ, CMIOB_WLanProfile cMIOB_WLanProfile)
        {
            Update(m_WLanProfile, typ, cMIOB_WLanProfile);
            m_callback.InfoCMIOB_WLanProfile(typ, cMIOB_WLanProfile);
        }

        public void InfoCMIOB_UPnPDevice(SignalTyp typ, CMIOB_UPnPDevice cMIOB_UPnPDevice)
        {
            Update(m_UPnPDevice, typ, cMIOB_UPnPDevice);
            m_callback.InfoCMIOB_UPnPDevice(typ, cMIOB_UPnPDevice);
        }

        public void InfoCMIOB_MedienCenter(SignalTyp typ, CMIOB_MedienCenter cMIOB_MedienCenter)
        {
            Update(m_MedienCenter, typ, cMIOB_MedienCenter);
            m_callback.InfoCMIOB_MedienCenter(typ, cMIOB_MedienCenter);
        }

        /// <summary>
        /// Answers the service that this client is alive, then passes the state on.
        /// </summary>
        public void RequestAlive(ServiceState serviceState)
        {
            ListGetter getter = m_getter;
            if (getter != null)
            {
                getter.IsAlive();
            }
            m_callback.RequestAlive(serviceState);
        }

        public void InfoServiceState(SignalTyp typ, ServiceState serviceState)
        {
            m_callback.InfoServiceState(typ, serviceState);
        }

        public void ClientCommand(Guid guid, ClientCommand cmd, string param1, string param2)
        {
            m_callback.ClientCommand(guid, cmd, param1, param2);
        }

        public void LEASpeedportFWUpgrade(HomeplugUpgradeProgress progress, SystemErrorCodes ec, LEAUpgradeResult res, MACAddress mac)
        {
            m_callback.LEASpeedportFWUpgrade(progress, ec, res, mac);
        }
        #endregion
    }
}
