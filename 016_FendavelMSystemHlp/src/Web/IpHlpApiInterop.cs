using System;
using System.Net;
using System.Runtime.InteropServices;

using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.Web
{
    /// <summary>
    /// iphlpapi.dll (and kernel32 GetOverlappedResult) calls and structures used by IpRoutingHelper.
    /// </summary>
    internal static class IpHlpApiInterop
    {
        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes GetBestRoute(UInt32 dwDestAddr, UInt32 dwSourceAddr, IntPtr pBestRoute);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes GetIfTable(IntPtr pIfTable, ref UInt32 pdwSize, Int32 bOrder);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes GetIfEntry(ref MIB_IFROW pIfRow);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes GetInterfaceInfo(IntPtr pIfTable, ref UInt32 dwOutBufLen);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes NotifyRouteChange(ref IntPtr Handle, IntPtr overlapped);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes NotifyAddrChange(ref IntPtr Handle, IntPtr overlapped);

        [DllImport("iphlpapi.dll", SetLastError = true)]
        internal static extern Int32 CancelIPChangeNotify(IntPtr notifyOverlapped);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes ConvertInterfaceIndexToLuid(UInt32 InterfaceIndex, ref NET_LUID InterfaceLuid);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes NotifyIpInterfaceChange(AddressFamily Family, PIPInterfaceChangeCallback Callback, IntPtr CallerContext,
                                                                        [MarshalAs(UnmanagedType.U1)] bool InitialNotification, ref IntPtr NotificationHandle);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes CancelMibChangeNotify2(IntPtr NotificationHandle);

        [DllImport("iphlpapi.dll")]
        internal static extern SystemErrorCodes GetIpInterfaceEntry(ref MIB_IPINTERFACE_ROW Row);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Int32 GetOverlappedResult(IntPtr hFile, IntPtr lpOverlapped, ref UInt32 lpNumberOfBytesTransferred, Int32 bWait);
    }

    public delegate void PIPInterfaceChangeCallback(IntPtr CallerContext, IntPtr Row, MIBNotificationType NotificationType);

    public enum MIBNotificationType
    {
        MibParameterNotification = 0,
        MibAddInstance = 1,
        MibDeleteInstance = 2,
        MibInitialNotification = 3
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_LUID
    {
        public UInt64 Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MIB_IPFORWARDROW
    {
        public UInt32 dwForwardDest;
        public UInt32 dwForwardMask;
        public UInt32 dwForwardPolicy;
        public UInt32 dwForwardNextHop;
        public UInt32 dwForwardIfIndex;
        public UInt32 dwForwardType;
        public UInt32 dwForwardProto;
        public UInt32 dwForwardAge;
        public UInt32 dwForwardNextHopAS;
        public UInt32 dwForwardMetric1;
        public UInt32 dwForwardMetric2;
        public UInt32 dwForwardMetric3;
        public UInt32 dwForwardMetric4;
        public UInt32 dwForwardMetric5;

        public IPAddress ForwardNextHop
        {
            get { return new IPAddress(dwForwardNextHop); }
        }
    }

    /// <summary>
    /// Header of the native MIB_IFTABLE only; the MIB_IFROW entries follow it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MIB_IFTABLE
    {
        internal UInt32 dwNumEntries;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MIB_IFROW
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string wszName;
        public UInt32 dwIndex;
        public UInt32 dwType;
        public UInt32 dwMtu;
        public UInt32 dwSpeed;
        public UInt32 dwPhysAddrLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] bPhysAddr;
        public UInt32 dwAdminStatus;
        public UInt32 dwOperStatus;
        public UInt32 dwLastChange;
        public UInt32 dwInOctets;
        public UInt32 dwInUcastPkts;
        public UInt32 dwInNUcastPkts;
        public UInt32 dwInDiscards;
        public UInt32 dwInErrors;
        public UInt32 dwInUnknownProtos;
        public UInt32 dwOutOctets;
        public UInt32 dwOutUcastPkts;
        public UInt32 dwOutNUcastPkts;
        public UInt32 dwOutDiscards;
        public UInt32 dwOutErrors;
        public UInt32 dwOutQLen;
        public UInt32 dwDescrLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] bDescr;
    }

    /// <summary>
    /// Header of the native IP_INTERFACE_INFO only; the IP_ADAPTER_INDEX_MAP entries follow it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct IP_INTERFACE_INFO
    {
        internal UInt32 NumAdapters;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct IP_ADAPTER_INDEX_MAP
    {
        public UInt32 Index;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Name;

        /// <summary>
        /// The adapter GUID from the name, which has the form \DEVICE\TCPIP_{GUID}.
        /// </summary>
        public Guid Guid
        {
            get { return new Guid(Name.Substring(Name.IndexOf('{'))); }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MIB_IPINTERFACE_ROW
    {
        public AddressFamily Family;
        public NET_LUID InterfaceLuid;
        public UInt32 InterfaceIndex;
        public UInt32 MaxReassemblySize;
        public UInt64 InterfaceIdentifier;
        public UInt32 MinRouterAdvertisementInterval;
        public UInt32 MaxRouterAdvertisementInterval;
        public byte AdvertisingEnabled;
        public byte ForwardingEnabled;
        public byte WeakHostSend;
        public byte WeakHostReceive;
        public byte UseAutomaticMetric;
        public byte UseNeighborUnreachabilityDetection;
        public byte ManagedAddressConfigurationSupported;
        public byte OtherStatefulConfigurationSupported;
        public byte AdvertiseDefaultRoute;
        public Int32 RouterDiscoveryBehavior;
        public UInt32 DadTransmits;
        public UInt32 BaseReachableTime;
        public UInt32 RetransmitTime;
        public UInt32 PathMtuDiscoveryTimeout;
        public Int32 LinkLocalAddressBehavior;
        public UInt32 LinkLocalAddressTimeout;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public UInt32[] ZoneIndices;
        public UInt32 SitePrefixLength;
        public UInt32 Metric;
        public UInt32 NlMtu;
        public byte Connected;
        public byte SupportsWakeUpPatterns;
        public byte SupportsNeighborDiscovery;
        public byte SupportsRouterDiscovery;
        public UInt32 ReachableTime;
        public byte TransmitOffload;
        public byte ReceiveOffload;
        public byte DisableDefaultRoutes;
    }
}
