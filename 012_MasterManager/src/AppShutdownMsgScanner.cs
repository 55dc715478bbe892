using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Fendavel.CommonUtils;

[assembly: InternalsVisibleTo("Startup.Tests")]

namespace MasterManager
{
    /// <summary>
    /// Scans the messages of a hidden top-level window on its own thread for the shutdown message:
    /// WM_CLOSE (sent to the program's windows by installers and by taskkill) or WM_ENDSESSION
    /// with wParam TRUE. Either raises AppShutdown once.
    /// </summary>
    public sealed class AppShutdownMsgScanner : IAppShutdown
    {
        private const string WINDOW_CLASS = "CoCPitAppShutdownMsgScanner";
        internal const int WM_CLOSE = 0x0010;
        internal const int WM_ENDSESSION = 0x0016;

        private readonly ITrace m_trace;
        private WndProc m_wndProc;
        private int m_shutdownRaised;

        public event EventHandler AppShutdown;

        public AppShutdownMsgScanner(ITraceFactory traceFactory)
        {
            m_trace = traceFactory.GetDebugTracer();
        }

        /// <summary>
        /// Starts the message thread; without Windows there are no window messages to scan.
        /// </summary>
        public void Start()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                m_trace.Writeline("AppShutdownMsgScanner: no window messages on {0}", Environment.OSVersion.Platform);
                return;
            }

            Thread thread = new Thread(RunMessageLoop);
            thread.IsBackground = true;
            thread.Name = WINDOW_CLASS;
            thread.Start();
        }

        /// <summary>
        /// Returns true (and raises AppShutdown the first time) when the message asks the program
        /// to close.
        /// </summary>
        internal bool ScanMessage(int msg, IntPtr wParam)
        {
            bool isShutdown = (msg == WM_CLOSE) || (msg == WM_ENDSESSION && wParam != IntPtr.Zero);
            if (isShutdown && Interlocked.Exchange(ref m_shutdownRaised, 1) == 0)
            {
                m_trace.Writeline("AppShutdownMsgScanner: shutdown message {0}", msg);
                EventHandler handler = AppShutdown;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
            return isShutdown;
        }

        private void RunMessageLoop()
        {
            try
            {
                m_wndProc = OnWindowMessage;
                WNDCLASS windowClass = new WNDCLASS();
                windowClass.lpfnWndProc = Marshal.GetFunctionPointerForDelegate(m_wndProc);
                windowClass.hInstance = Marshal.GetHINSTANCE(typeof(AppShutdownMsgScanner).Module);
                windowClass.lpszClassName = WINDOW_CLASS;
                RegisterClassW(ref windowClass);

                IntPtr window = CreateWindowExW(0, WINDOW_CLASS, WINDOW_CLASS, 0, 0, 0, 0, 0, IntPtr.Zero, IntPtr.Zero, windowClass.hInstance, IntPtr.Zero);
                if (window == IntPtr.Zero)
                {
                    m_trace.Writeline("AppShutdownMsgScanner: no window, error {0}", Marshal.GetLastWin32Error());
                    return;
                }

                MSG msg;
                while (GetMessageW(out msg, IntPtr.Zero, 0, 0) > 0)
                {
                    DispatchMessageW(ref msg);
                }
            }
            catch (Exception ex)
            {
                m_trace.TraceException(ex);
            }
        }

        private IntPtr OnWindowMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (ScanMessage(msg, wParam))
            {
                return IntPtr.Zero;
            }
            return DefWindowProcW(hWnd, msg, wParam, lParam);
        }

        #region user32
        private delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public IntPtr lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int x;
            public int y;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern ushort RegisterClassW(ref WNDCLASS lpWndClass);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowExW(int dwExStyle, string lpClassName, string lpWindowName, int dwStyle, int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        [DllImport("user32.dll")]
        private static extern int GetMessageW(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

        [DllImport("user32.dll")]
        private static extern IntPtr DispatchMessageW(ref MSG lpMsg);

        [DllImport("user32.dll")]
        private static extern IntPtr DefWindowProcW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        #endregion
    }
}
