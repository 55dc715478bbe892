using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Fendavel.CommonUtils;
using Interfaces;

namespace NMRemoteCommand
{
    /// <summary>
    /// Finds the connection manager program by its file and its process, checks it on a timer and
    /// sends it commands as a registered window message to its main window: wParam holds the
    /// command, lParam the page.
    /// </summary>
    public sealed class NMInteraction : INMInteraction, IDisposable
    {
        private const string RemoteCommandMessageName = "NMRemoteCommand";
        private const int CommandPageChange = 1;
        private const int CommandSwitchToKompaktAnsicht = 2;
        private const int CommandSwitchToMainWindow = 3;
        private const int CommandStartBrowserWithDialing = 4;

        private readonly ITrace m_tracer;
        private readonly string m_programPath;
        private readonly string m_processName;
        private readonly Timer m_checkTimer;
        private volatile NMProcessAvailability m_availability;

        public event EventHandler<NMProcessAvailabilityChangedArgs> NMProcessAvailabilityChecked;

        /// <param name="programPath">file of the connection manager program</param>
        /// <param name="checkInterval">time between two checks of its process</param>
        public NMInteraction(ITraceFactory tFactory, string programPath, TimeSpan checkInterval)
        {
            m_tracer = tFactory.GetDebugTracer("NMInteraction");
            m_programPath = programPath;
            m_processName = string.IsNullOrEmpty(programPath) ? null : Path.GetFileNameWithoutExtension(programPath);
            m_availability = CheckAvailability();
            m_checkTimer = new Timer(OnCheckTimer, null, checkInterval, checkInterval);
        }

        public NMProcessAvailability GetNMProcessAvailability()
        {
            return m_availability;
        }

        public bool StartBrowserWithDialing()
        {
            return SendCommand(CommandStartBrowserWithDialing, 0);
        }

        public bool TryToSwitchToKompaktAnsicht()
        {
            return SendCommand(CommandSwitchToKompaktAnsicht, 0);
        }

        public bool TryToSwitchToMainWindow()
        {
            return SendCommand(CommandSwitchToMainWindow, 0);
        }

        public bool PageChange(NMRemoteCommandPageID pageID)
        {
            return SendCommand(CommandPageChange, (int)pageID);
        }

        public CommandDelegate StartNetzManager()
        {
            return () =>
            {
                if (m_availability != NMProcessAvailability.NotRunning)
                {
                    m_tracer.Writeline("StartNetzManager: not started, {0}", m_availability);
                    return;
                }
                Process.Start(m_programPath);
                Check();
            };
        }

        /// <summary>
        /// Checks the program once and raises NMProcessAvailabilityChecked.
        /// </summary>
        private void Check()
        {
            NMProcessAvailability availability = CheckAvailability();
            m_availability = availability;
            EventHandler<NMProcessAvailabilityChangedArgs> handler = NMProcessAvailabilityChecked;
            if (handler != null)
            {
                handler(this, new NMProcessAvailabilityChangedArgs(availability));
            }
        }

        public void Dispose()
        {
            m_checkTimer.Dispose();
        }

        private void OnCheckTimer(object state)
        {
            try
            {
                Check();
            }
            catch (Exception e)
            {
                m_tracer.TraceException(e);
            }
        }

        /// <summary>
        /// Running while its process lives, else NotRunning when its file is there (also right after
        /// StartNetzManager until its process is seen) and NotInstalled when not.
        /// </summary>
        private NMProcessAvailability CheckAvailability()
        {
            if (m_processName == null || !File.Exists(m_programPath))
            {
                return NMProcessAvailability.NotInstalled;
            }
            Process[] processes = Process.GetProcessesByName(m_processName);
            foreach (Process process in processes)
            {
                process.Dispose();
            }
            return processes.Length > 0 ? NMProcessAvailability.Running : NMProcessAvailability.NotRunning;
        }

        private bool SendCommand(int command, int page)
        {
            if (m_processName == null)
            {
                return false;
            }
            Process[] processes = Process.GetProcessesByName(m_processName);
            bool sent = false;
            foreach (Process process in processes)
            {
                IntPtr window = process.MainWindowHandle;
                if (!sent && window != IntPtr.Zero)
                {
                    sent = PostMessage(window, RegisterWindowMessage(RemoteCommandMessageName), (IntPtr)command, (IntPtr)page);
                }
                process.Dispose();
            }
            m_tracer.Writeline("command {0} page {1} sent: {2}", command, page, sent);
            return sent;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
