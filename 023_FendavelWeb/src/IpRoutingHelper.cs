/*
 * Wraps WinInet and IP Helper calls so that callers get proxy settings, best routes, interface
 * tables and change notifications as SystemErrorCodes results instead of exceptions. Each native
 * wrapper follows the same shape: it allocates unmanaged memory, makes the call, marshals the
 * result into managed structs and frees the memory in a finally block. A missing DLL, a missing
 * entry point or any other exception is turned into an error code. The nested Notifications class
 * builds events on the private notify wrappers: route and address changes each run a background
 * listener thread that re-arms an overlapped request, while interface changes use a native
 * callback. Debug output is compiled in because DEBUG_OUT is defined here.
 */
#define DEBUG_OUT

namespace Fendavel.Web
{
    using System;
    using System.Runtime.InteropServices;
    using System.Net;
    using System.Threading;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Fendavel.OS;

    /// <summary>
    /// Holds no state of its own outside the nested Notifications class. Every public wrapper with
    /// out parameters sets them to defaults before any native call, so callers can read them even
    /// when the returned code is a failure.
    /// </summary>
    public static class IpRoutingHelper
    {
        /// <summary>
        /// Reads the process-wide proxy settings with INTERNET_OPTION_PROXY on a null internet
        /// handle, using the two-call pattern. A first call with no buffer fails and reports the
        /// needed byte count in dwSize; a buffer of that size is then allocated and the call is
        /// repeated. If the first call fails with any other error, rv stays 0 and the else branch
        /// reads the last error again and returns it. When nothing can be read, the defaults are
        /// the PRECONFIG access type and null strings.
        /// </summary>
        public static SystemErrorCodes GetProxySettings(out InternetOpenType accessType, out string strProxy, out string strProxyBypass)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            strProxy = null;
            strProxyBypass = null;
            accessType = InternetOpenType.INTERNET_OPEN_TYPE_PRECONFIG;

            UInt32 dwSize = 0;
            IntPtr pBuffer = IntPtr.Zero;
            try
            {
                INTERNET_PROXY_INFO proxyInfo;

                // first call with no buffer queries the required size
                Int32 rv = WinInetInterop.InternetQueryOption(IntPtr.Zero, InternetOptions.INTERNET_OPTION_PROXY, pBuffer, ref dwSize);
                // rv is a BOOL-style result: 0 means failure and any other value means success.
                if (0 == rv)
                {
                    rc = Win32Error.GetLastError();
                    if (SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER == rc)
                    {
                        // dwSize is the byte count the failed call asked for. Both strings are
                        // copied out with PtrToStringAnsi below, before the finally block frees
                        // this buffer.
                        pBuffer = Marshal.AllocHGlobal((int)dwSize);
                        rv = WinInetInterop.InternetQueryOption(IntPtr.Zero, InternetOptions.INTERNET_OPTION_PROXY, pBuffer, ref dwSize);
                    }
                }

                if (0 != rv)
                {
                    // parse INTERNET_PROXY_INFO:
                    proxyInfo = (INTERNET_PROXY_INFO)Marshal.PtrToStructure(pBuffer, typeof(INTERNET_PROXY_INFO));
                    accessType = proxyInfo.dwAccessType;
                    // A null pointer gives a null string, so a field with no proxy configured
                    // leaves strProxy or strProxyBypass null.
                    strProxy = Marshal.PtrToStringAnsi(proxyInfo.lpszProxy);
                    strProxyBypass = Marshal.PtrToStringAnsi(proxyInfo.lpszProxyBypass);
                    // Reset explicitly because rc still holds ERROR_INSUFFICIENT_BUFFER from the
                    // first call when the retry succeeded.
                    rc = SystemErrorCodes.ERROR_SUCCESS;
                }
                else
                {
                    // forward error it was not resolved;
                    rc = Win32Error.GetLastError();
                    Debugout("GetProxySettings failed with ec = " + rc);
                }
            } // try
            catch (DllNotFoundException e)
            {
                // Separate codes let callers tell a missing library or a missing export apart from
                // a query that ran and failed.
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("GetProxySettings; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("GetProxySettings; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                // Any other exception, for example one thrown while marshaling, is reported with
                // whatever the last Win32 error is at that point.
                rc = Win32Error.GetLastError();
                Debugout("GetProxySettings; Exception :" + e.Message.ToString());
            }
            finally
            {
                // The buffer is freed on every path; IntPtr.Zero means it was never allocated.
                if (IntPtr.Zero != pBuffer)
                {
                    Marshal.FreeHGlobal(pBuffer);
                    pBuffer = IntPtr.Zero;
                }
            } // finally

            return rc;
        }

        // returns proxy settings within local routing domain
        public static SystemErrorCodes GetProxySettings(out InternetProxySettings connProxySettings)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            // A null connection name is passed through to pszConnection, which selects the LAN
            // settings rather than a named connection.
            rc = GetConnProxySettings(null, out connProxySettings);
            return rc;
        }
        /// <summary>
        /// Queries nine per-connection options for the named connection in one
        /// INTERNET_OPTION_PER_CONNECTION_OPTION call and maps them into an InternetProxySettings.
        /// The option array is written into unmanaged memory, and the list struct that points at it
        /// is marshaled into a second buffer. After the call both are read back. The option order
        /// fixes the indexes 0 to 8 used when parsing. Fields whose option came back empty keep
        /// their defaults from the new InternetProxySettings.
        /// </summary>
        public static SystemErrorCodes GetConnProxySettings(string connection, out InternetProxySettings connProxySettings)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            // Created before any native call, so on every failure path the out value is a default
            // settings object and never null.
            connProxySettings = new InternetProxySettings();

            // struct with connection name and settings to query for
            UInt32 dwOptionCount = 9;
            // The order of these nine entries is a contract with the parsing code below, which
            // reads options[0] as the autoconfig URL, options[4] as the proxy server and so on.
            // Reordering or inserting entries means updating every index, including those freed in
            // the finally block.
            INTERNET_PER_CONN_OPTION[] options = new INTERNET_PER_CONN_OPTION[dwOptionCount];
            options[0].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_URL;
            options[1].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTODISCOVERY_FLAGS;
            options[2].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_FLAGS;
            options[3].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_PROXY_BYPASS;
            options[4].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_PROXY_SERVER;
            options[5].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_SECONDARY_URL;
            options[6].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_RELOAD_DELAY_MINS;
            options[7].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_LAST_DETECT_TIME;
            options[8].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_LAST_DETECT_URL;

