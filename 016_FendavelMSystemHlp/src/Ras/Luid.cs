using System.Runtime.InteropServices;

namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// The Win32 LUID (winnt.h), the last field of RASCONN; written from RasConn.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Luid
    {
        public uint LowPart;
        public int HighPart;
    }
}
