using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Fendavel.CommonUtils;
using Interfaces;
using MasterManager;
using Shared.Tests;
using Xunit;

namespace Startup.Tests
{
    /// <summary>
    /// The App-level classes of the start (J1, J3, J18) as App and MasterManager use them.
    /// </summary>
    public sealed class AppLevelTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "Startup.Tests." + Guid.NewGuid().ToString("N"));

        public AppLevelTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void SecondStartSignalsTheFirstAndIsToldItRuns()
        {
            string name = "Startup.Tests." + Guid.NewGuid().ToString("N");
            var trace = new EmptyTraceFactory().GetDebugTracer();
            using (var expand = new ManualResetEvent(false))
            {
                bool infoShown = false;
                var first = new EnsureOneInstance(trace, name, () => expand.Set(), () => { throw new InvalidOperationException("first start told it runs twice"); });
                Assert.False(first.OtherInstanceExists);

                var second = new EnsureOneInstance(trace, name, () => { }, () => infoShown = true);
                Assert.True(second.OtherInstanceExists);
                Assert.True(infoShown);
                Assert.True(expand.WaitOne(5000), "the first instance was not signalled");
                second.Dispose();
                first.Dispose();

                var afterExit = new EnsureOneInstance(trace, name, () => { }, () => { });
                Assert.False(afterExit.OtherInstanceExists);
                afterExit.Dispose();
            }
        }

        [Fact]
        public void ShutdownMessageClosesOnceOtherMessagesDoNot()
        {
            var scanner = new AppShutdownMsgScanner(new EmptyTraceFactory());
            int shutdowns = 0;
            scanner.AppShutdown += (s, e) => shutdowns++;

            Assert.False(scanner.ScanMessage(0x0001, IntPtr.Zero));
            Assert.False(scanner.ScanMessage(AppShutdownMsgScanner.WM_ENDSESSION, IntPtr.Zero));
            Assert.Equal(0, shutdowns);

            Assert.True(scanner.ScanMessage(AppShutdownMsgScanner.WM_ENDSESSION, (IntPtr)1));
            Assert.True(scanner.ScanMessage(AppShutdownMsgScanner.WM_CLOSE, IntPtr.Zero));
            Assert.Equal(1, shutdowns);
        }

        [Fact]
        public void StatisticsAreStoredAtExitAndReadAtTheNextStart()
        {
            var trace = new EmptyTraceFactory();
            var settings = new Fake<ISettings>()
                .On("get_WasProgrammAutostarted", a => true)
                .On("get_AutoHideToolbar", a => true)
                .On("get_ToolbarDockingPosition", a => ToolBarPosition.Right).Object;

            var db = new StatisticsDB(trace, new FolderPersistence(m_folder));
            var manager = new StatisticsManager(trace, db, settings);
            manager.Start();
            manager.AddNMCommandsClicked(true);
            manager.AddNMCommandsClicked(false);
            db.Dispose();

            var next = new StatisticsDB(trace, new FolderPersistence(m_folder));
            Guid id = next.RegisterConsumer(StatisticsConsumerType.History, DBSource.local);
            IStatisticsData read = next.GetCurrentDataSet(id, true);
            Assert.Equal(2u, read.NMCommandsClicked);
            Assert.Equal(1u, read.NMSTSLoginCommandsClicked);
            Assert.Equal(DateTime.Today, read.CoCPitFirstStart.Date);
            Assert.False(read.UsageDaysSinceReportStartTime.IsDaysEmpty());
            Assert.False(read.AutostartedSinceReportStartTime.IsDaysEmpty());
            Assert.NotEqual(0ul, read.UsageCalenderWeek._cw | read.UsageCalenderWeekOtherYear._cw);
            Assert.Equal((ulong)SettingsFlags.AutoHideToolbar, read.SettingsFlagVector.val);

            // the reset counting goes on from zero for this consumer; the days stay
            IStatisticsData after = next.GetCurrentDataSet(id, false);
            Assert.Equal(0u, after.NMCommandsClicked);
            Assert.Equal(0u, after.NMSTSLoginCommandsClicked);
            Assert.False(after.UsageDaysSinceReportStartTime.IsDaysEmpty());
        }

        [Fact]
        public void UnhandledExceptionsAreKept()
        {
            var persistence = new FolderPersistence(m_folder);
            var reporting = new Reporting(new EmptyTraceFactory(), persistence);
            Assert.True(reporting.SaveUnhandledException(new InvalidOperationException("first")));
            Assert.True(reporting.SaveUnhandledException(new ArgumentException("second")));

            var kept = persistence.DeSerialize<System.Collections.Generic.List<string>>("exceptions.bin");
            Assert.Equal(2, kept.Count);
            Assert.Contains("first", kept[0]);
            Assert.Contains("second", kept[1]);
        }
    }
}
