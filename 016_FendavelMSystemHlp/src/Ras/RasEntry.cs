/*
 * Builds a sequentially laid out dial-up entry for the Windows Remote Access Service API and fills
 * it with defaults picked by device type. The constructor asks RasHelper whether the device type
 * is PPPoE, ISDN or modem, in that order, and sets the entry type and both option bitmasks from
 * the first match only. Every other field gets a fixed zero, null or enum default. dwSize is taken
 * from this managed layout itself.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Reflection;
using System.Security;
using System.Security.Permissions;

namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// Sequential layout makes the marshaler place fields in declaration order. CharSet.Auto picks
    /// the platform's character width for the inline string buffers. Because of this, reordering,
    /// adding or removing a field moves the offsets the native side reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), Obfuscation(Exclude=true)]
    public struct RasEntry
    {

        /// <summary>
        /// Holds the marshaled size of this struct. The constructor sets it from Marshal.SizeOf, so
        /// it follows whatever fields are declared below.
        /// </summary>
        public uint dwSize;

        public RasEntryOptions dwfOptions;

        public uint dwCountryID;

        public uint dwCountryCode;

        /// <summary>
        /// ByValTStr embeds a fixed inline buffer of SizeConst characters instead of a pointer.
        /// When marshaling, a longer string is cut to fit, with room kept for the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string szAreaCode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szLocalPhoneNumber;

        public uint dwAlternateOffset;

        public RasIpAddr ipaddr;

        public RasIpAddr ipaddrDns;

        public RasIpAddr ipaddrDnsAlt;

        public RasIpAddr ipaddrWins;

        public RasIpAddr ipaddrWinsAlt;

        public uint dwFrameSize;

        public RasEntryProtocolOptions dwfNetProtocols;

        public RasEntryFramingOptions dwFramingProtocol;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szScript;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szAutodialDll;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szAutodialFunc;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string szDeviceType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szDeviceName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string szX25PadType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
        public string szX25Address;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
        public string szX25Facilities;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
        public string szX25UserData;

        public uint dwChannels;

        public uint dwReserved1;

        public uint dwReserved2;

        public uint dwSubEntries;

        public RasEntryDialMode dwDialMode;

        public uint dwDialExtraPercent;

        public uint dwDialExtraSampleSeconds;

        public uint dwHangUpExtraPercent;

        public uint dwHangUpExtraSampleSeconds;

        /// <summary>
        /// Typed as the idle-disconnect enum so its named constants can be assigned. Because the
        /// type is uint-backed, any other uint value can also be cast into it.
        /// </summary>
        public RasEntryIdleDisconnectConst dwIdleDisconnectSeconds;

        public RasEntryTypes dwType;

        public RasEntryEncryptionTypes dwEncryptionType;

        public uint dwCustomAuthKey;
        
        public Guid guidId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szCustomDialDll;

        public RasEntryVPNStrategies dwVpnStrategy;

        public RasEntryOptions2 dwfOptions2;

        public uint dwfOptions3;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szDnsSuffix;

        public uint dwTcpWindowSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szPrerequisitePbk;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
        public string szPrerequisiteEntry;

        public uint dwRedialCount;

        public uint dwRedialPause;

        /// <summary>
        /// Assigns every field, because a C# struct constructor must set all fields before it
        /// returns. The four arguments give the entry its only text. Everything else is derived
        /// from deviceType or defaulted.
        /// </summary>
        public RasEntry(string deviceType, string deviceName, string localPhoneNumber, string customDialDll)
        {
            //required fields
            this.szDeviceType = deviceType;
            this.szDeviceName = deviceName;
            this.szLocalPhoneNumber = localPhoneNumber;
            this.szCustomDialDll = customDialDll;

            //start flags
            this.dwFramingProtocol = RasEntryFramingOptions.RASFP_Ppp;
            this.dwfNetProtocols = RasEntryProtocolOptions.RASNP_Ip;
            // The options and type start empty. A device type that matches none of the branches
            // below therefore leaves an entry with only PPP framing and IP set.
            this.dwfOptions = RasEntryOptions.RASEO_None;
            this.dwfOptions2 = RasEntryOptions2.RASEO2_None;
            this.dwType = RasEntryTypes.RASET_None;

            // The PPPoE check runs first, then ISDN, then modem, and only the first match applies.
            // A type that satisfied several predicates would get the earliest branch's settings.
            if (RasHelper.RasIsPppoeType(deviceType))
            {
                //connection with user/password
                this.dwType = RasEntryTypes.RASET_Broadband;
                // Broadband entries get RASEO_Custom. They leave out IP header compression and the
                // phone-number preview and sharing flags that the ISDN and modem branches set.
                this.dwfOptions =
                    RasEntryOptions.RASEO_RemoteDefaultGateway |
                    RasEntryOptions.RASEO_ModemLights |
                    RasEntryOptions.RASEO_SwCompression |
                    RasEntryOptions.RASEO_SecureLocalFiles |
                    RasEntryOptions.RASEO_RequirePAP |
                    RasEntryOptions.RASEO_RequireSPAP |
                    RasEntryOptions.RASEO_Custom |
                    RasEntryOptions.RASEO_PreviewUserPw |
                    RasEntryOptions.RASEO_ShowDialingProgress |
                    RasEntryOptions.RASEO_RequireCHAP |
                    RasEntryOptions.RASEO_RequireMsCHAP |
                    RasEntryOptions.RASEO_RequireMsCHAP2;

                // Includes DontNegotiateMultilink but not SharePhoneNumbers, the reverse of the
                // ISDN mask.
                this.dwfOptions2 =
                    RasEntryOptions2.RASEO2_SecureFileAndPrint |
                    RasEntryOptions2.RASEO2_SecureClientForMSNet |
                    RasEntryOptions2.RASEO2_DontNegotiateMultilink |
                    RasEntryOptions2.RASEO2_Internet |
                    RasEntryOptions2.RASEO2_DisableNbtOverIP;
            }
            else if (RasHelper.RasIsIsdnType(deviceType))
            {
                this.dwType = RasEntryTypes.RASET_Phone;
                // Same options mask as the modem branch; the two phone branches differ only in
                // dwfOptions2.
                this.dwfOptions =
                    RasEntryOptions.RASEO_IpHeaderCompression |
                    RasEntryOptions.RASEO_RemoteDefaultGateway |
                    RasEntryOptions.RASEO_ModemLights |
                    RasEntryOptions.RASEO_SwCompression |
                    RasEntryOptions.RASEO_SecureLocalFiles |
                    RasEntryOptions.RASEO_RequirePAP |
                    RasEntryOptions.RASEO_RequireSPAP |
                    RasEntryOptions.RASEO_PreviewPhoneNumber |
                    RasEntryOptions.RASEO_SharedPhoneNumbers |
                    RasEntryOptions.RASEO_PreviewUserPw |
                    RasEntryOptions.RASEO_ShowDialingProgress |
                    RasEntryOptions.RASEO_RequireCHAP |
                    RasEntryOptions.RASEO_RequireMsCHAP |
                    RasEntryOptions.RASEO_RequireMsCHAP2;

                // Leaves out DontNegotiateMultilink, DontUseRasCredentials and ReconnectIfDropped,
                // which the modem mask below adds.
                this.dwfOptions2 =
                    RasEntryOptions2.RASEO2_SecureFileAndPrint |
                    RasEntryOptions2.RASEO2_SecureClientForMSNet |
                    RasEntryOptions2.RASEO2_Internet |
                    RasEntryOptions2.RASEO2_DisableNbtOverIP |
                    RasEntryOptions2.RASEO2_SharePhoneNumbers;
            }
            else if (RasHelper.RasIsModemType(deviceType))
            {
                this.dwType = RasEntryTypes.RASET_Phone;
                this.dwfOptions =
                    RasEntryOptions.RASEO_IpHeaderCompression |
                    RasEntryOptions.RASEO_RemoteDefaultGateway |
                    RasEntryOptions.RASEO_ModemLights |
                    RasEntryOptions.RASEO_SwCompression |
                    RasEntryOptions.RASEO_SecureLocalFiles |
                    RasEntryOptions.RASEO_RequirePAP |
                    RasEntryOptions.RASEO_RequireSPAP |
                    RasEntryOptions.RASEO_PreviewPhoneNumber |
                    RasEntryOptions.RASEO_SharedPhoneNumbers |
                    RasEntryOptions.RASEO_PreviewUserPw |
                    RasEntryOptions.RASEO_ShowDialingProgress |
                    RasEntryOptions.RASEO_RequireCHAP |
                    RasEntryOptions.RASEO_RequireMsCHAP |
                    RasEntryOptions.RASEO_RequireMsCHAP2;

                // A superset of the ISDN mask: the same five flags plus DontNegotiateMultilink,
                // DontUseRasCredentials and ReconnectIfDropped.
                this.dwfOptions2 =
                    RasEntryOptions2.RASEO2_SecureFileAndPrint |
                    RasEntryOptions2.RASEO2_SecureClientForMSNet |
                    RasEntryOptions2.RASEO2_DontNegotiateMultilink |
                    RasEntryOptions2.RASEO2_DontUseRasCredentials |
                    RasEntryOptions2.RASEO2_Internet |
                    RasEntryOptions2.RASEO2_DisableNbtOverIP |
                    RasEntryOptions2.RASEO2_ReconnectIfDropped |
                    RasEntryOptions2.RASEO2_SharePhoneNumbers;
            }


            //use standard values
            this.dwSize = (uint)Marshal.SizeOf(typeof(RasEntry));
            // Marshal.SizeOf, used just above, measures the unmanaged layout, with each inline
            // string buffer counted at its full SizeConst length. The managed string references do
            // not count toward it.
            this.dwCountryCode = 0;
            this.dwCountryID = 0;
            this.dwDialExtraPercent = 0;
            this.dwDialExtraSampleSeconds = 0;
            this.dwHangUpExtraPercent = 0;
            this.dwHangUpExtraSampleSeconds = 0;
            // RASIDS_UseGlobalValue is 0, so this field ends up zero like the fields around it.
            this.dwIdleDisconnectSeconds = RasEntryIdleDisconnectConst.RASIDS_UseGlobalValue;
            this.dwCustomAuthKey = 0;
            this.dwFrameSize = 0;
            this.dwAlternateOffset = 0;
            this.dwChannels = 0;
            this.dwReserved1 = 0;
            this.dwReserved2 = 0;
            this.dwSubEntries = 0;
            this.dwTcpWindowSize = 0;
            this.dwRedialCount = 0;
            this.dwRedialPause = 0;
            this.dwfOptions3 = 0;
            this.dwDialMode = RasEntryDialMode.RASEDM_None;
            this.dwEncryptionType = RasEntryEncryptionTypes.ET_None;
            this.dwVpnStrategy = RasEntryVPNStrategies.VS_Default;
            // new Guid() yields Guid.Empty, all bytes zero, matching the explicit zeros above.
            this.guidId = new Guid();
            this.ipaddr = new RasIpAddr();
            this.ipaddrDns = new RasIpAddr();
            this.ipaddrDnsAlt = new RasIpAddr();
            this.ipaddrWins = new RasIpAddr();
            this.ipaddrWinsAlt = new RasIpAddr();

            //empty strings
            this.szAreaCode = null;
            // These strings stay null rather than getting text. Only szDeviceType, szDeviceName,
            // szLocalPhoneNumber and szCustomDialDll receive values from the caller.
            this.szPrerequisiteEntry = null;
            this.szPrerequisitePbk = null;
            this.szScript = null;
            this.szX25Address = null;
            this.szX25Facilities = null;
            this.szX25PadType = null;
            this.szX25UserData = null;
            this.szAutodialDll = null;
            this.szAutodialFunc = null;
            this.szDnsSuffix = null;
        }
    }
}
