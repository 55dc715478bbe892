/*
 * Opens Windows Control Panel applets, management consoles and device or connection property
 * dialogs, and connects or disconnects network adapters. Most public Open* methods pick a file
 * name from ControlPanelConstants and pass it to one of three private launchers. StartCPL runs the
 * name through rundll32 and shell32's Control_RunDLL, StartSystemExe starts it directly, and
 * StartMSC hands it to mmc.exe. Each launcher retries with the full path in the system folder if
 * the first start throws, and reports only true or false. The device and network methods instead
 * drive COM objects, either a shell folder and context menu or network configuration interfaces
 * reached through SystemNetwork.NetCfgHelper. They turn failures into SystemErrorCodes values and
 * release what they acquired in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Management;
using System.Net.NetworkInformation;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.WMI;
using System.Windows;

namespace Fendavel.MSystemHlp.OS
{
  // no instances of this class are created
  public static class SystemControlPanel
  {
    #region Control Panel constants
    /// <summary>
    /// Command fragments and file names that the launchers below join into command lines. Several
    /// fragments end in a space because they are concatenated directly with the next part and need
    /// no separator of their own.
    /// </summary>
    private static class ControlPanelConstants
    {
      // for rundll32 start
      internal const string RUNDLL_PATH = "rundll32.exe";
      /// <summary>
      /// The trailing space separates the entry point from the applet name, so StartCPL can build
      /// "shell32.dll,Control_RunDLL inetcpl.cpl" by plain concatenation.
      /// </summary>
      internal const string SHELL_CONTROL_RUNDLL = "shell32.dll,Control_RunDLL ";
      /// <summary>
      /// Joined with DEVMGR_FLAG_DEVICEID to give "devmgr.dll DeviceProperties_RunDLL /DeviceID ",
      /// which is followed by the quoted instance ID.
      /// </summary>
      internal const string DEVMGR_DEVICEPROP_RUNDLL = "devmgr.dll DeviceProperties_RunDLL ";
      internal const string DEVMGR_FLAG_DEVICEID = "/DeviceID ";
      // for start of console programs
      internal const string MMC_PATH = "mmc.exe";
      // .cpl command name
      internal const string CPL_INTERNETSETTINGS = "inetcpl.cpl";
      /// <summary>
      /// Applet names in this group are launched through StartCPL by the methods of the first
      /// region.
      /// </summary>
      internal const string CPL_SECURITYCENTER = "wscui.cpl";
      internal const string CPL_WINDOWSUPDATE = "wuaucpl.cpl";
      internal const string CPL_FIREWALL = "firewall.cpl";
      internal const string CPL_SYSTEMPROPERTIES = "sysdm.cpl";
      internal const string CPL_TELEPHONEMODEM = "telephon.cpl";
      /// <summary>
      /// This name and CPL_REGIONALSETTINGS are launched through StartSystemExe, not StartCPL, so
      /// they are started by name rather than through rundll32.
      /// </summary>
      internal const string CPL_NETWORKCONNECTIONS = "ncpa.cpl";
      internal const string CPL_REGIONALSETTINGS = "intl.cpl";
      // .exe command name
      internal const string EXE_CONTROLPANEL = "control.exe";
      /// <summary>
      /// Launched through StartSystemExe with no arguments by OpenWindowsUpdateLauncher.
      /// </summary>
      internal const string EXE_WINUPDATEINTERNET = "wupdmgr.exe";
      // .msc file name
      internal const string MSC_DEVICEMANAGER = "devmgmt.msc";
      /// <summary>
      /// Both .msc names are handed to StartMSC, which passes them to mmc.exe as its first
      /// argument.
      /// </summary>
      internal const string MSC_COMPUTERADMINISTRATION = "compmgmt.msc";

      /// <summary>
      /// Verb placed in CMINVOKECOMMANDINFO.lpVerb so that InvokeCommand runs the Properties
      /// command of the context menu.
      /// </summary>
      internal const string SHELL_VERB_PROPERTIES = "properties";
      /// <summary>
      /// A Guid cannot be a const, so this is a static field. OpenDevicePropertiesDlg uses it to
      /// create the shell folder that holds the network connections.
      /// </summary>
      internal static Guid CLSID_NetworkConnections = new Guid("7007ACC7-3202-11D1-AAD2-00805FC1270E");
    }
    #endregion

    #region Control Panel functions
    #region Open dialog or control from Control Panel as CPL file
    /// <summary>
    /// Internet Settings property page
    /// </summary>
    public enum IESettingsProperty : uint
    {
      /// <summary>
      /// The numeric value of each member is the page index that OpenInternetSettingsDlg appends
      /// after ",,". Renumbering a member changes which tab opens.
      /// </summary>
      General = 0,
      Security = 1,
      Privacy = 2,
      Content = 3,
      Connection = 4,
      Programs = 5,
      Advanced = 6
    }
    /// <summary>
    /// Telephone and Modem Options property page ID
    /// </summary>
    public enum TelephoneAndModemProperty : uint
    {
      /// <summary>
      /// As with IESettingsProperty, the numeric value is the page index appended after ",," by
      /// OpenTelephoneAndModemOptionsDlg.
      /// </summary>
      Dialing = 0,
      Modems = 1,
      Advanced = 2
    }
    /// <summary>
    /// start control panel applet function
    /// </summary>
    /// <param name="strFilename"></param>
    /// <param name="strArgs"></param>
    /// <returns></returns>
    private static bool StartCPL(string strFilename, string strArgs)
    {
      bool bResult = true;

      // An empty or null applet name returns false without starting any process.
      if (string.IsNullOrEmpty(strFilename))
      {
        return false;
      }
      // Null arguments become empty so that the concatenation below adds nothing after the file
      // name.
      if (null == strArgs)
      {
        strArgs = "";
      }

      // Example: OpenInternetSettingsDlg(IESettingsProperty.Security) passes "inetcpl.cpl" and
      // ",,1", which gives the rundll32 argument "shell32.dll,Control_RunDLL inetcpl.cpl,,1".
      string strParam = ControlPanelConstants.SHELL_CONTROL_RUNDLL + strFilename + strArgs;
      try
      {
        // The first attempt relies on Process.Start resolving "rundll32.exe" by name. The process
        // is not waited on, so the result says only whether a start call threw.
        Process.Start(ControlPanelConstants.RUNDLL_PATH, strParam);
      }
      catch (Exception)
      {
        // Fallback used after any exception from the first start: the executable is named by its
        // full path in the system folder, with the same arguments.
        string rundll32Path = (Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\" + ControlPanelConstants.RUNDLL_PATH);

        try
        {
          Process.Start(rundll32Path, strParam);
        }
        catch (Exception)
        {
          bResult = false;
        }
      }
      // True unless both start attempts threw.
      return bResult;
    }
    /// <summary>
    /// Open Internet Settings dialog
    /// </summary>
    /// <returns>return true if successful, otherwise return false</returns>
    public static bool OpenInternetSettingsDlg()
    {
      return StartCPL(ControlPanelConstants.CPL_INTERNETSETTINGS, null);
    }
    /// <summary>
    /// Open a propertysheet of Internet Settings dialog
    /// </summary>
    /// <param name="propertyPage"></param>
    public static bool OpenInternetSettingsDlg(IESettingsProperty propertyPage)
    {
      // The ",," prefix leaves the second field empty and puts the page index third. Example:
      // Privacy (2) gives the arguments ",,2".
      return StartCPL(ControlPanelConstants.CPL_INTERNETSETTINGS,
          ",," + ((uint)propertyPage).ToString());
    }
    /// <summary>
    /// Security Center dialog
    /// </summary>
    public static bool OpenSecurityCenterDlg()
    {
      return StartCPL(ControlPanelConstants.CPL_SECURITYCENTER, null);
    }
    /// <summary>
    /// Windows Update Control Panel
    /// </summary>
    public static bool OpenWindowsUpdateDlg()
    {
      return StartCPL(ControlPanelConstants.CPL_WINDOWSUPDATE, null);
    }
    /// <summary>
    /// Windows Firewall settings
    /// </summary>
    public static bool OpenFirewallSettingsDlg()
    {
      return StartCPL(ControlPanelConstants.CPL_FIREWALL, null);
    }
    /// <summary>
    /// System Properties dialog
    /// </summary>
    public static bool OpenSystemPropertiesDlg()
    {
      return StartCPL(ControlPanelConstants.CPL_SYSTEMPROPERTIES, null);
    }
    /// <summary>
    /// Telephone and Modem Options dialog
    /// </summary>
    /// <returns></returns>
    public static bool OpenTelephoneAndModemOptionsDlg()
    {
      return StartCPL(ControlPanelConstants.CPL_TELEPHONEMODEM, null);
    }
    /// <summary>
    /// Open a page of telephone and Modem option Dialog
    /// </summary>
    /// <param name="propertyPage"></param>
    public static bool OpenTelephoneAndModemOptionsDlg(TelephoneAndModemProperty propertyPage)
    {
      // Example: TelephoneAndModemProperty.Modems (1) gives the rundll32 arguments
      // "shell32.dll,Control_RunDLL telephon.cpl,,1".
      return StartCPL(ControlPanelConstants.CPL_TELEPHONEMODEM,
          ",," + ((uint)propertyPage).ToString());
    }
    #endregion


    #region Open dialog or control from Control Panel as the system execute file
    /// <summary>
    /// start the execute file to open the dialog or control
    /// </summary>
    /// <param name="strFilename"></param>
    /// <param name="strArgs"></param>
    /// <returns></returns>
    private static bool StartSystemExe(string strFilename, string strArgs)
    {
      bool bResult = true;

      // Same guards as StartCPL: an empty name fails at once, and null arguments become empty.
      if (string.IsNullOrEmpty(strFilename))
      {
        return false;
      }
      if (null == strArgs)
      {
        strArgs = "";
      }

      try
      {
        // The file name is started as given, with no rundll32 or mmc wrapper. The .cpl names
        // passed by the two methods below are therefore opened directly.
        Process.Start(strFilename, strArgs);
      }
      catch (Exception)
      {
        // Retries with the name prefixed by the system folder path, as StartCPL does for rundll32.
        string exeFilePath = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\" + strFilename;

        try
        {
          Process.Start(exeFilePath, strArgs);
        }
        catch (Exception)
        {
          bResult = false;
        }
      }
      return bResult;
    }

    /// <summary>
    /// Network and Dialup Connection
    /// </summary>
    /// <returns></returns>
    public static bool OpenNetworkConnectionsDlg()
    {
      return StartSystemExe(ControlPanelConstants.CPL_NETWORKCONNECTIONS, null);
    }
    /// <summary>
    /// Regional and Language Options dialog
    /// </summary>
    /// <returns></returns>
    public static bool OpenRegionalSettingsDlg()
    {
      return StartSystemExe(ControlPanelConstants.CPL_REGIONALSETTINGS, null);
    }
    /// <summary>
    /// Control Panel
    /// </summary>
    /// <returns></returns>
    public static bool OpenControlPanel()
    {
      return StartSystemExe(ControlPanelConstants.EXE_CONTROLPANEL, null);
    }

    /// <summary>
    /// Windows Update - open in Internet Explorer
    /// </summary>
    /// <returns></returns>
    public static bool OpenWindowsUpdateLauncher()
    {
      return StartSystemExe(ControlPanelConstants.EXE_WINUPDATEINTERNET, null);
    }

    /// <summary>
    /// Windows Vista network center
    /// </summary>
    /// <returns></returns>
    public static bool OpenVistaNetworkCenter()
    {
      // The "/name" argument makes control.exe open the applet with the canonical name that
      // follows.
      return StartSystemExe(ControlPanelConstants.EXE_CONTROLPANEL, "/name Microsoft.NetworkAndSharingCenter");
    }
    public static bool OpenSystemInformationDlg()
    {
      // Same pattern as OpenVistaNetworkCenter, with a different canonical applet name.
      return StartSystemExe(ControlPanelConstants.EXE_CONTROLPANEL, "/name Microsoft.System");
    }
    #endregion


    #region Open dialog or control from Control Panel as the managed config file
    /// <summary>
    /// start the *.msc file to open the dialog or control
    /// </summary>
    /// <param name="strFilename"></param>
    /// <param name="strArgs"></param>
    /// <returns></returns>
    private static bool StartMSC(string strFilename, string strArgs)
    {
      bool bResult = true;

      if (string.IsNullOrEmpty(strFilename))
      {
        return false;
      }
      if (null == strArgs)
      {
        strArgs = "";
      }

      // A space is always appended, so with no arguments the command is, for example, "devmgmt.msc
      // " with a trailing space.
      string fullProgramIntro = strFilename + " " + strArgs;
      try
      {
        // mmc.exe is started first by name, then from the system folder if that throws, and the
        // result follows the same rules as StartCPL.
        Process.Start(ControlPanelConstants.MMC_PATH, fullProgramIntro);
      }
      catch (Exception)
      {
        string mmcFilePath = (Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\" + ControlPanelConstants.MMC_PATH);

        try
        {
          Process.Start(mmcFilePath, fullProgramIntro);
        }
        catch (Exception)
        {
          bResult = false;
        }
      }
      return bResult;
    }
    /// <summary>
    /// Device Manager
    /// </summary>
    /// <returns></returns>
    public static bool OpenDeviceManagerDlg()
    {
      return StartMSC(ControlPanelConstants.MSC_DEVICEMANAGER, null);
    }
    /// <summary>
    /// Computer Management dialog
    /// </summary>
    /// <returns></returns>
    public static bool OpenComputerAdministrationDlg()
    {
      return StartMSC(ControlPanelConstants.MSC_COMPUTERADMINISTRATION, null);
    }
    #endregion
    #region Open the device management control panel
    /// <summary>
    /// Open the properties dialog of the specified device by its Instance ID:
    /// "devmgr.dll DeviceProperties_RunDLL /DeviceID \"{InstanceID}\""
    /// </summary>
    /// <param name="strDeviceInstanceID"></param>
    /// <returns></returns>
    private static bool OpenDeviceSettingsDlgByInstanceID(string strDeviceInstanceID)
    {
      bool bResult = true;

      // An empty ID returns false before any process is started.
      if (string.IsNullOrEmpty(strDeviceInstanceID))
      {
        return false;
      }

      // specify the device by Instance ID, and open the propery of the device
      //<CODE>devmgr.dll DeviceProperties_RunDLL /DeviceID "PCI\VEN_14E4&DEV_167B&SUBSYS_280F114D&REV_10\4&33b9cbff&0&00E1" </CODE>
      string strParam = ControlPanelConstants.DEVMGR_DEVICEPROP_RUNDLL + ControlPanelConstants.DEVMGR_FLAG_DEVICEID + "\"" + strDeviceInstanceID + "\"";
      // The ID is wrapped in double quotes in the string built above so that rundll32 passes it on
      // as a single argument. The two-step start then works as in StartCPL.
      try
      {
        Process.Start(ControlPanelConstants.RUNDLL_PATH, strParam);
      }
      catch (Exception)
      {
        string rundll32Path = (Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\" + ControlPanelConstants.RUNDLL_PATH);

        try
        {
          Process.Start(rundll32Path, strParam);
        }
        catch (Exception)
        {
          bResult = false;
        }
      }
      return bResult;
    }
    /// <summary>
    /// Open the properties dialog of the specified device
    /// such as "Marvell Yukon 88E8055 7/10/100/1000 PCI-E" or "SiS 900-Based PCI Fast Ethernet Adapter"
    /// </summary>
    /// <param name="strDeviceName"></param>
    /// <returns></returns>
    public static bool OpenDeviceSettingsDlg(string strDeviceName)
    {
      bool bResult = true;

      if (string.IsNullOrEmpty(strDeviceName))
      {
        return false;
      }


      // get Instance ID from name of network Device
      string[] arrDevInstanceID = SystemInfos.GetWMIDeviceinstanceID2DeviceName(strDeviceName);
      // No matching device, shown by a null or empty array, returns false.
      if ((null == arrDevInstanceID) || (0 == arrDevInstanceID.Length))
      {
        return false;
      }

      // Only the first instance ID is used when several devices match the name. The initial true
      // in bResult is always overwritten here.
      bResult = OpenDeviceSettingsDlgByInstanceID(arrDevInstanceID[0]);

      return bResult;
    }
    #endregion
    /// <summary>
    /// Open the properties dialog of a network connection (the specified device)
    /// strDeviceGuid is GUID of network
    /// </summary>
    /// <param name="strDeviceGuid"></param>
    /// <returns></returns>
    public static SystemErrorCodes OpenDevicePropertiesDlg(string strDeviceGuid)
    {
      // Each failure path sets olRet and jumps to CleanUp. A goto out of the try still runs the
      // finally block, so every acquired COM object and native buffer is released before
      // returning.
      SystemErrorCodes olRet = SystemErrorCodes.SUCCESS;
      ShellCOMInterfaces.IShellFolder shellFolder = null;
      ShellCOMInterfaces.IContextMenu iContextMenu = null;
      IntPtr pidl = IntPtr.Zero;
      IntPtr pici = IntPtr.Zero;

      ShellCOMInterfaces.CMINVOKECOMMANDINFO ici = new ShellCOMInterfaces.CMINVOKECOMMANDINFO();
      try
      {
        // The folder is created from CLSID_NetworkConnections. Its items are the connections,
        // which can be addressed by GUID.
        shellFolder = (ShellCOMInterfaces.IShellFolder)Activator.CreateInstance(Type.GetTypeFromCLSID(ControlPanelConstants.CLSID_NetworkConnections));
        if (null == shellFolder)
        {
          olRet = SystemErrorCodes.ERROR_INVALID_FUNCTION;
          goto CleanUp;
        }

        // The braces are added here, so strDeviceGuid must be given without them. Example: "1234…"
        // becomes "::{1234…}".
        string strNetConnectionPath = @"::{" + strDeviceGuid + "}";
        UInt32 pchEaten = 0;
        UInt32 dwAttributes = 0;
        // On success, pidl identifies the connection relative to this folder. The shell allocates
        // it, so the finally block frees it with FreeCoTaskMem.
        HRESULT hrRet = shellFolder.ParseDisplayName(IntPtr.Zero,
                                                     IntPtr.Zero,
                                                     strNetConnectionPath,
                                                     out pchEaten,
                                                     out pidl,
                                                     ref dwAttributes);
        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
          goto CleanUp;
        }
        else if (IntPtr.Zero == pidl)
        {
          olRet = SystemErrorCodes.ERROR_INVALID_FUNCTION;
          goto CleanUp;
        }

        IntPtr[] pidlParam = new IntPtr[1] { pidl };
        Object uiObj = null;
        Guid strGuidType = new Guid("000214E4-0000-0000-C000-000000000046");
        // Requests a UI object for exactly one item, the pidl in pidlParam, with the interface ID
        // given in strGuidType. The returned object is then cast to IContextMenu.
        hrRet = shellFolder.GetUIObjectOf(IntPtr.Zero,
                                          1,
                                          pidlParam,
                                          ref strGuidType,
                                          IntPtr.Zero,
                                          out uiObj);


        iContextMenu = (ShellCOMInterfaces.IContextMenu)uiObj;

        // The HRESULT is checked after the cast. A cast that throws is handled by the general
        // catch below.
        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
          goto CleanUp;
        }
        else if (null == iContextMenu)
        {
          olRet = SystemErrorCodes.ERROR_INVALID_FUNCTION;
          goto CleanUp;
        }

        // cbSize must hold the real marshaled size of the structure. The structure is copied into
        // unmanaged memory because InvokeCommand takes a pointer, and that memory is freed with
        // FreeHGlobal in the finally block.
        ici.cbSize = Marshal.SizeOf(typeof(ShellCOMInterfaces.CMINVOKECOMMANDINFO));
        ici.lpVerb = ControlPanelConstants.SHELL_VERB_PROPERTIES;
        pici = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ShellCOMInterfaces.CMINVOKECOMMANDINFO)));
        Marshal.StructureToPtr(ici, pici, false);

        hrRet = iContextMenu.InvokeCommand(pici);

        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
          goto CleanUp;
        }

        goto CleanUp;
      }
      catch (COMException e)
      {
        // A COM error passes its own HRESULT through the same FromHResult conversion used for
        // returned HRESULTs.
        olRet = Win32Error.FromHResult((HRESULT)e.ErrorCode);
        goto CleanUp;
      }
      catch (Exception)
      {
        // Non-COM failures fall back to the thread's last Win32 error, which may not relate to the
        // exception; a zero code is reported as ERROR_INVALID_FUNCTION.
        olRet = Win32Error.GetLastError();
        if (SystemErrorCodes.SUCCESS == olRet)
        {
          olRet = SystemErrorCodes.ERROR_INVALID_FUNCTION;
        }
        goto CleanUp;
      }
      finally
      {
        // Release happens in roughly the reverse order of creation: context menu, folder, item ID
        // list, then command info buffer. Each step is guarded, so a partial failure releases only
        // what exists.
        if (null != iContextMenu)
        {
          Marshal.ReleaseComObject(iContextMenu);
        }

        if (null != shellFolder)
        {
          Marshal.ReleaseComObject(shellFolder);
        }

        if (IntPtr.Zero != pidl)
        {
          Marshal.FreeCoTaskMem(pidl);
        }
        if (IntPtr.Zero != pici)
        {
          Marshal.FreeHGlobal(pici);
        }
      }

    CleanUp:
      return olRet;
    }
    #endregion


    #region Activate device
    /// <summary>
    /// Activate device according to the specified RegGuid of the network adapter
    /// </summary>
    /// <param name="strDeviceGuid">Guid of the NIC</param>
    /// <param name="bActivate">if true, wether connect to the network; if false, wether disconnect to the network</param>
    /// <returns></returns>
    public static SystemErrorCodes ActivateDevice(string strDeviceGuid, bool bActivate)
    {
      SystemErrorCodes olRet = SystemErrorCodes.SUCCESS;
      SystemNetwork.NetCfgCOMInterfaces.INetConnection pNetConnection = null;
      try
      {
        // new Guid throws ArgumentNullException for null or FormatException for bad text. Both are
        // reported below as ERROR_INVALID_PARAMETER, so a malformed GUID never reaches
        // FindNetConnection.
        olRet = SystemNetwork.NetCfgHelper.FindNetConnection(new Guid(strDeviceGuid), out pNetConnection);
        if (SystemErrorCodes.SUCCESS != olRet)
        {
          goto CleanUp;
        }

        // bActivate picks between Connect and Disconnect on the same connection object. A failed
        // HRESULT is converted, and success leaves olRet as SUCCESS.
        HRESULT hrRet = bActivate ? pNetConnection.Connect() : pNetConnection.Disconnect();
        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
        }
        goto CleanUp;
      }
      catch (ArgumentException)
      {
        olRet = SystemErrorCodes.ERROR_INVALID_PARAMETER;
        goto CleanUp;
      }
      catch (FormatException)
      {
        olRet = SystemErrorCodes.ERROR_INVALID_PARAMETER;
        goto CleanUp;
      }
      catch (OverflowException)
      {
        olRet = SystemErrorCodes.ERROR_INVALID_PARAMETER;
        goto CleanUp;
      }
      catch (COMException e)
      {
        olRet = Win32Error.FromHResult((HRESULT)e.ErrorCode);
        goto CleanUp;
      }
      catch (Exception)
      {
        olRet = Win32Error.GetLastError();
        if (SystemErrorCodes.SUCCESS == olRet)
        {
          olRet = SystemErrorCodes.ERROR_INVALID_FUNCTION;
        }
        goto CleanUp;
      }
      finally
      {
        // The connection is released through NetCfgHelper rather than directly, and only if
        // FindNetConnection produced one.
        if (null != pNetConnection)
        {
          SystemNetwork.NetCfgHelper.ReleaseConnection(pNetConnection);
        }
      }

    CleanUp:
      return olRet;
    }
    #endregion


    #region Configure TCP/IP
    /// <summary>
    /// Open the propertysheet of TCP/IP protocol component on Windows XP/Vista/Windows 7, and the NIC is specified by strDeviceGuid. 
    /// strDeviceGuid is GUID of network
    /// </summary>
    /// <param name="strDeviceGuid"></param>
    /// <param name="hwndParent"></param>
    /// <param name="nLockTimeout"></param>
    /// <param name="strAppName"></param>
    /// <param name="strLockedBy"></param>
    /// <returns></returns>
    public static SystemErrorCodes OpenTcpIpPropertiesDlg(string strDeviceGuid, IntPtr hwndParent,
                                                          uint nLockTimeout, string strAppName,
                                                          out string strLockedBy)
    {
      SystemErrorCodes olRet = SystemErrorCodes.SUCCESS;
      // strLockedBy is set to null first so the out parameter is assigned on every path. After
      // that it holds only what GetINetCfg returns.
      strLockedBy = null;
      SystemNetwork.NetCfgCOMInterfaces.INetCfg pINetCfg = null;
      SystemNetwork.NetCfgCOMInterfaces.INetCfgComponent netCfgComponent = null;
      SystemNetwork.NetCfgCOMInterfaces.INetConnection pNetConnection = null;
      SystemNetwork.NetCfgCOMInterfaces.INetConnectionPropertyUi pNetConnectionPropertyUi = null;

      try
      {
        // The INetCfg object must come first because the TCP/IP component is looked up through it.
        // nLockTimeout and strAppName are passed straight to NetCfgHelper.GetINetCfg.
        olRet = SystemNetwork.NetCfgHelper.GetINetCfg(nLockTimeout, strAppName, out pINetCfg, out strLockedBy);
        if (SystemErrorCodes.SUCCESS != olRet)
        {
          goto CleanUp;
        }

        // "ms_tcpip" is the component whose property UI is raised below.
        HRESULT hrRet = pINetCfg.FindComponent("ms_tcpip", out netCfgComponent);
        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
          goto CleanUp;
        }

        olRet = SystemNetwork.NetCfgHelper.FindNetConnection(new Guid(strDeviceGuid), out pNetConnection);
        if (SystemErrorCodes.SUCCESS != olRet)
        {
          goto CleanUp;
        }

        Guid pClsID = new Guid();
        // The connection supplies the class ID of its own property UI object, which is created
        // next through COM.
        hrRet = pNetConnection.GetUiObjectClassId(ref pClsID);
        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
          goto CleanUp;
        }

        pNetConnectionPropertyUi = (SystemNetwork.NetCfgCOMInterfaces.INetConnectionPropertyUi)Activator.CreateInstance(Type.GetTypeFromCLSID(pClsID));

        //To show the properties of the specified INetConnection
        hrRet = pNetConnectionPropertyUi.SetConnection(pNetConnection);
        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
          goto CleanUp;
        }

        // hwndParent owns the property sheet. If raising it fails, the method returns before
        // Apply, so no configuration changes are committed.
        hrRet = netCfgComponent.RaisePropertyUi(hwndParent,
                                                SystemNetwork.NCRP_FLAGS.NCRP_SHOW_PROPERTY_UI,
                                                pNetConnectionPropertyUi);
        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
          goto CleanUp;
        }


        // Commits the configuration only after the property UI has returned successfully.
        hrRet = pINetCfg.Apply();
        if (!Win32Error.Succeeded(hrRet))
        {
          olRet = Win32Error.FromHResult(hrRet);
        }
        goto CleanUp;
      }
      catch (ArgumentException)
      {
        olRet = SystemErrorCodes.ERROR_INVALID_PARAMETER;
        goto CleanUp;
      }
      catch (FormatException)
      {
        olRet = SystemErrorCodes.ERROR_INVALID_PARAMETER;
        goto CleanUp;
      }
      catch (OverflowException)
      {
        olRet = SystemErrorCodes.ERROR_INVALID_PARAMETER;
        goto CleanUp;
      }
      catch (COMException e)
      {
        olRet = Win32Error.FromHResult((HRESULT)e.ErrorCode);
        goto CleanUp;
      }
      catch (Exception)
      {
        olRet = Win32Error.GetLastError();
        if (SystemErrorCodes.SUCCESS == olRet)
        {
          olRet = SystemErrorCodes.ERROR_INVALID_FUNCTION;
        }
        goto CleanUp;
      }
      finally
      {
        // Objects are released in reverse order of acquisition, with the INetCfg released last
        // through NetCfgHelper.ReleaseINetCfg.
        if (null != pNetConnectionPropertyUi)
        {
          Marshal.ReleaseComObject(pNetConnectionPropertyUi);
        }
        if (null != pNetConnection)
        {
          SystemNetwork.NetCfgHelper.ReleaseConnection(pNetConnection);
        }
        if (null != netCfgComponent)
        {
          Marshal.ReleaseComObject(netCfgComponent);
        }
        if (null != pINetCfg)
        {
          SystemNetwork.NetCfgHelper.ReleaseINetCfg(pINetCfg);
        }
      }

    CleanUp:
      return olRet;
    }
    #endregion

    #region Debug ouput tracing
    /// <summary>
    /// Calls to this method are compiled only when the DEBUG_OUT symbol is defined. Otherwise both
    /// the call and its argument evaluation are removed.
    /// </summary>
    [Conditional("DEBUG_OUT")]
    private static void Debugout(string str)
    {
      OutputHelper.WriteLine("os:  SystemControlPanel: " + str);
    }
    #endregion
  }
}