            INTERNET_PER_CONN_OPTION_LIST perConnOptionList = new INTERNET_PER_CONN_OPTION_LIST();
            // dwSize must hold the size of the list struct itself. listSize also serves as the
            // buffer length passed by ref to InternetQueryOption, since pBuffer holds exactly one
            // list struct.
            UInt32 listSize = (UInt32)Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION_LIST));
            perConnOptionList.dwSize = listSize;
            perConnOptionList.pszConnection = connection;
            perConnOptionList.dwOptionCount = dwOptionCount;
            perConnOptionList.dwOptionError = 0;

            IntPtr pBuffer = IntPtr.Zero;
            IntPtr pOptionList = IntPtr.Zero;

            try
            {
                // put options into allocated buffer;
                pOptionList = Marshal.AllocHGlobal((int)dwOptionCount * Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION)));
                // currPos walks the buffer as a 64-bit address, so the pointer arithmetic works in
                // both 32-bit and 64-bit processes.
                Int64 currPos = pOptionList.ToInt64();
                for (int i = 0; i < dwOptionCount; i++)
                {
                    // Only dwOption is written for each entry, leaving the value field for the
                    // native call to fill. Its offset comes from Marshal.OffsetOf, so the written
                    // field lines up with the marshaled INTERNET_PER_CONN_OPTION layout.
                    Marshal.WriteInt32(new IntPtr(currPos + Marshal.OffsetOf(typeof(INTERNET_PER_CONN_OPTION), "dwOption").ToInt64()), (Int32)(UInt32)options[i].dwOption);
                    // Entries are packed at SizeOf(INTERNET_PER_CONN_OPTION) strides, the same
                    // stride used to read them back after the query.
                    currPos += Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION));
                }
                perConnOptionList.pOptions = pOptionList;

                // allocate the list struct;
                pBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION_LIST)));
                // fDeleteOld is false because the freshly allocated block holds no earlier
                // structure to release.
                Marshal.StructureToPtr(perConnOptionList, pBuffer, false);

                // On success the native call writes each option's value into the array that
                // pOptions points to. The list struct is re-read below, so pOptions is taken from
                // the returned copy.
                Int32 rv = WinInetInterop.InternetQueryOption(IntPtr.Zero, InternetOptions.INTERNET_OPTION_PER_CONNECTION_OPTION, pBuffer, ref listSize);
                if (0 != rv)
                {
                    // parse INTERNET_PER_CONN_OPTION_LIST and INTERNET_PER_CONN_OPTION-s;
                    perConnOptionList = (INTERNET_PER_CONN_OPTION_LIST)Marshal.PtrToStructure(pBuffer, typeof(INTERNET_PER_CONN_OPTION_LIST));
                    // Entries are read from the pointer in the returned list struct, at the same
                    // stride used to write them.
                    currPos = perConnOptionList.pOptions.ToInt64();
                    for (int i = 0; i < dwOptionCount; i++)
                    {
                        options[i] = (INTERNET_PER_CONN_OPTION)Marshal.PtrToStructure(new IntPtr(currPos), typeof(INTERNET_PER_CONN_OPTION));
                        currPos += Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION));
                    }

                    // String options are copied only when their pointer is non-zero;
                    // PtrToStringAuto reads them with the platform's default character width.
                    if (IntPtr.Zero != options[0].Value.pszValue)
                    {
                        connProxySettings.AutoconfigUrl = Marshal.PtrToStringAuto(options[0].Value.pszValue);
                    }
                    // The numeric options are cast straight to the flag enums, so any bits the
                    // enums do not name are kept as they are.
                    connProxySettings.AutoDiscoveryFlags = (AutoProxyFlags)options[1].Value.dwValue;
                    connProxySettings.Flags = (ProxyTypeFlags)options[2].Value.dwValue;
                    // UseLocalBypass starts false and becomes true only if the raw bypass string
                    // contains the <local> token anywhere.
                    connProxySettings.UseLocalBypass = false;
                    if (IntPtr.Zero != options[3].Value.pszValue)
                    {
                        String bypassList = Marshal.PtrToStringAuto(options[3].Value.pszValue);
                        if (null != bypassList)
                        {
                            // Example: "*.lan;10.*;<local>" splits into three entries and, because
                            // it contains <local>, sets UseLocalBypass to true. Empty segments,
                            // such as one from a trailing semicolon, stay in the array.
                            connProxySettings.ProxyBypass = bypassList.Split(';');
                            connProxySettings.UseLocalBypass = (-1 != bypassList.IndexOf("<local>"));
                        }
                    }

                    // The flag starts true and is cleared as soon as any entry starts with http=,
                    // https=, ftp= or socks=. A plain value such as "myproxy:8080" leaves it true
                    // and leaves the per-protocol fields unset.
                    connProxySettings.UseSameServerForAllProtocols = true;
                    if (IntPtr.Zero != options[4].Value.pszValue)
                    {
                        connProxySettings.ProxyServer = Marshal.PtrToStringAuto(options[4].Value.pszValue);
                        if (null != connProxySettings.ProxyServer)
                        {
                            // Example: "http=a:80;https=b:443" sets ProxyServerHttp to "a:80" and
                            // ProxyServerHttps to "b:443". Matching is case-sensitive and needs
                            // the prefix at index 0. Entries without a known prefix are skipped,
                            // and a repeated prefix overwrites the earlier value.
                            string[] proxyServers = connProxySettings.ProxyServer.Split(';');
                            foreach (string serv in proxyServers)
                            {
                                if (0 == serv.IndexOf("http="))
                                {
                                    connProxySettings.ProxyServerHttp = serv.Remove(0, "http=".Length);
                                    connProxySettings.UseSameServerForAllProtocols = false;
                                    continue;
                                }
                                if (0 == serv.IndexOf("https="))
                                {
                                    connProxySettings.ProxyServerHttps = serv.Remove(0, "https=".Length);
                                    connProxySettings.UseSameServerForAllProtocols = false;
                                    continue;
                                }
                                if (0 == serv.IndexOf("ftp="))
                                {
                                    connProxySettings.ProxyServerFtp = serv.Remove(0, "ftp=".Length);
                                    connProxySettings.UseSameServerForAllProtocols = false;
                                    continue;
                                }
                                if (0 == serv.IndexOf("socks="))
                                {
                                    connProxySettings.ProxyServerSocks = serv.Remove(0, "socks=".Length);
                                    connProxySettings.UseSameServerForAllProtocols = false;
                                    continue;
                                }
                            } // foreach

                        } // if
                    }
                    // The resolved address comes from the single server string when one proxy
                    // serves all protocols, and otherwise from the http= entry only. With no http=
                    // entry, GetProxyIpAddress receives null and returns null.
                    if (true == connProxySettings.UseSameServerForAllProtocols)
                    {
                        connProxySettings.ProxyServerHttpIpAddress = GetProxyIpAddress(connProxySettings.ProxyServer);
                    }
                    else
                    {
                        connProxySettings.ProxyServerHttpIpAddress = GetProxyIpAddress(connProxySettings.ProxyServerHttp);
                    }

                    if (IntPtr.Zero != options[5].Value.pszValue)
                    {
                        connProxySettings.AutoconfigSecondaryUrl = Marshal.PtrToStringAuto(options[5].Value.pszValue);
                    }
                    // The reload delay is passed through unchanged as a number of minutes.
                    connProxySettings.AutoconfigReloadDelayMins = options[6].Value.dwValue;
                    // The last-detect time arrives as a FILETIME value and is converted by its
                    // GetDateTime helper.
                    connProxySettings.AutoconfigLastDetectTime = options[7].Value.ftValue.GetDateTime();
                    if (IntPtr.Zero != options[8].Value.pszValue)
                    {
                        connProxySettings.AutoconfigLastDetectUrl = Marshal.PtrToStringAuto(options[8].Value.pszValue);
                    }

                    rc = SystemErrorCodes.ERROR_SUCCESS;
                }
                else
                {
                    // forward error it was not resolved;
                    rc = Win32Error.GetLastError();
                    Debugout("GetConnProxySettings; failed with ec = " + rc);
                }
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("GetConnProxySettings; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("GetConnProxySettings; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("GetConnProxySettings; Exception :" + e.Message.ToString());
            }
            finally
            {
                // Both unmanaged buffers are freed on every path, including when the query throws.
                if (IntPtr.Zero != pBuffer)
                {
                    Marshal.FreeHGlobal(pBuffer);
                    pBuffer = IntPtr.Zero;
                }
                if (IntPtr.Zero != pOptionList)
                {
                    Marshal.FreeHGlobal(pOptionList);
                    pOptionList = IntPtr.Zero;
                }
                // Only the five string-valued options (0, 3, 4, 5 and 8) carry pointers filled in
                // by the native call; options 1, 2, 6 and 7 hold numbers and are not freed. If the
                // query failed or never ran, the managed options array still holds zero pointers,
                // so nothing is freed here.
                if (IntPtr.Zero != options[0].Value.pszValue)
                {
                    Marshal.FreeHGlobal(options[0].Value.pszValue);
                }
                if (IntPtr.Zero != options[3].Value.pszValue)
                {
                    Marshal.FreeHGlobal(options[3].Value.pszValue);
                }
                if (IntPtr.Zero != options[4].Value.pszValue)
                {
                    Marshal.FreeHGlobal(options[4].Value.pszValue);
                }
                if (IntPtr.Zero != options[5].Value.pszValue)
                {
                    Marshal.FreeHGlobal(options[5].Value.pszValue);
                }
                if (IntPtr.Zero != options[8].Value.pszValue)
                {
                    Marshal.FreeHGlobal(options[8].Value.pszValue);
                }
            } // finally

            return rc;
        } // func

        private static string GetProxyIpAddress(string strProxy)
        {
            string ipProxyServer = null;

            if ((null != strProxy) && ("" != strProxy))
            {
                int indexOfPort = strProxy.LastIndexOf(':');
                if (-1 != indexOfPort) // exclude [:port] part if exists;
                {
                    strProxy = strProxy.Remove(indexOfPort);
                }

                bool isIpAddress = false;
                try
                {
                    // case ipv4 addr;
                    // case ipv6 addr;
                    IPAddress ipAddr = IPAddress.Parse(strProxy);
                    ipProxyServer = ipAddr.ToString();
                    isIpAddress = true;
                }
                catch (System.ArgumentNullException) // Parse(null)
                {
                    Debugout("GetProxyIpAddress; ArgumentNullException while parsing ip address for uri " + strProxy);
                }
                catch (System.FormatException) // name is not an IP address!; proceed
                {
                    // A FormatException only means the string is a host name, so isIpAddress stays
                    // false and DNS is tried next.
                    ; // try getHostEntry next;
                }

                // DNS failures are not reported to the caller. An unknown name raises
                // SocketException, which is swallowed, and argument errors are only logged, so
                // every one of these cases returns null.
                if (!isIpAddress)
                {
                    // case fqdn
                    try
                    {
                        // it is not ip address, resolve the name into ip address;
                        IPHostEntry he = Dns.GetHostEntry(strProxy);
                        if (null != he)
                        {
                            if (null != he.AddressList && 0 < he.AddressList.Length)
                            {
                                // Only the first address is used; with several records the choice
                                // follows the order DNS returned them in, which may mix address
                                // families.
                                IPAddress proxyAddr = he.AddressList[0];
                                ipProxyServer = proxyAddr.ToString();
                            }
                        }
                    }
                    catch (System.Net.Sockets.SocketException) //  dns name does not exists;
                    {
                    }
                    catch (System.ArgumentNullException e)
                    {
                        Debugout("GetProxyIpAddress, dns for " + strProxy + "; Exception :" + e.Message.ToString());
                    }
                    catch (System.ArgumentOutOfRangeException e)
                    {
                        Debugout("GetProxyIpAddress, dns for " + strProxy + "; Exception :" + e.Message.ToString());
                    }
                    catch (System.ArgumentException e)
                    {
                        Debugout("GetProxyIpAddress, dns for " + strProxy + "; Exception :" + e.Message.ToString());
                    }
                }
            } // if

            return ipProxyServer;
        } // func

        /// <summary>
        /// Finds the route to destAddr and the GUID of the adapter it leaves through. The route
        /// lookup fills nextHop first; then the route's interface index is matched against
        /// GetInterfaceInfo. If that match fails, nextHop stays set, bestInterfaceGuid stays
        /// Guid.Empty and the failing code is returned.
        /// </summary>
        public static SystemErrorCodes GetBestRouteAndInterface(IPAddress destAddr, IPAddress sourceAddr, out Guid bestInterfaceGuid, out  IPAddress nextHop)
        {
            bestInterfaceGuid = Guid.Empty;
            nextHop = null;
            MIB_IPFORWARDROW bestRouteInfo;
            SystemErrorCodes rc = GetBestRoute(destAddr, sourceAddr, out bestRouteInfo);
            if (SystemErrorCodes.ERROR_SUCCESS == rc)
            {
                nextHop = bestRouteInfo.ForwardNextHop;
                IP_ADAPTER_INDEX_MAP adapterInfo;
                rc = GetInterfaceInfo(bestRouteInfo.dwForwardIfIndex, out adapterInfo);
                if (SystemErrorCodes.ERROR_SUCCESS == rc)
                {
                    bestInterfaceGuid = adapterInfo.Guid;
                }
            }
            if (SystemErrorCodes.ERROR_SUCCESS != rc)
            {
                // These four codes are treated as an ordinary no-route outcome and are not logged.
                // Any other failure is written through OutputHelper directly, so it appears even
                // where DEBUG_OUT is not defined.
                if (SystemErrorCodes.ERROR_NETWORK_UNREACHABLE != rc) // no route
                    if (SystemErrorCodes.ERROR_CAN_NOT_COMPLETE != rc)
                        if (SystemErrorCodes.ERROR_HOST_UNREACHABLE != rc)
                            if (SystemErrorCodes.ERROR_NOT_FOUND != rc)
                            {
                                OutputHelper.WriteLine("GetBestRouteAndInterface failed with rc = " + rc);
                            }
            }
            return rc;
        }

        /// <summary>
        /// Asks IP Helper for the best route and copies the returned MIB_IPFORWARDROW out of a
        /// one-row unmanaged buffer. A null address is passed as 0.
        /// </summary>
        public static SystemErrorCodes GetBestRoute(IPAddress destAddr, IPAddress sourceAddr, out MIB_IPFORWARDROW bestRouteInfo)
        {
            bestRouteInfo = new MIB_IPFORWARDROW();
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            IntPtr pBuffer = IntPtr.Zero;
            try
            {
                // contstruct parameters;
                // dest addr;
                UInt32 ulDestAddr = 0;
                // BitConverter packs the four address bytes into a UInt32, so on a little-endian
                // machine the value's bytes in memory keep the order GetAddressBytes returned.
                // Only the first four bytes are read, so an address is represented fully only if
                // it is IPv4.
                if (null != sourceAddr)
                {
                    // BitConverter.ToUInt32 - to convert to host order;
                    ulDestAddr = BitConverter.ToUInt32(sourceAddr.GetAddressBytes(), 0);
                }
                UInt32 ulSourceAddr = 0;
                if (null != destAddr)
                {
                    ulSourceAddr = BitConverter.ToUInt32(destAddr.GetAddressBytes(), 0);
                }
                pBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MIB_IPFORWARDROW)));
                // The native call writes one row into pBuffer. The row is copied out only when the
                // call returns ERROR_SUCCESS; otherwise bestRouteInfo stays the empty row.
                rc = IpHlpApiInterop.GetBestRoute(ulSourceAddr, ulDestAddr, pBuffer);
                if (SystemErrorCodes.ERROR_SUCCESS == rc)
                {
                    bestRouteInfo = (MIB_IPFORWARDROW)Marshal.PtrToStructure(pBuffer, typeof(MIB_IPFORWARDROW));
                }
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("GetBestRoute; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("GetBestRoute; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("GetBestRoute; Exception :" + e.Message.ToString());
            }
            finally
            {
                if (pBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffer);
                }
            } // finally
            return rc;
        } // func
        /// <summary>
        /// Passes null as sourceAddr, which the full overload turns into 0.
        /// </summary>
        public static SystemErrorCodes GetBestRoute(IPAddress destAddr, out MIB_IPFORWARDROW bestRouteInfo)
        {
            return GetBestRoute(destAddr, null, out bestRouteInfo);
        }

        /// <summary>
        /// Reads the whole interface table with the two-call size pattern and copies each row into
        /// a managed array. bSort is passed to the native call as 1 or 0. On any failure ifList
        /// stays null.
        /// </summary>
        public static SystemErrorCodes GetIfTable(bool bSort, out MIB_IFROW[] ifList)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            Int64 currPos;
            ifList = null;
            IntPtr pBuffer = IntPtr.Zero;
            try
            {
                UInt32 dwSize = 0;
                // The first call, with a zero buffer pointer and size 0, reports the needed size
                // through ERROR_INSUFFICIENT_BUFFER. Any other code skips the allocation and is
                // returned unchanged.
                rc = IpHlpApiInterop.GetIfTable(pBuffer, ref dwSize, bSort ? 1 : 0);
                if (SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER == rc)
                {
                    pBuffer = Marshal.AllocHGlobal((int)dwSize);
                    rc = IpHlpApiInterop.GetIfTable(pBuffer, ref dwSize, bSort ? 1 : 0);
                }

                if (SystemErrorCodes.ERROR_SUCCESS == rc)
                {
                    MIB_IFTABLE ifTable = (MIB_IFTABLE)Marshal.PtrToStructure(pBuffer, typeof(MIB_IFTABLE));
                    UInt32 dwNumEntries = ifTable.dwNumEntries;
                    // A dwNumEntries of 0 gives an empty array, not null.
                    ifList = new MIB_IFROW[dwNumEntries];
                    // Rows start SizeOf(MIB_IFTABLE) bytes past the buffer start and are read at
                    // SizeOf(MIB_IFROW) strides, dwNumEntries times. This relies on the managed
                    // MIB_IFTABLE covering exactly the header that comes before the first row.
                    currPos = pBuffer.ToInt64() + Marshal.SizeOf(typeof(MIB_IFTABLE));
                    for (UInt32 i = 0; i < dwNumEntries; i++)
                    {
                        // Each copied row then gets its wszName replaced with an empty string, so
                        // callers never see interface names from this method.
                        ifList[i] = (MIB_IFROW)Marshal.PtrToStructure(new IntPtr(currPos), typeof(MIB_IFROW));
                        currPos += Marshal.SizeOf(typeof(MIB_IFROW));
                        // reset name for fastness
                        ifList[i].wszName = "";
                    }
                }
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("GetIfTable; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("GetIfTable; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("GetIfTable; Exception :" + e.Message.ToString());
            }
            finally
            {
                if (IntPtr.Zero != pBuffer)
                {
                    Marshal.FreeHGlobal(pBuffer);
                }
            } // finally
            return rc;
        } // func

        // Retrieves extended information about a local interface
        // ifIndex - same as dwIndex
        public static SystemErrorCodes GetIfEntry(UInt32 ifIndex, out MIB_IFROW ifData)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            ifData = new MIB_IFROW();
            try
            {
                // The native call takes the interface to look up from dwIndex in the row passed by
                // ref and fills in the rest, so the index must be set before the call.
                ifData.dwIndex = ifIndex;
                rc = IpHlpApiInterop.GetIfEntry(ref ifData);
                // As in GetIfTable, wszName is blanked, but only when the call succeeded.
                if( SystemErrorCodes.ERROR_SUCCESS == rc )
                {
                    // reset name for fastness
                    ifData.wszName = "";
                }
            } // try
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("GetIfEntry; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("GetIfEntry; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("GetIfEntry; Exception :" + e.Message.ToString());
            }
            return rc;
        } // func



        /// <summary>
        /// Lists every adapter's index and GUID using the two-call size pattern. Entries follow the
        /// IP_INTERFACE_INFO header at SizeOf(IP_INTERFACE_INFO) and are read at
        /// SizeOf(IP_ADAPTER_INDEX_MAP) strides. adapterList stays null on failure.
        /// </summary>
        public static SystemErrorCodes GetInterfaceInfo(out IP_ADAPTER_INDEX_MAP[] adapterList)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            adapterList = null;
            IntPtr pBuffer = IntPtr.Zero;
            try
            {
                UInt32 dwSize = 0;
                // As in GetIfTable, the first call only learns the size; a code other than
                // ERROR_INSUFFICIENT_BUFFER is returned unchanged.
                rc = IpHlpApiInterop.GetInterfaceInfo(pBuffer, ref dwSize);
                if (SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER == rc)
                {
                    pBuffer = Marshal.AllocHGlobal((int)dwSize);
                    rc = IpHlpApiInterop.GetInterfaceInfo(pBuffer, ref dwSize);
                }

                if (SystemErrorCodes.ERROR_SUCCESS == rc)
                {
                    IP_INTERFACE_INFO ifTable = (IP_INTERFACE_INFO)Marshal.PtrToStructure(pBuffer, typeof(IP_INTERFACE_INFO));
                    UInt32 dwNumAdapters = ifTable.NumAdapters;
                    adapterList = new IP_ADAPTER_INDEX_MAP[dwNumAdapters];
                    Int64 currPos = pBuffer.ToInt64() + Marshal.SizeOf(typeof(IP_INTERFACE_INFO));
                    for (UInt32 i = 0; i < dwNumAdapters; i++)
                    {
                        adapterList[i] = (IP_ADAPTER_INDEX_MAP)Marshal.PtrToStructure(new IntPtr(currPos), typeof(IP_ADAPTER_INDEX_MAP));
                        currPos += Marshal.SizeOf(typeof(IP_ADAPTER_INDEX_MAP));
                    }
                }
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("GetInterfaceInfo; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("GetInterfaceInfo; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("GetInterfaceInfo; Exception :" + e.Message.ToString());
            }
            finally
            {
                if (IntPtr.Zero != pBuffer)
                {
                    Marshal.FreeHGlobal(pBuffer);
                }
            } // finally
            return rc;
        } // func

        /// <summary>
        /// Looks up one adapter by interface index with a linear scan of the full list, and the
        /// first match wins. A failed list call returns that call's code. A successful list that
        /// lacks the index returns ERROR_FILE_NOT_FOUND. In both cases adapter is left as the empty
        /// map.
        /// </summary>
        public static SystemErrorCodes GetInterfaceInfo(
            UInt32							    ifIndex,    // Index of the interface
            out IP_ADAPTER_INDEX_MAP		adapter     // Array representing static information about the adapter
            )
        {
            adapter = new IP_ADAPTER_INDEX_MAP();
            IP_ADAPTER_INDEX_MAP[] ifList = null;
            SystemErrorCodes rc = GetInterfaceInfo(out ifList);
            if (SystemErrorCodes.ERROR_SUCCESS == rc)
            {
                bool found = false;
                foreach (IP_ADAPTER_INDEX_MAP ifItem in ifList)
                {
                    if (ifItem.Index == ifIndex)
                    {
                        adapter = ifItem;
                        found = true;
                        break;
                    }
                }
                // not found, set error file not found
                if (!found)
                {
                    // GetBestRouteAndInterface does not include this code among its quiet no-route
                    // codes, so it is logged there.
                    rc = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                }
            }
            return rc;
        } // func

        /// <summary>
        /// Arms a one-shot route-change request in overlapped mode. The event handle of mutex goes
        /// into a NativeOverlapped copied into unmanaged memory, and that memory's address is
        /// handed to the native call and returned in pOverlap. pOverlap is returned even when the
        /// call fails, so the caller always owns the block and frees it with ReleaseNotifyOverlap.
        /// The handle written to pHandle is not kept.
        /// </summary>
        private static SystemErrorCodes NotifyRouteChange( AutoResetEvent mutex, out IntPtr pOverlap)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            pOverlap = IntPtr.Zero;
            try
            {
                IntPtr pHandle = IntPtr.Zero;
                NativeOverlapped natOverlap = new NativeOverlapped();
                // DangerousGetHandle adds no reference, so the event must outlive the request; the
                // events passed in are static fields that are not closed anywhere here.
                natOverlap.EventHandle = mutex.SafeWaitHandle.DangerousGetHandle();

                pOverlap = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeOverlapped)));
                Marshal.StructureToPtr(natOverlap, pOverlap, true);

                // ERROR_IO_PENDING means the request is armed and will signal the event later, so
                // only other codes are logged.
                rc = IpHlpApiInterop.NotifyRouteChange(ref pHandle, pOverlap);
                if ( (rc != SystemErrorCodes.ERROR_SUCCESS) && (rc != SystemErrorCodes.ERROR_IO_PENDING) )
                {
                    Debugout( String.Format("NotifyRouteChange failed with return code {0}", rc));
                }
                
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("NotifyRouteChange; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("NotifyRouteChange; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("NotifyRouteChange; Exception :" + e.Message.ToString());
            }
            return rc;
        } // from NotifyRouteChange
        /// <summary>
        /// Same as NotifyRouteChange but arms an address-change request. The same ownership rule
        /// holds: pOverlap is returned even on failure and must be freed with ReleaseNotifyOverlap.
        /// </summary>
        private static SystemErrorCodes NotifyAddrChange(AutoResetEvent mutex, out IntPtr pOverlap)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            pOverlap = IntPtr.Zero;
            try
            {
                IntPtr pHandle = IntPtr.Zero;
                NativeOverlapped natOverlap = new NativeOverlapped();
                natOverlap.EventHandle = mutex.SafeWaitHandle.DangerousGetHandle();

                pOverlap = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeOverlapped)));
                Marshal.StructureToPtr(natOverlap, pOverlap, true);

                rc = IpHlpApiInterop.NotifyAddrChange(ref pHandle, pOverlap);
                if ((rc != SystemErrorCodes.ERROR_SUCCESS) && (rc != SystemErrorCodes.ERROR_IO_PENDING))
                {
                    Debugout(String.Format("NotifyAddrChange failed with return code {0}", rc));
                }

            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("NotifyAddrChange; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("NotifyAddrChange; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("NotifyAddrChange; Exception :" + e.Message.ToString());
            }
            return rc;
        } // from NotifyAddrChange

        /// <summary>
        /// Cancels the request whose overlapped block is pOverlap. The native call returns a BOOL,
        /// so 0 is turned into the last Win32 error. The block itself is not freed here.
        /// </summary>
        private static SystemErrorCodes CancelIPChangeNotify(IntPtr pOverlap)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            try
            {
                Int32 rv = IpHlpApiInterop.CancelIPChangeNotify(pOverlap);
                if (0 == rv)
                {
                    rc = Win32Error.GetLastError();
                    Debugout(String.Format("CancelIPChangeNotify failed with return code {0}", rc));
                }
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("CancelIPChangeNotify; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("CancelIPChangeNotify; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("CancelIPChangeNotify; Exception :" + e.Message.ToString());
            }
            return rc;
        } // func

        /// <summary>
        /// Frees an overlapped block and zeroes the caller's pointer through ref, so a second call
        /// on the same variable frees nothing. The listener threads call it before each re-arm and
        /// in their finally blocks.
        /// </summary>
        private static SystemErrorCodes ReleaseNotifyOverlap(ref IntPtr pOverlap)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            try
            {
                if (IntPtr.Zero != pOverlap)
                {
                    Marshal.FreeHGlobal(pOverlap);
                }
                pOverlap = IntPtr.Zero;
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("ReleaseNotifyOverlap; Exception :" + e.Message.ToString());
            }
            return rc;
        } // func

        /// <summary>
        /// Fills ifLuid from an interface index and returns the native code as is; ifLuid is the
        /// empty LUID when an exception is caught.
        /// </summary>
        public static SystemErrorCodes ConvertInterfaceIndexToLuid(
            UInt32 ifIndex,     // Index of the interface
            out NET_LUID ifLuid // The interface LUID
            )
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            ifLuid = new NET_LUID();
            try
            {
                rc = IpHlpApiInterop.ConvertInterfaceIndexToLuid(ifIndex, ref ifLuid);
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("ConvertInterfaceIndexToLuid; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("ConvertInterfaceIndexToLuid; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("ConvertInterfaceIndexToLuid; Exception :" + e.Message.ToString());
            }
            return rc;
        } // func

        /// <summary>
        /// Registers callback for IP interface changes of every address family, with no caller
        /// context and with the initial-notification flag set. The handle written to
        /// NotificationHandle is what CancelNotifyIPInterfaceChange needs later. The native side
        /// holds the callback pointer, so the caller must keep a reference to the delegate for as
        /// long as the registration lasts.
        /// </summary>
        private static SystemErrorCodes NotifyIPInterfaceChange(
            PIPInterfaceChangeCallback    callback,
            out IntPtr                    NotificationHandle
            )
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;

            NotificationHandle = IntPtr.Zero;
            try
            {
                rc = IpHlpApiInterop.NotifyIpInterfaceChange( 
                    AddressFamily.AF_UNSPEC,
                    callback,                   // the callback
                    IntPtr.Zero,                // no parameter to be passed to the callback
                    true,                        // notificaitons upon initial binding
                    ref NotificationHandle      // returned handle
                    );
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("NotifyIPInterfaceChange; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("NotifyIPInterfaceChange; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("NotifyIPInterfaceChange; Exception :" + e.Message.ToString());
            }
            return rc;
        } // func

        /// <summary>
        /// Cancels a registration made by NotifyIPInterfaceChange by passing back through
        /// CancelMibChangeNotify2 the handle that registration returned.
        /// </summary>
        private static SystemErrorCodes CancelNotifyIPInterfaceChange(
            IntPtr       NotificationHandle
            )
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            try
            {
                rc = IpHlpApiInterop.CancelMibChangeNotify2( 
                    NotificationHandle  // returned handle
                    );
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("CancelNotifyIPInterfaceChange; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("CancelNotifyIPInterfaceChange; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("CancelNotifyIPInterfaceChange; Exception :" + e.Message.ToString());
            }
            return rc;
        } // func

        /// <summary>
        /// row is passed by ref so the native call reads the caller's fields and writes its results
        /// into the same struct.
        /// </summary>
        public static SystemErrorCodes GetIpInterfaceEntry(    // Information about the interface
            ref MIB_IPINTERFACE_ROW                            row        
            )
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            try
            {
                rc = IpHlpApiInterop.GetIpInterfaceEntry(
                    ref row      // Information about the interface
                    );
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("GetIpInterfaceEntry; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("GetIpInterfaceEntry; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("GetIpInterfaceEntry; Exception :" + e.Message.ToString());
            }
            return rc;
        } // func

        /// <summary>
        /// Checks, without waiting, whether the overlapped request tied to pOverlap completed
        /// successfully. The event handle goes in as the first argument and the transferred byte
        /// count is discarded. Any code other than ERROR_SUCCESS makes the listener threads leave
        /// their loop.
        /// </summary>
        private static SystemErrorCodes ValidateNotification(AutoResetEvent mutex, IntPtr pOverlap)
        {
            UInt32 numberOfBytesTransferredNotUsed = 0;

            return GetOverlappedResult(
                mutex.SafeWaitHandle.DangerousGetHandle(),
                pOverlap,
                ref numberOfBytesTransferredNotUsed,
                false /*this is polling call*/);
        } // func
        /// <summary>
        /// bWait is sent as 1 or 0, and a zero return is turned into the last Win32 error.
        /// </summary>
        private static SystemErrorCodes GetOverlappedResult(IntPtr hFile, IntPtr pOverlap, ref UInt32 lpNumberOfBytesTransferred, bool bWait)
        {
            SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
            try
            {
                Int32 rv = IpHlpApiInterop.GetOverlappedResult(hFile, pOverlap, ref lpNumberOfBytesTransferred, bWait ? 1 : 0);
                if (0 == rv)
                {
                    rc = Win32Error.GetLastError();
                    Debugout("GetOverlappedResult failed with :" + rc);
                }
            } // try 
            catch (DllNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                Debugout("GetOverlappedResult; Exception :" + e.Message.ToString());
            }
            catch (EntryPointNotFoundException e)
            {
                rc = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                Debugout("GetOverlappedResult; Exception :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                rc = Win32Error.GetLastError();
                Debugout("GetOverlappedResult; Exception :" + e.Message.ToString());
            }
            return rc;
        } // func

        /// <summary>
        /// Calls to this method are kept only where DEBUG_OUT is defined, which this file does at
        /// its top, so the messages are written.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("web: IpRoutingHelper:" + str);
        }
        /// <summary>
        /// Calls to this method are kept only where EXT_DEBUGOUT is defined, which this file does
        /// not do.
        /// </summary>
        [Conditional("EXT_DEBUGOUT")]
        private static void ExtDebugout(string str)
        {
            OutputHelper.WriteLine("web: IpRoutingHelper:" + str);
        }
        /// <summary>
        /// Publishes three process-wide events. RouteChange and AddrChange each own a background
        /// listener thread, two AutoResetEvents, an overlapped block pointer and a subscriber list
        /// guarded by one lock; the first subscriber starts the thread and removing the last one
        /// signals it to stop. IPInterfaceChange has no thread: a native callback registered for
        /// the first subscriber raises it. Its subscriber list is replaced rather than changed, so
        /// the callback can read it without the lock. Debugout here shadows the outer one and adds
        /// a different prefix.
        /// </summary>
        public static class Notifications
        {
            #region route_events
            /// <summary>
            /// Handlers are queued with BeginInvoke and always receive a null sender.
            /// </summary>
            public delegate void RouteChangeNotificationEventHandler(object sender);

            /// <summary>
            /// Signaled by the native overlapped request when a route changes; index 0 in the
            /// listener's wait array.
            /// </summary>
            private static AutoResetEvent m_mtxRouteChange = new AutoResetEvent(false);
            /// <summary>
            /// Signaled by StopRouteChangeWorker; index 1 in the wait array. It is reset once the
            /// next start has joined the old thread, so a leftover signal cannot stop the new
            /// listener.
            /// </summary>
            private static AutoResetEvent m_mtxStopRouteChangeWorker = new AutoResetEvent(false);
            /// <summary>
            /// Guards the route subscriber list and both scanner fields; StartRouteChangeWorker
            /// releases it briefly while joining an old listener.
            /// </summary>
            private static object m_routeChangeNotifyLock = new object();

            /// <summary>
            /// Overlapped block of the pending route request. The listener thread owns it and frees
            /// it before each re-arm and when it exits.
            /// </summary>
            private static IntPtr m_pOverlapRouteChange = IntPtr.Zero;
            /// <summary>
            /// Listener thread running for the current subscribers; null when none is running.
            /// </summary>
            private static Thread m_routeChangeScanner;
            /// <summary>
            /// Listener that was told to stop but may still be running; the next start joins it
            /// before creating a new one.
            /// </summary>
            private static Thread m_routeChangeStoppedScanner;

            /// <summary>
            /// Subscriber list without duplicates. Its count going from 0 to 1 starts the listener,
            /// and going from 1 to 0 stops it.
            /// </summary>
            private static List<RouteChangeNotificationEventHandler> m_routeChangeNotificationEventDelegates = new List<RouteChangeNotificationEventHandler>();

            /// <summary>
            /// Drops every subscriber of all three events and stops their listeners or native
            /// registration. A failure in one step is logged and the remaining steps still run.
            /// </summary>
            static void Dispose()
            {
                SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;

                rc = RemoveAllRouteChangeEvents();
                if (rc != SystemErrorCodes.ERROR_SUCCESS)
                {
                    Debugout(string.Format("Dispose: RemoveAllRouteChangeEvents failed with rc = {0}", rc));
                }

                rc = RemoveAllAddrChangeEvents();
                if (rc != SystemErrorCodes.ERROR_SUCCESS)
                {
                    Debugout(string.Format("Dispose: RemoveAllAddrChangeEvents failed with rc = {0}", rc));
                }

                rc = RemoveAllIPInterfaceChangeEvents();
                if (rc != SystemErrorCodes.ERROR_SUCCESS)
                {
                    Debugout(string.Format("Dispose: RemoveAllIPInterfaceChangeEvents failed with rc = {0}", rc));
                }
            } // func

            /// <summary>
            /// Custom accessors keep one listener for any number of subscribers. The worker is
            /// started before the handler is added, so if starting fails the ApplicationException
            /// leaves the list unchanged. Adding a handler that is already in the list does
            /// nothing.
            /// </summary>
            public static event RouteChangeNotificationEventHandler RouteChange
            {
                // explicitly control the access from the subscribing objects.
                add
                {
                    lock (m_routeChangeNotifyLock)
                    {
                        // register only 1st subscriber;
                        if (0 == m_routeChangeNotificationEventDelegates.Count)
                        {
                            if (SystemErrorCodes.ERROR_SUCCESS != StartRouteChangeWorker())
                            {
                                throw new System.ApplicationException("RouteChange registering event failed!");
                            }
                        }

                        if (false == m_routeChangeNotificationEventDelegates.Contains(value))
                        {
                            m_routeChangeNotificationEventDelegates.Add(value);
                        }
                    }
                } // add

                // explicitly control the removal of the event.
                remove
                {
                    lock (m_routeChangeNotifyLock)
                    {
                        // Removing a handler that is not subscribed does nothing. When the last
                        // handler is removed, the list is already empty before
                        // StopRouteChangeWorker runs.
                        if (m_routeChangeNotificationEventDelegates.Contains(value))
                        {
                            m_routeChangeNotificationEventDelegates.Remove(value);

                            // unRegister only on 0 subscriber count;
                            if (0 == m_routeChangeNotificationEventDelegates.Count)
                            {
                                if (SystemErrorCodes.ERROR_SUCCESS != StopRouteChangeWorker())
                                {
                                    throw new System.ApplicationException("RouteChange unregistering event failed!");
                                }
                            }
                        }
                    }
                } // remove
            } /* explicit control*/

            /// <summary>
            /// Clears the list and stops the listener only if there were subscribers, so with none
            /// it does nothing and returns success.
            /// </summary>
            private static SystemErrorCodes RemoveAllRouteChangeEvents()
            {
                SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
                lock (m_routeChangeNotifyLock)
                {
                    if (m_routeChangeNotificationEventDelegates.Count > 0)
                    {
                        m_routeChangeNotificationEventDelegates.Clear();
                        rc = StopRouteChangeWorker();
                    }
                }
                return rc;
            } // func

            /// <summary>
            /// Starts a new listener thread. The caller must hold m_routeChangeNotifyLock exactly
            /// once, because this method exits and re-enters that monitor while joining an older
            /// listener.
            /// </summary>
            private static SystemErrorCodes StartRouteChangeWorker()
            {
                SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
                try
                {
                    // A listener that was asked to stop is waited for before a new one starts, so
                    // only one thread uses the shared events and overlapped block. The lock is
                    // released while waiting so the old listener can finish a notification.
                    while (null != m_routeChangeStoppedScanner)
                    {
                        // The thread is captured before the lock is released, because another
                        // caller can change the field while this one waits.
                        Thread stoppedScanner = m_routeChangeStoppedScanner;
                        // Monitor.Exit releases the lock taken by the caller's lock statement, and
                        // the finally block re-enters it, so the caller's lock block still exits
                        // holding the monitor.
                        Monitor.Exit(m_routeChangeNotifyLock);
                        try
                        {
                            stoppedScanner.Join();
                        }
                        finally
                        {
                            Monitor.Enter(m_routeChangeNotifyLock);
                        }
                        // The slot and the stop event are cleared only if the joined thread is
                        // still the one recorded. If another caller replaced the slot meanwhile,
                        // the loop joins that thread too. Resetting removes a stop signal the old
                        // listener may not have consumed.
                        if (stoppedScanner == m_routeChangeStoppedScanner)
                        {
                            m_routeChangeStoppedScanner = null;
                            m_mtxStopRouteChangeWorker.Reset();
                        }
                        if (m_routeChangeNotificationEventDelegates.Count > 0)
                        {
                            // Another subscriber started a listener while this one waited.
                            return rc;
                        }
                    }
                    // Clears a change signal left over from an earlier request, so the new
                    // listener does not react to it as soon as it starts waiting.
                    m_mtxRouteChange.Reset();
                    m_routeChangeScanner = new Thread(new ThreadStart(RouteChangeEventListenerThread));
                    // As a background thread it does not keep the process alive at exit.
                    m_routeChangeScanner.IsBackground = true;
                    m_routeChangeScanner.Name = "routeChangeScanner WaitForRouteChangeEvents";
                    m_routeChangeScanner.Start();
                } // try
                catch (Exception e)
                {
                    Debugout("RaiseRouteChangeNotification; Exception :" + e.Message.ToString());
                    rc = Win32Error.GetLastError();
                }
                return rc;
            } // func

            /// <summary>
            /// Only signals the stop event and keeps the thread for the next start to wait for. It
            /// does not wait for the thread to exit and always returns success. The thread then
            /// cancels its own request and frees its overlapped block.
            /// </summary>
            private static SystemErrorCodes StopRouteChangeWorker()
            {
                SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
                // The null check only logs; the thread handoff below happens either way.
                if (null != m_mtxStopRouteChangeWorker)
                {
                    m_mtxStopRouteChangeWorker.Set();
                }
                else
                {
                    Debugout("unexpected null ref, m_mtxStopRouteChangeWorker = null");
                }
                m_routeChangeStoppedScanner = m_routeChangeScanner;
                m_routeChangeScanner = null;
                return rc;
            } // func

            /// <summary>
            /// Runs until its loop breaks. Each pass arms a route-change request if needed, then
            /// waits up to ten seconds for either a change or a stop signal. A timeout falls
            /// through to the next pass, which retries arming if the last attempt failed. A change
            /// is validated, raised and followed by re-arming. A stop cancels the pending request
            /// and keeps waiting, so the thread leaves once a later completion fails validation or
            /// the cancel itself fails.
            /// </summary>
            private static void RouteChangeEventListenerThread()
            {
                try
                {
                    bool mustIssueWait = true;

                    // WaitAny returns the lowest index among signaled handles, so a pending change
                    // at index 0 is handled before a stop at index 1.
                    AutoResetEvent[] waitEvents = new AutoResetEvent[2];
                    waitEvents[0] = m_mtxRouteChange;
                    waitEvents[1] = m_mtxStopRouteChangeWorker;
                    for (; ; )
                    {
                        if (mustIssueWait)
                        {
                            // The previous request's block is freed before a new one is created;
                            // when mustIssueWait is true, that request has already completed or
                            // was never armed.
                            ReleaseNotifyOverlap(ref m_pOverlapRouteChange);
                            // The shared field receives the new block directly. A failed arm
                            // leaves mustIssueWait true, so the request is retried after the next
                            // wait.
                            SystemErrorCodes rc = NotifyRouteChange(m_mtxRouteChange, out m_pOverlapRouteChange);
                            if ((SystemErrorCodes.ERROR_SUCCESS != rc) && (SystemErrorCodes.ERROR_IO_PENDING != rc))
                            {
                                Debugout("NotifyRouteChange failed with rc = " + rc);
                            }
                            else
                            {
                                mustIssueWait = false;
                            }
                        }

                        // block on the mutex till it is set and try to notify client
                        int rc2 = WaitHandle.WaitAny(waitEvents, 10 * 1000, false /*don`t exit context*/);
                        // The wait timeout is 10 * 1000 milliseconds. A timeout result matches
                        // neither branch and simply starts the next pass.
                        if (0 == rc2) // event triggered
                        {
                            // A failed validation ends the loop, and the finally block then frees
                            // the overlapped block.
                            if (SystemErrorCodes.ERROR_SUCCESS != ValidateNotification(m_mtxRouteChange, m_pOverlapRouteChange))
                            {
                                break;
                            }
                            // else
                            RaiseRouteChangeNotification();
                            mustIssueWait = true; // next wait
                        }
                        else if (1 == rc2) // terminate thread
                        {
                            // The auto-reset stop event is consumed by the wait, so after a
                            // successful cancel the loop goes on waiting; only a failed cancel
                            // ends it directly here.
                            SystemErrorCodes rc = CancelIPChangeNotify(m_pOverlapRouteChange);
                            if ((SystemErrorCodes.ERROR_SUCCESS != rc) && (SystemErrorCodes.ERROR_IO_PENDING != rc))
                            {
                                Debugout("CancelIPChangeNotify failed with rc = " + rc);
                                break;
                            }
                        }
                    } // for (; ; )
                } // try
                catch (Exception ex)
                {
                    Debugout("Exception: " + ex.ToString());
                }
                finally
                {
                    // Runs however the loop ends, freeing the last block and zeroing the shared
                    // pointer.
                    ReleaseNotifyOverlap(ref m_pOverlapRouteChange);
                }
            } // func

            /// <summary>
            /// Queues every subscriber on the thread pool through BeginInvoke while holding the
            /// lock, so the list cannot change during the iteration. A handler that fails to queue
            /// is logged, and the rest are still queued.
            /// </summary>
            private static void RaiseRouteChangeNotification()
            {
                try
                {
                    lock (m_routeChangeNotifyLock)
                    {
                        if (m_routeChangeNotificationEventDelegates.Count > 0)
                        {
                            foreach (RouteChangeNotificationEventHandler RouteChangeNotificationEvent in m_routeChangeNotificationEventDelegates)
                            {
                                try
                                {
                                    RouteChangeNotificationEvent.BeginInvoke(null, null, null);
                                }
                                catch (Exception e)
                                {
                                    Debugout("RaiseRouteChangeNotification; Exception :" + e.Message.ToString());
                                }

                            } // foreach

                        } // if
                    } // lock
                } // try
                catch (Exception e)
                {
                    Debugout("RaiseRouteChangeNotification; Exception :" + e.Message.ToString());
                }
            } // func
            #endregion /* route */

            #region addr_events
            /// <summary>
            /// Same model as the route events, driven by address changes instead.
            /// </summary>
            public delegate void AddrChangeNotificationEventHandler(object sender);

            /// <summary>
            /// Signaled by the native address-change request; index 0 in the address listener's
            /// wait array.
            /// </summary>
            private static AutoResetEvent m_mtxAddrChange = new AutoResetEvent(false);
            /// <summary>
            /// Stop signal for the address listener; index 1 in the wait array, reset once the next
            /// start has joined the old thread.
            /// </summary>
            private static AutoResetEvent m_mtxStopAddrChangeWorker = new AutoResetEvent(false);
            /// <summary>
            /// Guards the address subscriber list and both address scanner fields.
            /// </summary>
            private static object m_addrChangeNotifyLock = new object();

            /// <summary>
            /// Overlapped block of the pending address request, owned and freed by the listener
            /// thread.
            /// </summary>
            private static IntPtr m_pOverlapAddrChange = IntPtr.Zero;
            /// <summary>
            /// Address listener running for the current subscribers; null when none is running.
            /// </summary>
            private static Thread m_addrChangeScanner;
            /// <summary>
            /// Address listener asked to stop but possibly still running; the next start joins it
            /// first.
            /// </summary>
            private static Thread m_addrChangeStoppedScanner;

            /// <summary>
            /// Address subscribers without duplicates; a count going from 0 to 1 starts the
            /// listener and from 1 to 0 stops it.
            /// </summary>
            private static List<AddrChangeNotificationEventHandler> m_addrChangeNotificationEventDelegates = new List<AddrChangeNotificationEventHandler>();

            /// <summary>
            /// Mirrors RouteChange: the worker starts before the first handler is added, duplicate
            /// handlers are ignored, and removing the last handler signals the listener to stop.
            /// </summary>
            public static event AddrChangeNotificationEventHandler AddrChange
            {
                // explicitly control the access from the subscribing objects.
                add
                {
                    lock (m_addrChangeNotifyLock)
                    {
                        // register only 1st subscriber;
                        if (0 == m_addrChangeNotificationEventDelegates.Count)
                        {
                            if (SystemErrorCodes.ERROR_SUCCESS != StartAddrChangeWorker())
                            {
                                throw new System.ApplicationException("AddrChange registering event failed!");
                            }
                        }
                        else if (1 < m_addrChangeNotificationEventDelegates.Count)
                        {
                            // Reached when two or more handlers are already subscribed; it only
                            // logs, and the add goes on.
                            Debugout("AddrChange; double add event ERROR :");
                        }

                        if (false == m_addrChangeNotificationEventDelegates.Contains(value))
                        {
                            m_addrChangeNotificationEventDelegates.Add(value);
                        }
                    }
                } // add

                // explicitly control the removal of the event.
                remove
                {
                    lock (m_addrChangeNotifyLock)
                    {
                        if (m_addrChangeNotificationEventDelegates.Contains(value))
                        {
                            m_addrChangeNotificationEventDelegates.Remove(value);

                            // unRegister only on 0 subscriber count;
                            if (0 == m_addrChangeNotificationEventDelegates.Count)
                            {
                                if (SystemErrorCodes.ERROR_SUCCESS != StopAddrChangeWorker())
                                {
                                    throw new System.ApplicationException("AddrChange unregistering event failed!");
                                }
                            }
                            else if (1 < m_addrChangeNotificationEventDelegates.Count)
                            {
                                // Logs when two or more handlers remain after a removal; the
                                // removal itself has already happened.
                                Debugout("AddrChange; double sub event ERROR :");
                            }
                        }
                    }
                } // remove
            } /* explicit control*/

            /// <summary>
            /// Does nothing and returns success when there are no subscribers; otherwise it clears
            /// them and signals the listener to stop.
            /// </summary>
            private static SystemErrorCodes RemoveAllAddrChangeEvents()
            {
                SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
                lock (m_addrChangeNotifyLock)
                {
                    if (m_addrChangeNotificationEventDelegates.Count > 0)
                    {
                        m_addrChangeNotificationEventDelegates.Clear();
                        rc = StopAddrChangeWorker();
                    }
                }
                return rc;
            } // func

            /// <summary>
            /// Same join-then-start sequence as StartRouteChangeWorker. The caller must hold
            /// m_addrChangeNotifyLock exactly once, because the lock is exited and re-entered
            /// around the join.
            /// </summary>
            private static SystemErrorCodes StartAddrChangeWorker()
            {
                SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
                try
                {
                    // A listener that was asked to stop is waited for before a new one starts, so
                    // only one thread uses the shared events and overlapped block. The lock is
                    // released while waiting so the old listener can finish a notification.
                    while (null != m_addrChangeStoppedScanner)
                    {
                        // Captured before releasing the lock, since another caller may replace the
                        // field while this one waits.
                        Thread stoppedScanner = m_addrChangeStoppedScanner;
                        Monitor.Exit(m_addrChangeNotifyLock);
                        try
                        {
                            stoppedScanner.Join();
                        }
                        finally
                        {
                            Monitor.Enter(m_addrChangeNotifyLock);
                        }
                        // Clears the stopped slot and the stale stop signal only if no other
                        // caller replaced the slot while the lock was released.
                        if (stoppedScanner == m_addrChangeStoppedScanner)
                        {
                            m_addrChangeStoppedScanner = null;
                            m_mtxStopAddrChangeWorker.Reset();
                        }
                        if (m_addrChangeNotificationEventDelegates.Count > 0)
                        {
                            // Another subscriber started a listener while this one waited.
                            return rc;
                        }
                    }
                    // Drops any leftover change signal before the new listener arms its first
                    // request.
                    m_mtxAddrChange.Reset();
                    m_addrChangeScanner = new Thread(new ThreadStart(AddrChangeEventListenerThread));
                    m_addrChangeScanner.IsBackground = true;
                    m_addrChangeScanner.Name = "addrChangeScanner WaitForAddrChangeEvents";
                    m_addrChangeScanner.Start();
                } // try
                catch (Exception e)
                {
                    Debugout("RegisteAddrChangeEvent; Exception :" + e.Message.ToString());
                    rc = Win32Error.GetLastError();
                }
                return rc;
            } // func

            /// <summary>
            /// Signals the address listener to stop without waiting for it. The thread moves to the
            /// stopped slot for the next start to join, and the method always returns success.
            /// </summary>
            private static SystemErrorCodes StopAddrChangeWorker()
            {
                SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
                if (null != m_mtxStopAddrChangeWorker)
                {
                    m_mtxStopAddrChangeWorker.Set();
                }
                else
                {
                    Debugout("unexpected null ref, m_mtxStopAddrChangeWorker = null");
                }
                m_addrChangeStoppedScanner = m_addrChangeScanner;
                m_addrChangeScanner = null;
                return rc;
            } // func

            /// <summary>
            /// Same loop as RouteChangeEventListenerThread, for address changes. Each pass arms a
            /// request if needed, waits up to ten seconds for a change or a stop, validates and
            /// raises on a change, and cancels on a stop.
            /// </summary>
            private static void AddrChangeEventListenerThread()
            {
                try
                {
                    bool mustIssueWait = true;

                    AutoResetEvent[] waitEvents = new AutoResetEvent[2];
                    waitEvents[0] = m_mtxAddrChange;
                    waitEvents[1] = m_mtxStopAddrChangeWorker;
                    for (; ; )
                    {
                        if (mustIssueWait)
                        {
                            // Frees the completed request's block before arming the next. A failed
                            // arm leaves mustIssueWait true, so it is retried after the next wait.
                            ReleaseNotifyOverlap(ref m_pOverlapAddrChange);
                            SystemErrorCodes rc = NotifyAddrChange(m_mtxAddrChange, out m_pOverlapAddrChange);
                            if ((SystemErrorCodes.ERROR_SUCCESS != rc) && (SystemErrorCodes.ERROR_IO_PENDING != rc))
                            {
                                Debugout("NotifyAddrChange failed with rc = " + rc);
                            }
                            else
                            {
                                mustIssueWait = false;
                            }
                        }

                        // block on the mutex till it is set and try to notify client
                        int rc2 = WaitHandle.WaitAny(waitEvents, 10 * 1000, false /*don`t exit context*/);
                        // Index 0 wins over index 1 when both are signaled, so pending changes are
                        // raised before the stop is handled.
                        if (0 == rc2) // event triggered
                        {
                            if (SystemErrorCodes.ERROR_SUCCESS != ValidateNotification(m_mtxAddrChange, m_pOverlapAddrChange))
                            {
                                break;
                            }
                            // else
                            RaiseAddrChangeNotification();
                            mustIssueWait = true; // next wait
                        }
                        else if (1 == rc2) // terminate thread
                        {
                            // The auto-reset stop event is consumed by this wait. The loop
                            // continues and ends only on a failed cancel or a later failed
                            // validation.
                            SystemErrorCodes rc = CancelIPChangeNotify(m_pOverlapAddrChange);
                            if ((SystemErrorCodes.ERROR_SUCCESS != rc) && (SystemErrorCodes.ERROR_IO_PENDING != rc))
                            {
                                Debugout("CancelIPChangeNotify failed with rc = " + rc);
                                break;
                            }
                        }
                    } // for (; ; )
                } // try
                catch (Exception ex)
                {
                    Debugout("Exception: " + ex.ToString());
                }
                finally
                {
                    // Frees the last overlapped block on any exit from the loop.
                    ReleaseNotifyOverlap(ref m_pOverlapAddrChange);
                }
            } // func

            /// <summary>
            /// Queues each address subscriber through BeginInvoke under the lock, with a null
            /// sender. Queuing failures are logged for each handler, and the rest are still queued.
            /// </summary>
            private static void RaiseAddrChangeNotification()
            {
                try
                {
                    lock (m_addrChangeNotifyLock)
                    {
                        if (m_addrChangeNotificationEventDelegates.Count > 0)
                        {
                            foreach (AddrChangeNotificationEventHandler AddrChangeNotificationEvent in m_addrChangeNotificationEventDelegates)
                            {
                                try
                                {
                                    AddrChangeNotificationEvent.BeginInvoke(null, null, null);
                                }
                                catch (Exception e)
                                {
                                    Debugout("RaiseAddrChangeNotification; Exception :" + e.Message.ToString());
                                }

                            } // foreach
                        } // if
                    } // lock
                } // try
                catch (Exception e)
                {
                    Debugout("RaiseAddrChangeNotification; Exception :" + e.Message.ToString());
                }
            } // func
            #endregion /* addr */
            #region ipintchange_events
            /// <summary>
            /// Unlike the other two events, handlers receive args carrying the notification type,
            /// address family, LUID and index of the changed interface.
            /// </summary>
            public delegate void IPInterfaceChangeNotificationEventHandler(object sender, IPInterfaceChangeNotificationEventArgs e);

            /// <summary>
            /// Registration handle from the native call; IntPtr.Zero while unregistered or after a
            /// successful cancel.
            /// </summary>
            private static IntPtr m_ipInterfaceChangeNotificationHandle = IntPtr.Zero;
            /// <summary>
            /// Set on registration and cleared only after a successful cancel, so a failed cancel
            /// keeps the delegate alive together with its handle.
            /// </summary>
            private static PIPInterfaceChangeCallback m_ipInterfaceChangeNotificationCallback;
            /// <summary>
            /// Serializes add, remove and remove-all; the native callback path does not take it.
            /// </summary>
            private static object m_ipInterfaceChangeNotifyLock = new object();

            /// <summary>
            /// Copy-on-write list: every change assigns a new list, so a reader holding an old
            /// reference sees a list that no longer changes.
            /// </summary>
            private static List<IPInterfaceChangeNotificationEventHandler> m_ipInterfaceChangeNotificationEventDelegates = new List<IPInterfaceChangeNotificationEventHandler>();

            /// <summary>
            /// Registers with the native side for the first subscriber before adding it, so a
            /// failed registration throws without adding. Adding a handler that is already present
            /// is ignored.
            /// </summary>
            public static event IPInterfaceChangeNotificationEventHandler IPInterfaceChange
            {
                // explicitly control the access from the subscribing objects.
                add
                {
                    lock (m_ipInterfaceChangeNotifyLock)
                    {
                        // register only 1st subscriber;
                        if (0 == m_ipInterfaceChangeNotificationEventDelegates.Count)
                        {
                            if (SystemErrorCodes.ERROR_SUCCESS != NotifyIPInterfaceChange())
                            {
                                throw new System.ApplicationException("IPInterfaceChange registering event failed!");
                            }
                        }

                        if (false == m_ipInterfaceChangeNotificationEventDelegates.Contains(value))
                        {
                            // The collection initializer copies the current list and appends
                            // value, then one assignment swaps the field to the new list.
                            m_ipInterfaceChangeNotificationEventDelegates = new List<IPInterfaceChangeNotificationEventHandler>(m_ipInterfaceChangeNotificationEventDelegates) { value };
                        }
                    }
                } // add

                // explicitly control the removal of the event.
                remove
                {
                    lock (m_ipInterfaceChangeNotifyLock)
                    {
                        if (m_ipInterfaceChangeNotificationEventDelegates.Contains(value))
                        {
                            // Removal also builds a new list, so a callback already iterating the
                            // old one finishes with the removed handler still in it.
                            List<IPInterfaceChangeNotificationEventHandler> remaining = new List<IPInterfaceChangeNotificationEventHandler>(m_ipInterfaceChangeNotificationEventDelegates);
                            remaining.Remove(value);
                            m_ipInterfaceChangeNotificationEventDelegates = remaining;

                            // unRegister only on 0 subscriber count;
                            if (0 == m_ipInterfaceChangeNotificationEventDelegates.Count)
                            {
                                // When a failed cancel throws, the handler is already out of the
                                // list. The handle and callback stay set, because
                                // CancelNotifyIPInterfaceChange clears them only on success.
                                if (SystemErrorCodes.ERROR_SUCCESS != CancelNotifyIPInterfaceChange())
                                {
                                    throw new System.ApplicationException("IPInterfaceChange unregistering event failed!");
                                }
                            }
                        }
                    }
                } // remove
            } /* explicit control*/

            /// <summary>
            /// Swaps in an empty list before cancelling the native registration. With no
            /// subscribers it does nothing and returns success.
            /// </summary>
            private static SystemErrorCodes RemoveAllIPInterfaceChangeEvents()
            {
                SystemErrorCodes rc = SystemErrorCodes.ERROR_SUCCESS;
                lock (m_ipInterfaceChangeNotifyLock)
                {
                    if (m_ipInterfaceChangeNotificationEventDelegates.Count > 0)
                    {
                        m_ipInterfaceChangeNotificationEventDelegates = new List<IPInterfaceChangeNotificationEventHandler>();
                        rc = CancelNotifyIPInterfaceChange();
                    }
                }
                return rc;
            } // func

            /// <summary>
            /// Registers OnIPInterfaceChangeNotification and stores the returned handle. On failure
            /// both fields are set back to their empty values, so the next first subscriber
            /// registers from scratch.
            /// </summary>
            private static SystemErrorCodes NotifyIPInterfaceChange()
            {
                // must keep ref to it to prevent GC from collecting it;
                m_ipInterfaceChangeNotificationCallback = new PIPInterfaceChangeCallback(OnIPInterfaceChangeNotification);
                SystemErrorCodes rc = NotifyIPInterfaceChange(
                    m_ipInterfaceChangeNotificationCallback,
                    out m_ipInterfaceChangeNotificationHandle
                    );

                if (rc != SystemErrorCodes.ERROR_SUCCESS)
                {
                    // some failure,
                    // clear what might have beed changed if call failed;
                    m_ipInterfaceChangeNotificationCallback = null;
                    m_ipInterfaceChangeNotificationHandle = IntPtr.Zero;
                }

                return rc;
            } // func

            /// <summary>
            /// Cancels with the stored handle, and forgets the handle and the delegate only when
            /// the cancel succeeds.
            /// </summary>
            private static SystemErrorCodes CancelNotifyIPInterfaceChange()
            {
                SystemErrorCodes rc = CancelNotifyIPInterfaceChange(
                    m_ipInterfaceChangeNotificationHandle
                    );
                if (rc == SystemErrorCodes.ERROR_SUCCESS)
                {
                    // remove old ref;
                    m_ipInterfaceChangeNotificationCallback = null;
                    m_ipInterfaceChangeNotificationHandle = IntPtr.Zero;
                }
                return rc;
            } // func

            /// <summary>
            /// Native callback that copies the row the pointer refers to into a managed
            /// MIB_IPINTERFACE_ROW and raises the event with four of its fields. A null row pointer
            /// raises nothing. Exceptions are logged here rather than passed back to the native
            /// caller.
            /// </summary>
            private static void OnIPInterfaceChangeNotification(
                IntPtr            CallerContext,
                IntPtr            Row,
                MIBNotificationType        NotificationType
                )
            {
                try
                {
                    if (IntPtr.Zero != Row)
                    {
                        MIB_IPINTERFACE_ROW ifRow = (MIB_IPINTERFACE_ROW)Marshal.PtrToStructure(Row, typeof(MIB_IPINTERFACE_ROW));
                        RaiseIPInterfaceChangeNotification(NotificationType, ifRow.Family, ifRow.InterfaceLuid, ifRow.InterfaceIndex);
                    }
                } // try
                catch (Exception e)
                {
                    Debugout("OnIPInterfaceChangeNotification; Exception :" + e.Message.ToString());
                }
            } // func

            /// <summary>
            /// Reads the current subscriber list once and queues every handler with its own args;
            /// with no subscribers nothing is queued.
            /// </summary>
            private static void RaiseIPInterfaceChangeNotification(
                MIBNotificationType            notifType,            // Type of notification
                AddressFamily                    family,            // The family of the IP interface
                NET_LUID                       interfaceLuid,        // The LUID of the interface
                UInt32                         interfaceIndex        // The index of the interface
                )
            {
                try
                {
                    // The list is replaced, never changed in place, so the callback reads a
                    // stable copy without taking the lock that the cancel is called under.
                    List<IPInterfaceChangeNotificationEventHandler> delegates = m_ipInterfaceChangeNotificationEventDelegates;
                    {
                        if (delegates.Count > 0)
                        {
                            foreach (IPInterfaceChangeNotificationEventHandler ipInterfaceChangeNotificationEvent in delegates)
                            {
                                try
                                {
                                    // BeginInvoke queues each handler on the thread pool. The
                                    // native callback returns without waiting for subscribers, and
                                    // no lock is held while queueing. The sender is always
                                    // null, and every handler gets its own args object.
                                    ipInterfaceChangeNotificationEvent.BeginInvoke(
                                        null,
                                        new IPInterfaceChangeNotificationEventArgs(
                                            notifType,
                                            family,
                                            interfaceLuid,
                                            interfaceIndex),
                                        null,
                                        null);
                                } // try
                                catch (Exception e)
                                {
                                    Debugout("RaiseIPInterfaceChangeNotification; Exception :" + e.Message.ToString());
                                }
                            } // foreach
                        } // if
                    }
                } // try
                catch (Exception e)
                {
                    Debugout("RaiseIPInterfaceChangeNotification; Exception :" + e.Message.ToString());
                }
            } // func
            #endregion /* ipintchange */

            /// <summary>
            /// Shadows the outer Debugout for code inside Notifications and gives its messages a
            /// different prefix; its calls are kept because this file defines DEBUG_OUT.
            /// </summary>
            [Conditional("DEBUG_OUT")]
            private static void Debugout(string str)
            {
                OutputHelper.WriteLine("ipr events: " + str);
            }
            /// <summary>
            /// Calls are kept only where EXT_DEBUGOUT is defined, which this file does not do.
            /// </summary>
            [Conditional("EXT_DEBUGOUT")]
            private static void ExtDebugout(string str)
            {
                OutputHelper.WriteLine("ipr events: " + str);
            }
        }
    } // class
} // ns
