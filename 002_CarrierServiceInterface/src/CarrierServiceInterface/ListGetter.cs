using System;
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;

namespace CarrierServiceInterface
{
    /// <summary>
    /// Reads the object lists from the service, on every call; it holds no lists itself.
    /// </summary>
    public sealed class ListGetter : CompareIdentifier, IGetCMIOBLists
    {
        private IClientInfo m_info;

        private ListGetter(Guid g, IClientInfo info)
            : base(g)
        {
            ParameterTester.TestObjectArgumentsOnNull(info);
            m_info = info;
        }

        public static ListGetter CreateListGetter(Guid clientId, IClientInfo info)
        {
            return new ListGetter(clientId, info);
        }

        /// <summary>
        /// Answers the service's alive request for this client.
        /// </summary>
        internal void IsAlive()
        {
            m_info.IsAlive(this.guid);
        }

        public CMIOB_Adapter[] GetCMIOB_AdapterList()
        {
            return m_info.GetCMIOB_AdapterList();
        }

        public CMIOB_IPMac[] GetCMIOB_IPMacList()
        {
            return m_info.GetCMIOB_IPMacList();
        }

        public CMIOB_ComputerExtended[] GetCMIOB_ComputerExtendedList()
        {
            return m_info.GetCMIOB_ComputerExtendedList();
        }

        public CMIOB_Connection[] GetCMIOB_ConnectionList()
        {
            return m_info.GetCMIOB_ConnectionList();
        }

        public CMIOB_TR64Router[] GetCMIOB_TR64RouterList()
        {
            return m_info.GetCMIOB_TR64RouterList();
        }

        public CMIOB_RASEntry[] GetCMIOB_RASEntryList()
        {
            return m_info.GetCMIOB_RASEntryList();
        }

        public CMIOB_WLanBssid[] GetCMIOB_WLanBssidList()
        {
            return m_info.GetCMIOB_WLanBssidList();
        }

        public CMIOB_WLanProfile[] GetCMIOB_WLanProfileList()
        {
            return m_info.GetCMIOB_WLanProfileList();
        }

        public CMIOB_UPnPDevice[] GetCMIOB_UPnPDeviceList()
        {
            return m_info.GetCMIOB_UPnPDeviceList();
        }

        public CMIOB_MedienCenter[] GetCMIOB_MedienCenterList()
        {
            return m_info.GetCMIOB_MedienCenterList();
        }

        /// <summary>
        /// Holds no lists, so there is nothing to clear or refresh.
        /// </summary>
        public void ClearListsWithSignal()
        {
        }

        public void RefreshCache()
        {
        }
    }
}
