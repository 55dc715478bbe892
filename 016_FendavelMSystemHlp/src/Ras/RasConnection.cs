/*
 * Defines connection option flags, the states a RAS connection passes through, and the status
 * structure that RasGetConnectStatus fills in.
 */
namespace Fendavel.MSystemHlp.Ras
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Bits combine, so for example 3 means both AllUsers and GlobalCreds.
    /// </summary>
    [Flags]
    public enum RasConnOptions : uint
    {
        RASCF_None = 0,
        RASCF_AllUsers = 0x00000001,
        RASCF_GlobalCreds = 0x00000002
    }

    public enum RasConnState : uint
    {
        RASCS_OpenPort = 0,
        RASCS_PortOpened = 1,
        RASCS_ConnectDevice = 2,
        RASCS_DeviceConnected = 3,
        RASCS_AllDevicesConnected = 4,
        RASCS_Authenticate = 5,
        RASCS_AuthNotify = 6,
        RASCS_AuthRetry = 7,
        RASCS_AuthCallback = 8,
        RASCS_AuthChangePassword = 9,
        RASCS_AuthProject = 10,
        RASCS_AuthLinkSpeed = 11,
        RASCS_AuthAck = 12,
        RASCS_ReAuthenticate = 13,
        RASCS_Authenticated = 14,
        RASCS_PrepareForCallback = 15,
        RASCS_WaitForModemReset = 16,
        RASCS_WaitForCallback = 17,
        RASCS_Projected = 18,
        RASCS_StartAuthentication = 19,
        RASCS_CallbackComplete = 20,
        RASCS_LogonNetwork = 21,
        RASCS_SubEntryConnected = 22,
        RASCS_SubEntryDisconnected = 23,
        /// <summary>
        /// Members after an explicit value count up from it. RASCS_Interactive is 0x1000 and
        /// RASCS_InvokeEapUI is 0x1004, while RASCS_Connected is 0x2000 and RASCS_Disconnected is
        /// 0x2001. Paused states therefore sit at 0x1000 and above, and final states at 0x2000 and
        /// above.
        /// </summary>
        RASCS_Interactive = RASCS_PAUSED,
        RASCS_RetryAuthentication,
        RASCS_CallbackSetByCaller,
        RASCS_PasswordExpired,
        RASCS_InvokeEapUI,
        RASCS_Connected = RASCS_DONE,
        RASCS_Disconnected,
        RASCS_PAUSED = 0x1000,
        RASCS_DONE = 0x2000
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
    public struct RasConnStatus
    {
        /// <summary>
        /// Must hold the marshaled byte size before the struct is passed by ref to
        /// RasGetConnectStatus.
        /// </summary>
        public uint dwSize;
        public RasConnState rasconnstate;
        public RasError dwError;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string szDeviceType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szPhoneNumber;
    }
}
