/*
 * Native layout of one active connection as returned by RasEnumConnections, plus a managed bundle
 * pairing such a connection with its status, addresses and result code.
 */
namespace Fendavel.MSystemHlp.Ras
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
    public struct RasConn
    {
        /// <summary>
        /// Byte size of the marshaled struct. RAS checks it, so it must be set before the struct or
        /// array is passed.
        /// </summary>
        public uint dwSize;
        public IntPtr hrasconn;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
        public string szEntryname;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string szDeviceType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szPhonebook;
        public uint dwSubEntry;
        public Guid guidEntry;
        public RasConnOptions dwFlags;
        private Luid luid;
    }

    /// <summary>
    /// Holds managed IPAddress references and has no layout attributes, so it is a managed
    /// aggregate only.
    /// </summary>
    public struct RasConnEx
    {
        public RasConn conn;
        public RasConnStatus status;
        public System.Net.IPAddress IpAddress;
        public System.Net.IPAddress ServerIpAddress;
        public RasError rc;

    }
}
