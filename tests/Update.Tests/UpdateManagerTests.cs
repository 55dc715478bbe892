using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Fendavel.CommonUtils;
using Interfaces;
using Shared.Tests;
using Xunit;

namespace Update.Tests
{
    /// <summary>
    /// J17: 021 UpdateManager checks for a program update against an update server on 127.0.0.1
    /// (its address comes from ISettings.RedirectWebUri for upd_update_ini), raises progress,
    /// state and the push notification, and stores the check time.
    /// </summary>
    public class UpdateManagerTests : IDisposable
    {
        private sealed class Config : IUpdateConfig
        {
            public DateTime LastOnlineUpdateCheck { get; set; }
            public uint UpdateNextLoadInterval { get; set; }
            public string InstallVersionString { get { return "1.0"; } }
            public string LastHandledPushInfoID { get; set; }
        }

        private const string UpdateIni = "[CoCPitUpdate]\r\n1.0=Update 2.0\r\n[Update 2.0]\r\nDescription=Faster\\nSafer\r\n[CoCPit]\r\nnext_load=3\r\n"
            + "[PushInfo]\r\nPushInfoID=p1\r\nPushInfoText=News\r\nPushInfoLinkText=More\r\nPushInfoLinkURL=http://127.0.0.1/news\r\n";

        private readonly string m_dataDir = Path.Combine(Path.GetTempPath(), "upd_" + Guid.NewGuid().ToString("N"));
        private readonly int m_port;
        private readonly HttpListener m_server = new HttpListener();
        private readonly Config m_config = new Config { UpdateNextLoadInterval = 7 };
        private readonly Fake<IConnectionInformation> m_connection = new Fake<IConnectionInformation>();
        private readonly List<object> m_events = new List<object>();
        private string m_served;
        private int m_requests;
        private EventHandler<WANStateEventArgs> m_wanChanged;
        private IUpdateManager m_manager;

