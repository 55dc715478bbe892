using System;
using System.Collections.Generic;
using System.Diagnostics;
using MInfraIS3IF;
using Fendavel.OS;

namespace ValmeRen.UserModeAgent
{
    using Scan;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules",
        "SA1300:ElementMustBeginWithUpperCaseLetter",
        Justification = "Reviewed. Suppression is OK here. var is not Hungarian notation.")]
    public sealed class PerfDataScanner : ThreadedScanBaseEx<IPerfDataScannerSignals, PerfDataScannerStartParams>
    {
        /// <summary>
        /// Wait in milliseconds, indexed by the priority from the signaller, so the priority must
        /// be between 0 and 5. Priority 0 waits 0 ms; priority 5 waits 100000 ms.
        /// </summary>
        private int[] waitValues = new int[] { 0, 1000, 1000, 2000, 4000, 100000 };


        private Dictionary<string, PerfData> processorList = new Dictionary<string, PerfData>();

        Dictionary<string, PerfData> physDiskInstances = new Dictionary<string, PerfData>();        

        List<PhysicalDiskPerformanceCounterNames> physDiskCounterNames = new List<PhysicalDiskPerformanceCounterNames>();
        List<PhysicalDiskPerformanceCounterNames> processorCounterNames = new List<PhysicalDiskPerformanceCounterNames>();

        private RegisterStaticPerfCounter _regProcessorList;
        private RegisterStaticPerfCounter _regPhysDisk;

        /// <summary>
        /// Counts scan steps since the last disk reload.
        /// </summary>
        private int isr;
        /// <summary>
        /// Each interval counter counts scan steps since its own last report.
        /// </summary>
        private int secTxDsk;
        private int secAll;
        private int secPrioReg;

        public PerfDataScanner() {
        }

        /// <summary>
        /// The counters are reset here, so a restarted scan begins each interval from zero.
        /// </summary>
        public override bool ExOnIntializeScanning(PerfDataScannerStartParams parms) {
            this.isr = 0;
            this.secTxDsk = 0;
            this.secAll = 0;
            this.secPrioReg = 0;

            if (parms.UseMemoryCounter) {
                // Memory is reported once straight away; after that it is reported on its
                // interval.
                this.GetMemoryInfo();
            }

            // register Processor counters
            if (parms.UseProcessorCounter) {
                this._regProcessorList = new RegisterStaticPerfCounter(this.processorList, this.OnCounterMissing);
                this.CreateProcessorCounterInfo();
            }

            // register PhysicalDisk counters
            if(parms.UsePhysDiskCounter) {
                this._regPhysDisk = new RegisterStaticPerfCounter(this.physDiskInstances, this.OnCounterMissing);
                this.CreatePhysXpressCounterList();
                // Must come after the name list has been built, because registration walks that
                // list.
                this.RegisterPhysDiskCounter();
            }

            return true;
        }

        private void GetMemoryInfo() {
            PerfData memBlock = this.GetMemData();
            this._signaller.Memory(memBlock);
        }

        private PerfData GetMemData()
        {
            PerfData memBlock = new PerfData(MIOptimalizationConstants.InstanceName_GeneralMemory);
            Memory.MEMORYSTATUSEX memoryStatus = new Memory.MEMORYSTATUSEX();
            bool valid = Memory.GlobalMemoryStatusEx(memoryStatus);

            if (valid) {
                PerfDataEntry entry = new PerfDataEntry(MIOptimalizationConstants.CounterName_MemoryPageInputs);
                entry.calculatedValue = 0;
                entry.calculatedValue2 = memoryStatus.ullAvailPhys;
                memBlock.Counters.Add(entry);

                entry = new PerfDataEntry(MIOptimalizationConstants.CounterName_MemoryAvailableBytes);
                entry.calculatedValue = 0;
                entry.calculatedValue2 = memoryStatus.ullAvailVirtual;
                memBlock.Counters.Add(entry);

                entry = new PerfDataEntry(MIOptimalizationConstants.CounterName_MemoryPageReads);
                entry.calculatedValue = 0;
                entry.calculatedValue2 = memoryStatus.ullAvailPageFile;
                memBlock.Counters.Add(entry);

                entry = new PerfDataEntry(MIOptimalizationConstants.CounterName_MemoryTotalPhys);
                entry.calculatedValue2 = memoryStatus.ullTotalPhys;
                memBlock.Counters.Add(entry);

                entry = new PerfDataEntry(MIOptimalizationConstants.CounterName_MemoryLoad);
                entry.calculatedValue2 = memoryStatus.dwMemoryLoad;
                memBlock.Counters.Add(entry);
            } else {
                Memory.NotSupported();
            }

            return memBlock;
        }

        /// <summary>
        /// Only connectorsTier is added to the list; tierHDD is chained to it through Next.
        /// </summary>
        private void CreatePhysXpressCounterList() {
            PhysicalDiskPerformanceCounterNames connectorsTier = PhysicalDiskPerformanceCounterNames.CreateAndInitializeCounterNames(
                MIOptimalizationConstants.InstanceName_ConnectorsTier, true);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_DiskTransferPerSec);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_DiskReadsPerSec);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_DiskWritesPerSec);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_DiskBytesPerSec);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_DiskReadBytesPerSec);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_DiskWriteBytesPerSec);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_AvgDisksecondsPerRead);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_AvgDisksecondsPerWrite);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_PercentDiskTime);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_DiskQueueLength);
            connectorsTier.AddCounterName(MIOptimalizationConstants.CounterName_CurrentDiskQueueLength);
            this.physDiskCounterNames.Add(connectorsTier);

            PhysicalDiskPerformanceCounterNames tierHDD = PhysicalDiskPerformanceCounterNames.CreateAndInitializeCounterNames(
                MIOptimalizationConstants.InstanceName_TierHDD, true);

            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_DiskTransferPerSec);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_DiskReadsPerSec);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_DiskWritesPerSec);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_DiskBytesPerSec);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_DiskReadBytesPerSec);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_DiskWriteBytesPerSec);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_AvgDisksecondsPerRead);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_AvgDisksecondsPerWrite);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_PercentDiskTime);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_DiskQueueLength);
            tierHDD.AddCounterName(MIOptimalizationConstants.CounterName_CurrentDiskQueueLength);
            connectorsTier.Next = tierHDD;
        }

        /// <summary>
        /// An ArgumentException stops the loop, so any names after the failing entry are not
        /// registered.
        /// </summary>
        private void RegisterPhysDiskCounter() {
            try {
                foreach (PhysicalDiskPerformanceCounterNames counterNames in this.physDiskCounterNames) {
                    bool registered = this._regPhysDisk.RegisterCounter(counterNames);
                }
            } catch (ArgumentException) {
                // if already registered, continue
            }
        }

        private void CreateProcessorCounterInfo() {
            PhysicalDiskPerformanceCounterNames processorNames = PhysicalDiskPerformanceCounterNames.CreateAndInitializeCounterNames(MIOptimalizationConstants.InstanceName_Processor, true);
            processorNames.AddCounterName(MIOptimalizationConstants.CounterName_ProcessorTime);
            this.processorCounterNames.Add(processorNames);

            PhysicalDiskPerformanceCounterNames first = processorNames;
            processorNames = PhysicalDiskPerformanceCounterNames.CreateAndInitializeCounterNames(MIOptimalizationConstants.InstanceName_ProcessorInformation, true);
            processorNames.AddCounterName(MIOptimalizationConstants.CounterName_ProcessorTime);
            first.Next = processorNames;

            try {
                foreach (PhysicalDiskPerformanceCounterNames counterNames in this.processorCounterNames) {
                    bool registered = this._regProcessorList.RegisterCounter(counterNames);
                }
            } catch (ArgumentException) {
                // if already registered, continue
            }
        }

        public override void ExOnCancelScanning() {
        }

        /// <summary>
        /// Counters are closed before the dictionaries are cleared, which releases their handles;
        /// disk counters dropped after a read error are already closed (null).
        /// </summary>
        public override void ExOnStopScanning() {
            foreach (KeyValuePair<string, PerfData> kvp in this.processorList) {
                foreach (PerfDataEntry entry in kvp.Value.Counters) {
                    entry.myCounter?.Close();
                }
            }
            this.processorList.Clear();

            foreach (KeyValuePair<string, PerfData> kvp in this.physDiskInstances) {
                foreach (PerfDataEntry entry in kvp.Value.Counters) {
                    entry.myCounter?.Close();
                }
            }
            this.physDiskInstances.Clear();

        }

        /// <summary>
        /// Each step adds one to every interval counter. With an interval of 5, a report goes out
        /// on every fifth step.
        /// </summary>
        public override bool ExOnScanStep(PerfDataScannerStartParams parms) {
            this.isr++;

            if (parms.UseProcessorCounter) {
                this.secAll++;

                if (this.secAll >= parms.ProcessorIntervalSec) {

                    secAll = 0;

                    this.GetProcessorInfo();

                    // The values are copied into a new list, so the receiver's list does not
                    // change when the dictionary changes later.
                    List<PerfData> procpd = new List<PerfData>(this.processorList.Values);
                    _signaller.ProcessorList(procpd);
                }
            }

            if (parms.UsePhysDiskCounter) {
                this.secTxDsk++;
                if (this.secTxDsk >= parms.PhysDiskIntervalSec) {
                    this.secTxDsk = 0;

                    this.GetPhysDiskInfo();
                    List<PerfData> physpd = new List<PerfData>(this.physDiskInstances.Values);

                    _signaller.PhysDiskList(physpd);
                }
            }

            if (parms.UseMemoryCounter) {
                this.secPrioReg++;
                if (this.secPrioReg >= parms.MemoryIntervalSec) {
                    this.secPrioReg = 0;
                    PerfData memblock = this.GetMemData();
                    _signaller.Memory(memblock);
                }
            }

            return true;
        }

        private void GetProcessorInfo() {
            foreach (KeyValuePair<string, PerfData> kvp in this.processorList) {
                foreach (PerfDataEntry entry in kvp.Value.Counters) {
                    // Shifting the samples makes sample1 and sample2 consecutive readings, which
                    // TryFindVal turns into a rate.
                    entry.sample1 = entry.sample2;
                    entry.sample2 = entry.myCounter.NextSample();
                }
            }
        }

        private void GetPhysDiskInfo() {
            bool reload = false;

            try {
                // Forces a counter reload once more than 10 steps have passed since the last one;
                // isr counts every scan step.
                if (this.isr > 10) {
                    this.isr = 1;
                    reload = true;
                }

                foreach (KeyValuePair<string, PerfData> kvp in this.physDiskInstances) {
                    foreach (PerfDataEntry entry in kvp.Value.Counters) {
                        try {
                            entry.sample1 = entry.sample2;
                            // A counter set to null here keeps sample2 unchanged, so later rates
                            // repeat the last values until the reload.
                            if (entry.myCounter != null) {
                                entry.sample2 = entry.myCounter.NextSample();
                            }
                        } catch (InvalidOperationException) {
                            entry.myCounter.Close();
                            entry.myCounter = null;
                            reload = true;
                        }
                    }
                }
            } catch (Exception) {
                // Any other failure, such as the collection changing during the loop, also
                // triggers a reload.
                reload = true;
            }

            // Reload errors are swallowed, so the scan keeps going and tries again on a later
            // step.
            if (reload) {
                try {
                    foreach (PhysicalDiskPerformanceCounterNames counterNames in this.physDiskCounterNames) {
                        this._regPhysDisk.ReloadCounter(counterNames);
                    }
                } catch (Exception) {
                }
            }
        }

        public override int ExOnGetWaitInterval() {
            return this.waitValues[this._signaller.GetPrio()];
        }

        public override void ExOnDebugout(string str) {
        }

        private void OnCounterMissing(string name) {
        }

        [Conditional("DEBUGOUT")]
        private void DEBUGOUT(string p) {
            OutputHelper.WriteLine("UM-Prloop " + p);
        }
    }
}
