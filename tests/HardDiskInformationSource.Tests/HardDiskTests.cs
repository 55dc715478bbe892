using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CarrierServiceInterface;
using Fendavel.CommonUtils;
using Interfaces;
using MInfraIS3IF;
using MInfraIS3IF.Info;
using ValmeRen;
using ValmeRen.MInfraIS3IFProxy;
using ValmeRen.UserModeAgent;
using Shared.Tests;
using Xunit;

namespace HardDiskInformationSource.Tests
{
    /// <summary>
    /// J10 data: the disk list the service sends and the disk rates the local agent measures come
    /// out of the hard disk information source the hard drive items read.
    /// </summary>
    public class HardDiskTests
    {
        /// <summary>
        /// The program's service object, with MInfraIS3 initialized.
        /// </summary>
        sealed class Service : IAsyncService
        {
            public ValmeRen.IMInfraIS3Events MInfraIS3Events { get; set; }
            public IMInfraIS3GetMIOLists MInfraIS3Lists { get; set; }
            public IMInfraIS3Control MInfraIS3Control { get { throw new NotSupportedException(); } }
            public IServiceEvents ServiceEvents { get { throw new NotSupportedException(); } }
            public IGetCMIOBLists Lists { get { throw new NotSupportedException(); } }
            public IServiceControl Control { get { throw new NotSupportedException(); } }
            public Guid guid { get { return Guid.Empty; } }
            public bool HasSameIdentifier(IIdentifier id) { return false; }
            public void Dispose() { }
            public void StartAsync() { }
            public void Stop() { }
            public void RegisterOrCallInitializationHandler(ServiceStateSignal method) { }
            public void UnregisterInitializationHandler(ServiceStateSignal method) { }
            public void RegisterOrCallInitializationHandlerForMInfraIS3(ServiceStateSignal method) { method(ServiceConnectionState.Initialized); }
            public void UnregisterInitializationHandlerForMInfraIS3(ServiceStateSignal method) { }
            public void DoOnlyIfMInfraIS2IsInitialized(Action<IServiceInterface> act) { }
            public TRet DoOnlyIfMInfraIS2IsInitialized<TRet>(Func<IServiceInterface, TRet> act, TRet defaultInstead) { return defaultInstead; }
            public void DoOnlyIfMInfraIS3IsInitialized(Action<IValmeRen> act) { act(null); }
            public TRet DoOnlyIfMInfraIS3IsInitialized<TRet>(Func<IValmeRen, TRet> act, TRet defaultInstead) { return defaultInstead; }
        }

        static PerfDataEntry Rate(string instance, string counter, long bytesInOneSecond)
        {
            PerfDataEntry entry = new PerfDataEntry(instance);
            entry.myCounter = new PerformanceCounter();
            entry.myCounter.CounterName = counter;
            entry.sample1 = new CounterSample(0, 0, 10000000, 10000000, 0, 0, PerformanceCounterType.RateOfCountsPerSecond64);
            entry.sample2 = new CounterSample(bytesInOneSecond, 0, 10000000, 10000000, 10000000, 10000000, PerformanceCounterType.RateOfCountsPerSecond64);
            return entry;
        }

        static PerfData Disk(string instance, long read, long written)
        {
            PerfData data = new PerfData(instance);
            data.Counters.Add(Rate(instance, MIOptimalizationConstants.CounterName_DiskReadBytesPerSec, read));
            data.Counters.Add(Rate(instance, MIOptimalizationConstants.CounterName_DiskWriteBytesPerSec, written));
            return data;
        }

        [Fact]
        public void DisksAndTheirRatesReachTheHardDiskSource()
        {
            Tracer tracer = new Tracer();
            MIOEventDispatcher dispatcher = MIOEventDispatcher.CreateMIOEventDispatcher(Guid.NewGuid());
            UserModeAgentMorpher morpher = new UserModeAgentMorpher(dispatcher, tracer, true);
            IUserModeAgentCallback collector = ((IMorpher)morpher).GetCallback();
            MInfraIS3IF.IClientInfoCallback service = new ClientInfoCallback(collector);
            IPerfDataScannerSignals agent = new PerfDataHost(new UserModeAgentWrapper(collector, tracer));
            IHardDiskInformationSource source = new MInfraIS3HardDiskInformationSource(new Service { MInfraIS3Events = dispatcher, MInfraIS3Lists = morpher }, tracer);
            int changed = 0;
            source.HardDiskInformationChanged += (s, e) => changed++;

            service.PhysDiskListReceived(new[] {
                new MIO_PhysDisk { InstanceName = "0 C:", DriveID = 0, DriveLetters = new[] { "C:" }, SerialNumber = "S1", Capacity = 500000,
                    SmartAvailable = true, Health = SMARTHealth.Create(HealthState.alert), TemperatureInCelcius = 51 },
                new MIO_PhysDisk { InstanceName = "1 D:", DriveID = 1, DriveLetters = new[] { "D:" }, Health = SMARTHealth.Create(HealthState.good) } });
            HardDiskInformation first = source.GetAllHardDiskInformation().First();
            double up = 0, down = 0;
            source.RegisterForHardDiskTransferRate((u, d) => { up = u; down = d; }, first.ID);
            double totalUp = 0;
            source.RegisterForTotalHardDiskTransferRate((u, d) => totalUp = u);
            agent.PhysDiskList(new List<PerfData> { Disk("0 C:", 300, 700), Disk("1 D:", 0, 100), Disk("_Total", 300, 800) });

            Assert.Equal(1, changed);
            Assert.Equal(2, source.GetAllHardDiskInformation().Count());
            Assert.Equal(new[] { "C:" }, first.DriveLetters);
            Assert.Equal(51u, first.TemperatureInCelcius);
            Assert.Equal(HardDiskInformation.ValidFields.Temperature | HardDiskInformation.ValidFields.SerialNumber | HardDiskInformation.ValidFields.Capacity,
                first.WhichSmartValuesAreValid);
            Assert.Equal(700, up);
            Assert.Equal(300, down);
            Assert.Equal(800, totalUp);
            Assert.Equal(700, source.GetCachedEntries(first.ID).Single().Up);
            HardDiskInformation total = source.GetTotalHardDiskInformation();
            Assert.Equal(HealthState.alert, total.Health.State);
            Assert.Equal(new[] { "C:", "D:" }, total.DriveLetters);
        }
    }
}
