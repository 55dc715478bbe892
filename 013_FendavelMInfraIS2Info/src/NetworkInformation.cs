/*
 * Enums for network, router, share and wireless connection states; the four marked DataContract
 * serialize their members by name through DataContractSerializer, while the other three do not.
 */
namespace Fendavel.MInfraIS2.Info
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// NotInit is the zero value, so a Visibility field that is never set reads NotInit.
    /// </summary>
    [DataContract] public enum Visibility
    {
        [EnumMember]
        NotInit,
        [EnumMember]
        Error,
        [EnumMember]
        Detected,
        [EnumMember]
        NotDetected
    }

    /// <summary>
    /// The lowercase none is the zero value and so the default.
    /// </summary>
    [DataContract] public enum UPnPDetectType
    {
        [EnumMember]
        none,
        [EnumMember]
        Speedport_W102_Bridge,
        [EnumMember]
        Speedport_W102_Bridge_Basisstation,
        [EnumMember]
        Speedport_W102_Bridge_WLANAdapter,
        [EnumMember]
        InternetGatewayDevice,
        [EnumMember]
        FRITZ_Box,
        [EnumMember]
        FRITZ_Box_Fon_WLAN_7270,
        [EnumMember]
        FRITZ_Box_Fon_WLAN_7170,
        [EnumMember]
        FRITZ_Box_WLAN_3270,
        [EnumMember]
        FRITZ_Box_WLAN_3170
    }

    [DataContract] public enum NetworkCategory
    {
        [EnumMember]
        NotAvailable = 0,
        [EnumMember]
        Public = 1,
        [EnumMember]
        Private = 2,
        [EnumMember]
        DomainAuthenticated = 3
    }

    [DataContract] public enum PlcStatus
    {
        [EnumMember]
        UnreachableDevice = 0,
        [EnumMember]
        LocalDevice = 1,
        [EnumMember]
        RemoteDevice = 2,
        [EnumMember]
        Bootloader = 3
    }

    /// <summary>
    /// Values run contiguously from 0 to 7, with UNKNOWN last.
    /// </summary>
    public enum RTR_CONNECTION_STATUS
    {
        UNCONFIGURED = 0,
        CONNECTING = 1,
        AUTHENTICATING = 2,
        CONNECTED = 3,
        PENDING_DISCONNECTED = 4,
        DISCONNECTING = 5,
        DISCONNECTED = 6,
        UNKNOWN = 7,
    }

    /// <summary>
    /// The low two bits hold the base kind and the high bit marks the admin form, so
    /// PRINT_QUEUE_ADMIN equals PRINT_QUEUE | DISK_DRIVE_ADMIN (0x1 | 0x80000000), and value &amp;
    /// 0x3 recovers the base kind.
    /// </summary>
    [Flags]
    public enum ShareType : uint
    {
        DISK_DRIVE = 0x00000000,
        PRINT_QUEUE = 0x00000001,
        DEVICE = 0x00000002,
        IPC = 0x00000003,
        DISK_DRIVE_ADMIN = 0x80000000,
        PRINT_QUEUE_ADMIN = 0x80000001,
        DEVICE_ADMIN = 0x80000002,
        IPC_ADMIN = 0x80000003
    }
    
    public enum WlanConnectionState
    {
        NotReady = 0,
        Connected = 1,
        AdHocNetworkFormed = 2,
        Disconnecting = 3,
        Disconnected = 4,
        Associating = 5,
        Discovering = 6,
        Authenticating = 7,
        /// <summary>
        /// WaitingForIp breaks the 0–7 run, so code over these values must not assume a contiguous
        /// range.
        /// </summary>
        WaitingForIp = 100
    }
 }
