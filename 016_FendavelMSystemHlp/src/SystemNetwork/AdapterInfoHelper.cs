/*
 * Builds a map from adapter GUID to AdapterInfo by merging two Windows sources: the .NET
 * NetworkInterface list and the connection list from NetCfgHelper.EnumNetConnections.
 * QueryCurrentAdapterList fetches both sources, CreateRawAdapterList joins them on GUID into
 * NetworkAdapterRawData entries, and ConvertAndFilterAdapterList drops unwanted entries before
 * converting the rest. Conversion fills the connection-level fields first and then, when a
 * NetworkInterface matched the same GUID, adds MAC, IP, gateway, DNS, DHCP and WINS details.
 * Failures the code checks for are logged through Debugout and not thrown, so a failing source
 * only contributes fewer entries. The two static tables are only read.
 */
using Fendavel.MSystemHlp.OS;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace Fendavel.MSystemHlp.SystemNetwork
{
    /// <summary>
    /// refactorisation of W01_ADAPTER Nodelist Builder
    /// </summary>
    public static class AdapterInfoHelper
    {
        /// <summary>
        /// Media types whose connections FilterAdapter drops. An adapter survives only when its
        /// NETCON_PROPERTIES.MediaType is absent from this list, so adding a type here removes
        /// every adapter of that type from each result of QueryCurrentAdapterList.
        /// </summary>
        static List<NETCON_MEDIATYPE> m_ignoredDeviceTypes = new List<NETCON_MEDIATYPE>
            { NETCON_MEDIATYPE.NCM_BRIDGE
            , NETCON_MEDIATYPE.NCM_DIRECT
            , NETCON_MEDIATYPE.NCM_ISDN
            , NETCON_MEDIATYPE.NCM_NONE
            , NETCON_MEDIATYPE.NCM_PHONE
            , NETCON_MEDIATYPE.NCM_PPPOE
            , NETCON_MEDIATYPE.NCM_SHAREDACCESSHOST_LAN
            , NETCON_MEDIATYPE.NCM_SHAREDACCESSHOST_RAS
            , NETCON_MEDIATYPE.NCM_TUNNEL
            };

        /// <summary>
        /// Folds the detailed connection states into the coarser StatusValues stored in
        /// AdapterInfo.Status; read only by ConvertAdapterStatus. The groupings are as written:
        /// NCS_DISCONNECTED maps to Disabled, NCS_AUTHENTICATION_FAILED counts as Connecting and
        /// NCS_CREDENTIALS_REQUIRED as Disconnected. A state missing from this table is logged
        /// during conversion, not rejected.
        /// </summary>
        static Dictionary<NETCON_STATUS, StatusValues> m_adapterStatusMapping = new Dictionary<NETCON_STATUS, StatusValues>
            { {NETCON_STATUS.NCS_CONNECTED, StatusValues.Connected}
            , {NETCON_STATUS.NCS_AUTHENTICATING, StatusValues.Connecting}
            , {NETCON_STATUS.NCS_AUTHENTICATION_FAILED, StatusValues.Connecting}
            , {NETCON_STATUS.NCS_AUTHENTICATION_SUCCEEDED, StatusValues.Connecting}
            , {NETCON_STATUS.NCS_CONNECTING, StatusValues.Connecting}
            , {NETCON_STATUS.NCS_CREDENTIALS_REQUIRED, StatusValues.Disconnected}
            , {NETCON_STATUS.NCS_DISCONNECTING, StatusValues.Disconnected}
            , {NETCON_STATUS.NCS_INVALID_ADDRESS, StatusValues.Disconnected}
            , {NETCON_STATUS.NCS_DISCONNECTED, StatusValues.Disabled}
            , {NETCON_STATUS.NCS_HARDWARE_DISABLED, StatusValues.Disabled}
            , {NETCON_STATUS.NCS_HARDWARE_MALFUNCTION, StatusValues.Error}
            , {NETCON_STATUS.NCS_HARDWARE_NOT_PRESENT, StatusValues.Error}
            , {NETCON_STATUS.NCS_MEDIA_DISCONNECTED, StatusValues.MediaDisconnected}
            };

        /// <summary>
        /// queries network information of current network 
        /// adapters and collects them into a List;
        /// ignores unwanted network types (e.g. ISDN, bridge)
        /// </summary>
        /// <returns>list of adapters</returns>
        public static Dictionary<Guid, AdapterInfo> QueryCurrentAdapterList()
        {
            Dictionary<Guid, AdapterInfo> filteredAdapterList = new Dictionary<Guid, AdapterInfo>();
            // Stays null when enumeration throws; CreateRawAdapterList treats a null array as an
            // empty source, so connection data alone can still produce results.
            NetworkInterface[] netwIfaces = null;

            try
            {
                netwIfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (NetworkInformationException ex)
            {
                Debugout("QueryCurrentAdapterList; Exception while retrieving network interfaces from System.Net.NetworkInformation: " + ex.Message.ToString());
            }

            NETCON_PROPERTIES[] netconProps;
            // Adapters that this call does not report never reach the result, whatever
            // NetworkInterface returned, because FilterAdapter later drops every entry without
            // connection properties. An error code is only logged; netconProps is passed on as
            // returned and CreateRawAdapterList skips it when null.
            SystemErrorCodes ret = NetCfgHelper.EnumNetConnections(out netconProps);
            if (ret != SystemErrorCodes.ERROR_SUCCESS)
            {
                Debugout("QueryCurrentAdapterList; unexpected error while retrieving network interfaces from HNetCfg: " + ret.ToString());
            }

            // Both sources are joined before anything is filtered, so FilterAdapter can judge each
            // GUID by its connection properties even when that GUID was first created from a
            // NetworkInterface.
            Dictionary<Guid, NetworkAdapterRawData> rawAdapterList = CreateRawAdapterList(netwIfaces, netconProps);
            return ConvertAndFilterAdapterList(rawAdapterList);
        }

        /// <summary>
        /// link together info from all data sources
        /// </summary>
        static Dictionary<Guid, NetworkAdapterRawData> CreateRawAdapterList(NetworkInterface[] adapters, NETCON_PROPERTIES[] connProperties)
        {
            // Keyed by adapter GUID; each value gathers what each source knows about that GUID. An
            // entry can end up with only a NetworkInterface, only connection properties, or both.
            Dictionary<Guid, NetworkAdapterRawData> rawAdapterList = new Dictionary<Guid, NetworkAdapterRawData>();

            if (adapters != null)
            {
                foreach (NetworkInterface iFace in adapters)
                {
                    // A null element is logged and skipped so one bad entry does not end the loop.
                    if (iFace == null)
                    {
                        Debugout("CreateRawAdapterList; unexpected error, adapter from System.Net.NetworkInformation is null.");
                        continue;
                    }
                    Guid adapterGuid;
                    try
                    {
                        // The interface Id is parsed as a GUID so it can be matched against
                        // NETCON_PROPERTIES.guidId in the second pass. An Id that does not parse
                        // makes the constructor throw, and only that interface is skipped.
                        adapterGuid = new Guid(iFace.Id);
                    }
                    catch (Exception ex)
                    {
                        Debugout("CreateRawAdapterList; Ex_eption while trying to parse Guid " + iFace.Id + ": " + ex.Message.ToString());
                        continue;
                    }

                    NetworkAdapterRawData rawData = null;
                    // The dictionary starts empty, so a hit here means the same GUID appeared
                    // earlier in this array; the later interface then replaces the earlier one in
                    // the existing entry.
                    if (rawAdapterList.TryGetValue(adapterGuid, out rawData))
                    {
                        rawData.networkInterface = iFace;
                    }
                    else
                    {
                        rawData = new NetworkAdapterRawData();
                        rawData.networkInterface = iFace;
                        rawAdapterList[adapterGuid] = rawData;
                    }
                }
            }

            if (connProperties != null)
            {
                foreach (NETCON_PROPERTIES netconProp in connProperties)
                {
                    NetworkAdapterRawData rawData = null;
                    // Second pass: attach connection properties to the entry with the same GUID,
                    // or create a connection-only entry. The struct is stored in the nullable
                    // netconProperties field, which FilterAdapter and ConvertAdapterData test for
                    // null. A repeated GUID here also keeps the last value.
                    Guid adapterGuid = netconProp.guidId;

                    if (rawAdapterList.TryGetValue(adapterGuid, out rawData))
                    {
                        rawData.netconProperties = netconProp;

                    }
                    else
                    {
                        rawData = new NetworkAdapterRawData();
                        rawData.netconProperties = netconProp;
                        rawAdapterList[adapterGuid] = rawData;
                    }
                }
            }

            return rawAdapterList;
        }

        static Dictionary<Guid, AdapterInfo> ConvertAndFilterAdapterList(Dictionary<Guid, NetworkAdapterRawData> rawDataList)
        {
            // The result keeps the raw list's GUID keys, minus every entry that is null, filtered
            // out, or not convertible.
            Dictionary<Guid, AdapterInfo> filteredAdapterList = new Dictionary<Guid, AdapterInfo>();

            if (rawDataList != null)
            {
                // The raw dictionary is only read inside this loop, so iterating its Keys while
                // indexing it by key is allowed.
                foreach (Guid guid in rawDataList.Keys)
                {
                    NetworkAdapterRawData rawData = rawDataList[guid];
                    if (rawData == null)
                    {
                        Debugout("ConvertAndFilterAdapterList; unexpected error, adapter raw data information is null.");
                        continue;
                    }

                    // FilterAdapter returns true for entries to drop, not to keep.
                    if (FilterAdapter(rawData))
                    {
                        // ignore this adapter
                        continue;
                    }

                    // ConvertAdapterData returns null only for missing raw data or missing
                    // connection properties, both of which FilterAdapter has already excluded, so
                    // this check is a second guard.
                    AdapterInfo attrs = ConvertAdapterData(rawData);
                    if (attrs == null)
                    {
                        Debugout("ConvertAndFilterAdapterList; unexpected error, converting raw data information failed.");
                        continue;
                    }
                    filteredAdapterList[guid] = attrs;
                }
            }

            return filteredAdapterList;
        }

        static bool FilterAdapter(NetworkAdapterRawData rawData)
        {
            // Returns true to drop. Null raw data and entries without connection properties are
            // dropped, so an interface known only to System.Net.NetworkInformation never appears
            // in the result; otherwise the decision rests solely on whether MediaType is listed in
            // m_ignoredDeviceTypes.
            bool filter = false;
            if (rawData == null)
            {
                Debugout("FilterAdapter; unexpected error, adapter raw data information is null.");
                filter = true;
            }
            else if (rawData.netconProperties == null)
            {
                filter = true;
            }
            else
            {
                // Value is read only after the null test above, so this cannot hit an empty
                // nullable.
                filter = m_ignoredDeviceTypes.Contains(rawData.netconProperties.Value.MediaType);
            }
            return filter;
        }

        static AdapterInfo ConvertAdapterData(NetworkAdapterRawData rawData)
        {
            // Connection properties are required; NetworkInterface data is optional and applied
            // afterwards. The two fill methods write disjoint fields, so their order does not
            // change any value, and a connection-only entry yields an AdapterInfo with only the
            // NETCON-derived fields set.
            AdapterInfo adaInfo = null;
            if (rawData == null || rawData.netconProperties == null)
            {
                Debugout("ConvertAdapterData; unexpected error, adapter raw data information or netconProperties member is null.");
            }
            else
            {
                adaInfo = new AdapterInfo();
                FillAdapterInfoFromNetconProperties(ref adaInfo, rawData.netconProperties.Value);
                if (rawData.networkInterface != null)
                {
                    FillAdapterInfoFromNetworkInterface(ref adaInfo, rawData.networkInterface);
                }
            }
            return adaInfo;
        }

        /// <summary>
        /// fill in the field values of the AdapterInfo with NETCON_PROPERTIES values
        /// </summary>
        static void FillAdapterInfoFromNetconProperties(ref AdapterInfo adaInfo, NETCON_PROPERTIES netconProp)
        {
            adaInfo.GUID = netconProp.guidId;
            // The same GUID as text in Guid's default form (hyphenated hex groups, no braces),
            // upper-cased, so hex letters a-f appear as A-F.
            adaInfo.DeviceID = netconProp.guidId.ToString().ToUpper();
            adaInfo.Name = netconProp.pszwDeviceName;
            adaInfo.NetConnectionID = netconProp.pszwName;
            adaInfo.Status = ConvertAdapterStatus(netconProp.Status);
            adaInfo.MediaType = netconProp.MediaType;

            // Mask of the characteristic bits this code recognizes; the AND at the next step
            // clears any other bit the enumeration reports.
            const NETCON_CHARACTERISTIC_FLAGS validFlags = NETCON_CHARACTERISTIC_FLAGS.NCCF_ALL_USERS
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_ALLOW_DUPLICATION
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_ALLOW_REMOVAL
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_ALLOW_RENAME
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_SHOW_ICON
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_INCOMING_ONLY
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_OUTGOING_ONLY
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_BRANDED
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_SHARED
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_BRIDGED
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_FIREWALLED
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_DEFAULT
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_HOMENET_CAPABLE
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_SHARED_PRIVATE
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_QUARANTINED
                                                         | NETCON_CHARACTERISTIC_FLAGS.NCCF_RESERVED
                                                         ;
            // Example: if dwCharacter holds NCCF_SHOW_ICON together with a bit not listed in
            // validFlags, only NCCF_SHOW_ICON is stored in adaInfo.dwCharacter.
            NETCON_CHARACTERISTIC_FLAGS netconFlags = netconProp.dwCharacter & validFlags;


            adaInfo.dwCharacter = netconFlags;

            // attributes whose info is not provided in NETCON_PROPERTIES
            adaInfo.PhysicalAdapter = false;
        }

        /// <summary>
        /// fill in the field values of the AdapterInfo with NetworkInterface values
        /// </summary>
        static void FillAdapterInfoFromNetworkInterface(ref AdapterInfo adaInfo, NetworkInterface netwInterface)
        {
            // On a null address MACAddress stays unset and all remaining fields are still filled.
            PhysicalAddress phAddress = netwInterface.GetPhysicalAddress();
            if (phAddress != null)
            {
                // The PhysicalAddress is converted through Container.MACAddress and rendered as
                // text with ':' passed to its ToString.
                adaInfo.MACAddress = Container.MACAddress.Create(phAddress).ToString(':');
            }
            else
            {
                Debugout("FillAdapterInfoFromNetworkInterface: unexpected error, mac address is null");
                // keep MACAddress==null
            }

            // A plain numeric cast: the NetworkInterfaceType integer is stored unchanged, so
            // NetwInterfaceTypeValues must use the same numbers as
            // System.Net.NetworkInformation.NetworkInterfaceType for the names to line up.
            adaInfo.NetwInterfaceType = (NetwInterfaceTypeValues)netwInterface.NetworkInterfaceType;

            // True when either IP version is supported; this flag also decides whether
            // TraceFilteredAdapterList prints the address details.
            adaInfo.IPEnabled = netwInterface.Supports(NetworkInterfaceComponent.IPv4)
                              || netwInterface.Supports(NetworkInterfaceComponent.IPv6);
            

            // Every address field below depends on this object; when it is null they keep
            // AdapterInfo's defaults, while Speed is still read at the end.
            IPInterfaceProperties ipProperties = netwInterface.GetIPProperties();
            if (ipProperties != null)
            {
                List<IPAddress> gatewayIpv4List;
                List<IPAddress> gatewayIpv6List = null;
                // The Split helpers always hand back non-null lists, even for a null collection,
                // so the ToArray calls need no null checks and a missing collection gives empty
                // arrays.
                SplitGatewayAddressCollection(ipProperties.GatewayAddresses, out gatewayIpv4List, out gatewayIpv6List);
                adaInfo.DefaultIPGatewayIPv4 = gatewayIpv4List.ToArray();
                adaInfo.DefaultIPGatewayIPv6 = gatewayIpv6List.ToArray();

                if (ipProperties.DhcpServerAddresses != null)
                {
                    // Only the first DHCP server is kept. With two addresses DHCPServer gets the
                    // first and a warning is logged; with none DHCPServer is left unchanged.
                    if (ipProperties.DhcpServerAddresses.Count >= 1)
                    {
                        adaInfo.DHCPServer = ipProperties.DhcpServerAddresses[0].ToString();
                    }

                    if (ipProperties.DhcpServerAddresses.Count > 1)
                    {
                        Debugout("FillAdapterInfoFromNetworkInterface: warning, more than 1 dhcp server address");
                    }
                }

                List<IPAddress> ipv4List;
                List<IPAddress> ipv6List;
                List<IPAddress> subnetV4List;
                List<IPAddress> subnetV6List;
                // The v4 address and v4 subnet lists are filled independently, so they need not
                // have the same length: a v4 address without a mask adds to ipv4List only. Index i
                // of IPAddressv4 matches index i of IPSubnetv4 only while every address before it
                // had a mask.
                SplitUnicastIpAddressCollection(ipProperties.UnicastAddresses, out ipv4List, out ipv6List, out subnetV4List, out subnetV6List);
                adaInfo.IPAddressv4 = ipv4List.ToArray();
                adaInfo.IPAddressv6 = ipv6List.ToArray();
                adaInfo.IPSubnetv4 = subnetV4List.ToArray();
                adaInfo.IPSubnetv6 = subnetV6List.ToArray();


                List<IPAddress> dnsIpv4List;
                List<IPAddress> dnsIpv6List = null;
                // DNS servers arrive as plain IPAddress values, so the generic split is used
                // rather than the gateway or unicast variant.
                SplitIPAddressCollection(ipProperties.DnsAddresses, out dnsIpv4List, out dnsIpv6List);
                adaInfo.DNSServerv4 = dnsIpv4List.ToArray();
                adaInfo.DNSServerv6 = dnsIpv6List.ToArray();

                adaInfo.DNSDomain = ipProperties.DnsSuffix;

                if (ipProperties.WinsServersAddresses != null)
                {
                    // Copies the collection into a new array; when WinsServersAddresses is null,
                    // WINSServer keeps whatever value it already had.
                    adaInfo.WINSServer = new List<IPAddress>(ipProperties.WinsServersAddresses).ToArray();
                }

                /*
                Quote MSDN: ...
                The FriendlyName, DnsAddresses, DnsSuffix, and WinsServersAddresses properties are supported only on 
                computers running Windows 2000, Windows XP, Windows Server 2003, Windows Vista, Windows 7, Windows 8, 
                Windows server 2008, Windows server 2008 R2, Windows Server 2012, and later operating systems.
                ...

                => use additonal checks to avoid breakdowns on not supported operating systems
                */

                try
                {
                    // GetIPv4Properties throws NetworkInformationException when the interface does
                    // not support IPv4. That exception is caught below, so DHCPEnabled, MTU and
                    // Index stay unset while the fields filled above are kept.
                    IPv4InterfaceProperties ipv4Properties = ipProperties.GetIPv4Properties();
                    if (ipv4Properties != null)
                    {
                        adaInfo.DHCPEnabled = ipv4Properties.IsDhcpEnabled;
                        // Mtu and Index are int in the .NET API; the casts to UInt32 are unchecked
                        // unless the project enables checked arithmetic, in which case a negative
                        // value would wrap to a large number.
                        adaInfo.MTU = (UInt32)ipv4Properties.Mtu;
                        adaInfo.Index = (UInt32)ipv4Properties.Index;
                    }
                    else
                    {
                        Debugout("FillAdapterInfoFromNetworkInterface: unexpected error, no ipv4 properties are available");
                    }
                }
                catch (NetworkInformationException ex)
                {
                    Debugout("FillAdapterInfoFromNetworkInterface; Exception while retrieving ip properties from System.Net.NetworkInformation: " + ex.Message.ToString());
                }
            }
            else
            {
                Debugout("FillAdapterInfoFromNetworkInterface: unexpected error, no ip properties are available");
            }

            // Read outside the IP-properties block, so Speed is filled even when no IP information
            // was available.
            adaInfo.Speed = netwInterface.Speed;
        }

        static void SplitIPAddressCollection(IPAddressCollection ipAddrColl, out List<IPAddress> listIPv4, out List<IPAddress> listIPv6)
        {
            // Both lists are created before the null check, so a null collection yields two empty,
            // non-null lists. Order within each list follows the input; null entries and addresses
            // of other families are logged and dropped.
            listIPv4 = new List<IPAddress>();
            listIPv6 = new List<IPAddress>();

            if (ipAddrColl != null)
            {
                foreach (IPAddress ipAddr in ipAddrColl)
                {
                    if (ipAddr == null)
                    {
                        Debugout("SplitIPAddressCollection: unexpected error, ip address is null");
                    }
                    else if (ipAddr.AddressFamily == AddressFamily.InterNetwork)  // check format v4
                    {
                        listIPv4.Add(ipAddr);
                    }
                    else if (ipAddr.AddressFamily == AddressFamily.InterNetworkV6)  // check format v6
                    {
                        listIPv6.Add(ipAddr);
                    }
                    else
                    {
                        Debugout("SplitIPAddressCollection: unexpected error, unknown address family for ip " + ipAddr + ": " + ipAddr.AddressFamily.ToString());
                    }
                }
            }
        }

        static void SplitUnicastIpAddressCollection(UnicastIPAddressInformationCollection ipInfoColl, out List<IPAddress> listIPv4, out List<IPAddress> listIPv6
                                                                                                  , out List<IPAddress> listIPv4Subnet,  out List<IPAddress> listIPv6Subnet     )
        {
            // Same contract as SplitIPAddressCollection, with two extra lists for masks; all four
            // lists are non-null on return.
            listIPv4 = new List<IPAddress>();
            listIPv6 = new List<IPAddress>();
            listIPv4Subnet = new List<IPAddress>();
            listIPv6Subnet = new List<IPAddress>();

            if (ipInfoColl != null)
            {
                foreach (UnicastIPAddressInformation ipInfo in ipInfoColl)
                {
                    if (ipInfo == null || ipInfo.Address == null)
                    {
                        Debugout("SplitUnicastIpAddressCollection: unexpected error, ip address is null");
                    }
                    else if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork)  // check format v4
                    {
                        listIPv4.Add(ipInfo.Address);
                        // A v4 mask is added only when present and itself of family InterNetwork;
                        // a missing mask adds nothing, which is why the subnet list can be shorter
                        // than the address list.
                        if (ipInfo.IPv4Mask != null)
                        {
                            if (ipInfo.IPv4Mask.AddressFamily == AddressFamily.InterNetwork)
                            {
                                listIPv4Subnet.Add(ipInfo.IPv4Mask);
                            }
                            else
                            {
                                Debugout("SplitUnicastIpAddressCollection(ipv4): unexpected error, address family for subnet mask " + ipInfo.IPv4Mask + ": " + ipInfo.IPv4Mask.AddressFamily.ToString());
                            }
                        }
                    }
                    else if (ipInfo.Address.AddressFamily == AddressFamily.InterNetworkV6)  // check format v6
                    {
                        listIPv6.Add(ipInfo.Address);
                        // For a v6 address the IPv4Mask property is examined as well: a null or
                        // InterNetwork mask is skipped without logging, an InterNetworkV6 mask
                        // goes to listIPv6Subnet, and any other family is logged.
                        if (ipInfo.IPv4Mask != null && ipInfo.IPv4Mask.AddressFamily != AddressFamily.InterNetwork)
                        {
                            if (ipInfo.IPv4Mask.AddressFamily == AddressFamily.InterNetworkV6)
                            {
                                listIPv6Subnet.Add(ipInfo.IPv4Mask);
                            }
                            else
                            {
                                Debugout("SplitUnicastIpAddressCollection(ipv6): unexpected error, unknown address family for subnet mask " + ipInfo.IPv4Mask + ": " + ipInfo.IPv4Mask.AddressFamily.ToString());
                            }
                        }
                    }
                    else
                    {
                        Debugout("SplitUnicastIpAddressCollection: unexpected error, unknown address family for ip " + ipInfo.Address + ": " + ipInfo.Address.AddressFamily.ToString());
                    }
                }
            }
        }

        static void SplitGatewayAddressCollection(GatewayIPAddressInformationCollection gatewayInfoColl, out List<IPAddress> listIPv4, out List<IPAddress> listIPv6)
        {
            // Same splitting rule as SplitIPAddressCollection, applied to each gateway entry's
            // Address; entries with a null Address are logged and dropped.
            listIPv4 = new List<IPAddress>();
            listIPv6 = new List<IPAddress>();

            if (gatewayInfoColl != null)
            {
                foreach (GatewayIPAddressInformation gatewayInfo in gatewayInfoColl)
                {
                    if (gatewayInfo == null || gatewayInfo.Address == null)
                    {
                        Debugout("SplitGatewayAddressCollection: unexpected error, gateway ip address is null");
                    }
                    else if (gatewayInfo.Address.AddressFamily == AddressFamily.InterNetwork)  // check format v4
                    {
                        listIPv4.Add(gatewayInfo.Address);
                    }
                    else if (gatewayInfo.Address.AddressFamily == AddressFamily.InterNetworkV6)  // check format v6
                    {
                        listIPv6.Add(gatewayInfo.Address);
                    }
                    else
                    {
                        Debugout("SplitGatewayAddressCollection: unexpected error, unknown address family for ip " + gatewayInfo.Address + ": " + gatewayInfo.Address.AddressFamily.ToString());
                    }
                }
            }
        }

        static StatusValues ConvertAdapterStatus(NETCON_STATUS netconStatus)
        {
            // On a miss TryGetValue writes default(StatusValues) into statusValue, overwriting
            // this initial value, so an unmapped state returns default(StatusValues) and the miss
            // is logged.
            StatusValues statusValue = StatusValues.NULL_ENUM_VALUE;
            if (!m_adapterStatusMapping.TryGetValue(netconStatus, out statusValue))
            {
                Debugout("ConvertAdapterStatus; unexpected error, cannot find NETCON_STATUS " + netconStatus);
            }
            return statusValue;
        }

        #region debug code

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are removed unless
        /// FILTERED_DEBUGOUT is defined where the call is compiled.
        /// </summary>
        [Conditional("FILTERED_DEBUGOUT")]
        static void TraceFilteredAdapterList(Dictionary<Guid, AdapterInfo> filteredList)
        {
            if (filteredList != null)
            {
                foreach (AdapterInfo adaInfo in filteredList.Values)
                {
                    // Line layout: ada:(first 5 of DeviceID)<first 15 of Name> status, then the IP
                    // and DHCP flags, connection name, MAC in brackets and the index.
                    StringBuilder strBuilder = new StringBuilder("ada:(");
                    int substrLen;

                    // Placeholder of the same width as a 5-character DeviceID prefix, so the
                    // prefix has a fixed length when DeviceID is empty.
                    string txt = "_____";
                    if (!String.IsNullOrEmpty(adaInfo.DeviceID))
                    {
                        substrLen = Math.Min(adaInfo.DeviceID.Length, 5);
                        txt = adaInfo.DeviceID.Substring(0, substrLen);
                    }
                    strBuilder.Append(txt);
                    strBuilder.Append(")<");

                    if (!String.IsNullOrEmpty(adaInfo.Name))
                    {
                        substrLen = Math.Min(adaInfo.Name.Length, 15);
                        strBuilder.Append(adaInfo.Name.Substring(0, substrLen));
                    }
                    else
                    {
                        // Name is null or empty here, so this appends nothing.
                        strBuilder.Append(adaInfo.Name);
                    }

                    txt = adaInfo.Status.ToString();
                    substrLen = Math.Min(txt.Length, 9);
                    // Status text is cut to 9 characters: Connected fits exactly, Connecting
                    // becomes Connectin.
                    strBuilder.AppendFormat("> {0}", txt.Substring(0, substrLen));
                    strBuilder.AppendFormat(" IPe:{0} DHCPe:{1} ", adaInfo.IPEnabled.ToString(), adaInfo.DHCPEnabled.ToString());
                    strBuilder.Append(" : ");
                    strBuilder.Append(adaInfo.NetConnectionID);
                    strBuilder.AppendFormat(" [{0}] Index {1}", adaInfo.MACAddress, adaInfo.Index.ToString());

                    // extra ip info
                    if (adaInfo.IPEnabled)
                    {
                        // Keeps only the first 11 characters, that is ada:( plus the 5-character
                        // DeviceID prefix or placeholder plus ), dropping name, status and flags
                        // before the address details are appended. With a non-empty DeviceID
                        // shorter than 5 characters the cut falls inside the name instead.
                        strBuilder.Remove(11, strBuilder.Length - 11);
                        if (adaInfo.IPAddressv4.Length > 0)
                        {
                            strBuilder.Append(" ipv4: ");
                            foreach (IPAddress address in adaInfo.IPAddressv4)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }
                        if (adaInfo.IPSubnetv4.Length > 0)
                        {
                            strBuilder.Append(" sub: ");
                            foreach (IPAddress address in adaInfo.IPSubnetv4)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }
                        if (adaInfo.DefaultIPGatewayIPv4.Length > 0)
                        {
                            strBuilder.Append(" gw: ");
                            foreach (IPAddress address in adaInfo.DefaultIPGatewayIPv4)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }
                        if (adaInfo.DNSServerv4.Length > 0)
                        {
                            strBuilder.Append(" dns: ");
                            foreach (IPAddress address in adaInfo.DNSServerv4)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }


                        if (adaInfo.IPAddressv6.Length > 0)
                        {
                            strBuilder.Append(" V6: ");
                            foreach (IPAddress address in adaInfo.IPAddressv6)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }
                        if (adaInfo.IPSubnetv6.Length > 0)
                        {
                            strBuilder.Append(" sub6: ");
                            foreach (IPAddress address in adaInfo.IPSubnetv6)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }
                        if (adaInfo.DefaultIPGatewayIPv6.Length > 0)
                        {
                            strBuilder.Append(" gw6: ");
                            foreach (IPAddress address in adaInfo.DefaultIPGatewayIPv6)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }
                        if (adaInfo.DNSServerv6.Length > 0)
                        {
                            strBuilder.Append(" dnsv6: ");
                            foreach (IPAddress address in adaInfo.DNSServerv6)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }
                        // DHCP server, DNS domain and DNS host name are appended even when null;
                        // AppendFormat renders a null argument as empty text.
                        strBuilder.AppendFormat("{0}, {1}, {2} ", adaInfo.DHCPServer
                                                                , adaInfo.DNSDomain
                                                                , adaInfo.DNSHostName
                                                                );
                        if (adaInfo.WINSServer.Length > 0)
                        {
                            strBuilder.Append(" wins: ");
                            foreach (IPAddress address in adaInfo.WINSServer)
                            {
                                strBuilder.AppendFormat("{0}, ", address.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like the other Trace methods below, calls compile in only when EXT_DEBUGOUT is defined.
        /// </summary>
        [Conditional("EXT_DEBUGOUT")]
        static void TraceRawAdapterList(Dictionary<Guid, NetworkAdapterRawData> rawDataList)
        {
            if (rawDataList != null)
            {
                // Logs the element count, or reports a null dictionary instead of dereferencing
                // it.
                Debugout(String.Format("RawAdapterList: {0} elements:", rawDataList.Count));
                foreach(Guid guid in rawDataList.Keys)
                {
                }
            }
            else
            {
                Debugout(String.Format("RawAdapterList is null"));
            }
        }

        [Conditional("EXT_DEBUGOUT")]
        static void TraceRawAdapter(NetworkAdapterRawData rawData)
        {
            if (rawData == null)
            {
                Debugout("error raw Data is null");
            }
        }


        /// <summary>
        /// Takes the nullable form so a raw entry's netconProperties field can be passed directly;
        /// a null value is reported rather than read.
        /// </summary>
        [Conditional("EXT_DEBUGOUT")]
        static void TraceNetconProperties(NETCON_PROPERTIES? netconProp)
        {
            if (netconProp == null)
            {
                Debugout("NetconProperties is null");
            }
            else
            {
                Debugout(String.Format("  NetconProp: Name <{0}>, Status <{1}>, DeviceName <{2}>, MediaType <{3}>"
                                     , netconProp.Value.pszwName
                                     , netconProp.Value.Status
                                     , netconProp.Value.pszwDeviceName
                                     , netconProp.Value.MediaType
                                     ));
            }
        }

        [Conditional("EXT_DEBUGOUT")]
        static void TraceNetworkInterface(NetworkInterface netwInterface)
        {
            if (netwInterface == null)
            {
                Debugout("NetworkInterface is null");
            }
            else
            {
                // Reads the MAC and the IPv4/IPv6 support directly from the interface, independent
                // of what AdapterInfo later stores.
                Debugout(String.Format("Net.Iface: Descr <{0}>, Name <{1}>, Mac <{2}>, SupportsIpv4 <{3}>, SupportsIpv6 <{4}>"
                                     , netwInterface.Description
                                     , netwInterface.Name
                                     , netwInterface.GetPhysicalAddress()
                                     , netwInterface.Supports(NetworkInterfaceComponent.IPv4)
                                     , netwInterface.Supports(NetworkInterfaceComponent.IPv6)
                                     ));
            }
        }


        /// <summary>
        /// Uses the SN_AIHe: prefix, distinct from the SN_AIH: prefix of the other two writers, so
        /// filtered-list output can be told apart.
        /// </summary>
        [Conditional("FILTERED_DEBUGOUT")]
        static void FilteredDebugout(String str)
        {
            OutputHelper.WriteLine("SN_AIHe: " + str);
        }


        [Conditional("EXT_DEBUGOUT")]
        static void ExtDebugout(String str)
        {
            OutputHelper.WriteLine("SN_AIH: " + str);
        }

        /// <summary>
        /// Every diagnostic in the query path goes through here. Without DEBUGOUT defined, these
        /// calls and the string concatenations in their arguments are removed, so the query path
        /// then writes nothing.
        /// </summary>
        [Conditional("DEBUGOUT")]
        static void Debugout(String str)
        {
            OutputHelper.WriteLine("SN_AIH: " + str);
        }

        #endregion
    }
}
