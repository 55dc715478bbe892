using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Interfaces;
using Xunit;

namespace Adaptors.Tests
{
    /// <summary>
    /// The programs the commands start are played by scripts of the same names on the PATH, which
    /// write their arguments to a file.
    /// </summary>
    public sealed class CommandTests : IDisposable
    {
        private readonly string m_folder;
        private readonly string m_oldPath;

        public CommandTests()
        {
            m_folder = Path.Combine(Path.GetTempPath(), "AdaptorsTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
            foreach (string name in new[] { "explorer.exe", "net.exe", "iexplore.exe" })
            {
                string script = Path.Combine(m_folder, name);
                File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"$0.args\"\n");
                Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            }
            m_oldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", m_folder + Path.PathSeparator + m_oldPath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", m_oldPath);
            Directory.Delete(m_folder, true);
        }

        private string ArgumentsOf(string name)
        {
            string file = Path.Combine(m_folder, name + ".args");
            for (int i = 0; i < 100 && File.Exists(file) == false; i++) { Thread.Sleep(50); }
            Thread.Sleep(50);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        private static CommandFactory NewFactory(NMUpdateStatus nmInstall)
        {
            Fake<IRedirectWebUri> redirect = new Fake<IRedirectWebUri>().On("GetUri", a => "http://127.0.0.1/" + a[0]);
            Fake<ISettings> settings = new Fake<ISettings>().On("get_RedirectWebUri", a => redirect.Object);
            Fake<INMUpdateManager> nmUpdates = new Fake<INMUpdateManager>().On("StartUpdate", a => nmInstall);
            return new CommandFactory(Traces.Factory, settings.Object, new Fake<IUpdateManager>().Object, nmUpdates.Object);
        }

        [Fact]
        public void ShareCommandsStartExplorerAndNetUse()
        {
            CommandFactory factory = NewFactory(NMUpdateStatus.Success);

            factory.OpenInExplorer(@"\\nas\music")();
            factory.MountShare(@"\\nas\music")();

            Assert.Equal(@"\\nas\music", ArgumentsOf("explorer.exe"));
            Assert.Equal(@"use * \\nas\music", ArgumentsOf("net.exe"));
        }

        [Fact]
        public void FailedConnectionManagerInstallOpensItsDownloadPage()
        {
            NewFactory(NMUpdateStatus.Success).InstallNetzManager()();
            Thread.Sleep(300);
            Assert.False(File.Exists(Path.Combine(m_folder, "iexplore.exe.args")));

            NewFactory(NMUpdateStatus.ErrorUnknown).InstallNetzManager()();
            Assert.Equal("http://127.0.0.1/" + RedirectWebUriType.ui_nm_notinstalled, ArgumentsOf("iexplore.exe"));
        }
    }
}
