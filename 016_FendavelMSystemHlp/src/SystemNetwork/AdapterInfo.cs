/*
 * Holds a snapshot of one network adapter's identity, configuration and addresses as a data
 * contract, so it can be serialized with its members written in the fixed order 1 through 32.
 * Clone makes a property-by-property copy of a snapshot. Compare checks a subset of properties
 * between two snapshots and reports which ones differ as a combined AdapterInfoChanges flag value.
 * Both helpers are static and keep no state of their own.
 */
using Fendavel.MSystemHlp.Container;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Fendavel.MSystemHlp.SystemNetwork
{

    /// <summary>
    /// Every property is a DataMember with an explicit Order, so a new property given the next
    /// unused Order leaves the serialized positions of the existing members unchanged.
    /// </summary>
    [DataContract()]
    public class AdapterInfo
    {
        /// <summary>
        /// Only NetwInterfaceType gets a non-default starting value; every other property starts at
        /// its type's default, such as null strings and arrays, zero numbers and false flags.
        /// </summary>
        public AdapterInfo()
        {
            NetwInterfaceType = NetwInterfaceTypeValues.Unknown; 
        }

        [DataMember(Order = 1)]
        public string DeviceID { get; set; }

        [DataMember(Order = 2)]
        public Guid GUID { get; set; }

        [DataMember(Order = 3)]
        public NetwInterfaceTypeValues NetwInterfaceType { get; set; }

        [DataMember(Order = 4)]
        public ConfigManagerErrorCodeValues ConfigManagerErrorcode { get; set; }

        [DataMember(Order = 5)]
        public string MACAddress { get; set; }

        [DataMember(Order = 6)]
        public UInt32 Index { get; set; }

        [DataMember(Order = 7)]
        public string Name { get; set; }

        [DataMember(Order = 8)]
        public UInt32 IPConnectionMetric { get; set; }

        [DataMember(Order = 9)]
        public UInt32 MTU { get; set; }

        [DataMember(Order = 10)]
        public string ServiceName { get; set; }

        [DataMember(Order = 11)]
        public UInt32 TcpipNetbiosOptions { get; set; }

        [DataMember(Order = 12)]
        public UInt16 TcpWindowSize { get; set; }

        [DataMember(Order = 13)]
        public string NetConnectionID { get; set; }

        [DataMember(Order = 14)]
        public StatusValues Status { get; set; }

        [DataMember(Order = 15)]
        public bool PhysicalAdapter { get; set; }

        /// <summary>
        /// The address arrays stay null until set, and Compare hands them as they are to
        /// IPAddressCompare.CompareTo.
        /// </summary>
        [DataMember(Order = 16)]
        public IPAddress[] DefaultIPGatewayIPv4 { get; set; }

        [DataMember(Order = 17)]
        public IPAddress[] DefaultIPGatewayIPv6 { get; set; }

        [DataMember(Order = 18)]
        public string DHCPServer { get; set; }

        [DataMember(Order = 19)]
        public string DNSDomain { get; set; }

        [DataMember(Order = 20)]
        public string DNSHostName { get; set; }

        [DataMember(Order = 21)]
        public IPAddress[] IPAddressv4 { get; set; }

        [DataMember(Order = 22)]
        public IPAddress[] IPAddressv6 { get; set; }

        [DataMember(Order = 23)]
        public Boolean IPEnabled { get; set; }

        [DataMember(Order = 24)]
        public Boolean DHCPEnabled { get; set; }

        [DataMember(Order = 25)]
        public IPAddress[] IPSubnetv4 { get; set; }

        [DataMember(Order = 26)]
        public IPAddress[] IPSubnetv6 { get; set; }

        [DataMember(Order = 27)]
        public IPAddress[] WINSServer { get; set; }

        [DataMember(Order = 28)]
        public IPAddress[] DNSServerv4 { get; set; }

        [DataMember(Order = 29)]
        public IPAddress[] DNSServerv6 { get; set; }

        [DataMember(Order = 30)]
        public Int64 Speed { get; set; }

        [DataMember(Order = 31)]
        public NETCON_MEDIATYPE MediaType { get; set; }

        [DataMember(Order = 32)]
        public NETCON_CHARACTERISTIC_FLAGS dwCharacter { get; set; }

        /// <summary>
        /// Only Name and DeviceID appear, so two snapshots that differ in other properties print
        /// the same text.
        /// </summary>
        public override string ToString()
        {
            return "Name: "+ Name + " DeviceID: " + DeviceID;

        }

        /// <summary>
        /// Returns null for null input. The copy is shallow: each IPAddress array is the same array
        /// object in both instances, so changing an element through one is visible through the
        /// other, while assigning a new array to one is not.
        /// </summary>
        public static AdapterInfo Clone(AdapterInfo adapterInfo)
        {
            AdapterInfo dest = null;
            if (adapterInfo != null)
            {
                // Each property is copied by hand, so a property added to the class but not listed
                // here is left at its default in the clone.
                dest = new AdapterInfo();
                dest.DeviceID =  adapterInfo.DeviceID;
                dest.GUID =adapterInfo.GUID;
                dest.NetwInterfaceType = adapterInfo.NetwInterfaceType;
                dest.ConfigManagerErrorcode = adapterInfo.ConfigManagerErrorcode;
                dest.MACAddress = adapterInfo.MACAddress;
                dest.Index = adapterInfo.Index;
                dest.Name = adapterInfo.Name;
                dest.IPConnectionMetric = adapterInfo.IPConnectionMetric;
                dest.MTU = adapterInfo.MTU;
                dest.ServiceName = adapterInfo.ServiceName;
                dest.TcpipNetbiosOptions = adapterInfo.TcpipNetbiosOptions;
                dest.TcpWindowSize = adapterInfo.TcpWindowSize;
                dest.NetConnectionID = adapterInfo.NetConnectionID;
                dest.Status = adapterInfo.Status;
                dest.PhysicalAdapter = adapterInfo.PhysicalAdapter;
                dest.DefaultIPGatewayIPv4 = adapterInfo.DefaultIPGatewayIPv4;
                dest.DefaultIPGatewayIPv6 = adapterInfo.DefaultIPGatewayIPv6;
                dest.DHCPServer = adapterInfo.DHCPServer;
                dest.DNSDomain = adapterInfo.DNSDomain;
                dest.DNSHostName = adapterInfo.DNSHostName;
                dest.IPAddressv4 = adapterInfo.IPAddressv4;
                dest.IPAddressv6 = adapterInfo.IPAddressv6;
                dest.IPEnabled = adapterInfo.IPEnabled;
                dest.DHCPEnabled = adapterInfo.DHCPEnabled;
                dest.IPSubnetv4 = adapterInfo.IPSubnetv4;
                dest.IPSubnetv6 = adapterInfo.IPSubnetv6;
                dest.WINSServer = adapterInfo.WINSServer;
                dest.DNSServerv4 = adapterInfo.DNSServerv4;
                dest.DNSServerv6 = adapterInfo.DNSServerv6;
                dest.Speed = adapterInfo.Speed;
                dest.MediaType = adapterInfo.MediaType;
                dest.dwCharacter = adapterInfo.dwCharacter;
            }
            return dest;
        }

        /// <summary>
        /// Both arguments must be non-null, because their properties are read directly and a null
        /// argument throws NullReferenceException. Only Status, ConfigManagerErrorcode and the six
        /// gateway, address and subnet arrays are checked; differences in Name, MACAddress, Speed
        /// or the DNS and WINS server lists leave the result unchanged.
        /// </summary>
        public static AdapterInfoChanges Compare(
                        AdapterInfo src,
                        AdapterInfo targ)
        {
            // Starts empty and gains one flag for each differing property, so the result is None
            // only when every checked property matches; for example a new IPv4 address together
            // with a status change yields Status | IPAddressv4.
            AdapterInfoChanges changes = AdapterInfoChanges.None;
            if (src.Status != targ.Status )
            {
                changes |= AdapterInfoChanges.Status;
            }
            if (src.ConfigManagerErrorcode != targ.ConfigManagerErrorcode)
            {
                changes |= AdapterInfoChanges.ConfigManagerErrorcode;
            }
            // Any nonzero CompareTo result, of either sign, counts as a change; the direction of
            // the ordering is not used.
            if (IPAddressCompare.CompareTo(src.DefaultIPGatewayIPv4,
                                            targ.DefaultIPGatewayIPv4) != 0)
            {
                changes |= AdapterInfoChanges.DefaultIPGatewayIPv4;
            }
            if (IPAddressCompare.CompareTo(src.DefaultIPGatewayIPv6,
                                            targ.DefaultIPGatewayIPv6) != 0)
            {
                changes |= AdapterInfoChanges.DefaultIPGatewayIPv6;
            }
            if (IPAddressCompare.CompareTo(src.IPAddressv4,
                                            targ.IPAddressv4) != 0)
            {
                changes |= AdapterInfoChanges.IPAddressv4;
            }
            if (IPAddressCompare.CompareTo(src.IPAddressv6,
                                            targ.IPAddressv6) != 0)
            {
                changes |= AdapterInfoChanges.IPAddressv6;
            }
            if (IPAddressCompare.CompareTo(src.IPSubnetv4,
                                            targ.IPSubnetv4) != 0)
            {
                changes |= AdapterInfoChanges.IPSubnetv4;
            }
            if (IPAddressCompare.CompareTo(src.IPSubnetv6,
                                            targ.IPSubnetv6) != 0)
            {
                changes |= AdapterInfoChanges.IPSubnetv6;
            }

            return changes;
        }
    }


}
