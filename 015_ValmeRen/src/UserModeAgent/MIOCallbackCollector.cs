using System.Collections.Generic;
using MInfraIS3IF;
using MInfraIS3IF.Info;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Keeps the latest data of each kind that passes through and hands every callback on to the
    /// user callback; the lists are read back through IMInfraIS3GetMIOLists.
    /// </summary>
    internal class MIOCallbackCollector : IUserModeAgentCallback, IMInfraIS3GetMIOLists
    {
        private readonly object m_lock = new object();
        private IUserModeAgentCallback m_userCallback;
        private MIO_Memory[] m_memory = new MIO_Memory[0];
        private MIO_Processor[] m_processors = new MIO_Processor[0];
        private MIO_PhysDiskPerformance[] m_physDiskPerformance = new MIO_PhysDiskPerformance[0];
        private MIO_PhysDisk[] m_physDisks = new MIO_PhysDisk[0];
        private Dictionary<string, MIO_UPnPRtr> m_routers = new Dictionary<string, MIO_UPnPRtr>();

        /// <summary>
        /// owner is the morpher or agent the collector serves.
        /// </summary>
        public MIOCallbackCollector(IUserModeAgentCallback userCallback, object owner)
        {
            m_userCallback = userCallback;
        }

        #region IUserModeAgentCallback Members

        public void RequestAlive(MIO_ServiceState serviceState)
        {
            m_userCallback.RequestAlive(serviceState);
        }

        public void ClientCommand(System.Guid guid, ClientCommand cmd, string param1, string param2)
        {
            m_userCallback.ClientCommand(guid, cmd, param1, param2);
        }

        public void InfoServiceState(MIO_ServiceState serviceState)
        {
            m_userCallback.InfoServiceState(serviceState);
        }

        public void PhysDiskListReceived(MIO_PhysDisk[] physDiskList)
        {
            lock (m_lock)
            {
                m_physDisks = physDiskList ?? new MIO_PhysDisk[0];
            }
            m_userCallback.PhysDiskListReceived(physDiskList);
        }

        public void ProcessorListReceived(MIO_Processor[] processorList)
        {
            lock (m_lock)
            {
                m_processors = processorList ?? new MIO_Processor[0];
            }
            m_userCallback.ProcessorListReceived(processorList);
        }

        public void UPnPRtrReceived(MIO_UPnPRtr uPnPRtr)
        {
            if (uPnPRtr != null && uPnPRtr.UDN != null)
            {
                lock (m_lock)
                {
                    m_routers[uPnPRtr.UDN] = uPnPRtr;
                }
            }
            m_userCallback.UPnPRtrReceived(uPnPRtr);
        }

        public void MemoryReceived(MIO_Memory memory)
        {
            lock (m_lock)
            {
                m_memory = memory == null ? new MIO_Memory[0] : new MIO_Memory[] { memory };
            }
            m_userCallback.MemoryReceived(memory);
        }

        public void PhysDiskPerformanceListReceived(MIO_PhysDiskPerformance[] physDiskPerformanceList)
        {
            lock (m_lock)
            {
                m_physDiskPerformance = physDiskPerformanceList ?? new MIO_PhysDiskPerformance[0];
            }
            m_userCallback.PhysDiskPerformanceListReceived(physDiskPerformanceList);
        }

        #endregion IUserModeAgentCallback Members

        #region IMInfraIS3GetMIOLists Members

        public MIO_Memory[] GetMIO_MemoryList()
        {
            lock (m_lock) return m_memory;
        }

        public MIO_Processor[] GetMIO_ProcessorList()
        {
            lock (m_lock) return m_processors;
        }

        public MIO_PhysDiskPerformance[] GetMIO_PhysDiskPerformanceList()
        {
            lock (m_lock) return m_physDiskPerformance;
        }

        public MIO_PhysDisk[] GetMIO_PhysDiskList()
        {
            lock (m_lock) return m_physDisks;
        }

        public MIO_UPnPRtr[] GetMIO_UPnPRtrList()
        {
            lock (m_lock) return new List<MIO_UPnPRtr>(m_routers.Values).ToArray();
        }

        #endregion IMInfraIS3GetMIOLists Members
    }
}
