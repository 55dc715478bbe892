/*
 * Wraps WinINet and IP Helper calls to read proxy settings, find routes and interfaces, and report
 * changes to routes, addresses and IP interfaces. The query wrappers turn native failures and
 * missing-DLL or missing-entry-point exceptions into SystemErrorCodes values instead of throwing.
 * Most queries follow one pattern: ask for the needed size, allocate unmanaged memory, call again,
 * copy the result into managed structs, then free the buffer in finally. The nested Notifications
 * class keeps static subscriber lists. The first subscriber starts a background listener thread
 * (route and address changes) or a kernel callback registration (interface changes), and removing
 * the last subscriber stops it.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;


using Fendavel.MSystemHlp.OS;


namespace Fendavel.MSystemHlp.Web
{
  public static class IpRoutingHelper
  {
    /// <summary>
    /// Reads the WinINet proxy option for the whole process, since the internet handle is null,
    /// using the two-call pattern. The first call uses a zero-length buffer and is expected to fail
    /// with ERROR_INSUFFICIENT_BUFFER, leaving the needed size in dwBufferLength. On success the
    /// ANSI proxy and bypass strings are copied into managed strings before finally frees the
    /// buffer. On failure accessType stays PRECONFIG, both strings stay null and the last Win32
    /// error is returned.
    /// </summary>
    public static SystemErrorCodes GetProxySettings(out InternetOpenType accessType, out string strProxy, out string strProxyBypass)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      strProxy = null;
      strProxyBypass = null;

      accessType = InternetOpenType.INTERNET_OPEN_TYPE_PRECONFIG;

      UInt32 dwBufferLength = 0;
      IntPtr pInfo = IntPtr.Zero;

      try
      {
        int rc;
        INTERNET_PROXY_INFO pxInfo;

        // pInfo is still IntPtr.Zero and the length is 0, so this call only learns the buffer
        // size.
        rc = WinInetInterop.InternetQueryOption(IntPtr.Zero, InternetOptions.INTERNET_OPTION_PROXY, pInfo, ref dwBufferLength);
        if (0 == rc)
        {
          ec = Win32Error.GetLastError();
          // Any other error skips the second call. rc stays 0, and the else branch below reads the
          // last error again.
          if (SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER == ec)
          {
            pInfo = Marshal.AllocHGlobal((int)dwBufferLength);
            rc = WinInetInterop.InternetQueryOption(IntPtr.Zero, InternetOptions.INTERNET_OPTION_PROXY, pInfo, ref dwBufferLength);
          }
        }

        if (rc != 0)
        {
          // The struct and both strings are copied into managed values here, because the finally
          // block frees pInfo before the method returns.
          pxInfo = (INTERNET_PROXY_INFO)Marshal.PtrToStructure(pInfo, typeof(INTERNET_PROXY_INFO));
      
          accessType = pxInfo.dwAccessType;
          strProxy = Marshal.PtrToStringAnsi(pxInfo.lpszProxy);
          strProxyBypass = Marshal.PtrToStringAnsi(pxInfo.lpszProxyBypass);
      
          // ec still holds ERROR_INSUFFICIENT_BUFFER from the sizing call, so it must be reset for
          // a successful retry to report success.
          ec = SystemErrorCodes.SUCCESS;
        }
        else
        {
          ec = Win32Error.GetLastError();
          Debugout("GetProxySettings failed with ec = " + ec);
        }
      }
      catch(DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("GetProxySettings; Exception :" + dllEx.Message.ToString());
      }
      catch(EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("GetProxySettings; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        // Exceptions that are neither DLL nor entry-point failures report whatever the last Win32
        // error happens to be, which need not relate to the exception.
        ec = Win32Error.GetLastError();
        Debugout("GetProxySettings; Exception :" + Ex.Message.ToString());
      }
      finally
      {
        // pInfo is only non-zero if the sizing call asked for a buffer, so a failure before
        // allocation frees nothing.
        if (IntPtr.Zero != pInfo)
        {
          Marshal.FreeHGlobal(pInfo);
        }
      }

      return ec;
    }




    /// <summary>
    /// Same as GetConnProxySettings with a null connection name.
    /// </summary>
    public static SystemErrorCodes GetProxySettings(out InternetProxySettings connProxySettings)
    {
      return GetConnProxySettings(null, out connProxySettings);
    }

    /// <summary>
    /// Reads nine per-connection options in a single INTERNET_OPTION_PER_CONNECTION_OPTION query
    /// and maps them into an InternetProxySettings. The managed option array is copied by hand into
    /// one unmanaged block, writing only each element's dwOption. The list header is marshalled
    /// into a second block. After the query the elements are read back in the same order, so
    /// pOptions[i] always answers the option set at index i. On failure the caller gets the freshly
    /// constructed settings object and the last Win32 error.
    /// </summary>
    public static SystemErrorCodes GetConnProxySettings(string connection, out InternetProxySettings connProxySettings)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      connProxySettings = new InternetProxySettings();

      // This count sets the array size, the unmanaged allocation, both copy loops and
      // List.dwOptionCount. A new option needs a higher count and its own index, and every
      // pOptions[n] read below depends on the index layout above.
      UInt32 dwOptionCount = 9;
      INTERNET_PER_CONN_OPTION[] pOptions = new INTERNET_PER_CONN_OPTION[dwOptionCount];

      // INTERNET_PER_CONN_AUTOCONFIG_URL
      // if PROXY_TYPE_AUTO_PROXY_URL is used, it specifies proxy configuration file path
      pOptions[0].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_URL;
      // INTERNET_PER_CONN_AUTODISCOVERY_FLAGS
      // if PROXY_TYPE_AUTO_DETECT is used, it specifies what protocol is used to discover the auto proxy script URL
      pOptions[1].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTODISCOVERY_FLAGS;
      // INTERNET_PER_CONN_FLAGS
      // specifies what kind of proxy type connection uses
      pOptions[2].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_FLAGS;
      // INTERNET_PER_CONN_PROXY_BYPASS
      // if PROXY_TYPE_PROXY is used, it specifies the proxy bypass list
      pOptions[3].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_PROXY_BYPASS;
      // INTERNET_PER_CONN_PROXY_SERVER
      // if PROXY_TYPE_PROXY is used, it specifies the proxy server list
      pOptions[4].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_PROXY_SERVER;


      // if PROXY_TYPE_AUTO_DETECT is used, it specifies an AutoConfig ECMAScript (JScript compatible) file URL
      pOptions[5].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_SECONDARY_URL;
      // Specifies the number of minutes to reload the downloaded Automatic Configuration script.
      pOptions[6].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_RELOAD_DELAY_MINS;
      // specifies the time the autoproxy URL or script was last detected
      pOptions[7].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_LAST_DETECT_TIME;
      // specifies the autoproxy URL or script that was last detected
      pOptions[8].dwOption = InternetPerConnOptions.INTERNET_PER_CONN_AUTOCONFIG_LAST_DETECT_URL;

      INTERNET_PER_CONN_OPTION_LIST List;
      // nSize is both the struct size stored in dwSize and the in/out length passed to
      // InternetQueryOption.
      UInt32 nSize = (UInt32)Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION_LIST));
      List.dwSize = nSize;
      List.pszConnection = connection; // null for LAN
      List.dwOptionCount = dwOptionCount;
      List.dwOptionError = 0;

      IntPtr pList = IntPtr.Zero;
      IntPtr pOpts = IntPtr.Zero;

      try
      {
        // One contiguous block for all elements. With 9 elements of S bytes each, the block is 9*S
        // bytes and element i starts at pOpts + i*S.
        pOpts = Marshal.AllocHGlobal((Int32)dwOptionCount * Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION)));

        // Make a pointer out of all that.
        long lpOpt = pOpts.ToInt64();

        // Copy the array over into that spot in memory.
        for (int i = 0; i < dwOptionCount; ++i)
        {
          // Only the dwOption field is written, at its marshalled offset inside element i. The
          // value part of each element is left for the query to fill.
          Marshal.WriteInt32(new IntPtr(lpOpt + Marshal.OffsetOf(typeof(INTERNET_PER_CONN_OPTION), "dwOption").ToInt64()), (Int32)(UInt32)pOptions[i].dwOption);
          lpOpt += Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION));
        }

        //set option for query before call, through pOptions and List struct
        List.pOptions = pOpts;

        //	Allocate memory for the List struct
        pList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION_LIST)));

        //copy the list struct into the allocated memory
        Marshal.StructureToPtr(List, pList, false);

        //do the query to retrieve the option values

        bool bRet = false;
        // The list block, not the option array, is passed as the buffer. A nonzero result means
        // success; zero sends control to the else branch.
        Int32 rc = WinInetInterop.InternetQueryOption(IntPtr.Zero, InternetOptions.INTERNET_OPTION_PER_CONNECTION_OPTION, pList, ref nSize);
        if (rc != 0)
        {
          // Now we'll pick apart the array....
          List = (INTERNET_PER_CONN_OPTION_LIST)Marshal.PtrToStructure(pList, typeof(INTERNET_PER_CONN_OPTION_LIST));

          // Start at the first element, and copy each element from the 
          // unmanaged heap back into our array.
          lpOpt = ((IntPtr)List.pOptions).ToInt64();
          // Walks the same stride as the write loop, but starts from the pointer held in the
          // returned list header.
          for (int i = 0; i < dwOptionCount; ++i)
          {
            pOptions[i] = (INTERNET_PER_CONN_OPTION)Marshal.PtrToStructure(new IntPtr(lpOpt), typeof(INTERNET_PER_CONN_OPTION));
            lpOpt += Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION));
          }


          // String-valued options are converted only when the query returned a pointer, so an
          // unset autoconfig URL stays unset rather than becoming an empty string.
          if (IntPtr.Zero != pOptions[0].Value.pszValue)
          {
            connProxySettings.AutoconfigUrl = Marshal.PtrToStringAuto(pOptions[0].Value.pszValue);
          }

          // The DWORD values are cast straight to the flag enums; bits not named in those enums
          // pass through unchanged.
          connProxySettings.AutoDiscoveryFlags = (AutoProxyFlags)pOptions[1].Value.dwValue;

          connProxySettings.Flags = (ProxyTypeFlags)pOptions[2].Value.dwValue;

          // pszValue and pszSubValue contain a Semi Colon or Space delimited list.
          connProxySettings.UseLocalBypass = false;
          if (IntPtr.Zero != pOptions[3].Value.pszValue)
          {
            string strProxyByPassSettings = Marshal.PtrToStringAuto(pOptions[3].Value.pszValue);
            if (null != strProxyByPassSettings)
            {
              // For example, "*.corp;<local>" gives the entries {"*.corp", "<local>"}.
              // UseLocalBypass becomes true because "<local>" appears anywhere in the raw text.
              connProxySettings.ProxyBypass = strProxyByPassSettings.Split(';');
              connProxySettings.UseLocalBypass = (-1 != strProxyByPassSettings.IndexOf("<local>"));
            }
          }

          // Assumed true until a protocol-prefixed entry is found in the server list below.
          connProxySettings.UseSameServerForAllProtocols = true;
          if (IntPtr.Zero != pOptions[4].Value.pszValue)
          {
            connProxySettings.ProxyServer = Marshal.PtrToStringAuto(pOptions[4].Value.pszValue);

            if (null != connProxySettings.ProxyServer)
            {
              // the proxy server can be a single proxy server (used for all protocols) 
              // or a list (semicolon delimited) of protocolname=uri pairs
              string[] strProxyPairs = connProxySettings.ProxyServer.Split(';');
              // Each entry is matched only at index 0, so "http=" does not match "https=p2:443".
              // For example, "http=p1:80;https=p2:443" sets ProxyServerHttp to "p1:80" and
              // ProxyServerHttps to "p2:443" and clears the flag. A plain "p1:8080" matches no
              // prefix and leaves the flag true, and entries with other prefixes are ignored.
              foreach(string strpx in strProxyPairs)
              {
                if (0 == strpx.IndexOf("http="))
                {
                  connProxySettings.ProxyServerHttp = strpx.Remove(0, "http=".Length);
                  connProxySettings.UseSameServerForAllProtocols = false;
                }
                else if (0 == strpx.IndexOf("https="))
                {
                  connProxySettings.ProxyServerHttps = strpx.Remove(0, "https=".Length);
                  connProxySettings.UseSameServerForAllProtocols = false;
                }
                else if (0 == strpx.IndexOf("ftp="))
                {
                  connProxySettings.ProxyServerFtp = strpx.Remove(0, "ftp=".Length);
                  connProxySettings.UseSameServerForAllProtocols = false;
                }
                else if (0 == strpx.IndexOf("socks="))
                {
                  connProxySettings.ProxyServerSocks = strpx.Remove(0, "socks=".Length);
                  connProxySettings.UseSameServerForAllProtocols = false;
                }
              }
            }
          }

          // One shared server resolves the whole ProxyServer string. Otherwise only the http=
          // entry is resolved, and GetProxyIpAddress returns null when that is null or empty.
          if (connProxySettings.UseSameServerForAllProtocols)
          {
            connProxySettings.ProxyServerHttpIpAddress = GetProxyIpAddress(connProxySettings.ProxyServer);
          }
          else
          {
            connProxySettings.ProxyServerHttpIpAddress = GetProxyIpAddress(connProxySettings.ProxyServerHttp);
          }

          if (IntPtr.Zero != pOptions[5].Value.pszValue)
          {
            connProxySettings.AutoconfigSecondaryUrl = Marshal.PtrToStringAuto(pOptions[5].Value.pszValue);
          }


          connProxySettings.AutoconfigReloadDelayMins = pOptions[6].Value.dwValue;

          connProxySettings.AutoconfigLastDetectTime = pOptions[7].Value.ftValue.GetDateTime();

          if (IntPtr.Zero != pOptions[8].Value.pszValue)
          {
            connProxySettings.AutoconfigLastDetectUrl = Marshal.PtrToStringAuto(pOptions[8].Value.pszValue);
          }
        }
        else
        {
          // The query returned zero, so the settings object keeps its constructed defaults.
          ec = Win32Error.GetLastError();
          Debugout("GetConnProxySettings; failed with ec = " + ec);
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("GetConnProxySettings; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("GetConnProxySettings; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("GetConnProxySettings; Exception :" + Ex.Message.ToString());
      }
      finally
      {
        // Frees the option block and list header, then the strings the query returned in elements
        // 0, 3, 4, 5 and 8, which are the string-valued options. Elements 1, 2, 6 and 7 hold
        // numbers or a time and are not freed. If the query failed, pOptions still holds its
        // managed defaults with a zero pszValue, so no string is freed.
        if (IntPtr.Zero != pOpts)
        {
          Marshal.FreeHGlobal(pOpts);
        }
        if (IntPtr.Zero != pList)
        {
          Marshal.FreeHGlobal(pList);
        }

        if (IntPtr.Zero != pOptions[0].Value.pszValue)
        {
          Marshal.FreeHGlobal(pOptions[0].Value.pszValue);
        }
        if (IntPtr.Zero != pOptions[3].Value.pszValue)
        {
          Marshal.FreeHGlobal(pOptions[3].Value.pszValue);
        }
        if (IntPtr.Zero != pOptions[4].Value.pszValue)
        {
          Marshal.FreeHGlobal(pOptions[4].Value.pszValue);
        }
        if (IntPtr.Zero != pOptions[5].Value.pszValue)
        {
          Marshal.FreeHGlobal(pOptions[5].Value.pszValue);
        }
        if (IntPtr.Zero != pOptions[8].Value.pszValue)
        {
          Marshal.FreeHGlobal(pOptions[8].Value.pszValue);
        }
      }

      return ec;
    }


    private static string GetProxyIpAddress(string strProxy)
    {
      string strAddress = null;

      if (null != strProxy && "" != strProxy)
      {
        // IPAddress.Parse does not handle "addr:port", which may be encoded
        // RSA proxy server addresses, so strip off the ":port"
        int colon = strProxy.LastIndexOf(':');
        if (-1 != colon)
        {
          strProxy = strProxy.Remove(colon);
        }

        try
        {
          // the proxy may have an IP address encoded
          // return the same
          strAddress = System.Net.IPAddress.Parse(strProxy).ToString();
          return strAddress;
        }
        catch (ArgumentNullException)
        {
          Debugout("GetProxyIpAddress; ArgumentNullException while parsing ip address for uri " + strProxy);
        }
        catch (FormatException)
        {
          // FormatException is the normal path for a host name, so it is logged only under
          // EXT_DEBUGOUT before the DNS attempt.
          ExtDebugout("GetProxyIpAddress; FormatException while parsing ip address for uri " + strProxy);
        }

        // if the proxy was specified as a host name,
        // do a DNS lookup to find the IP address
        try
        {
          // This may block on a network lookup. The first entry of AddressList is used, whatever
          // its address family.
          IPHostEntry proxyHostEntry = System.Net.Dns.GetHostEntry(strProxy);
          if (null != proxyHostEntry && null != proxyHostEntry.AddressList && proxyHostEntry.AddressList.Length > 0)
          {
            strAddress = proxyHostEntry.AddressList[0].ToString();
          }
        }
        catch (SocketException sEx)
        {
          ExtDebugout("GetProxyIpAddress, dns for " + strProxy + "; Exception :" + sEx.Message.ToString());
        }
        catch (ArgumentNullException argNullEx)
        {
          Debugout("GetProxyIpAddress, dns for " + strProxy + "; Exception :" + argNullEx.Message.ToString());
        }
        catch (ArgumentOutOfRangeException argOutOfRngEx)
        {
          Debugout("GetProxyIpAddress, dns for " + strProxy + "; Exception :" + argOutOfRngEx.Message.ToString());
        }
        catch (ArgumentException argEx)
        {
          // ArgumentException is caught after its two subclasses. Other exception types escape to
          // the caller, where GetConnProxySettings' general catch turns them into an error code.
          Debugout("GetProxyIpAddress, dns for " + strProxy + "; Exception :" + argEx.Message.ToString());
        }
      }

      return strAddress;
    }

    /// <summary>
    /// Finds the route the stack would use to reach destAddr, then maps that route's interface
    /// index to an adapter GUID through the adapter list. nextHop is set as soon as the route is
    /// found, so a failed GUID lookup still returns a next hop, with Guid.Empty.
    /// Network-unreachable, host-unreachable, not-found and can-not-complete results are returned
    /// without logging. Any other failure, including ERROR_FILE_NOT_FOUND when no adapter has the
    /// index, is written through OutputHelper.
    /// </summary>
    public static SystemErrorCodes GetBestRouteAndInterface(IPAddress destAddr, IPAddress sourceAddr, out Guid bestInterfaceGuid, out IPAddress nextHop)
    {
      bestInterfaceGuid = Guid.Empty;
      nextHop = null;

      MIB_IPFORWARDROW bestRouteInfo;
      SystemErrorCodes ec = GetBestRoute(destAddr, sourceAddr, out bestRouteInfo);
      if (SystemErrorCodes.SUCCESS == ec)
      {
        nextHop = bestRouteInfo.ForwardNextHop;

        // rather not pass "adapter.Index" in the following function call.
        // because BestRoute/Interface, may differ from generalInterfaceInfo based on which interface method is used.
        // so pass "bestRouteInfo.dwForwardIfIndex" instead of the "adapter.Index"
        IP_ADAPTER_INDEX_MAP bestRouteIfInfo;
        ec = IpRoutingHelper.GetInterfaceInfo(bestRouteInfo.dwForwardIfIndex, out bestRouteIfInfo);
        if (SystemErrorCodes.SUCCESS == ec)
        {
          bestInterfaceGuid = bestRouteIfInfo.Guid;
        }
      }
      if(SystemErrorCodes.SUCCESS != ec &&
         SystemErrorCodes.ERROR_NETWORK_UNREACHABLE != ec &&
         SystemErrorCodes.ERROR_CAN_NOT_COMPLETE != ec &&
         SystemErrorCodes.ERROR_HOST_UNREACHABLE != ec &&
         SystemErrorCodes.ERROR_NOT_FOUND != ec)
      {
        OutputHelper.WriteLine("GetBestRouteAndInterface failed with rc = " + ec.ToString());
      }

      return ec;
    }

    public static SystemErrorCodes GetBestRoute(IPAddress destAddr, IPAddress sourceAddr, out MIB_IPFORWARDROW bestRouteInfo)
    {
      bestRouteInfo = new MIB_IPFORWARDROW();

      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;
      IntPtr pBestRouteInfo = IntPtr.Zero;

      try
      {
        UInt32 nSource = 0;
        if (null != sourceAddr)
        {
          nSource = BitConverter.ToUInt32(sourceAddr.GetAddressBytes(), 0);
        }

        UInt32 nDest = 0;
        if (null != destAddr)
        {
          nDest = BitConverter.ToUInt32(destAddr.GetAddressBytes(), 0);
        }

        // The native call writes into this buffer, which holds exactly one row. The row is copied
        // out on success and the buffer is freed in finally either way.
        pBestRouteInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MIB_IPFORWARDROW)));

        ec = IpHlpApiInterop.GetBestRoute(nDest, nSource, pBestRouteInfo);
        if (SystemErrorCodes.SUCCESS == ec)
        {
          bestRouteInfo = (MIB_IPFORWARDROW)Marshal.PtrToStructure(pBestRouteInfo, typeof(MIB_IPFORWARDROW));
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("GetBestRoute; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("GetBestRoute; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("GetBestRoute; Exception :" + Ex.Message.ToString());
      }
      finally
      {
        if (pBestRouteInfo != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(pBestRouteInfo);
        }
      }

      return ec;
    }

    public static SystemErrorCodes GetBestRoute(IPAddress destAddr, out MIB_IPFORWARDROW bestRouteInfo)
    {
      return GetBestRoute(destAddr, new IPAddress(0), out bestRouteInfo);
    }

    /// <summary>
    /// Uses the two-call pattern, with bSort passed as 1 or 0. Rows follow the table header in the
    /// same buffer. With a header of H bytes and rows of R bytes, row i starts at pIfTable + H +
    /// i*R. Each copied row has its name replaced by the empty string. On failure ifList stays
    /// null.
    /// </summary>
    public static SystemErrorCodes GetIfTable(bool bSort, out MIB_IFROW[] ifList)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      ifList = null;
      IntPtr pIfTable = IntPtr.Zero;

      try
      {
        UInt32 nsize = 0;

        ec = IpHlpApiInterop.GetIfTable(pIfTable, ref nsize, (bSort ? 1 : 0));
        if (SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER == ec)
        {
          pIfTable = Marshal.AllocHGlobal((int)nsize);
          ec = IpHlpApiInterop.GetIfTable(pIfTable, ref nsize, (bSort ? 1 : 0));
        }

        if (SystemErrorCodes.SUCCESS == ec)
        {
          MIB_IFTABLE ifTable = (MIB_IFTABLE)Marshal.PtrToStructure(pIfTable, typeof(MIB_IFTABLE));

          UInt32 nNumEntries = ifTable.dwNumEntries;
          // A table with zero entries gives an empty array, not null.
          ifList = new MIB_IFROW[nNumEntries];
          long offset = pIfTable.ToInt64() + Marshal.SizeOf(typeof(MIB_IFTABLE));

          for (UInt32 i = 0; i < nNumEntries; i++)
          {
            ifList[i] = (MIB_IFROW)Marshal.PtrToStructure(new System.IntPtr(offset), typeof(MIB_IFROW));
            offset += Marshal.SizeOf(typeof(MIB_IFROW));
            ifList[i].wszName = "";
          }
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("GetIfTable; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("GetIfTable; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("GetIfTable; Exception :" + Ex.Message.ToString());
      }
      finally
      {
        if (IntPtr.Zero != pIfTable)
        {
          Marshal.FreeHGlobal(pIfTable);
        }
      }

      return ec;
    }

    /// <summary>
    /// The index is placed in the row, and the native call fills the rest of the same struct in
    /// place. On success the name is blanked as in GetIfTable; on failure the caller gets the
    /// partly filled row together with the error.
    /// </summary>
    public static SystemErrorCodes GetIfEntry(UInt32 ifIndex, out MIB_IFROW ifData)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;
      ifData = new MIB_IFROW();

      try
      {
        ifData.dwIndex = ifIndex;
        ec = IpHlpApiInterop.GetIfEntry(ref ifData);
        if (SystemErrorCodes.SUCCESS == ec)
        {
          ifData.wszName = "";
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("GetIfEntry; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("GetIfEntry; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("GetIfEntry; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }


    /// <summary>
    /// Same two-call pattern as GetIfTable: an IP_INTERFACE_INFO header holding NumAdapters,
    /// followed by that many IP_ADAPTER_INDEX_MAP entries at a fixed stride.
    /// </summary>
    public static SystemErrorCodes GetInterfaceInfo(out IP_ADAPTER_INDEX_MAP[] adapterList)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      adapterList = null;
      IntPtr pIfInfo = IntPtr.Zero;

      try
      {
        UInt32 dwOutBufLen = 0;

        ec = IpHlpApiInterop.GetInterfaceInfo(pIfInfo, ref dwOutBufLen);
        if (SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER == ec)
        {
          pIfInfo = Marshal.AllocHGlobal((int)dwOutBufLen);
          ec = IpHlpApiInterop.GetInterfaceInfo(pIfInfo, ref dwOutBufLen);
        }

        if (SystemErrorCodes.SUCCESS == ec)
        {
          IP_INTERFACE_INFO ifInfo = (IP_INTERFACE_INFO)Marshal.PtrToStructure(pIfInfo, typeof(IP_INTERFACE_INFO));

          UInt32 nNumAdapters = ifInfo.NumAdapters;
          adapterList = new IP_ADAPTER_INDEX_MAP[nNumAdapters];
          long offset = pIfInfo.ToInt64() + Marshal.SizeOf(typeof(IP_INTERFACE_INFO));

          for (UInt32 i = 0; i < nNumAdapters; i++)
          {
            adapterList[i] = (IP_ADAPTER_INDEX_MAP)Marshal.PtrToStructure(new System.IntPtr(offset), typeof(IP_ADAPTER_INDEX_MAP));
            offset += Marshal.SizeOf(typeof(IP_ADAPTER_INDEX_MAP));
          }
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("GetInterfaceInfo; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("GetInterfaceInfo; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("GetInterfaceInfo; Exception :" + Ex.Message.ToString());
      }
      finally
      {
        if (IntPtr.Zero != pIfInfo)
        {
          Marshal.FreeHGlobal(pIfInfo);
        }
      }

      return ec;
    }

    /// <summary>
    /// Linear search over a fresh adapter list, where the first entry with a matching Index wins.
    /// If the list was read but nothing matched, ERROR_FILE_NOT_FOUND is returned and adapter stays
    /// default-constructed.
    /// </summary>
    public static SystemErrorCodes GetInterfaceInfo(UInt32 ifIndex, out IP_ADAPTER_INDEX_MAP adapter)
    {
      adapter = new IP_ADAPTER_INDEX_MAP();
      IP_ADAPTER_INDEX_MAP[] adapterList = null;

      SystemErrorCodes ec = GetInterfaceInfo(out adapterList);
      if (SystemErrorCodes.SUCCESS == ec)
      {
        foreach (IP_ADAPTER_INDEX_MAP entry in adapterList)
        {
          if (entry.Index == ifIndex)
          {
            adapter = entry;
            return ec;
          }
        }
        ec = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
      }

      return ec;
    }


    /// <summary>
    /// Holds three independent subscription mechanisms, each with its own lock and delegate list.
    /// Route and address changes each run one background thread that waits on an overlapped IP
    /// Helper request. IP interface changes use a kernel callback registration. Handlers are
    /// started with BeginInvoke, so they run asynchronously, outside the list lock, and may overlap
    /// each other.
    /// </summary>
    public static class Notifications
    {
      public delegate void RouteChangeNotificationEventHandler(object sender);

      /// <summary>
      /// The pending route request's OVERLAPPED block carries this event's handle, so the system
      /// signals it when a route change completes the request. The listener waits on it as index 0.
      /// </summary>
      static AutoResetEvent m_mtxRouteChange = new AutoResetEvent(false);
      /// <summary>
      /// Set by StopRouteChangeWorker and waited on by the listener as index 1. Auto-reset, so one
      /// Set ends one wait.
      /// </summary>
      static AutoResetEvent m_mtxStopRouteChangeWorker = new AutoResetEvent(false);
      /// <summary>
      /// Unmanaged OVERLAPPED block of the pending route request. Only the listener thread
      /// allocates and frees it.
      /// </summary>
      static IntPtr m_pOverlapRouteChange = IntPtr.Zero;
      static Thread m_routeChangeScanner = null;
      /// <summary>
      /// A listener that was told to stop but may still be running. StartRouteChangeWorker joins it
      /// before starting another.
      /// </summary>
      static Thread m_routeChangeStoppedScanner = null;

      /// <summary>
      /// Guards the route delegate list and both scanner fields. The listener also takes it while
      /// raising notifications.
      /// </summary>
      static object m_routeChangeNotifyLock = new Object();
      static List<RouteChangeNotificationEventHandler> m_routeChangeNotificationEventDelegates = new List<RouteChangeNotificationEventHandler>();

      /// <summary>
      /// Empties all three subscriber lists and stops their listeners or registrations. Each
      /// failure is logged and the next list is still processed.
      /// </summary>
      static void Dispose()
      {
        SystemErrorCodes rc = SystemErrorCodes.SUCCESS;

        rc = RemoveAllRouteChangeEvents();
        if (SystemErrorCodes.SUCCESS != rc)
        {
          Debugout(String.Format("Dispose: RemoveAllRouteChangeEvents failed with rc = {0}", rc));
        }

        rc = RemoveAllAddrChangeEvents();
        if (SystemErrorCodes.SUCCESS != rc)
        {
          Debugout(String.Format("Dispose: RemoveAllAddrChangeEvents failed with rc = {0}", rc));
        }

        rc = RemoveAllIPInterfaceChangeEvents();
        if (SystemErrorCodes.SUCCESS != rc)
        {
          Debugout(String.Format("Dispose: RemoveAllIPInterfaceChangeEvents failed with rc = {0}", rc));
        }
      }

      /// <summary>
      /// Notifies consumers when the routing table on the local computer changes.
      /// </summary>
      public static event RouteChangeNotificationEventHandler RouteChange
      {
        // The listener is started only when the list goes from empty to one subscriber. If that
        // fails the exception is thrown and the handler is not added. A delegate already in the
        // list is not added twice, so it runs at most once per change.
        add
        {
          lock (m_routeChangeNotifyLock)
          {
            if (m_routeChangeNotificationEventDelegates.Count == 0)
            {
              if (SystemErrorCodes.SUCCESS != StartRouteChangeWorker())
              {
                throw new System.ApplicationException("RouteChange registering event failed!");
              }
            }

            if (!m_routeChangeNotificationEventDelegates.Contains(value))
            {
              m_routeChangeNotificationEventDelegates.Add(value);
            }
          }
        }

        // Removing a delegate that is not in the list does nothing. Removing the last one stops
        // the listener while the lock is still held.
        remove
        {
          lock (m_routeChangeNotifyLock)
          {
            if (m_routeChangeNotificationEventDelegates.Contains(value))
            {
              m_routeChangeNotificationEventDelegates.Remove(value);

              if (m_routeChangeNotificationEventDelegates.Count == 0)
              {
                if (SystemErrorCodes.SUCCESS != StopRouteChangeWorker())
                {
                  throw new System.ApplicationException("RouteChange unregistering event failed!");
                }
              }
            }
          }
        }
      }

      /// <summary>
      /// Calling this with no subscribers is a no-op that returns SUCCESS and leaves any stopped
      /// listener alone.
      /// </summary>
      private static SystemErrorCodes RemoveAllRouteChangeEvents()
      {
        SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

        lock (m_routeChangeNotifyLock)
        {
          if (m_routeChangeNotificationEventDelegates.Count > 0)
          {
            m_routeChangeNotificationEventDelegates.Clear();
            ec = StopRouteChangeWorker();
          }
        }

        return ec;
      }

      /// <summary>
      /// Must be called while holding m_routeChangeNotifyLock, because the loop below exits and
      /// re-enters that monitor around the Join. Calling it without the lock makes Monitor.Exit
      /// throw, and the catch turns that into an error code.
      /// </summary>
      private static SystemErrorCodes StartRouteChangeWorker()
      {
        SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

        try
        {
          // A listener that was asked to stop is waited for before a new one starts, so only one
          // thread uses the shared events and overlapped block. The lock is released while waiting
          // so the old listener can finish a notification in progress.
          while (null != m_routeChangeStoppedScanner)
          {
            Thread stoppedScanner = m_routeChangeStoppedScanner;
            Monitor.Exit(m_routeChangeNotifyLock);
            try
            {
              stoppedScanner.Join();
            }
            finally
            {
              Monitor.Enter(m_routeChangeNotifyLock);
            }
            // The field is cleared only if no other thread replaced it during the wait. The stop
            // event is reset so the new listener does not see the old stop request.
            if (stoppedScanner == m_routeChangeStoppedScanner)
            {
              m_routeChangeStoppedScanner = null;
              m_mtxStopRouteChangeWorker.Reset();
            }
            if (m_routeChangeNotificationEventDelegates.Count > 0)
            {
              // Another subscriber started a listener while this one waited.
              return ec;
            }
          }

          // Clears any change signal left from the previous listener, so the new thread does not
          // treat it as a fresh route change.
          m_mtxRouteChange.Reset();
          m_routeChangeScanner = new Thread(new ThreadStart(RouteChangeEventListenerThread));
          // A background thread does not keep the process alive at exit.
          m_routeChangeScanner.IsBackground = true;
          m_routeChangeScanner.Name = "routeChangeScanner WaitForRouteChangeEvents";
          m_routeChangeScanner.Start();
        }
        catch (Exception ex)
        {
          Debugout("RaiseRouteChangeNotification; Exception :" + ex.Message.ToString());
          ec = Win32Error.GetLastError();
        }

        return ec;
      }

      /// <summary>
      /// Does not wait for the thread. It sets the stop event and moves the running listener into
      /// the stopped slot, where the next StartRouteChangeWorker joins it. Callers hold
      /// m_routeChangeNotifyLock.
      /// </summary>
      private static SystemErrorCodes StopRouteChangeWorker()
      {
        int ec = 0;

        if (m_mtxStopRouteChangeWorker != null)
        {
          m_mtxStopRouteChangeWorker.Set();
        }
        else
        {
          Debugout("unexpected null ref, m_mtxStopRouteChangeWorker = null");
        }

        // signal mtxStopRouteChangeWorker event to stop thread.
        m_routeChangeStoppedScanner = m_routeChangeScanner;
        m_routeChangeScanner = null;

        return (SystemErrorCodes)ec;
      }

      /// <summary>
      /// Each pass arms NotifyRouteChange with a fresh overlapped block if needed, then waits up to
      /// ten seconds for a change or a stop. On a change it checks the overlapped result, notifies
      /// subscribers and re-arms. A timeout just loops, which also retries an arm that failed. A
      /// successful cancel does not leave the loop. The thread ends only by the return after a
      /// failed ValidateNotification, the break after a failed cancel, or an exception.
      /// </summary>
      private static void RouteChangeEventListenerThread()
      {
        AutoResetEvent[] mtxs = null;

        try
        {
          bool bRegisterNotifyRouteChangeEventForNextChange = true;

          mtxs = new AutoResetEvent[2];
          mtxs[0] = m_mtxRouteChange;
          mtxs[1] = m_mtxStopRouteChangeWorker;

          while (true)
          {
            // Register notification only if
            // 1. previous NotifyRouteChange() notification has been matched by calling GetOverlappedResult() or
            // 2. previous NotifyRouteChange() operation was not done by this thread
            if (bRegisterNotifyRouteChangeEventForNextChange)
            {
              // Call after overlap operation is complete
              // or before next overlap operation is started.
              // http://msdn.microsoft.com/en-us/library/aa365929(VS.85).aspx

              // Initial call or last NotifyRouteChange(*) has a success return value != SOCKET_ERROR.
              // A success return value indicates that you should wait for a route change event which will be signalled 
              // by hEvent in pOverlap parameter of NotifyRouteChange function.
              ReleaseNotifyOverlap(ref m_pOverlapRouteChange);
              // The field is the out target, so it always names the block of the request now
              // pending. The previous block was freed just above.
              SystemErrorCodes ec = NotifyRouteChange(m_mtxRouteChange, out m_pOverlapRouteChange);
              if (SystemErrorCodes.SUCCESS != ec && SystemErrorCodes.ERROR_IO_PENDING != ec)
              {
                Debugout("NotifyRouteChange failed with rc = " + ec.ToString());
              }
              else
              {
                bRegisterNotifyRouteChangeEventForNextChange = false;
              }
            }

            // The timeout is in milliseconds. On a timeout WaitAny returns neither 0 nor 1, so
            // neither branch runs.
            int index = AutoResetEvent.WaitAny(mtxs, 10000, false);
            if (0 == index) // event signalled - m_mtxRouteChange
            {
              // A route change event happened ! Reset the event.
              if (SystemErrorCodes.SUCCESS != ValidateNotification(m_mtxRouteChange, m_pOverlapRouteChange))
              {
                // spurious route change event, stop listening
                return;
              }
              else
              {
                // Subscribers are notified before re-arming, so a route change that happens
                // between the two is only seen if the next request reports it.
                RaiseRouteChangeNotification();

                // Utimately a property of NotifyRouteChange, but we are trying not to change the topology
                // so use one thread with no locks to make sure we dont loose any route change events.
                bRegisterNotifyRouteChangeEventForNextChange = true;
              }
            }
            else if (1 == index) // event signalled - m_mtxStopRouteChangeWorker
            {
              // as of NotifyRouteChange thread Proc usually not freed even after Stop request
              // cancel this thread if its not so far
              SystemErrorCodes ec = CancelIPChangeNotify(m_pOverlapRouteChange);
              // SUCCESS and ERROR_IO_PENDING both keep the loop running with bRegister still
              // false, so the thread goes back to waiting on the same block.
              if (SystemErrorCodes.SUCCESS != ec && SystemErrorCodes.ERROR_IO_PENDING != ec)
              {
                Debugout("CancelIPChangeNotify failed with rc = " + ec.ToString());
                break;
              }
            }
          }
        }
        catch (Exception ex)
        {
          Debugout("Exception: " + ex.ToString());
        }
        finally
        {
          // Runs on every exit path, so the overlapped block never outlives the thread.
          ReleaseNotifyOverlap(ref m_pOverlapRouteChange);

          if (null != mtxs)
          {
            // Only the array slots are cleared. The events are static and stay alive for the next
            // listener.
            for (int i = 0; i < mtxs.Length; ++i)
            {
              mtxs[i] = null;
            }
            mtxs = null;
          }
        }

        return;
      }

      /// <summary>
      /// Holds the route lock so the list cannot change during the foreach. BeginInvoke returns at
      /// once, so the lock covers only the dispatch, not the handlers. Handlers get a null sender.
      /// </summary>
      private static void RaiseRouteChangeNotification()
      {
        try
        {
          lock (m_routeChangeNotifyLock)
          {
            ExtDebugout("B: RaiseRouteChangeNotification Begin");
            if (m_routeChangeNotificationEventDelegates.Count > 0)
            {
              foreach (RouteChangeNotificationEventHandler eventHandler in m_routeChangeNotificationEventDelegates)
              {
                try
                {
                  eventHandler.BeginInvoke(null, null, null);
                }
                catch (Exception ex)
                {
                  Debugout("RaiseRouteChangeNotification; Exception :" + ex.Message.ToString());
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          Debugout("RaiseRouteChangeNotification; Exception :" + ex.Message.ToString());
        }
      }

      public delegate void AddrChangeNotificationEventHandler(object sender);

      /// <summary>
      /// Address-change counterpart of m_mtxRouteChange: index 0 of the address listener's wait.
      /// </summary>
      static AutoResetEvent m_mtxAddrChange = new AutoResetEvent(false);
      /// <summary>
      /// Index 1 of the address listener's wait. Set by StopAddrChangeWorker and reset by
      /// StartAddrChangeWorker after joining the old thread.
      /// </summary>
      static AutoResetEvent m_mtxStopAddrChangeWorker = new AutoResetEvent(false);
      /// <summary>
      /// OVERLAPPED block of the pending NotifyAddrChange request, owned by the address listener
      /// thread.
      /// </summary>
      static IntPtr m_pOverlapAddrChange = IntPtr.Zero;
      static Thread m_addrChangeScanner = null;
      /// <summary>
      /// An address listener told to stop that StartAddrChangeWorker must join before starting
      /// another.
      /// </summary>
      static Thread m_addrChangeStoppedScanner = null;

      /// <summary>
      /// Guards the address delegate list and both address scanner fields.
      /// </summary>
      static object m_addrChangeNotifyLock = new Object();
      static List<AddrChangeNotificationEventHandler> m_addrChangeNotificationEventDelegates = new List<AddrChangeNotificationEventHandler>();

      public static event AddrChangeNotificationEventHandler AddrChange
      {
        // Same rules as the RouteChange add accessor: the first subscriber starts the address
        // listener, and duplicates are not added.
        add
        {
          lock (m_addrChangeNotifyLock)
          {
            if (m_addrChangeNotificationEventDelegates.Count == 0)
            {
              if (SystemErrorCodes.SUCCESS != StartAddrChangeWorker())
              {
                throw new System.ApplicationException("AddrChange registering event failed!");
              }
            }
            else if (m_addrChangeNotificationEventDelegates.Count > 1)
            {
              Debugout("AddrChange; double add event ERROR :" + "");
            }

            if (!m_addrChangeNotificationEventDelegates.Contains(value))
            {
              m_addrChangeNotificationEventDelegates.Add(value);
            }
          }
        }

        // Removing the last subscriber stops the address listener under the lock.
        remove
        {
          lock (m_addrChangeNotifyLock)
          {
            if (m_addrChangeNotificationEventDelegates.Contains(value))
            {
              m_addrChangeNotificationEventDelegates.Remove(value);

              if (m_addrChangeNotificationEventDelegates.Count == 0)
              {
                if (SystemErrorCodes.SUCCESS != StopAddrChangeWorker())
                {
                  throw new System.ApplicationException("AddrChange unregistering event failed!");
                }
              }
              else if (m_addrChangeNotificationEventDelegates.Count > 1)
              {
                Debugout("AddrChange; double sub event ERROR :" + "");
              }
            }
          }
        }
      }

      /// <summary>
      /// Calling this with no subscribers returns SUCCESS without touching the listener.
      /// </summary>
      private static SystemErrorCodes RemoveAllAddrChangeEvents()
      {
        SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

        lock (m_addrChangeNotifyLock)
        {
          if (m_addrChangeNotificationEventDelegates.Count > 0)
          {
            m_addrChangeNotificationEventDelegates.Clear();
            ec = StopAddrChangeWorker();
          }
        }

        return ec;
      }

      /// <summary>
      /// Same contract as StartRouteChangeWorker, but with m_addrChangeNotifyLock: the caller must
      /// hold that lock, which is released only while joining a stopped listener.
      /// </summary>
      private static SystemErrorCodes StartAddrChangeWorker()
      {
        SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

        try
        {
          // A listener that was asked to stop is waited for before a new one starts, so only one
          // thread uses the shared events and overlapped block. The lock is released while waiting
          // so the old listener can finish a notification in progress.
          while (null != m_addrChangeStoppedScanner)
          {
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
            if (stoppedScanner == m_addrChangeStoppedScanner)
            {
              m_addrChangeStoppedScanner = null;
              m_mtxStopAddrChangeWorker.Reset();
            }
            if (m_addrChangeNotificationEventDelegates.Count > 0)
            {
              // Another subscriber started a listener while this one waited.
              return ec;
            }
          }

          // Drops any address signal left from the previous listener before the new thread starts
          // waiting.
          m_mtxAddrChange.Reset();
          m_addrChangeScanner = new Thread(new ThreadStart(AddrChangeEventListenerThread));
          m_addrChangeScanner.IsBackground = true;
          m_addrChangeScanner.Name = "addrChangeScanner WaitForAddrChangeEvents";
          m_addrChangeScanner.Start();
        }
        catch (Exception ex)
        {
          Debugout("RegisteAddrChangeEvent; Exception :" + ex.Message.ToString());
          ec = Win32Error.GetLastError();
        }

        return ec;
      }

      /// <summary>
      /// Signals the address listener to stop and moves it into the stopped slot without waiting.
      /// Callers hold m_addrChangeNotifyLock.
      /// </summary>
      private static SystemErrorCodes StopAddrChangeWorker()
      {
        int ec = 0;

        if (m_mtxStopAddrChangeWorker != null)
        {
          m_mtxStopAddrChangeWorker.Set();
        }
        else
        {
          Debugout("unexpected null ref, m_mtxStopAddrChangeWorker = null");
        }

        // signal mtxStopAddrChangeWorker event to stop thread.
        m_addrChangeStoppedScanner = m_addrChangeScanner;
        m_addrChangeScanner = null;

        return (SystemErrorCodes)ec;
      }

      /// <summary>
      /// Mirrors RouteChangeEventListenerThread with the address event, stop event and overlapped
      /// field. The thread ends only by the return after a failed ValidateNotification, the break
      /// after a failed cancel, or an exception.
      /// </summary>
      private static void AddrChangeEventListenerThread()
      {
        AutoResetEvent[] mtxs = null;

        try
        {
          bool bRegisterNotifyAddrChangeEventForNextChange = true;

          mtxs = new AutoResetEvent[2];
          mtxs[0] = m_mtxAddrChange;
          mtxs[1] = m_mtxStopAddrChangeWorker;

          while (true)
          {
            // Register notification only if
            // 1. previous NotifyAddrChange() notification has matched by calling GetOverlappedResult()
            // 2. previous NotifyAddrChange() wasn't done by thats thread
            if (bRegisterNotifyAddrChangeEventForNextChange)
            {
              // Call after overlap operation is complete
              // or before next overlap operation is started.
              // http://msdn.microsoft.com/en-us/library/aa365929(VS.85).aspx

              // Initial call or last NotifyAddrChange(*) has a success return value != SOCKET_ERROR.
              // A success return value indicates that you should wait for an address change event which will be signalled 
              // by hEvent in pOverlap parameter of NotifyAddrChange function.
              ReleaseNotifyOverlap(ref m_pOverlapAddrChange);
              // The field receives the new block, and the old one was freed just above, so at most
              // one block exists per listener.
              SystemErrorCodes ec = NotifyAddrChange(m_mtxAddrChange, out m_pOverlapAddrChange);
              if (SystemErrorCodes.SUCCESS != ec && SystemErrorCodes.ERROR_IO_PENDING != ec)
              {
                Debugout("NotifyAddrChange failed with rc = " + ec.ToString());
              }
              else
              {
                bRegisterNotifyAddrChangeEventForNextChange = false;
              }
            }

            // Ten-second wait. A timeout retries a failed arm on the next pass.
            int index = AutoResetEvent.WaitAny(mtxs, 10000, false);
            if (0 == index) // event signalled - m_mtxAddrChange
            {
              // An address change event happened ! Reset the event.
              if (SystemErrorCodes.SUCCESS != ValidateNotification(m_mtxAddrChange, m_pOverlapAddrChange))
              {
                // spurious address change event, stop listening
                return;
              }
              else
              {
                RaiseAddrChangeNotification();

                // Utimately a property of NotifyAddrChange, but we are trying not to change the topology
                // so use one thread with no locks to make sure we dont loose any address change events.
                bRegisterNotifyAddrChangeEventForNextChange = true;
              }
            }
            else if (1 == index) // event signalled - m_mtxStopAddrChangeWorker
            {
              // as of NotifyAddrChange thread Proc usually not freed even after Stop request
              // cancel this thread if its not so far
              SystemErrorCodes ec = CancelIPChangeNotify(m_pOverlapAddrChange);
              // A successful cancel keeps the loop running; only a failed cancel breaks out here.
              if (SystemErrorCodes.SUCCESS != ec && SystemErrorCodes.ERROR_IO_PENDING != ec)
              {
                Debugout("CancelIPChangeNotify failed with rc = " + ec.ToString());
                break;
              }
            }
          }
        }
        catch (Exception ex)
        {
          Debugout("Exception: " + ex.ToString());
        }
        finally
        {
          // Frees the address overlapped block on every exit path.
          ReleaseNotifyOverlap(ref m_pOverlapAddrChange);

          if (null != mtxs)
          {
            for (int i = 0; i < mtxs.Length; ++i)
            {
              mtxs[i] = null;
            }
            mtxs = null;
          }
        }

        return;
      }

      /// <summary>
      /// Dispatches under the address lock with BeginInvoke and a null sender, so handlers run
      /// outside the lock.
      /// </summary>
      static void RaiseAddrChangeNotification()
      {
        try
        {
          lock (m_addrChangeNotifyLock)
          {
            ExtDebugout("B: RaiseAddrChangeNotification Begin");
            if (m_addrChangeNotificationEventDelegates.Count > 0)
            {
              foreach (AddrChangeNotificationEventHandler eventHandler in m_addrChangeNotificationEventDelegates)
              {
                try
                {
                  eventHandler.BeginInvoke(null, null, null);
                }
                catch (Exception ex)
                {
                  Debugout("RaiseAddrChangeNotification; Exception :" + ex.Message.ToString());
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          Debugout("RaiseAddrChangeNotification; Exception :" + ex.Message.ToString());
        }
      }

      /// <summary>
      /// Handle returned by the native registration. CancelNotifyIPInterfaceChange needs it.
      /// </summary>
      static IntPtr m_ipInterfaceChangeNotificationHandle = IntPtr.Zero;
      /// <summary>
      /// The callback delegate is kept in a static field so the garbage collector cannot reclaim it
      /// while native code may still call it.
      /// </summary>
      static PIPInterfaceChangeCallback m_ipInterfaceChangeNotificationCallback = null;

      /// <summary>
      /// Notifies consumers when the interface configuration on the local computer changes.
      /// This is a stateless function, no worker thread is used, just the OS kernel notifies
      /// and calls the delegate, if implemented by the OS.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      public delegate void IPInterfaceChangeNotificationEventHandler(object sender, IPInterfaceChangeNotificationEventArgs e);

      /// <summary>
      /// Guards the interface delegate list. The native callback takes it while raising
      /// notifications.
      /// </summary>
      static object m_ipInterfaceChangeNotifyLock = new Object();
      /// <summary>
      /// Serializes registration and cancellation. It is always taken before the notify lock, never
      /// after, which keeps the two acquisition orders consistent.
      /// </summary>
      static object m_ipInterfaceChangeRegisterLock = new Object();
      static List<IPInterfaceChangeNotificationEventHandler> m_ipInterfaceChangeNotificationEventDelegates = new List<IPInterfaceChangeNotificationEventHandler>();

      /// <summary>
      /// Notified when the interface configuration on the local computer changes.
      /// </summary>
      public static event IPInterfaceChangeNotificationEventHandler IPInterfaceChange
      {
        // Both locks are held while registering, so a concurrent remove cannot cancel a
        // registration that is only half done.
        add
        {
          lock (m_ipInterfaceChangeRegisterLock)
          lock (m_ipInterfaceChangeNotifyLock)
          {
            if (m_ipInterfaceChangeNotificationEventDelegates.Count == 0)
            {
              if (SystemErrorCodes.SUCCESS != NotifyIPInterfaceChange())
              {
                throw new System.ApplicationException("IPInterfaceChange registering event failed!");
              }
            }

            if (!m_ipInterfaceChangeNotificationEventDelegates.Contains(value))
            {
              m_ipInterfaceChangeNotificationEventDelegates.Add(value);
            }
          }
        }

        remove
        {
          lock (m_ipInterfaceChangeRegisterLock)
          {
            // Decided under the list lock, but acted on after that lock is released, as the
            // existing comment below explains. The register lock stays held, so no add can
            // register during the cancel.
            bool bCancel = false;
            lock (m_ipInterfaceChangeNotifyLock)
            {
              if (m_ipInterfaceChangeNotificationEventDelegates.Contains(value))
              {
                m_ipInterfaceChangeNotificationEventDelegates.Remove(value);

                bCancel = (m_ipInterfaceChangeNotificationEventDelegates.Count == 0);
              }
            }

            // The cancel runs outside the list lock, because it waits for a callback in progress,
            // and that callback takes the list lock.
            if (bCancel)
            {
              if (SystemErrorCodes.SUCCESS != CancelNotifyIPInterfaceChange())
              {
                throw new System.ApplicationException("IPInterfaceChange unregistering event failed!");
              }
            }
          }
        }
      }

      /// <summary>
      /// Same two-phase shape as the remove accessor: clear under both locks, then cancel holding
      /// only the register lock.
      /// </summary>
      private static SystemErrorCodes RemoveAllIPInterfaceChangeEvents()
      {
        SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

        lock (m_ipInterfaceChangeRegisterLock)
        {
          bool bCancel = false;
          lock (m_ipInterfaceChangeNotifyLock)
          {
            if (m_ipInterfaceChangeNotificationEventDelegates.Count > 0)
            {
              m_ipInterfaceChangeNotificationEventDelegates.Clear();
              bCancel = true;
            }
          }
          if (bCancel)
          {
            ec = CancelNotifyIPInterfaceChange();
          }
        }

        return ec;
      }

      /// <summary>
      /// A new delegate is made for each registration. On failure both fields are cleared, so the
      /// next first subscriber starts over.
      /// </summary>
      private static SystemErrorCodes NotifyIPInterfaceChange()
      {
        m_ipInterfaceChangeNotificationCallback = new PIPInterfaceChangeCallback(OnIPInterfaceChangeNotification);
        SystemErrorCodes ec = IpRoutingHelper.NotifyIPInterfaceChange(m_ipInterfaceChangeNotificationCallback, 
                                                                      out m_ipInterfaceChangeNotificationHandle);
        if (SystemErrorCodes.SUCCESS != ec)
        {
          m_ipInterfaceChangeNotificationCallback = null;
          m_ipInterfaceChangeNotificationHandle = IntPtr.Zero;
        }
        return ec;
      }

      /// <summary>
      /// The fields are cleared only on success. After a failure the handle is kept, so a later
      /// cancel can try again.
      /// </summary>
      private static SystemErrorCodes CancelNotifyIPInterfaceChange()
      {
        SystemErrorCodes ec = IpRoutingHelper.CancelNotifyIPInterfaceChange(m_ipInterfaceChangeNotificationHandle);
        if (SystemErrorCodes.SUCCESS == ec)
        {
          m_ipInterfaceChangeNotificationCallback = null;
          m_ipInterfaceChangeNotificationHandle = IntPtr.Zero;
        }
        return ec;
      }

      /// <summary>
      /// Called by the system for each interface change. A null row raises nothing. All exceptions
      /// are logged here so none propagates back into the native caller.
      /// </summary>
      static void OnIPInterfaceChangeNotification(IntPtr CallerContext, IntPtr Row, MIBNotificationType NotificationType)
      {
        try
        {
          if (IntPtr.Zero != Row)
          {
            MIB_IPINTERFACE_ROW r = (MIB_IPINTERFACE_ROW)Marshal.PtrToStructure(Row, typeof(MIB_IPINTERFACE_ROW));

            RaiseIPInterfaceChangeNotification(NotificationType, r.Family, r.InterfaceLuid, r.InterfaceIndex);
          }
        }
        catch (Exception ex)
        {
          Debugout("OnIPInterfaceChangeNotification; Exception :" + ex.Message.ToString());
        }
      }

      /// <summary>
      /// Each handler gets its own event args object with the same family, LUID and index, and a
      /// null sender.
      /// </summary>
      private static void RaiseIPInterfaceChangeNotification(MIBNotificationType notifType, 
                                                             AddressFamily family,
                                                             NET_LUID interfaceLuid,
                                                             UInt32 interfaceIndex)
      {
        try
        {
          lock (m_ipInterfaceChangeNotifyLock)
          {
            ExtDebugout("B: RaiseIPInterfaceChangeNotification Begin");
            if (m_ipInterfaceChangeNotificationEventDelegates.Count > 0)
            {
              foreach (IPInterfaceChangeNotificationEventHandler eventHandler in m_ipInterfaceChangeNotificationEventDelegates)
              {
                try
                {
                  eventHandler.BeginInvoke(null, new IPInterfaceChangeNotificationEventArgs(notifType, family, interfaceLuid, interfaceIndex), null, null);
                }
                catch (Exception ex)
                {
                  Debugout("RaiseIPInterfaceChangeNotification; Exception :" + ex.Message.ToString());
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          Debugout("RaiseIPInterfaceChangeNotification; Exception :" + ex.Message.ToString());
        }
      }


      /// <summary>
      /// Compiled out unless DEBUG_OUT is defined. In that case the calls, and the string building
      /// in their arguments, are removed entirely.
      /// </summary>
      [Conditional("DEBUG_OUT")]
      private static void Debugout(String str)
      {
        OutputHelper.WriteLine("ipr events: " + str);
      }

      /// <summary>
      /// Same as Debugout but controlled by EXT_DEBUGOUT, which is used for high-volume messages
      /// such as each raised notification.
      /// </summary>
      [Conditional("EXT_DEBUGOUT")]
      private static void ExtDebugout(String str)
      {
        OutputHelper.WriteLine("ipr events: " + str);
      }


    }

    
    /// <summary>
    /// Builds an OVERLAPPED whose event handle is the given AutoResetEvent, in a freshly allocated
    /// unmanaged block that the caller owns and must free with ReleaseNotifyOverlap.
    /// ERROR_IO_PENDING is the expected result for a pending overlapped request, so only other
    /// codes are logged. If an exception occurs after the allocation, pOverlap is still returned
    /// set, so the caller's release frees it.
    /// </summary>
    private static SystemErrorCodes NotifyRouteChange(AutoResetEvent mutex, out IntPtr pOverlap)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      pOverlap = IntPtr.Zero;
      try
      {
        IntPtr hHandle = IntPtr.Zero;
        NativeOverlapped overlap;
        overlap = new NativeOverlapped();
        // DangerousGetHandle does not add a reference, so the raw handle stays valid only while
        // the static event is alive.
        overlap.EventHandle = mutex.SafeWaitHandle.DangerousGetHandle();
        pOverlap = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeOverlapped)));
        Marshal.StructureToPtr(overlap, pOverlap, true);

        // hHandle is a local that is never read afterwards; completion is signalled through the
        // overlapped event.
        ec = IpHlpApiInterop.NotifyRouteChange(ref hHandle, pOverlap);
        if (SystemErrorCodes.SUCCESS != ec && SystemErrorCodes.ERROR_IO_PENDING != ec)
        {
          Debugout(String.Format("NotifyRouteChange failed with return code {0}", ec));
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("NotifyRouteChange; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("NotifyRouteChange; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("NotifyRouteChange; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }
    
    /// <summary>
    /// Notifies consumers when the IP address table on the local computer changes.
    /// </summary>
    private static SystemErrorCodes NotifyAddrChange(AutoResetEvent mutex, out IntPtr pOverlap)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      pOverlap = IntPtr.Zero;
      try
      {
        IntPtr hHandle = IntPtr.Zero;
        NativeOverlapped overlap;
        overlap = new NativeOverlapped();
        overlap.EventHandle = mutex.SafeWaitHandle.DangerousGetHandle();
        pOverlap = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeOverlapped)));
        Marshal.StructureToPtr(overlap, pOverlap, true);

        ec = IpHlpApiInterop.NotifyAddrChange(ref hHandle, pOverlap);
        if (SystemErrorCodes.SUCCESS != ec && SystemErrorCodes.ERROR_IO_PENDING != ec)
        {
          Debugout(String.Format("NotifyAddrChange failed with return code {0}", ec));
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("NotifyAddrChange; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("NotifyAddrChange; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("NotifyAddrChange; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }

    /// <summary>
    /// Cancels the request identified by the overlapped block. A zero return is failure and is
    /// turned into the last Win32 error; any nonzero return is reported as SUCCESS.
    /// </summary>
    private static SystemErrorCodes CancelIPChangeNotify(IntPtr pOverlap)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      try
      {
        int rc = IpHlpApiInterop.CancelIPChangeNotify(pOverlap);
        if (0 == rc)
        {
          ec = Win32Error.GetLastError();
          Debugout(String.Format("CancelIPChangeNotify failed with return code {0}", ec));
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("CancelIPChangeNotify; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("CancelIPChangeNotify; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("CancelIPChangeNotify; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }

    /// <summary>
    /// Frees the block and zeroes the caller's pointer, so a second call on the same field does
    /// nothing. The listeners call this before each new arm and again in finally.
    /// </summary>
    private static SystemErrorCodes ReleaseNotifyOverlap(ref IntPtr pOverlap)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      try
      {
        if (IntPtr.Zero != pOverlap)
        {
          Marshal.FreeHGlobal(pOverlap);
        }
        pOverlap = IntPtr.Zero;
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("ReleaseNotifyOverlap; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }





    // available on Vista onwards
    public static SystemErrorCodes ConvertInterfaceIndexToLuid(UInt32 ifIndex, out NET_LUID ifLuid)
    {
      // Passes through the native conversion result; ifLuid stays zeroed when it fails or throws.
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      ifLuid = new NET_LUID();

      try
      {
        ec = IpHlpApiInterop.ConvertInterfaceIndexToLuid(ifIndex, ref ifLuid);
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("ConvertInterfaceIndexToLuid; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("ConvertInterfaceIndexToLuid; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("ConvertInterfaceIndexToLuid; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }

    // available on Vista onwards
    private static SystemErrorCodes NotifyIPInterfaceChange(PIPInterfaceChangeCallback callback, out IntPtr NotificationHandle)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      NotificationHandle = IntPtr.Zero;

      try
      {
        // AF_UNSPEC covers both IPv4 and IPv6 interfaces, no caller context is passed, and true
        // asks for an initial notification right after registering.
        ec = IpHlpApiInterop.NotifyIpInterfaceChange(AddressFamily.AF_UNSPEC,
                                                     callback,
                                                     IntPtr.Zero,
                                                     true,
                                                     ref NotificationHandle);
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("NotifyIPInterfaceChange; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("NotifyIPInterfaceChange; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("NotifyIPInterfaceChange; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }
    
    // available on Vista onwards
    private static SystemErrorCodes CancelNotifyIPInterfaceChange(IntPtr NotificationHandle)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      try
      {
        // Cancels the registration named by the handle that NotifyIPInterfaceChange returned.
        ec = IpHlpApiInterop.CancelMibChangeNotify2(NotificationHandle);
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("CancelNotifyIPInterfaceChange; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("CancelNotifyIPInterfaceChange; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("CancelNotifyIPInterfaceChange; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }

    // available on Vista onwards
    public static SystemErrorCodes GetIpInterfaceEntry(ref MIB_IPINTERFACE_ROW row)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      try
      {
        // The caller must fill the key fields of row (family and interface LUID or index) before
        // calling; the native call then fills the rest in place.
        ec = IpHlpApiInterop.GetIpInterfaceEntry(ref row);
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("GetIpInterfaceEntry; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("GetIpInterfaceEntry; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("GetIpInterfaceEntry; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }


    /// <summary>
    /// Checks the completed request without waiting, passing the event handle as the handle
    /// argument. Any failure makes the calling listener thread exit.
    /// </summary>
    private static SystemErrorCodes ValidateNotification(AutoResetEvent mutex, IntPtr pOverlap)
    {
      UInt32 dwNumBytes = 0;
      return GetOverlappedResult(mutex.SafeWaitHandle.DangerousGetHandle(), pOverlap, ref dwNumBytes, false);
    }

    private static SystemErrorCodes GetOverlappedResult(IntPtr hFile, IntPtr pOverlap, ref UInt32 lpNumberOfBytesTransferred, bool bWait)
    {
      SystemErrorCodes ec = SystemErrorCodes.SUCCESS;

      try
      {
        // bWait is passed as 1 or 0. A zero return is failure and is turned into the last Win32
        // error, as in the other wrappers.
        int rc = IpHlpApiInterop.GetOverlappedResult(hFile, pOverlap, ref lpNumberOfBytesTransferred, (bWait ? 1 : 0));
        if (0 == rc)
        {
          ec = Win32Error.GetLastError();
          Debugout("GetOverlappedResult failed with :" + ec);
        }
      }
      catch (DllNotFoundException dllEx)
      {
        ec = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
        Debugout("GetOverlappedResult; Exception :" + dllEx.Message.ToString());
      }
      catch (EntryPointNotFoundException epEx)
      {
        ec = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
        Debugout("GetOverlappedResult; Exception :" + epEx.Message.ToString());
      }
      catch (Exception Ex)
      {
        ec = Win32Error.GetLastError();
        Debugout("GetOverlappedResult; Exception :" + Ex.Message.ToString());
      }

      return ec;
    }

    // general
    [Conditional("DEBUG_OUT")]
    private static void Debugout(String str)
    {
      // Same conditional pattern as the nested class's logger, with a different prefix, so the
      // output shows which class wrote each line.
      OutputHelper.WriteLine("web: IpRoutingHelper:" + str);
    }

    [Conditional("EXT_DEBUGOUT")]
    private static void ExtDebugout(String str)
    {
      OutputHelper.WriteLine("web: IpRoutingHelper:" + str);
    }
  }
}
