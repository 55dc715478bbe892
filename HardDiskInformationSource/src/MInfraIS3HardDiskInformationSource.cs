using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Fendavel.CommonUtils;
using Interfaces;
using MInfraIS3IF.Info;
using ValmeRen.MInfraIS3IFProxy;

namespace HardDiskInformationSource
{
    /// <summary>
    /// Hard disk information fed by the MInfraIS3 service: the disk list (PhysDiskListReceived)
    /// gives the disks, the disk performance list (PhysDiskPerformanceListReceived) their transfer
    /// rates. A disk's ID is derived from its counter instance name, so it stays the same in every
    /// session; the instance "_Total" gives the rates of all disks together.
    /// </summary>
    public sealed class MInfraIS3HardDiskInformationSource : IHardDiskInformationSource
    {
        private const string TotalInstanceName = "_Total";
        /// <summary>
        /// Rates kept per disk for charts that start late.
        /// </summary>
        private const int CacheSize = 200;

        private readonly object m_lock = new object();
        private readonly IAsyncService m_service;
        private readonly ITrace m_tracer;
        private List<HardDiskInformation> m_disks = new List<HardDiskInformation>();
        private readonly Dictionary<Guid, List<BwInfoHandler>> m_handlers = new Dictionary<Guid, List<BwInfoHandler>>();
        private readonly Dictionary<Guid, List<TransferRate>> m_cache = new Dictionary<Guid, List<TransferRate>>();
        private bool m_subscribed;

        public event EventHandler HardDiskInformationChanged;

        public MInfraIS3HardDiskInformationSource(IAsyncService service, ITraceFactory tFactory)
        {
            ParameterTester.TestObjectArgumentsOnNull(service, tFactory);
            m_service = service;
            m_tracer = tFactory.GetDebugTracer("HardDiskInformationSource");
            m_service.RegisterOrCallInitializationHandlerForMInfraIS3(ServiceStateChanged);
        }

        private void ServiceStateChanged(ServiceConnectionState state)
        {
            if (state != ServiceConnectionState.Initialized)
            {
                return;
            }
            lock (m_lock)
            {
                if (m_subscribed)
                {
                    return;
                }
                m_subscribed = true;
            }
            m_service.MInfraIS3Events.PhysDiskListReceived_Changed += PhysDiskListReceived;
            m_service.MInfraIS3Events.PhysDiskPerformanceListReceived_Changed += PhysDiskPerformanceListReceived;
            PhysDiskListReceived(this, new MISCBCustomEventArgs<MIO_PhysDisk[]>(m_service.MInfraIS3Lists.GetMIO_PhysDiskList()));
        }

