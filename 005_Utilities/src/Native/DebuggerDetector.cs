using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

namespace Native
{
    internal sealed class DebuggerDetector
    {
        internal const uint PROCESS_QUERY_INFORMATION = 0x400;
        internal const uint PROCESS_DUP_HANDLE = 0x40;

        internal const int ProcessBasicInformation = 0;

        private static bool s_suspiciousWindowFound;

        [DllImport("kernel32.dll", EntryPoint = "SetLastError", ExactSpelling = true)]
        internal static extern void SetLastError(uint dwErrCode);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true)]
        internal static extern int CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", EntryPoint = "OpenProcess", ExactSpelling = true)]
        internal static extern IntPtr OpenProcess(uint dwDesiredAccess, int bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId", ExactSpelling = true)]
        internal static extern uint GetCurrentProcessId();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern QueryInformationProcessDelegate GetQueryInformationProcess(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern QueryDebugPortDelegate GetQueryDebugPort(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern CheckRemoteDebuggerPresentDelegate GetCheckRemoteDebuggerPresent(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern IntFunctionDelegate GetIntFunction(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern OutputDebugStringDelegate GetOutputDebugString(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern EnumThreadWindowsDelegate GetEnumThreadWindows(IntPtr hModule, string procName);

        [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Auto)]
        internal static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);

        [StructLayout(LayoutKind.Sequential)]
        internal sealed class ProcessBasicInformationData
        {
            internal IntPtr ExitStatus;
            internal IntPtr PebBaseAddress;
            internal IntPtr AffinityMask;
            internal IntPtr BasePriority;
            internal IntPtr UniqueProcessId;
            internal IntPtr InheritedFromUniqueProcessId;
        }

        internal delegate int QueryInformationProcessDelegate(IntPtr ProcessHandle, int ProcessInformationClass,
            ProcessBasicInformationData ProcessInformation, uint ProcessInformationLength,
            out uint ReturnLength);

        internal delegate int QueryDebugPortDelegate(IntPtr ProcessHandle, int ProcessInformationClass,
            out uint debugPort, uint ProcessInformationLength,
            out uint ReturnLength);

        internal delegate int IntFunctionDelegate();

        internal delegate void OutputDebugStringDelegate([MarshalAs(UnmanagedType.LPStr)] string lpOutputString);

        internal delegate int CheckRemoteDebuggerPresentDelegate(IntPtr hProcess, ref int pbDebuggerPresent);

        internal delegate int EnumWindowsProc(IntPtr wnd, IntPtr lParam);

        internal delegate int EnumThreadWindowsDelegate(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        /// <summary>
        /// This is the enumeration callback: returning 0 stops enumeration at the first match, 1
        /// continues. The match is reported through the static flag.
        /// </summary>
        private static int CheckWindowClass(IntPtr window, IntPtr lParam)
        {
            string[] suspiciousClasses = new string[] { "Qt5QWindowIcon" };
            string className = GetWindowClassName(window);
            foreach (string suspiciousClass in suspiciousClasses)
            {
                // The comparison ignores case.
                if (string.Compare(className, suspiciousClass, true) == 0)
                {
                    s_suspiciousWindowFound = true;
                    return 0;
                }
            }

            return 1;
        }

        internal static string GetWindowClassName(IntPtr window)
        {
            // Class names longer than the buffer are truncated.
            StringBuilder className = new StringBuilder(260);
            GetClassName(window, className, className.Capacity);
            return className.ToString();
        }

        internal static void ThrowIfDebugged()
        {
            if (IsDebugged())
            {
                throw new Exception(@"Dies ist eine lizensierte Kopie der CoCPit NavEditor Entwicklungsumgebung - 60153160 - 20150623 - 17:47:01 - 4.3.4 (EldaRel)");
            }
        }

        /// <summary>
        /// Runs the checks in order and returns at the first positive one. Any exception from the
        /// checks is swallowed and reported as false.
        /// </summary>
        internal static bool IsDebugged()
        {
            try
            {
                if (Debugger.IsAttached)
                {
                    return true;
                }

                IntPtr ntdll = LoadLibrary("ntdll.dll");
                IntFunctionDelegate breakPoint = GetIntFunction(ntdll, "DbgBreakPoint");
                if (breakPoint != null && breakPoint() != 0)
                {
                    return true;
                }

                uint processId = GetCurrentProcessId();
                IntPtr process = OpenProcess(PROCESS_QUERY_INFORMATION, 0, processId);

                // The handle is closed in the finally block, even when a check returns early.
                if (process != IntPtr.Zero)
                {
                    try
                    {
                        CheckRemoteDebuggerPresentDelegate checkRemote = GetCheckRemoteDebuggerPresent(ntdll, "CheckRemoteDebuggerPresent");
                        if (checkRemote != null)
                        {
                            int debuggerPresent = 0;

                            // A positive result needs both a nonzero call result and a nonzero out
                            // flag.
                            if (checkRemote(process, ref debuggerPresent) != 0 && debuggerPresent != 0)
                            {
                                return true;
                            }
                        }
                    }
                    finally
                    {
                        CloseHandle(process);
                    }
                }

                bool closeFailed = false;

                try
                {
                    // Only an exception counts as a positive result here; the return value is
                    // ignored.
                    int closeResult = CloseHandle(new IntPtr(0x12345678));
                }
                catch
                {
                    closeFailed = true;
                }

                if (closeFailed)
                {
                    return true;
                }

                try
                {
                    IntPtr user32 = LoadLibrary("user32.dll");
                    EnumThreadWindowsDelegate enumThreadWindows = GetEnumThreadWindows(user32, "EnumThreadWindows");
                    if (enumThreadWindows != null)
                    {
                        // The flag is static, so it is reset before each enumeration; otherwise an
                        // earlier hit would persist.
                        s_suspiciousWindowFound = false;
                        int enumResult = enumThreadWindows(new EnumWindowsProc(CheckWindowClass), IntPtr.Zero);

                        if (s_suspiciousWindowFound)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
