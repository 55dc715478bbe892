/*
 * Declares the uint-backed values RasEntry uses for its framing, network protocol, option and
 * idle-disconnect fields. Most members are single bits meant to be combined with |, as the
 * RasEntry constructor does. None of these enums carries a Flags attribute, so ToString prints a
 * combined value as a number rather than as a list of names.
 */
namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// Each framing value has its own bit. The RasEntry constructor always selects RASFP_Ppp.
    /// </summary>
    public enum RasEntryFramingOptions : uint
    {
        RASFP_Ppp = 0x00000001,
        RASFP_Slip = 0x00000002,
        RASFP_Ras = 0x00000004
    }

    public enum RasEntryProtocolOptions : uint
    {
        /// <summary>
        /// These values are bit positions, not sequence numbers: IP is 0x4 and IPX is 0x2, so both
        /// can be OR-ed together.
        /// </summary>
        RASNP_Ip = 0x00000004,
        RASNP_Ipx = 0x00000002
    }

    public enum RasEntryOptions : uint
    {
        /// <summary>
        /// Zero means no options. A RasEntry built for an unrecognised device type keeps this
        /// value.
        /// </summary>
        RASEO_None = 0x00000000,
        RASEO_UseCountryAndAreaCodes = 0x00000001,
        RASEO_SpecificIpAddr = 0x00000002,
        RASEO_SpecificNameServers = 0x00000004,
        RASEO_IpHeaderCompression = 0x00000008,
        RASEO_RemoteDefaultGateway = 0x00000010,
        RASEO_DisableLcpExtensions = 0x00000020,
        RASEO_TerminalBeforeDial = 0x00000040,
        RASEO_TerminalAfterDial = 0x00000080,
        RASEO_ModemLights = 0x00000100,
        RASEO_SwCompression = 0x00000200,
        RASEO_RequireEncryptedPw = 0x00000400,
        RASEO_RequireMsEncryptedPw = 0x00000800,
        RASEO_RequireDataEncryption = 0x00001000,
        RASEO_NetworkLogon = 0x00002000,
        RASEO_UseLogonCredentials = 0x00004000,
        RASEO_PromoteAlternates = 0x00008000,
        RASEO_SecureLocalFiles = 0x00010000,
        RASEO_RequireEAP = 0x00020000,
        RASEO_RequirePAP = 0x00040000,
        RASEO_RequireSPAP = 0x00080000,
        RASEO_Custom = 0x00100000,
        RASEO_PreviewPhoneNumber = 0x00200000,
        RASEO_SharedPhoneNumbers = 0x00800000,
        RASEO_PreviewUserPw = 0x01000000,
        RASEO_PreviewDomain = 0x02000000,
        RASEO_ShowDialingProgress = 0x04000000,
        RASEO_RequireCHAP = 0x08000000,
        RASEO_RequireMsCHAP = 0x10000000,
        RASEO_RequireMsCHAP2 = 0x20000000,
        RASEO_RequireW95MSCHAP = 0x40000000,
        /// <summary>
        /// This is the top bit of the uint. The enum must stay uint-backed, since this value is
        /// larger than int.MaxValue.
        /// </summary>
        RASEO_CustomScript = 0x80000000
    }

    public enum RasEntryOptions2 : uint
    {
        /// <summary>
        /// Zero is kept when the device type matches none of the RasEntry constructor's branches.
        /// </summary>
        RASEO2_None = 0x00000000,
        RASEO2_SecureFileAndPrint = 0x00000001,
        RASEO2_SecureClientForMSNet = 0x00000002,
        RASEO2_DontNegotiateMultilink = 0x00000004,
        RASEO2_DontUseRasCredentials = 0x00000008,
        RASEO2_UsePreSharedKey = 0x00000010,
        RASEO2_Internet = 0x00000020,
        RASEO2_DisableNbtOverIP = 0x00000040,
        RASEO2_UseGlobalDeviceSettings = 0x00000080,
        RASEO2_ReconnectIfDropped  = 0x00000100,
        RASEO2_SharePhoneNumbers = 0x00000200,
        RASEO2_SecureRoutingCompartment = 0x00000400,
        RASEO2_UseTypicalSettings = 0x00000800,
        RASEO2_IPv6SpecificNameServers = 0x00001000,
        RASEO2_IPv6RemoteDefaultGateway = 0x00002000,
        RASEO2_RegisterIpWithDns = 0x00004000,
        RASEO2_UseDnsSuffixForRegistration = 0x00008000,
        RASEO2_IPv4ExplicitMetric = 0x00010000,
        RASEO2_IPv6ExplicitMetric = 0x00020000,
        RASEO2_DisableIKENameEkuCheck = 0x00040000,
        RASEO2_DisableMediaSense = 0x00100000,
        RASEO2_SkipDoubleDialDialog = 0x00200000,
        RASEO2_IKEv2 = 0x00400000,
        RASEO2_AlwaysOnVPN = 0x00800000
    }

    /// <summary>
    /// These are not bit flags but sentinel values stored in RasEntry.dwIdleDisconnectSeconds.
    /// </summary>
    public enum RasEntryIdleDisconnectConst : uint
    {
        /// <summary>
        /// Equals uint.MaxValue, with every bit set, so it cannot collide with UseGlobalValue's
        /// zero.
        /// </summary>
        RASIDS_Disabled = 0xffffffff,
        RASIDS_UseGlobalValue = 0
    }
}
