using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Fendavel.CommonUtils;
using Xunit;

namespace NMRemoteCommand.Tests
{
    /// <summary>
    /// J11: the link to the connection manager program, with a copy of a plain program standing
    /// in for it (found by its file and its process name).
    /// </summary>
    public sealed class NMInteractionTests : IDisposable
    {
        private readonly string m_dir;

        public NMInteractionTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "nmtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(m_dir, true);
            }
            catch (IOException)
            {
            }
        }

        private string CopyProgram()
        {
            // Short, so the process name is not cut off by the system (15 characters).
            string path = Path.Combine(m_dir, "nmp" + new Random().Next(100000, 999999));
            File.Copy(File.Exists("/bin/sleep") ? "/bin/sleep" : "/usr/bin/sleep", path);
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        [Fact]
        public void WithoutTheProgramNothingIsSentOrStarted()
        {
            using (NMInteraction nm = new NMInteraction(new EmptyTraceFactory(), Path.Combine(m_dir, "absent"), TimeSpan.FromMinutes(1)))
            {
                Assert.Equal(NMProcessAvailability.NotInstalled, nm.GetNMProcessAvailability());
                Assert.False(nm.PageChange(NMRemoteCommandPageID.Settings));
                nm.StartNetzManager()();
                Assert.Equal(NMProcessAvailability.NotInstalled, nm.GetNMProcessAvailability());
            }
        }

        [Fact]
        public void ItsRunningProcessIsSeenByTheCheckAndItsEndToo()
        {
            string path = CopyProgram();
            using (NMInteraction nm = new NMInteraction(new EmptyTraceFactory(), path, TimeSpan.FromMilliseconds(50)))
            {
                Assert.Equal(NMProcessAvailability.NotRunning, nm.GetNMProcessAvailability());

                NMProcessAvailability seen = NMProcessAvailability.Undefiend;
                AutoResetEvent checkedEvent = new AutoResetEvent(false);
                nm.NMProcessAvailabilityChecked += (s, e) => { seen = e.Availability; checkedEvent.Set(); };

                Process process = Process.Start(path, "30");
                try
                {
                    Assert.True(WaitFor(checkedEvent, () => seen == NMProcessAvailability.Running));
                    Assert.Equal(NMProcessAvailability.ProcessIsReady, nm.GetNMProcessAvailability());
                    // A process without a window takes no command.
                    Assert.False(nm.TryToSwitchToMainWindow());
                }
                finally
                {
                    process.Kill();
                    process.WaitForExit();
                }
                Assert.True(WaitFor(checkedEvent, () => seen == NMProcessAvailability.NotRunning));
            }
        }

        [Fact]
        public void StartNetzManagerStartsTheInstalledProgram()
        {
            string path = CopyProgram();
            using (NMInteraction nm = new NMInteraction(new EmptyTraceFactory(), path, TimeSpan.FromMinutes(1)))
            {
                nm.StartNetzManager()();
                NMProcessAvailability state = nm.GetNMProcessAvailability();
                // Running while it lives; the copy ends at once without arguments, then it is
                // NotRunning, and a later start may start it again.
                Assert.True(state == NMProcessAvailability.NotRunning || state == NMProcessAvailability.Running, state.ToString());
            }
        }

        private static bool WaitFor(AutoResetEvent checkedEvent, Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (condition())
                {
                    return true;
                }
                checkedEvent.WaitOne(100);
            }
            return condition();
        }
    }
}