        /// <summary>
        /// The ID of the disk with this counter instance name ("InstanceName" + name, hashed).
        /// </summary>
        private static Guid GetID(string instanceName)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.Default.GetBytes(string.Format("InstanceName{0}", instanceName))));
            }
        }

        private void PhysDiskListReceived(object sender, MISCBCustomEventArgs<MIO_PhysDisk[]> e)
        {
            if (e == null || e.Data == null)
            {
                return;
            }
            List<HardDiskInformation> disks = new List<HardDiskInformation>();
            foreach (MIO_PhysDisk disk in e.Data)
            {
                if (disk != null)
                {
                    disks.Add(CreateInformation(disk));
                }
            }
            lock (m_lock)
            {
                m_disks = disks;
            }
            EventHandler changed = HardDiskInformationChanged;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
        }

        private static HardDiskInformation CreateInformation(MIO_PhysDisk disk)
        {
            HardDiskInformation information = new HardDiskInformation();
            information.ID = GetID(disk.InstanceName);
            information.DriveID = disk.DriveID;
            if (disk.DriveLetters != null)
            {
                information.DriveLetters.AddRange(disk.DriveLetters);
            }
            information.SmartAvailable = disk.SmartAvailable;
            if (disk.Health != null)
            {
                information.Health = disk.Health;
            }
            HardDiskInformation.ValidFields valid = HardDiskInformation.ValidFields.None;
            if (!string.IsNullOrEmpty(disk.SerialNumber))
            {
                information.SerialNumber = disk.SerialNumber;
                valid |= HardDiskInformation.ValidFields.SerialNumber;
            }
            if (disk.Capacity > 0)
            {
                information.Capacity = disk.Capacity;
                valid |= HardDiskInformation.ValidFields.Capacity;
            }
            if (disk.TemperatureInCelcius.HasValue)
            {
                information.TemperatureInCelcius = disk.TemperatureInCelcius.Value;
                valid |= HardDiskInformation.ValidFields.Temperature;
            }
            if (disk.NoOfStarts.HasValue)
            {
                information.NoOfStarts = disk.NoOfStarts.Value;
                valid |= HardDiskInformation.ValidFields.Starts;
            }
            if (disk.NoOfOperatingHours.HasValue)
            {
                information.NoOfOperatingHours = disk.NoOfOperatingHours.Value;
                valid |= HardDiskInformation.ValidFields.PowerOnTime;
            }
            if (disk.RevolutionsPerMin.HasValue)
            {
                information.RevolutionsPerMin = disk.RevolutionsPerMin.Value;
                valid |= HardDiskInformation.ValidFields.RotationsPerMinute;
            }
            information.WhichSmartValuesAreValid = valid;
            return information;
        }

        /// <summary>
        /// Each disk's rate goes into its cache and to its handlers: up is written, down read
        /// bytes per second.
        /// </summary>
        private void PhysDiskPerformanceListReceived(object sender, MISCBCustomEventArgs<MIO_PhysDiskPerformance[]> e)
        {
            if (e == null || e.Data == null)
            {
                return;
            }
            foreach (MIO_PhysDiskPerformance perf in e.Data)
            {
                if (perf == null)
                {
                    continue;
                }
                Guid id = perf.InstanceName == TotalInstanceName ? Guid.Empty : GetID(perf.InstanceName);
                List<BwInfoHandler> handlers;
                lock (m_lock)
                {
                    List<TransferRate> cache;
                    if (!m_cache.TryGetValue(id, out cache))
                    {
                        cache = new List<TransferRate>();
                        m_cache.Add(id, cache);
                    }
                    if (cache.Count >= CacheSize)
                    {
                        cache.RemoveAt(0);
                    }
                    cache.Add(new TransferRate(perf.Bytes_geschrieben_s, perf.Bytes_gelesen_s));
                    m_handlers.TryGetValue(id, out handlers);
                    handlers = handlers == null ? new List<BwInfoHandler>() : new List<BwInfoHandler>(handlers);
                }
                foreach (BwInfoHandler handler in handlers)
                {
                    try
                    {
                        handler(perf.Bytes_geschrieben_s, perf.Bytes_gelesen_s);
                    }
                    catch (Exception ex)
                    {
                        m_tracer.TraceException(ex);
                    }
                }
            }
        }

        #region IHardDiskInformationSource Members

        public IEnumerable<HardDiskInformation> GetAllHardDiskInformation()
        {
            lock (m_lock)
            {
                return new List<HardDiskInformation>(m_disks);
            }
        }

        /// <summary>
        /// All disks together: capacities and drive letters added up, the worst health with all
        /// its reasons; SMART values of single disks are not valid here.
        /// </summary>
        public HardDiskInformation GetTotalHardDiskInformation()
        {
            HardDiskInformation total = new HardDiskInformation();
            total.ID = Guid.Empty;
            foreach (HardDiskInformation disk in GetAllHardDiskInformation())
            {
                total.DriveLetters.AddRange(disk.DriveLetters);
                total.Capacity += disk.Capacity;
                total.SmartAvailable |= disk.SmartAvailable;
                if (disk.Health.State > total.Health.State)
                {
                    total.Health.State = disk.Health.State;
                }
                total.Health.Reason |= disk.Health.Reason;
            }
            if (total.Capacity > 0)
            {
                total.WhichSmartValuesAreValid = HardDiskInformation.ValidFields.Capacity;
            }
            return total;
        }

        public void RegisterForHardDiskTransferRate(BwInfoHandler handler, Guid driveID)
        {
            lock (m_lock)
            {
                List<BwInfoHandler> handlers;
                if (!m_handlers.TryGetValue(driveID, out handlers))
                {
                    handlers = new List<BwInfoHandler>();
                    m_handlers.Add(driveID, handlers);
                }
                handlers.Add(handler);
            }
        }

        public void Unregister(Guid driveID, BwInfoHandler handler)
        {
            lock (m_lock)
            {
                List<BwInfoHandler> handlers;
                if (m_handlers.TryGetValue(driveID, out handlers))
                {
                    handlers.Remove(handler);
                }
            }
        }

        public List<TransferRate> GetCachedEntries(Guid driveID)
        {
            lock (m_lock)
            {
                List<TransferRate> cache;
                return m_cache.TryGetValue(driveID, out cache) ? new List<TransferRate>(cache) : new List<TransferRate>();
            }
        }

        public void RegisterForTotalHardDiskTransferRate(BwInfoHandler handler)
        {
            RegisterForHardDiskTransferRate(handler, Guid.Empty);
        }

        public void UnregisterFromTotal(BwInfoHandler handler)
        {
            Unregister(Guid.Empty, handler);
        }

        public List<TransferRate> GetCachedEntriesForTotal()
        {
            return GetCachedEntries(Guid.Empty);
        }

        #endregion
    }
}
