using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Interfaces;
using Shared.Tests;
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
                File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$*\" > \"$0.args\"\n");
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

        // ISettings (the web addresses) cannot be played under Mono: its WPF-typed members do not
        // load, so these commands run without it.
        private static CommandFactory NewFactory(Fake<INMUpdateManager> nmUpdates)
        {
            return new CommandFactory(Traces.Factory, null, new Fake<IUpdateManager>().Object, nmUpdates.Object);
        }

        [Fact]
        public void ShareCommandsStartExplorerAndNetUse()
        {
            CommandFactory factory = NewFactory(new Fake<INMUpdateManager>());

            factory.OpenInExplorer(@"D:\Music")();
            factory.MountShare(@"\\nas\music")();

            Assert.Equal(@"D:\Music", ArgumentsOf("explorer.exe"));
            // Mono splits arguments like a POSIX shell, which folds the leading double backslash.
            string net = ArgumentsOf("net.exe");
            Assert.StartsWith("use * \\", net);
            Assert.EndsWith(@"nas\music", net);
        }

        [Fact]
        public void ConnectionManagerInstallStartsTheInstallerAndPagesOpenInTheBrowser()
        {
            Fake<INMUpdateManager> nmUpdates = new Fake<INMUpdateManager>().On("StartUpdate", a => NMUpdateStatus.Success);
            CommandFactory factory = NewFactory(nmUpdates);

            factory.InstallNetzManager()();
            Thread.Sleep(300);
            Assert.Equal(new[] { "StartUpdate()" }, nmUpdates.Calls);
            Assert.False(File.Exists(Path.Combine(m_folder, "iexplore.exe.args")));

            factory.OpenDefaultBrowser("http://127.0.0.1/device")();
            Assert.Equal("http://127.0.0.1/device", ArgumentsOf("iexplore.exe"));
        }
    }
}