        public UpdateManagerTests()
        {
            Directory.CreateDirectory(m_dataDir);
            m_connection.On("add_WANStateChanged", a => { m_wanChanged = (EventHandler<WANStateEventArgs>)a[0]; return null; })
                        .On("IsConnectedWANState", a => (WANState)a[0] == WANState.UP);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            m_port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        public void Dispose()
        {
            if (m_manager != null)
            {
                ((IDisposable)m_manager).Dispose();
            }
            if (m_server.IsListening)
            {
                m_server.Close();
            }
            Directory.Delete(m_dataDir, true);
        }

        /// <summary>
        /// Serves m_served as /updates.ini, 404 for anything else or while m_served is null.
        /// </summary>
        private void Serve()
        {
            m_server.Prefixes.Add("http://127.0.0.1:" + m_port + "/");
            m_server.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = m_server.GetContext();
                        Interlocked.Increment(ref m_requests);
                        byte[] body = Encoding.ASCII.GetBytes(m_served ?? "");
                        context.Response.StatusCode = (m_served != null && context.Request.Url.AbsolutePath == "/updates.ini") ? 200 : 404;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        private IUpdateManager NewManager()
        {
            Fake<IUtilities> utils = new Fake<IUtilities>().On("GetFullProgrammDataPath", a => Path.Combine(m_dataDir, (string)a[0]));
            IRedirectWebUri redirect = new Fake<IRedirectWebUri>().On("GetUri", a => "http://127.0.0.1:" + m_port + "/updates.ini").Object;
            ISettings settings = new Fake<ISettings>().On("get_RedirectWebUri", a => redirect).Object;
            UpdateManager.UpdateManager manager = new UpdateManager.UpdateManager(new Tracer(), utils.Object, m_connection.Object, m_config, settings);
            manager.UpdateCheckProgressChanged += (s, e) => { lock (m_events) m_events.Add(e.Value); };
            manager.UpdateCheckStateChanged += (s, e) => { lock (m_events) m_events.Add(e.Value); };
            manager.NotificationChanged += (s, e) => { lock (m_events) m_events.Add(e); };
            m_manager = manager;
            return manager;
        }

        /// <summary>
        /// Waits for a progress event other than "in progress" and returns it.
        /// </summary>
        private UpdateCheckProcessing CheckResult()
        {
            for (int i = 0; i < 200; i++)
            {
                lock (m_events)
                {
                    foreach (object e in m_events)
                    {
                        if (e is UpdateCheckProcessing && (UpdateCheckProcessing)e != UpdateCheckProcessing.UpdateCheckInProgress)
                        {
                            return (UpdateCheckProcessing)e;
                        }
                    }
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no check result");
        }

        private T Last<T>() where T : class
        {
            lock (m_events)
            {
                return m_events.FindLast(e => e is T) as T;
            }
        }

        [Fact]
        public void CheckFindsUpdate_RaisesNotificationAndState_StoresCheckTime_ClosedNotificationGoes()
        {
            m_served = UpdateIni;
            Serve();
            IUpdateManager manager = NewManager();

            manager.StartUpdateCheck();

            Assert.Equal(UpdateCheckProcessing.UpdateAvailable, CheckResult());
            Assert.Equal(UpdateCheckProcessing.UpdateCheckInProgress, m_events[0]);
            IUpdateCheckState state = Last<IUpdateCheckState>();
            Assert.True(state.UpdateAvailable);
            Assert.Equal("2.0", state.CoCPitUpdateVersion);
            Assert.Equal("Faster" + Environment.NewLine + "Safer", state.Description);
            Assert.Equal("2.0", manager.GetUpdateCheckState().CoCPitUpdateVersion);
            Assert.Equal(UpdateCheckProcessing.UpdateAvailable, manager.GetUpdateCheckProcessing());
            INotification notification = Last<NotificationChangedEventArgs>().Notification;
            Assert.Equal("p1", notification.Id);
            Assert.Equal("News", notification.Text);
            Assert.Equal("http://127.0.0.1/news", notification.LinkUrl);
            Assert.True(DateTime.Now - m_config.LastOnlineUpdateCheck < TimeSpan.FromMinutes(1));
            Assert.Equal(3u, m_config.UpdateNextLoadInterval);

            INotificationSystem notifications = (INotificationSystem)manager;
            notifications.NotificationClosed("p1");
            Assert.Null(Last<NotificationChangedEventArgs>().Notification);
            Assert.Null(notifications.GetNotification());
        }

        [Fact]
        public void CheckFindsNone_NoUpdateAndNoNotification()
        {
            m_served = "[CoCPitUpdate]\r\n0.9=Update 2.0\r\n[CoCPit]\r\nnext_load=0\r\n";
            Serve();
            IUpdateManager manager = NewManager();

            manager.StartUpdateCheck();

            Assert.Equal(UpdateCheckProcessing.NoUpdateAvailable, CheckResult());
            Assert.False(Last<IUpdateCheckState>().UpdateAvailable);
            Assert.Null(Last<NotificationChangedEventArgs>().Notification);
            Assert.Equal(7u, m_config.UpdateNextLoadInterval);
        }

        /// <summary>
        /// A missing ini (404) is an unknown error, a server that does not answer is unreachable;
        /// neither changes the stored state or the check time.
        /// </summary>
        [Fact]
        public void CheckFails_ServerWithoutIniOrDown_ReportsErrorAndKeepsState()
        {
            Serve();
            IUpdateManager manager = NewManager();
            manager.StartUpdateCheck();
            Assert.Equal(UpdateCheckProcessing.ErrorUnknown, CheckResult());

            m_server.Close();
            lock (m_events) m_events.Clear();
            manager.StartUpdateCheck();
            Assert.Equal(UpdateCheckProcessing.ErrorHostUnreachable, CheckResult());

            Assert.Null(Last<IUpdateCheckState>());
            Assert.Equal(DateTime.MinValue, m_config.LastOnlineUpdateCheck);
            Assert.False(manager.GetUpdateCheckState().UpdateAvailable);
        }
    
        /// <summary>
        /// At start the ini stored by the last check gives the state and the notification.
        /// </summary>
        [Fact]
        public void StartReadsStoredIni()
        {
            File.WriteAllText(Path.Combine(m_dataDir, "updates.ini"), UpdateIni);

            IUpdateManager manager = NewManager();

            Assert.Equal("2.0", manager.GetUpdateCheckState().CoCPitUpdateVersion);
            Assert.Equal("p1", ((INotificationSystem)manager).GetNotification().Id);
        }

        /// <summary>
        /// A WAN connect checks in the background only when the interval has run out, and then
        /// raises state and notification but no progress.
        /// </summary>
        [Fact]
        public void WanConnect_ChecksSilentlyOnlyWhenDue()
        {
            m_served = UpdateIni;
            Serve();
            m_config.LastOnlineUpdateCheck = DateTime.Now.AddDays(-1);
            NewManager();
            m_wanChanged(null, new WANStateEventArgs(WANState.UP));
            Thread.Sleep(300);
            Assert.Equal(0, m_requests);
            ((IDisposable)m_manager).Dispose();

            m_config.LastOnlineUpdateCheck = DateTime.Now.AddDays(-8);
            NewManager();
            m_wanChanged(null, new WANStateEventArgs(WANState.DOWN));
            Thread.Sleep(300);
            Assert.Equal(0, m_requests);
            m_wanChanged(null, new WANStateEventArgs(WANState.UP));
            for (int i = 0; i < 200 && Last<IUpdateCheckState>() == null; i++)
            {
                Thread.Sleep(50);
            }
            Thread.Sleep(200);

            Assert.True(Last<IUpdateCheckState>().UpdateAvailable);
            Assert.Equal("p1", Last<NotificationChangedEventArgs>().Notification.Id);
            lock (m_events) Assert.DoesNotContain(m_events, e => e is UpdateCheckProcessing);
        }

        /// <summary>
        /// An interval of 25 days or more (next_load allows up to 365) still arms the timer for
        /// the time left.
        /// </summary>
        [Fact]
        public void WanConnect_LongIntervalNotDue_ArmsTimerWithoutError()
        {
            m_config.UpdateNextLoadInterval = 30;
            m_config.LastOnlineUpdateCheck = DateTime.Now.AddDays(-1);
            NewManager();

            Assert.Null(Record.Exception(() => m_wanChanged(null, new WANStateEventArgs(WANState.UP))));
        }
    }
}
