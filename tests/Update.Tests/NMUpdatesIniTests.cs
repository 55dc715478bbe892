using System;
using System.IO;

using Interfaces;
using Shared.Tests;
using Xunit;

namespace Update.Tests
{
    /// <summary>
    /// J17, connection manager: 017 NMUpdateManager reads the stored update ini of the connection
    /// manager at start and reports whether an update is offered for the installed version.
    /// </summary>
    public class NMUpdatesIniTests : IDisposable
    {
        private readonly string m_dataDir = Path.Combine(Path.GetTempPath(), "nmupd_" + Guid.NewGuid().ToString("N"));
        private readonly string m_iniPath;

        public NMUpdatesIniTests()
        {
            m_iniPath = Path.Combine(Path.Combine(m_dataDir, "logmein\\NetzmanagerFiles"), "updates.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(m_iniPath));
        }

        public void Dispose()
        {
            Directory.Delete(m_dataDir, true);
        }

        private INMUpdateCheckState StateAtStart()
        {
            IUtilities utils = new Fake<IUtilities>().On("GetFullProgrammDataPath", a => m_dataDir).Object;
            INMUpdateConfig config = new Fake<INMUpdateConfig>().On("get_InstallVersionString", a => "3.0").Object;
            INMUpdateManager manager = new NMUpdateManager.NMUpdateManager(new Tracer(), utils, config);
            try
            {
                return manager.GetUpdateCheckState();
            }
            finally
            {
                ((IDisposable)manager).Dispose();
            }
        }

        [Fact]
        public void IniWithUpdate_ReportsVersionDescriptionAndOnlineCheck()
        {
            File.WriteAllText(m_iniPath, "[NMUpdate]\r\n3.0=Update 3.1.0\r\n[Update 3.1.0]\r\nDescription=Fix A\\nFix B\r\n"
                + "[NetzmanagerData]\r\nData1_107=http://127.0.0.1/check\r\nData2_107=30\r\n");

            INMUpdateCheckState state = StateAtStart();

            Assert.True(state.UpdateAvailable);
            Assert.Equal("3.1.0", state.NetzmanagerUpdateVersion);
            Assert.Equal("Fix A" + Environment.NewLine + "Fix B", state.Description);
            Assert.Equal("http://127.0.0.1/check", state.OnlineCheckInpixURI);
            Assert.Equal(30, state.OnlineCheckInpixInterval);
        }

        /// <summary>
        /// An empty value for the installed version, an offer for another version, or no stored ini
        /// at all: no update.
        /// </summary>
        [Fact]
        public void IniWithoutUpdate_OrNoIni_ReportsNone()
        {
            File.WriteAllText(m_iniPath, "[NMUpdate]\r\n3.0=\r\n2.0=Update 3.1.0\r\n");
            INMUpdateCheckState state = StateAtStart();
            Assert.False(state.UpdateAvailable);
            Assert.Null(state.NetzmanagerUpdateVersion);
            Assert.Equal(String.Empty, state.OnlineCheckInpixURI);

            File.Delete(m_iniPath);
            Assert.False(StateAtStart().UpdateAvailable);
        }

        /// <summary>
        /// An interval of 25 days or more (the ini allows up to 365) still arms the timer for the
        /// time left when a WAN connect finds no check due.
        /// </summary>
        [Fact]
        public void WanConnect_LongIntervalNotDue_ArmsTimerWithoutError()
        {
            IUtilities utils = new Fake<IUtilities>().On("GetFullProgrammDataPath", a => m_dataDir).Object;
            INMUpdateConfig config = new Fake<INMUpdateConfig>().On("get_InstallVersionString", a => "3.0")
                .On("get_LastOnlineUpdateCheck", a => DateTime.Now.AddDays(-1)).On("get_UpdateNextLoadInterval", a => 30u).Object;
            EventHandler<WANStateEventArgs> wanChanged = null;
            IConnectionInformation connection = new Fake<IConnectionInformation>()
                .On("add_WANStateChanged", a => { wanChanged = (EventHandler<WANStateEventArgs>)a[0]; return null; })
                .On("IsConnectedWANState", a => true).Object;
            NMUpdateManager.NMUpdateManager manager = new NMUpdateManager.NMUpdateManager(new Tracer(), utils, config);
            try
            {
                manager.SetIConnectionInformation(connection);

                Assert.Null(Record.Exception(() => wanChanged(null, new WANStateEventArgs(WANState.UP))));
            }
            finally
            {
                ((IDisposable)manager).Dispose();
            }
        }
    }
}
