using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace NMUpdateManager
{
    /// <summary>
    /// Runs several independent checks for a debugger. The first positive check decides the result.
    /// </summary>
    internal sealed class DebuggerDetection
    {
        /// <summary>
        /// Every field is pointer-sized, so the structure size follows the process bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal sealed class ProcessBasicInformation
        {
            internal IntPtr ExitStatus;

            internal IntPtr PebBaseAddress;

            internal IntPtr AffinityMask;

            internal IntPtr BasePriority;

            internal IntPtr UniqueProcessId;

            internal IntPtr InheritedFromUniqueProcessId;
        }

        internal const uint PROCESS_QUERY_INFORMATION = 1024u;

        internal const uint PROCESS_DUP_HANDLE = 64u;

        internal const int STATUS_SUCCESS = 0;

        private static bool debuggerWindowFound;

        [DllImport("kernel32.dll", EntryPoint = "SetLastError", ExactSpelling = true)]
        internal static extern void SetLastError(uint errorCode);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true)]
        internal static extern int CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", EntryPoint = "OpenProcess", ExactSpelling = true)]
        internal static extern IntPtr OpenProcess(uint desiredAccess, int inheritHandle, uint processId);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId", ExactSpelling = true)]
        internal static extern uint GetCurrentProcessId();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern QueryProcessInformationFunc GetQueryProcessInformation(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern QueryDebugPortFunc GetQueryDebugPort(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern CheckRemoteDebuggerFunc GetCheckRemoteDebugger(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern DebuggerCheckFunc GetDebuggerCheck(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern OutputDebugStringFunc GetOutputDebugString(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern EnumWindowsFunc GetEnumWindows(IntPtr module, string procName);

        [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Auto)]
        internal static extern int GetClassName(IntPtr wnd, StringBuilder className, int maxCount);

        /// <summary>
        /// For EnumWindows a return of 0 stops enumeration and 1 continues. The match result is
        /// passed out through the static field.
        /// </summary>
        private static int EnumWindowsCallback(IntPtr wnd, IntPtr lParam)
        {
            // Compared case-insensitively against the class name of each top-level window.
            string[] debuggerClassNames = new string[]
            {
                "work_pl"
            };
            string className = GetWindowClassName(wnd);
            foreach (string debuggerClassName in debuggerClassNames)
            {
                if (string.Compare(className, debuggerClassName, true) == 0)
                {
                    debuggerWindowFound = true;
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Uses a buffer of 260 characters; longer class names come back truncated.
        /// </summary>
        internal static string GetWindowClassName(IntPtr wnd)
        {
            StringBuilder stringBuilder = new StringBuilder(260);
            GetClassName(wnd, stringBuilder, stringBuilder.Capacity);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Throws a plain Exception, so callers cannot catch it by a specific type.
        /// </summary>
        internal static void EnsureNoDebugger()
        {
            if (IsDebuggerAttached())
            {
                throw new Exception("Could not start the process (BE).");
            }
        }

        /// <summary>
        /// Checks run from cheapest to most expensive and return on the first hit. Any exception
        /// thrown along the way is swallowed, and the result is then false.
        /// </summary>
        internal static bool IsDebuggerAttached()
        {
            try
            {
                if (Debugger.IsAttached)
                {
                    return true;
                }

                IntPtr ntdll = LoadLibrary("ntdll.dll");
                // The function pointer is looked up at run time. A failed lookup yields null, and
                // that check is skipped.
                DebuggerCheckFunc debuggerCheck = GetDebuggerCheck(ntdll, "NtQueryInformationProcess");
                if (debuggerCheck != null && debuggerCheck() != 0)
                {
                    return true;
                }

                uint currentProcessId = GetCurrentProcessId();
                // 1024 is PROCESS_QUERY_INFORMATION. The finally block closes the handle even when
                // the check returns early.
                IntPtr processHandle = OpenProcess(1024u, 0, currentProcessId);
                if (processHandle != IntPtr.Zero)
                {
                    try
                    {
                        CheckRemoteDebuggerFunc checkRemoteDebugger = GetCheckRemoteDebugger(ntdll, "CheckRemoteDebuggerPresent");
                        if (checkRemoteDebugger != null)
                        {
                            int debuggerPresent = 0;
                            if (checkRemoteDebugger(processHandle, ref debuggerPresent) != 0 && debuggerPresent != 0)
                            {
                                return true;
                            }
                        }
                    }
                    finally
                    {
                        CloseHandle(processHandle);
                    }
                }

                // The handle value here comes from no open call. Only an exception from closing it
                // counts as a sign; a normal error return does not.
                bool closeFailed = false;
                try
                {
                    CloseHandle(new IntPtr(305419896));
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
                    EnumWindowsFunc enumWindows = GetEnumWindows(user32, "EnumWindows");
                    if (enumWindows != null)
                    {
                        // The static flag is cleared before each enumeration because it keeps its
                        // value between calls.
                        debuggerWindowFound = false;
                        // Enumeration runs synchronously, so the flag is final once this call
                        // returns.
                        enumWindows(new EnumWindowsProc(EnumWindowsCallback), IntPtr.Zero);
                        if (debuggerWindowFound)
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
            // Also reached when an exception was swallowed, so a failed check reads as no
            // debugger.
            return false;
        }

        internal delegate int QueryProcessInformationFunc(IntPtr ProcessHandle, int ProcessInformationClass, ProcessBasicInformation ProcessInformation, uint ProcessInformationLength, out uint ReturnLength);

        internal delegate int QueryDebugPortFunc(IntPtr ProcessHandle, int ProcessInformationClass, out uint debugPort, uint ProcessInformationLength, out uint ReturnLength);

        internal delegate int DebuggerCheckFunc();

        internal delegate void OutputDebugStringFunc([MarshalAs(UnmanagedType.LPStr)] string lpOutputString);

        internal delegate int CheckRemoteDebuggerFunc(IntPtr hProcess, ref int pbDebuggerPresent);

        internal delegate int EnumWindowsProc(IntPtr wnd, IntPtr lParam);

        internal delegate int EnumWindowsFunc(EnumWindowsProc lpEnumFunc, IntPtr lParam);
    }
}
