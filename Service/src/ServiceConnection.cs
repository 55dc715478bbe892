using System;
using System.Net.NetworkInformation;
using Fendavel.MInfraIS2.Info;
using Fendavel.Transferrate;
using Interfaces;

namespace Service
{
    /// <summary>
    /// A connection the service reports (CMIOB_Connection) as the items read it: its types, name,
    /// key and WAN address, and the byte counters of the adapter it runs over.
    /// </summary>
    public sealed class ServiceConnection : IConnection
    {
        private CMIOB_Connection m_connection;
        private ICMIOBHelper m_helper;
        private DateTime m_startTime;

        public ServiceConnection(CMIOB_Connection connection, ICMIOBHelper helper, DateTime startTime)
        {
            m_connection = connection;
            m_helper = helper;
            m_startTime = startTime;
        }

        /// <summary>
        /// The counters of the network interface with the connection's adapter GUID; null when
        /// the machine has no such interface.
        /// </summary>
        public IGetBandwidthStatistics GetNetworkInterfaceStatistics()
        {
            string id = m_connection.AdapterGUID.ToString("B");
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (string.Equals(nic.Id, id, StringComparison.OrdinalIgnoreCase))
                {
                    return new InterfaceStatistics(nic);
                }
            }
            return null;
        }

        public WideAreaNetworkType GetWideAreaConnectionType()
        {
            try
            {
                return m_helper.DetermineWideType(m_connection);
            }
            catch (Exception)
            {
                return WideAreaNetworkType.Undefined;
            }
        }

        public LocalAreaNetworkType GetLocalAreaConnectionType()
        {
            try
            {
                return m_helper.DetermineLocalType(m_connection);
            }
            catch (Exception)
            {
                return LocalAreaNetworkType.Undefined;
            }
        }

        public string GetConnectionKey()
        {
            return m_connection.eConnectionTypeSNrOrBSSIDOrMACOrRuidHash;
        }

        public string GetWANIPAdress()
        {
            return m_connection.ExternalIPAddress;
        }

        public string GetName()
        {
            try
            {
                return m_helper.GetConnectionName(m_connection);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public DateTime GetStartTime()
        {
            return m_startTime;
        }

        /// <summary>
        /// Takes the other connection's data when both are the same connection.
        /// </summary>
        public bool MergeWithoutConsideringTime(IConnection con)
        {
            ServiceConnection other = con as ServiceConnection;
            if (other == null || !IsSameConnection(other))
            {
                return false;
            }
            m_connection = other.m_connection;
            return true;
        }

        public bool IsSameConnection(IConnection con)
        {
            return con != null && string.Equals(GetConnectionKey(), con.GetConnectionKey());
        }

        public void Dispose()
        {
        }

        private sealed class InterfaceStatistics : IGetBandwidthStatistics
        {
            private NetworkInterface m_nic;

            public InterfaceStatistics(NetworkInterface nic)
            {
                m_nic = nic;
            }

            public long GetReceivedBytes()
            {
                return m_nic.GetIPv4Statistics().BytesReceived;
            }

            public long GetSentBytes()
            {
                return m_nic.GetIPv4Statistics().BytesSent;
            }

            public void Dispose()
            {
            }
        }
    }
}
