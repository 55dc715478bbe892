using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using MInfraIS3IF.Info;
using ValmeRen.MInfraIS3IFProxy;
using ValmeRen.UserModeAgent;
using Shared.Tests;
using Xunit;

namespace ValmeRen.Tests
{
    /// <summary>
    /// J20: the user mode agent's perf-data host turns counter samples into the MIO data the CPU
    /// and hard drive items read, through the morpher's collector and the event dispatcher.
    /// </summary>
    public class PerfDataTests
    {
        readonly Tracer m_tracer = new Tracer();
        readonly MIOEventDispatcher m_dispatcher = MIOEventDispatcher.CreateMIOEventDispatcher(Guid.NewGuid());
        readonly UserModeAgentMorpher m_morpher;
        readonly IPerfDataScannerSignals m_host;

        public PerfDataTests()
        {
            // joined as UserModeAgentMorpher.StartLocalScan joins them
            m_morpher = new UserModeAgentMorpher(m_dispatcher, m_tracer, true);
            UserModeAgentWrapper wrapper = new UserModeAgentWrapper(((IMorpher)m_morpher).GetCallback(), m_tracer);
            m_host = new PerfDataHost(wrapper);
        }

        static PerfDataEntry Entry(string instance, string counter, long raw1, long raw2, long ticks, PerformanceCounterType type)
        {
            PerfDataEntry entry = new PerfDataEntry(instance);
            entry.myCounter = new PerformanceCounter();
            entry.myCounter.CounterName = counter;
            // frequencies of 100 ns ticks, which every runtime assumes for the time stamps
            entry.sample1 = new CounterSample(raw1, 0, 10000000, 10000000, 0, 0, type);
            entry.sample2 = new CounterSample(raw2, 0, 10000000, 10000000, ticks, ticks, type);
            return entry;
        }

        static PerfData Data(string instance, params PerfDataEntry[] entries)
        {
            PerfData data = new PerfData(instance);
            data.Counters.AddRange(entries);
            return data;
        }

        [Fact]
        public void LocalScanReportsTheProcessorCountersToTheDispatcher()
        {
            MIO_Processor[] received = null;
            ManualResetEvent got = new ManualResetEvent(false);
            m_dispatcher.ProcessorListReceived_Changed += (s, e) => { received = e.Data; got.Set(); };
            IMorpher morpher = m_morpher;
            morpher.Connect(null);

            morpher.StartLocalScan(1, false, true, false);
            bool reported = got.WaitOne(10000);
            morpher.StopLocalScan();

            Assert.True(reported);
            Assert.Contains(received, p => p.IsTotal);
            Assert.Equal(new PerformanceCounterCategory("Processor").GetInstanceNames().Length, received.Length);
            Assert.All(received, p => Assert.InRange(p.UsageTimePercent, 0f, 100f));
            Assert.Same(received, ((IMInfraIS3GetMIOLists)m_morpher).GetMIO_ProcessorList());
        }

        [Fact]
        public void ProcessorUsageComesFromTheProcessorTimeCounterWithoutEmptySlots()
        {
            MIO_Processor[] received = null;
            m_dispatcher.ProcessorListReceived_Changed += (s, e) => received = e.Data;

            m_host.ProcessorList(new List<PerfData> {
                Data("_Total", Entry("_Total", "% Processor Time", 0, 37, 1, PerformanceCounterType.NumberOfItems64)),
                Data("0", Entry("0", "% Processor Time", 0, 12, 1, PerformanceCounterType.NumberOfItems64)),
                Data(null) });

            Assert.Equal(2, received.Length);
            Assert.Equal(37f, received[0].UsageTimePercent);
            Assert.True(received[0].IsTotal);
            Assert.Equal("0", received[1].ProcessorID);
            Assert.Equal(12f, received[1].UsageTimePercent);
        }

        [Fact]
        public void DiskRatesAreComputedFromTwoSamples()
        {
            MIO_PhysDiskPerformance[] received = null;
            m_dispatcher.PhysDiskPerformanceListReceived_Changed += (s, e) => received = e.Data;

            // 2000 bytes in one second, 500 read, 1500 written
            m_host.PhysDiskList(new List<PerfData> { Data("0 C:",
                Entry("0 C:", MIOptimalizationConstants.CounterName_DiskBytesPerSec, 1000, 3000, 10000000, PerformanceCounterType.RateOfCountsPerSecond64),
                Entry("0 C:", MIOptimalizationConstants.CounterName_DiskReadBytesPerSec, 100, 600, 10000000, PerformanceCounterType.RateOfCountsPerSecond64),
                Entry("0 C:", MIOptimalizationConstants.CounterName_DiskWriteBytesPerSec, 0, 1500, 10000000, PerformanceCounterType.RateOfCountsPerSecond64)) });

            Assert.Single(received);
            Assert.Equal("0 C:", received[0].InstanceName);
            Assert.Equal(2000, received[0].Bytes_s);
            Assert.Equal(500, received[0].Bytes_gelesen_s);
            Assert.Equal(1500, received[0].Bytes_geschrieben_s);
            Assert.Same(received, ((IMInfraIS3GetMIOLists)m_morpher).GetMIO_PhysDiskPerformanceList());
        }

        [Fact]
        public void MemoryValuesNamedByTheScannerReachTheMemoryData()
        {
            MIO_Memory received = null;
            m_dispatcher.MemoryReceived_Changed += (s, e) => received = e.Data;
            PerfData block = new PerfData(MIOptimalizationConstants.InstanceName_GeneralMemory);
            foreach (var value in new[] {
                Tuple.Create(MIOptimalizationConstants.CounterName_MemoryPageInputs, 2e9f),
                Tuple.Create(MIOptimalizationConstants.CounterName_MemoryTotalPhys, 8e9f),
                Tuple.Create(MIOptimalizationConstants.CounterName_MemoryLoad, 75f) })
            {
                PerfDataEntry entry = new PerfDataEntry(value.Item1);
                entry.calculatedValue2 = value.Item2;
                block.Counters.Add(entry);
            }

            m_host.Memory(block);

            Assert.Equal(8000000000UL, received.TotalPhys);
            Assert.Equal(2000000000UL, received.AvailPhys);
            Assert.Equal(75u, received.MemoryLoad);
            Assert.Same(received, ((IMInfraIS3GetMIOLists)m_morpher).GetMIO_MemoryList()[0]);
        }

        [Fact]
        public void CollectorFallsBackToTheNestedCategoryAndReportsWhatItAdded()
        {
            Dictionary<string, PerfData> instances = new Dictionary<string, PerfData>();
            PhysicalDiskPerformanceCounterNames missing = PhysicalDiskPerformanceCounterNames.CreateAndInitializeCounterNames("No Such Category", true);
            PhysicalDiskPerformanceCounterNames processor = PhysicalDiskPerformanceCounterNames.CreateAndInitializeCounterNames(MIOptimalizationConstants.InstanceName_Processor, true);
            processor.AddCounterName(MIOptimalizationConstants.CounterName_ProcessorTime);
            missing.Next = processor;
            RegisterStaticPerfCounter register = new RegisterStaticPerfCounter(instances, s => m_tracer.Writeline(s));

            Assert.True(register.RegisterCounter(missing));
            Assert.False(register.ReloadCounter(missing));
            Assert.Equal(new PerformanceCounterCategory("Processor").GetInstanceNames().Length, instances.Count);
            Assert.Equal(MIOptimalizationConstants.CounterName_ProcessorTime, instances["_Total"].Counters[0].myCounter.CounterName);
        }
    }
}
