namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Names the local agent measures under: performance counter categories and counters (the
    /// English names, which Windows accepts on every language version), the names of the memory
    /// values, and the command parameter the proxy answers locally.
    /// </summary>
    internal static class MIOptimalizationConstants
    {
        /// <summary>
        /// Command parameter that is answered by the local agent and never sent to the service.
        /// </summary>
        public const string IPC_GetAllConstellation2 = "GetAllConstellation2";

        // memory values (PerfData / PerfDataEntry names read by PerfDataHost)
        public const string InstanceName_GeneralMemory = "Memory";
        public const string CounterName_MemoryPageInputs = "AvailPhys";
        public const string CounterName_MemoryAvailableBytes = "AvailVirtual";
        public const string CounterName_MemoryPageReads = "AvailPageFile";
        public const string CounterName_MemoryTotalPhys = "TotalPhys";
        public const string CounterName_MemoryLoad = "MemoryLoad";

        // processor category, with the category used where it is missing
        public const string InstanceName_Processor = "Processor";
        public const string InstanceName_ProcessorInformation = "Processor Information";
        public const string CounterName_ProcessorTime = "% Processor Time";

        // physical disk category, with the category used where it is missing
        public const string InstanceName_ConnectorsTier = "PhysicalDisk";
        public const string InstanceName_TierHDD = "LogicalDisk";
        public const string CounterName_DiskTransferPerSec = "Disk Transfers/sec";
        public const string CounterName_DiskReadsPerSec = "Disk Reads/sec";
        public const string CounterName_DiskWritesPerSec = "Disk Writes/sec";
        public const string CounterName_DiskBytesPerSec = "Disk Bytes/sec";
        public const string CounterName_DiskReadBytesPerSec = "Disk Read Bytes/sec";
        public const string CounterName_DiskWriteBytesPerSec = "Disk Write Bytes/sec";
        public const string CounterName_AvgDisksecondsPerRead = "Avg. Disk sec/Read";
        public const string CounterName_AvgDisksecondsPerWrite = "Avg. Disk sec/Write";
        public const string CounterName_PercentDiskTime = "% Disk Time";
        public const string CounterName_DiskQueueLength = "Avg. Disk Queue Length";
        public const string CounterName_CurrentDiskQueueLength = "Current Disk Queue Length";
    }
}
