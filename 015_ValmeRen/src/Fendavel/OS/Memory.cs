using System;
using System.Runtime.InteropServices;

namespace Fendavel.OS
{
    /// <summary>
    /// Memory status of the machine (kernel32 GlobalMemoryStatusEx).
    /// </summary>
    public static class Memory
    {
        [StructLayout(LayoutKind.Sequential)]
        public sealed class MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;

            public MEMORYSTATUSEX()
            {
                dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// Reports that the memory status could not be read, with the Win32 error.
        /// </summary>
        public static void NotSupported()
        {
            System.Diagnostics.Trace.WriteLine(String.Format("GlobalMemoryStatusEx failed: {0}", Marshal.GetLastWin32Error()));
        }
    }
}
