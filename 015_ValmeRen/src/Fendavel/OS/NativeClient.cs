using System;
using System.Runtime.InteropServices;

namespace Fendavel.OS
{
    /// <summary>
    /// Processor clocks of the machine (powrprof CallNtPowerInformation, ProcessorInformation).
    /// </summary>
    public static class NativeClient
    {
        public struct ProcessorClockInfo
        {
            public uint ProcessorNumber;
            public uint MaxMhz;
            public uint CurrentMhz;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct PROCESSOR_POWER_INFORMATION
        {
            public uint Number;
            public uint MaxMhz;
            public uint CurrentMhz;
            public uint MhzLimit;
            public uint MaxIdleState;
            public uint CurrentIdleState;
        }

        const int ProcessorInformation = 11;

        [DllImport("powrprof.dll")]
        static extern uint CallNtPowerInformation(int informationLevel, IntPtr lpInputBuffer, uint nInputBufferSize,
            [Out] PROCESSOR_POWER_INFORMATION[] lpOutputBuffer, uint nOutputBufferSize);

        /// <summary>
        /// One entry per logical processor; an empty array and an error code where the clocks
        /// cannot be read.
        /// </summary>
        public static SystemErrorCodes NC_GetProcessorCurrentMaxClocks(out ProcessorClockInfo[] clocks)
        {
            clocks = new ProcessorClockInfo[0];
            PROCESSOR_POWER_INFORMATION[] ppi = new PROCESSOR_POWER_INFORMATION[Environment.ProcessorCount];
            uint status;
            try
            {
                status = CallNtPowerInformation(ProcessorInformation, IntPtr.Zero, 0, ppi,
                    (uint)(ppi.Length * Marshal.SizeOf(typeof(PROCESSOR_POWER_INFORMATION))));
            }
            catch (DllNotFoundException)
            {
                return SystemErrorCodes.ERROR_NOT_SUPPORTED;
            }
            catch (EntryPointNotFoundException)
            {
                return SystemErrorCodes.ERROR_NOT_SUPPORTED;
            }
            // NTSTATUS: 0 is success
            if (status != 0)
            {
                return SystemErrorCodes.ERROR_GEN_FAILURE;
            }
            clocks = new ProcessorClockInfo[ppi.Length];
            for (int i = 0; i < ppi.Length; i++)
            {
                clocks[i].ProcessorNumber = ppi[i].Number;
                clocks[i].MaxMhz = ppi[i].MaxMhz;
                clocks[i].CurrentMhz = ppi[i].CurrentMhz;
            }
            return SystemErrorCodes.ERROR_SUCCESS;
        }
    }
}
