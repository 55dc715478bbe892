using System;
using System.Runtime.InteropServices;

namespace Fendavel.MSystemHlp.Web
{
    /// <summary>
    /// wininet.dll calls and structures used to read the proxy settings.
    /// </summary>
    internal static class WinInetInterop
    {
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern Int32 InternetQueryOption(IntPtr hInternet, InternetOptions dwOption, IntPtr lpBuffer, ref UInt32 lpdwBufferLength);
    }

    internal enum InternetOptions : uint
    {
        INTERNET_OPTION_PROXY = 38,
        INTERNET_OPTION_PER_CONNECTION_OPTION = 75
    }

    public enum InternetOpenType : uint
    {
        INTERNET_OPEN_TYPE_PRECONFIG = 0,
        INTERNET_OPEN_TYPE_DIRECT = 1,
        INTERNET_OPEN_TYPE_PROXY = 3,
        INTERNET_OPEN_TYPE_PRECONFIG_WITH_NO_AUTOPROXY = 4
    }

    public enum InternetPerConnOptions : uint
    {
        INTERNET_PER_CONN_FLAGS = 1,
        INTERNET_PER_CONN_PROXY_SERVER = 2,
        INTERNET_PER_CONN_PROXY_BYPASS = 3,
        INTERNET_PER_CONN_AUTOCONFIG_URL = 4,
        INTERNET_PER_CONN_AUTODISCOVERY_FLAGS = 5,
        INTERNET_PER_CONN_AUTOCONFIG_SECONDARY_URL = 6,
        INTERNET_PER_CONN_AUTOCONFIG_RELOAD_DELAY_MINS = 7,
        INTERNET_PER_CONN_AUTOCONFIG_LAST_DETECT_TIME = 8,
        INTERNET_PER_CONN_AUTOCONFIG_LAST_DETECT_URL = 9
    }

    /// <summary>
    /// INTERNET_PER_CONN_FLAGS values: how a connection reaches the internet.
    /// </summary>
    [Flags]
    public enum ProxyTypeFlags : uint
    {
        PROXY_TYPE_DIRECT = 0x00000001,
        PROXY_TYPE_PROXY = 0x00000002,
        PROXY_TYPE_AUTO_PROXY_URL = 0x00000004,
        PROXY_TYPE_AUTO_DETECT = 0x00000008
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct INTERNET_PROXY_INFO
    {
        internal InternetOpenType dwAccessType;
        internal IntPtr lpszProxy;
        internal IntPtr lpszProxyBypass;
    }

    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Auto)]
    internal struct INTERNET_PER_CONN_VALUE
    {
        [FieldOffset(0)]
        internal UInt32 dwValue;
        [FieldOffset(0)]
        internal IntPtr pszValue;
        [FieldOffset(0)]
        internal FILETIME ftValue;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct INTERNET_PER_CONN_OPTION_LIST
    {
        internal UInt32 dwSize;
        internal string pszConnection;
        internal UInt32 dwOptionCount;
        internal UInt32 dwOptionError;
        internal IntPtr pOptions;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct FILETIME
    {
        private uint dwLowDateTime;
        private uint dwHighDateTime;

        public DateTime GetDateTime()
        {
            return new DateTime(1601, 1, 1).AddTicks(dwLowDateTime + ((long)dwHighDateTime << 32));
        }
    }
}
