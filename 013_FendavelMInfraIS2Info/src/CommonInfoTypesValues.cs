/*
 * Declares the shared enumerations used for network, device and file-system information: adapter
 * options, states and type codes, connection and server kinds, NBServerType role bits, change
 * flags, HTTP and home-plug probe results, firmware update state, router models, IP/MAC entry
 * kinds, disk types and an NTFS access mask. There are no methods, and the numeric values
 * themselves carry the meaning, so changing one changes how any stored or exchanged value is read.
 * Most enums are marked DataContract with every member marked EnumMember, and
 * DataContractSerializer writes such values by member name, so renaming a member also changes
 * serialized data. Enums marked Flags combine by bitwise OR, and the rest hold one value at a
 * time.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;


namespace Fendavel.MInfraIS2.Info
{
    #region const value (structs)

    /// <summary>
    /// Bits combine by OR, so a wireless physical adapter is IsWlan | PysicalAdapter = 0x03.
    /// normalLan is zero and means neither bit is set, so test it with equality, because
    /// HasFlag(normalLan) is true for every value.
    /// </summary>
    [DataContract]
    [Flags]
    public enum AdapterOptions : uint
    {
        [EnumMember]
        normalLan = 0x00,
        [EnumMember]
        IsWlan = 0x01,
        [EnumMember]
        PysicalAdapter = 0x02
    }
    /// <summary>
    /// Uses bits 30 and 31 of a ulong, and none (0) means neither change is recorded. Both bits may
    /// be set together, giving 0xC0000000.
    /// </summary>
    [DataContract]
    [Flags]
    public enum IPMacChangeFlags : ulong
    {
        [EnumMember]
        none = 0x00,
        [EnumMember]
        LastChangeToDetected = 0x40000000,
        [EnumMember]
        LastActiveChangeToNotDetected = 0x80000000
    }

    /// <summary>
    /// These are plain codes numbered consecutively from 0 to 14, not flags, and NULL_ENUM_VALUE is
    /// the highest.
    /// </summary>
    [DataContract]
    public enum AdapterTypeIdValues : uint
    {
        [EnumMember]
        Ethernet_802_3 = 0,
        [EnumMember]
        Token_Ring_802_5 = 1,
        [EnumMember]
        FDDI_Fiber_Distributed_Data_Interface_ = 2,
        [EnumMember]
        WAN_Wide_Area_Network = 3,
        [EnumMember]
        LocalTalk = 4,
        [EnumMember]
        Ethernet_mit_DIX_Headerformat = 5,
        [EnumMember]
        ARCNET = 6,
        [EnumMember]
        ARCNET_878_2_ = 7,
        [EnumMember]
        ATM = 8,
        [EnumMember]
        Drahtlos = 9,
        [EnumMember]
        Infrarot = 10,
        [EnumMember]
        Bpc = 11,
        [EnumMember]
        CoWan = 12,
        [EnumMember]
        Val_1394 = 13,
        [EnumMember]
        NULL_ENUM_VALUE = 14,
    }
    /// <summary>
    /// State codes are single values, not flags. 0x0005 is not assigned, so a raw 5 is not a
    /// member, and DataContractSerializer refuses to write a non-flag value that has no EnumMember.
    /// </summary>
    [DataContract]
    public enum AdapterStateValues : uint
    {
        [EnumMember]
        NotInit = 0x0000,
        [EnumMember]
        Error = 0x0001,
        [EnumMember]
        L2MediaWLan_Down = 0x0002,
        [EnumMember]
        L3IP_Down = 0x0003,
        [EnumMember]
        L3IP_Up = 0x0004,
        [EnumMember]
        Disabled = 0x0006,
        /// <summary>
        /// adapter is saved in DB, but is not found right now
        /// </summary>
        [EnumMember]
        NotFoundButInDB = 0x0007,
        /// <summary>
        /// state for virtual adapter who's hardware adapter record was removed during the last scan
        /// </summary>
        [EnumMember]
        HardwareRemoved = 0x0008
    }
    [DataContract]
    public enum NetwAdapterServerTypeValues : uint
    {
        [EnumMember]
        GatewayIPv4 = 0x00,
        [EnumMember]
        DNSServerIPv4 = 0x01
    }
    #region ConnectionTypes
    /// <summary>
    /// Each connection gets exactly one kind, from Unknown (0) to WAN (5). Because these are not
    /// flags, kinds cannot be combined.
    /// </summary>
    [DataContract]
    public enum ConnectionType
    {
        [EnumMember]
        Unknown = 0x00,
        [EnumMember]
        RAS = 0x01,
        [EnumMember]
        WLAN = 0x02,
        [EnumMember]
        Router = 0x03,
        [EnumMember]
        LAN = 0x04,
        [EnumMember]
        WAN = 0x05
    }
    #endregion

    #region computer extended data
    /// <summary>
    /// Each role has its own bit in a uint, so a host's roles combine by OR; for example,
    /// Workstation | Server | Domain_Member = 0x103. Unknown (0) means no role bit is set.
    /// </summary>
    [Serializable]
    [DataContract]
    [Flags]
    public enum NBServerType : uint
    {
        [EnumMember]
        Unknown = 0x00000000,
        [EnumMember]
        Workstation = 0x00000001,
        [EnumMember]
        Server = 0x00000002,
        [EnumMember]
        SQLServer = 0x00000004,
        [EnumMember]
        Domain_Ctrl = 0x00000008,
        [EnumMember]
        Domain_BakCtrl = 0x00000010,
        [EnumMember]
        Time_Source = 0x00000020,
        [EnumMember]
        Apple_FP = 0x00000040,
        [EnumMember]
        Novell = 0x00000080,
        [EnumMember]
        Domain_Member = 0x00000100,
        [EnumMember]
        PrintQ_Server = 0x00000200,
        [EnumMember]
        Dialin_Server = 0x00000400,
        [EnumMember]
        Xenix_Server = 0x00000800,
        /// <summary>
        /// Server_Unix has the same value 0x800 as Xenix_Server, so a test for either name matches
        /// the same bit, and ToString reports only one of the two names for that bit.
        /// </summary>
        [EnumMember]
        Server_Unix = 0x00000800,
        [EnumMember]
        NT = 0x00001000,
        [EnumMember]
        WFW = 0x00002000,
        [EnumMember]
        Server_MFPN = 0x00004000,
        [EnumMember]
        Server_NT = 0x00008000,
        [EnumMember]
        Potential_Browser = 0x00010000,
        [EnumMember]
        Backup_Browser = 0x00020000,
        [EnumMember]
        Master_Browser = 0x00040000,
        [EnumMember]
        Domain_Master = 0x00080000,
        [EnumMember]
        Server_OSF = 0x00100000,
        [EnumMember]
        Server_VMS = 0x00200000,
        [EnumMember]
        Windows = 0x00400000,
        [EnumMember]
        DFS = 0x00800000,
        [EnumMember]
        Cluster_NT = 0x01000000,
        [EnumMember]
        TerminalServer = 0x02000000,
        [EnumMember]
        Cluster_VS_NT = 0x04000000,
        [EnumMember]
        NatSpec = 0x08000000,
        [EnumMember]
        DCE = 0x10000000,
        [EnumMember]
        Alternate_XPort = 0x20000000,
        [EnumMember]
        Local_List_Only = 0x40000000,
        [EnumMember]
        Domain_Enum = 0x80000000,
        /// <summary>
        /// All sets every bit of the uint, so it equals the OR of all members above. As a result,
        /// HasFlag(All) is true only for 0xFFFFFFFF itself.
        /// </summary>
        [EnumMember]
        All = 0xFFFFFFFF,
     }
    /// <summary>
    /// Uses bits 8 and 9 of a ulong. These carry the same names as in IPMacChangeFlags but
    /// different bits (0x100/0x200 against 0x40000000/0x80000000), so a cast between the two types
    /// does not carry the meaning over. There is no zero member, so a value with neither bit set
    /// has no name.
    /// </summary>
    [DataContract]
    [Flags]
    public enum NBShareChangeFlags : ulong
    {
        /// <summary>
        /// this flag contains the boolean information, which ips are dtected at the time of the computer details aquire
        /// </summary>
        [EnumMember]
        LastChangeToDetected =                         0x00000100,
        /// <summary>
        /// flag if last change had status detected but now it was changed to not detected
        /// </summary>
        [EnumMember]
        LastActiveChangeToNotDetected =                0x00000200
    }

    #endregion
    /// <summary>
    /// Single device kind per value, with none (0) also being the default of an unset field of this
    /// type.
    /// </summary>
    [DataContract]
    public enum HTTPDeviceType
    {
        [EnumMember]
        none = 0,
        [EnumMember]
        Speedport_W_100_Bridge = 1,
        [EnumMember]
        Speedport_W_100_Bridge_RouterAdapter = 2,
        [EnumMember]
        Speedport_W_100_Bridge_MediaReceiverAdapter = 3,
        [EnumMember]
        Speedport_Router = 4,
        [EnumMember]
        FRITZ_Box = 5
    }
    /// <summary>
    /// Outcome codes for an HTTP request; none (0) is the default before any result is assigned.
    /// </summary>
    [DataContract]
    public enum HttpReqResult
    {
        [EnumMember]
        none = 0,
        [EnumMember]
        Found = 1,
        [EnumMember]
        Timeout = 2,
        [EnumMember]
        ErrorCreateUri4IP = 3,
        [EnumMember]
        ErrorWebException = 4
    }
    [DataContract]
    public enum HomePlugModel
    {
        [EnumMember]
        none = 0,
        [EnumMember]
        LEAPowerline = 1,
        [EnumMember]
        Devolo = 2,
        [EnumMember]
        Netgear = 3,
        [EnumMember]
        MSI = 4
    }
    /// <summary>
    /// Outcome codes for a home-plug request; as with HttpReqResult, none (0) is the default and
    /// Found and Timeout share its numbers 1 and 2.
    /// </summary>
    [DataContract]
    public enum HomePlugReqResult
    {
        [EnumMember]
        none = 0,
        [EnumMember]
        Found = 1,
        [EnumMember]
        Timeout = 2,
        [EnumMember]
        ErrorInvalidModel = 3,
        [EnumMember]
        InterOpError = 4
    }
    /// <summary>
    /// None (0) is also the default value of an unset field of this type.
    /// </summary>
    [DataContract]
    public enum FWUpdateState
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Available = 1,
        [EnumMember]
        FWUpdateError = 2
    }

    /// <summary>
    /// Unlike most enums here, this one carries no DataContract or EnumMember attributes. Its
    /// values fall into three ranges: 0 to 65 are counted implicitly, 100 to 103 run from
    /// SPW502_VTA to SPW720_V, and OCTRL_STATPAGE = 1000 with MAX = 1001. SP_WEBUI_MAX is an alias
    /// of SPW720_V (103), so value &gt;= SPW502_VTA &amp;&amp; value &lt;= SP_WEBUI_MAX selects
    /// exactly the second block.
    /// </summary>
    public enum InfoRouterType
    {
        /// <summary>
        /// UNKNOWN is 0 and each following name adds one, so RouterUnknown ends at 65. Inserting a
        /// name in the middle of this block renumbers every later name in it, but leaves the
        /// explicitly numbered blocks at 100 and 1000 unchanged.
        /// </summary>
        UNKNOWN
        ,SP500_V
        ,SPW500_V
        ,SPW501_V
        ,SPW700_V
        ,SPW701_V
        ,SPW900_V
        ,SPW901_V
        ,TR64_500_V
        ,TR64_W500_V
        ,TR64_W501_V
        ,TR64_W700_V
        ,TR64_W701_V
        ,TR64_W900_V
        ,TR64_W901_V
        ,TR64_W502_VTA
        ,TR64_W502_VTB
        ,TR64_W502_VTC
        ,TR64_W720_V
        ,TR64_AVM_7170
        ,TR64_W920_V
        ,TR64_W721_V
        ,TR64_W303_VTA
        ,TR64_W303_VTB
        ,TR64_W503_VTA
        ,TR64_W503_VTB
        ,TR64_W722_V
        ,TR64_W503_VTC
        ,TR64_W722_VTA
        ,TR64_W722_VTB
        ,TR64_W504_VTA
        ,TR64_W504_VTB
        ,TR64_W723_VTA
        ,TR64_W723_VTB
        ,TR64_W921_VTA
        ,FritzBox5490
        ,FritzBox5390
        ,FritzBox5590
        ,FritzBox5591
        ,FritzBoxFonEidech5490
        ,FritzBoxFonEidech5390
        ,FritzBoxFonEidech5590
        ,FritzBoxFonEidech5591
        ,FritzX6D1
        ,CxPx
        ,FritzDville
        ,FritzBoxFonec7570
        ,FritzBoxFonec7570_7530
        ,FritzBoxFoneC7530
        ,FritzBoxFoneC7520
        ,FritzBoxFoneC7510
        ,FritzBoxFoneC7410
        ,FritzBoxFoneC7412
        ,FritzBoxHomeserverHome7
        ,FritzAvmRouter
        ,Fritz2AvmRouter
        ,FritzSomewhereElse
        ,FritzCableAvmRouter
        ,FritzBoxFoneC6160
        ,FritzBoxFoneC4400
        ,FritzBoxFoneC4300
        ,FritzBoxLabWlH22
        ,FritzBoxLabWlH22Nswc
        ,FritzBoxLabWlH22Dsl4
        ,FritzBoxLabWlH22Dsl4Nswc
        ,RouterUnknown


        ,SPW502_VTA=100
        ,SPW502_VTB
        ,SPW502_VTC
        ,SPW720_V
        ,SP_WEBUI_MAX = SPW720_V
        ,OCTRL_STATPAGE = 1000
        ,MAX = 1001
    }
    /// <summary>
    /// Kind of an IP/MAC entry, one value at a time (not flags), ranging from Unknown (0) to
    /// LocalMachine_LocalHost (8).
    /// </summary>
    [DataContract]
    public enum IPMacType
    {
        [EnumMember]
        Unknown = 0x0,
        [EnumMember]
        Computer = 0x1,
        [EnumMember]
        Router = 0x2,
        [EnumMember]
        TR064Router = 0x3,
        [EnumMember]
        DNSName = 0x4,
        [EnumMember]
        ComputerExtended = 0x5,
        [EnumMember]
        HomePlug = 0x6,
        [EnumMember]
        WLanBridge = 0x7,
        [EnumMember]
        LocalMachine_LocalHost = 0x8
    }
    #endregion

    #region some used little objects
    /// <summary>
    /// Although marked Flags, the members are consecutive codes 0 to 6 rather than separate bits,
    /// so compare them with equality. As a bit test, HasFlag(No_Root_Directory) is also true for
    /// Local_Disk (3) and RAM_Disk (6).
    /// </summary>
    [Flags]
    public enum LogicalDiskInfo_DiskType : int
    {
        Unknown = 0,
        No_Root_Directory = 1,
        Removable_Disk = 2,
        Local_Disk = 3,
        Network_Drive = 4,
        Compact_Disc = 5,
        RAM_Disk = 6
    }
    
    #endregion
    #region NTFS required Infos
    /// <summary>
    /// Access-mask bits in a long. The nine low bits 0x001 to 0x100 are file-system rights and
    /// 0x10000 to 0x100000 are the common rights. The composite members below are ORs of these; for
    /// example, FILE_ALL_ACCESS = 0x1FF.
    /// </summary>
    [System.Flags]
    public enum AccessControlEntryPermissions : long
    {
        /// <summary>
        /// UNKNOWN_ACCESS (0) means no right at all. Test it with equality, since HasFlag with zero
        /// is true for every value.
        /// </summary>
        UNKNOWN_ACCESS = 0,
        /// <summary> file system - read data/list directory </summary>
        FILE_LIST_DIRECTORY = 0x000000001,
        /// <summary> file system - write data/add file </summary>
        FILE_ADD_FILE = 0x000000002,
        /// <summary> file system - append data/add subdirectory </summary>
        FILE_ADD_SUBDIRECTORY = 0x000000004,
        /// <summary> file system - read extended attributes </summary>
        FILE_READ_EA = 0x000000008,
        /// <summary> file system - write extended attributes </summary>
        FILE_WRITE_EA = 0x000000010,
        /// <summary> file system - traverse folder / execute file </summary>
        FILE_TRAVERSE = 0x000000020,
        /// <summary> file system - delete child </summary>
        FILE_DELETE_CHILD = 0x000000040,
        /// <summary> file system - read attributes </summary>
        FILE_READ_ATTRIBUTES = 0x000000080,
        /// <summary> file system - write attributes </summary>
        FILE_WRITE_ATTRIBUTES = 0x000000100,

        /// <summary> common - delete </summary>
        DELETE                = 0x00010000,
        /// <summary> common - read control </summary>
        READ_CONTROL          = 0x00020000,
        /// <summary> common - write DAC </summary>
        WRITE_DAC             = 0x00040000,
        /// <summary> common - write owner </summary>
        WRITE_OWNER           = 0x00080000,      
        /// <summary> common - synchronize </summary>
        SYNCHRONIZE           = 0x00100000,        

        /// <summary> file system - all </summary>
        FILE_ALL_ACCESS = FILE_LIST_DIRECTORY 
                        | FILE_ADD_FILE 
                        | FILE_ADD_SUBDIRECTORY 
                        | FILE_READ_EA 
                        | FILE_WRITE_EA 
                        | FILE_TRAVERSE 
                        | FILE_DELETE_CHILD 
                        | FILE_READ_ATTRIBUTES 
                        | FILE_WRITE_ATTRIBUTES,

        /// <summary>
        /// 0x20000 | 0x100000 | 0x80 | 0x8 | 0x1 = 0x120089, so it holds the read-side bits only.
        /// </summary>
        SHARE_READ = READ_CONTROL
                    | SYNCHRONIZE
                    | FILE_READ_ATTRIBUTES
                    | FILE_READ_EA
                    | FILE_LIST_DIRECTORY,
        /// <summary>
        /// Adds delete and write/add rights on top of SHARE_READ: 0x120089 | 0x10000 | 0x4 | 0x100
        /// | 0x10 | 0x2 = 0x13019F. FILE_TRAVERSE and FILE_DELETE_CHILD are not included.
        /// </summary>
        SHARE_CHANGE = SHARE_READ
                    | DELETE 
                    | FILE_ADD_SUBDIRECTORY 
                    | FILE_WRITE_ATTRIBUTES 
                    | FILE_WRITE_EA 
                    | FILE_ADD_FILE,
        /// <summary>
        /// 0x10000 | 0x20000 | 0x40000 | 0x80000 | 0x100000 | 0x80 = 0x1F0080, which is every
        /// common bit, including WRITE_DAC and WRITE_OWNER. Of the file-system bits it holds only
        /// FILE_READ_ATTRIBUTES, so (SHARE_FULL &amp; SHARE_CHANGE) is 0x130080, not SHARE_CHANGE.
        /// </summary>
        SHARE_FULL = DELETE 
                    | READ_CONTROL 
                    | WRITE_DAC 
                    | WRITE_OWNER 
                    | SYNCHRONIZE 
                    | FILE_READ_ATTRIBUTES,
    }
    #endregion
}
