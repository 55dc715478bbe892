using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

// Common OS functionality
using Fendavel.OS;
#if NETWORK_COM_INTEROP
using Fendavel.OS.NetCfgCOMInterfaces;
#endif

namespace Fendavel.Shell
{
    // ++++++++++++++++++++++++++++++++++++++++++++++++++
    // CLASS:   SystemControlPanel
    //
    // static class for interaction with the system
    // control panels
    // ++++++++++++++++++++++++++++++++++++++++++++++++++
    public static class SystemControlPanel
    {
        #region helper functions
        // +++++++++++++++++++++++++++++
        // METHOD:  StartCPL 
        // 
        // launch a *.cpl file via Control_RunDLL
        // +++++++++++++++++++++++++++++
        static bool StartCPL(string strFilename, string strArgs)
        {
            bool bResult = true;

            // sanity checks
            if (String.IsNullOrEmpty(strFilename))
            {
                bResult = false;
                goto done;
            }

            // argument handling
            if (strArgs == null)
            {
                strArgs = "";
            }

            // compose the necessary arguments
            string strRundllArgs = ControlPanelConstants.SHELL_CONTROL_RUNDLL
                + strFilename
                + strArgs;

            // first try - via system32
            try
            {
                // rundll32.exe is named without a folder, so Process.Start resolves it through the
                // normal search path. The full System folder path further down is only tried if
                // this call throws.
                Process.Start(ControlPanelConstants.RUNDLL_PATH, strRundllArgs);
                // The process has been started, so this skips the fallback. The call does not wait
                // for the control panel and does not learn whether it opened.
                goto done;
            }
            catch (Exception)
            {
                // This failure is swallowed on purpose so that the System folder path below still
                // gets its try. Only the second failure is reported to the caller.
                ;
            }

            // enhanced way
            string strRundllPath = Environment.GetFolderPath(Environment.SpecialFolder.System)
                                   + @"\"
                                   + ControlPanelConstants.RUNDLL_PATH;

            // second try - via official system32 path
            try
            {
                Process.Start(strRundllPath, strRundllArgs);
            }
            catch (Exception)
            {
                bResult = false;
                goto done;
            }

        done:
            return bResult;
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  StartSystemExe          
        // 
        // launch a system32 executable
        // +++++++++++++++++++++++++++++
        static bool StartSystemExe(string strFilename, string strArgs)
        {
            bool bResult = true;

            // sanity checks
            if (String.IsNullOrEmpty(strFilename))
            {
                bResult = false;
                goto done;
            }

            // argument handling
            if (strArgs == null)
            {
                strArgs = "";
            }

            // first try - via system32
            try
            {
                // The file name is passed as it is. The shell resolves it, which also lets a
                // non-exe such as a .cpl open through its association.
                Process.Start(strFilename, strArgs);
                goto done;
            }
            catch (Exception)
            {
                ;
            }

            string strExecutablePath = Environment.GetFolderPath(Environment.SpecialFolder.System)
                                       + @"\"
                                       + strFilename;

            // second try - via official system32 path
            try
            {
                Process.Start(strExecutablePath, strArgs);
            }
            catch (Exception)
            {
                bResult = false;
                goto done;
            }

        done:
            return bResult;
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  StartMSC          
        // 
        // launch a *.msc file
        // +++++++++++++++++++++++++++++
        static bool StartMSC(string strFilename, string strArgs)
        {
            bool bResult = true;

            // sanity checks
            if (String.IsNullOrEmpty(strFilename))
            {
                bResult = false;
                goto done;
            }

            // argument handling
            if (strArgs == null)
            {
                strArgs = "";
            }

            // compose the necessary arguments
            string strMscArgs = strFilename + " " + strArgs;

            // first try - via system32
            try
            {
                Process.Start(ControlPanelConstants.MMC_PATH, strMscArgs);
                goto done;
            }
            catch (Exception)
            {
                ;
            }

            // enhanced way
            string strRundllPath = Environment.GetFolderPath(Environment.SpecialFolder.System)
                                   + @"\"
                                   + ControlPanelConstants.MMC_PATH;

            // second try - via official system32 path
            try
            {
                Process.Start(strRundllPath, strMscArgs);
            }
            catch (Exception)
            {
                bResult = false;
                goto done;
            }

        done:
            return bResult;
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  OpenDeviceSettingsDlgByInstanceID
        // 
        // Device Manager specific method
        // Starts a device's properties dialog via its
        // device path name.
        // Can only be called with administrative 
        // privileges
        // +++++++++++++++++++++++++++++
        static bool OpenDeviceSettingsDlgByInstanceID(string strDeviceInstanceID)
        {
            bool bResult = true;

            // There is no format check beyond null or empty. An id that names no device is not
            // detected here, because only the start of rundll32 can fail.
            if (String.IsNullOrEmpty(strDeviceInstanceID))
            {
                bResult = false;
                goto done;
            }

            // compose the necessary arguments
            string strDevmgrArgs = ControlPanelConstants.DEVMGR_DEVICEPROP_RUNDLL
                + ControlPanelConstants.DEVMGR_FLAG_DEVICEID
                + "\""
                + strDeviceInstanceID
                + "\"";

            // first try - via system32
            try
            {
                Process.Start(ControlPanelConstants.RUNDLL_PATH, strDevmgrArgs);
                goto done;
            }
            catch (Exception)
            {
                ;
            }

            // enhanced way
            string strRundllPath = Environment.GetFolderPath(Environment.SpecialFolder.System)
                                   + @"\"
                                   + ControlPanelConstants.RUNDLL_PATH;

            // second try - via official system32 path
            try
            {
                Process.Start(strRundllPath, strDevmgrArgs);
            }
            catch (Exception)
            {
                bResult = false;
                goto done;
            }

        done:
            return bResult;
        }
        #endregion

        #region static class for exports of system control panels *.cpl
        // note:  this is an internal helper class
        private static class ControlPanelConstants
        {
            // private executable
            internal const string RUNDLL_PATH = "rundll32.exe";
            internal const string SHELL_CONTROL_RUNDLL = @"shell32.dll,Control_RunDLL ";

            // more private executables
            // device manager
            internal const string DEVMGR_DEVICEPROP_RUNDLL = @"devmgr.dll DeviceProperties_RunDLL ";
            internal const string DEVMGR_FLAG_DEVICEID = "/DeviceID ";
            // management console
            internal const string MMC_PATH = "mmc.exe";

            //
            // files for inetcpl
            //
            internal const string CPL_INTERNETSETTINGS = @"inetcpl.cpl";

            //
            // files for wscui
            //
            internal const string CPL_SECURITYCENTER = @"wscui.cpl";

            //
            // files for auto updates
            //
            internal const string CPL_WINDOWSUPDATE = @"wuaucpl.cpl";

            //
            // files for the windows firewall
            //
            internal const string CPL_FIREWALL = @"firewall.cpl";

            //
            // files for system properties
            //
            internal const string CPL_SYSTEMPROPERTIES = @"sysdm.cpl";

            //
            // files for telephon
            //
            internal const string CPL_TELEPHONEMODEM = @"telephon.cpl";

            //
            // files for network connections
            //
            internal const string CPL_NETWORKCONNECTIONS = @"ncpa.cpl";

            //
            // files for the regional settings
            //
            internal const string CPL_REGIONALSETTINGS = @"intl.cpl";

            //
            // file for the control panel
            //
            internal const string EXE_CONTROLPANEL = @"control.exe";

            //
            // file for the wupdater
            //
            internal const string EXE_WINUPDATEINTERNET = @"wupdmgr.exe";

            //
            // file for device manager
            //
            internal const string MSC_DEVICEMANAGER = @"devmgmt.msc";

            //
            // file for computer management
            //
            internal const string MSC_COMPUTERADMINISTRATION = @"compmgmt.msc";

            //
            // shell verbs
            //
            internal const string SHELL_VERB_PROPERTIES = @"properties";

            //
            // CLSID of the network connections folder
            //
            internal static Guid CLSID_NetworkConnections
                = new Guid(0x7007ACC7, 0x3202, 0x11D1, 0xAA, 0xD2, 0x00, 0x80, 0x5F, 0xC1, 0x27, 0x0E);
        }
        #endregion

        #region cpl: IESettings - inetcpl.cpl
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        // ENUM:  IESettingsProperty
        // 
        // Enum of the Internet Settings Properties
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        public enum IESettingsProperty : uint
        {
            General = 0,
            Security = 1,
            Privacy = 2,
            Content = 3,
            Connection = 4,
            Programs = 5,
            Advanced = 6,
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  OpenInternetSettingsDlg    
        // 
        // opens the internet settings dialog  
        // with the standard settings
        // with optional initially preselected properties
        // +++++++++++++++++++++++++++++
        public static bool OpenInternetSettingsDlg()
        {
            return StartCPL(ControlPanelConstants.CPL_INTERNETSETTINGS, null);
        }
        public static bool OpenInternetSettingsDlg(IESettingsProperty propertyPage)
        {
            // Control_RunDLL reads its page index from the third comma field, so this builds
            // "inetcpl.cpl,,4" for Connection. The enum values must match the dialog's tab order,
            // counted from zero.
            return StartCPL(ControlPanelConstants.CPL_INTERNETSETTINGS, @",," + ((uint)propertyPage).ToString());
        }
        #endregion

        #region cpl: WindowsSecurityCenter - wscui.cpl
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenSecurityCenterDlg    
        // 
        // opens the Windows Sercurity Center
        // +++++++++++++++++++++++++++++
        public static bool OpenSecurityCenterDlg()
        {
            return StartCPL(ControlPanelConstants.CPL_SECURITYCENTER, null);
        }
        #endregion

        #region cpl: WindowsUpdate - wuaucpl.cpl
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenWindowsUpdateDlg    
        // 
        // opens the automatic update control panel
        // +++++++++++++++++++++++++++++
        public static bool OpenWindowsUpdateDlg()
        {
            return StartCPL(ControlPanelConstants.CPL_WINDOWSUPDATE, null);
        }
        #endregion

        #region cpl: WindowsFirewall - firewall.cpl
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenFirewallSettingsDlg    
        // 
        // opens the Windows firewall dialog
        // +++++++++++++++++++++++++++++
        public static bool OpenFirewallSettingsDlg()
        {
            return StartCPL(ControlPanelConstants.CPL_FIREWALL, null);
        }
        #endregion

        #region cpl: SystemProperties - sysdm.cpl
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenSystemPropertiesDlg    
        // 
        // opens the system properties dialog
        // +++++++++++++++++++++++++++++
        public static bool OpenSystemPropertiesDlg()
        {
            return StartCPL(ControlPanelConstants.CPL_SYSTEMPROPERTIES, null);
        }
        #endregion

        #region cpl: TelephoneAndModemOptions - telephon.cpl
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        // ENUM:  TelephoneAndModemProperty
        // 
        // Enum of the Telephone and Modem Properties
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        public enum TelephoneAndModemProperty : uint
        {
            Dialing = 0,
            Modems = 1,
            Advanced = 2,
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  OpenTelephoneAndModemOptionsDlg    
        // 
        // opens the telephone and modem options dialog  
        // with the standard settings
        // with optional initially preselected properties
        // +++++++++++++++++++++++++++++
        public static bool OpenTelephoneAndModemOptionsDlg()
        {
            return StartCPL(ControlPanelConstants.CPL_TELEPHONEMODEM, null);
        }
        public static bool OpenTelephoneAndModemOptionsDlg(TelephoneAndModemProperty propertyPage)
        {
            // This uses the same ",,<index>" form as the internet settings dialog, for example
            // "telephon.cpl,,1" for Modems.
            return StartCPL(ControlPanelConstants.CPL_TELEPHONEMODEM, @",," + ((uint)propertyPage).ToString());
        }
        #endregion

        #region cpl: NetworkConnections - ncpa.cpl
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenNetworkConnectionsDlg    
        // 
        // opens the network connections dlg
        // +++++++++++++++++++++++++++++
        public static bool OpenNetworkConnectionsDlg()
        {
            // The .cpl file goes to Process.Start as the file name, with no rundll32 in front. The
            // shell's file association for .cpl opens it, which differs from StartCPL.
            return StartSystemExe(ControlPanelConstants.CPL_NETWORKCONNECTIONS, null);
        }
        #endregion

        #region cpl: RegionalSettings - intl.cpl
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenRegionalSettingsDlg    
        // 
        // opens the regional settings
        // +++++++++++++++++++++++++++++
        public static bool OpenRegionalSettingsDlg()
        {
            return StartSystemExe(ControlPanelConstants.CPL_REGIONALSETTINGS, null);
        }
        #endregion

        #region cpl: ControlPanel - control.exe
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenControlPanel    
        // 
        // opens the control panel windows
        // +++++++++++++++++++++++++++++
        public static bool OpenControlPanel()
        {
            return StartSystemExe(ControlPanelConstants.EXE_CONTROLPANEL, null);
        }
        #endregion

        #region cpl: WindowsUpdate - wupdmgr.exe
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenWindowsUpdateLauncher    
        // 
        // opens the Automatic Update launcher
        // +++++++++++++++++++++++++++++
        public static bool OpenWindowsUpdateLauncher()
        {
            return StartSystemExe(ControlPanelConstants.EXE_WINUPDATEINTERNET, null);
        }
        #endregion

        #region cmd: Network Center via control.exe
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenVistaNetworkCenter    
        // 
        // Windows Vista - Network Center
        // +++++++++++++++++++++++++++++
        public static bool OpenVistaNetworkCenter()
        {
            return StartSystemExe(ControlPanelConstants.EXE_CONTROLPANEL,
                                    "/name Microsoft.NetworkAndSharingCenter");
        }
        #endregion

        #region cpl: SystemInformation - control.exe
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenSystemInformationDlg    
        // 
        // opens the system information dialog
        // +++++++++++++++++++++++++++++
        public static bool OpenSystemInformationDlg()
        {
            return StartSystemExe(ControlPanelConstants.EXE_CONTROLPANEL,
                                    "/name Microsoft.System");
        }
        #endregion

        #region msc: DeviceManager, ComputerAdministration - *.msc
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenDeviceManagerDlg    
        // 
        // opens the device manager
        // +++++++++++++++++++++++++++++
        public static bool OpenDeviceManagerDlg()
        {
            return StartMSC(ControlPanelConstants.MSC_DEVICEMANAGER, null);
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  OpenComputerAdministrationDlg    
        // 
        // opens the computer management dialog
        // +++++++++++++++++++++++++++++
        public static bool OpenComputerAdministrationDlg()
        {
            return StartMSC(ControlPanelConstants.MSC_COMPUTERADMINISTRATION, null);
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  OpenDeviceSettingsDlg
        // 
        // Start a devices properties dialog
        // +++++++++++++++++++++++++++++
        public static bool OpenDeviceSettingsDlg(string strDeviceInstanceID)
        {
            return OpenDeviceSettingsDlgByInstanceID(strDeviceInstanceID);
        }
        #endregion

        // The three methods of this region need the shell and network-configuration COM interop
        // (ShellCOMInterfaces, NetCfgCOMInterfaces, NetCfgHelper, HRESULT), which is missing; nothing
        // calls them, so they stay out of the build (README).
#if NETWORK_COM_INTEROP
        #region device interaction - start dialogs
        // +++++++++++++++++++++++++++++
        // METHOD:  OpenDevicePropertiesDlg
        // 
        // Start a network connection's properties dialog
        // by invoking the "properties" verb of the
        // connection in the shell's network connections folder
        // +++++++++++++++++++++++++++++
        public static SystemErrorCodes OpenDevicePropertiesDlg(string strDeviceGuid)
        {
            SystemErrorCodes error = SystemErrorCodes.ERROR_SUCCESS;

            ShellCOMInterfaces.IShellFolder netConnectFolder = null;
            ShellCOMInterfaces.IContextMenu contextMenu = null;
            IntPtr netConnectionPIDL = IntPtr.Zero;
            IntPtr cmdInfo = IntPtr.Zero;

            try
            {
                // create a folder object of the default connections folder
                Type folderType = Type.GetTypeFromCLSID(ControlPanelConstants.CLSID_NetworkConnections);
                object folderObj = System.Activator.CreateInstance(folderType);
                netConnectFolder = (ShellCOMInterfaces.IShellFolder)folderObj;

                if (null == netConnectFolder)
                {
                    error = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    goto Exit;
                }

                // build guid string like "::{7656343q-3632-77f1-88l2-0007se439623}"
                string guidString = @"::{" + strDeviceGuid + @"}";

                // get a connection pidl in the folder with the given guid
                uint cch = 0;
                uint eaten = 0;
                // The parsed PIDL is allocated by the shell and owned by this method. The finally
                // block frees it with FreeCoTaskMem on every path.
                HRESULT hr = netConnectFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero,
                                                                guidString,
                                                                out eaten, out netConnectionPIDL, ref cch);
                // A negative HRESULT means failure. It is mapped to a Win32 code because callers
                // receive a SystemErrorCodes value.
                if ((int)hr < 0)
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }

                if (IntPtr.Zero == netConnectionPIDL)
                {
                    error = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    goto Exit;
                }

                // get IContextMenu via GetUIObjectOf
                IntPtr[] connectionPIDLs = new IntPtr[1] { netConnectionPIDL };
                Guid iID;
                object obj;

                // This is the interface id of IContextMenu, which is requested from GetUIObjectOf
                // for the single PIDL.
                iID = new Guid("000214E4-0000-0000-C000-000000000046");

                hr = netConnectFolder.GetUIObjectOf(IntPtr.Zero, 1, connectionPIDLs,
                                                    ref iID, IntPtr.Zero, out obj);

                // The cast happens before hr is checked, so a failed call that left obj null gives
                // a null contextMenu. The null check below reports that as ERROR_INVALID_FUNCTION.
                contextMenu = (ShellCOMInterfaces.IContextMenu)obj;

                if ((int)hr < 0)
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }

                if (null == contextMenu)
                {
                    error = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    goto Exit;
                }

                // invoke "properties" command to display the connection properties dialog
                ShellCOMInterfaces.CMINVOKECOMMANDINFO invokeCommand = new ShellCOMInterfaces.CMINVOKECOMMANDINFO();
                // cbSize has to be the marshalled size of the structure so the shell accepts it.
                // All other fields stay zero except the verb.
                invokeCommand.cbSize = Marshal.SizeOf(typeof(ShellCOMInterfaces.CMINVOKECOMMANDINFO));
                invokeCommand.lpVerb = ControlPanelConstants.SHELL_VERB_PROPERTIES;

                // copy the command info into unmanaged memory
                cmdInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ShellCOMInterfaces.CMINVOKECOMMANDINFO)));
                // fDeleteOld is false because the fresh allocation holds no earlier structure
                // whose fields would need freeing.
                Marshal.StructureToPtr(invokeCommand, cmdInfo, false);

                hr = contextMenu.InvokeCommand(cmdInfo);

                if ((int)hr < 0)
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }
            }
            catch (COMException ex)
            {
                HRESULT exHR = (HRESULT)ex.ErrorCode;
                error = Win32Error.FromHResult(exHR);
            }
            catch (Exception)
            {
                // A managed exception carries no Win32 code, so the thread's last error is
                // reported instead. It may be unrelated to the failure; a zero code is reported
                // as ERROR_INVALID_FUNCTION.
                error = Win32Error.GetLastError();
                if (SystemErrorCodes.ERROR_SUCCESS == error)
                {
                    error = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                }
            }
            finally
            {
                // The release order here is the menu, then the folder, then the raw PIDL and
                // buffer. Each one is released only if it was acquired, so an early exit frees
                // just what exists.
                if (null != contextMenu)
                {
                    Marshal.ReleaseComObject(contextMenu);
                }

                if (null != netConnectFolder)
                {
                    Marshal.ReleaseComObject(netConnectFolder);
                }

                if (IntPtr.Zero != netConnectionPIDL)
                {
                    Marshal.FreeCoTaskMem(netConnectionPIDL);
                }

                if (IntPtr.Zero != cmdInfo)
                {
                    Marshal.FreeHGlobal(cmdInfo);
                }
            }

        // The gotos above pass through finally on their way out of the try block, so cleanup also
        // runs before this return.
        Exit:
            return error;
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  ActivateDevice
        // 
        // connects or disconnects the network
        // connection with the given guid
        // +++++++++++++++++++++++++++++
        public static SystemErrorCodes ActivateDevice(string strDeviceGuid, bool bActivate)
        {
            SystemErrorCodes error = SystemErrorCodes.ERROR_SUCCESS;
            INetConnection connection = null;

            try
            {
                // The Guid constructor rejects null with ArgumentNullException and bad text with
                // FormatException or OverflowException. The catches below map all of them to
                // ERROR_INVALID_PARAMETER.
                Guid guidDevicer = new Guid(strDeviceGuid);

                // find the device
                error = NetCfgHelper.FindNetConnection(guidDevicer, ref connection);
                if (SystemErrorCodes.ERROR_SUCCESS != error)
                {
                    goto Exit;
                }

                // enable or disable the device (database, active config setting)
                HRESULT hr = bActivate ? connection.Connect() : connection.Disconnect();

                if (false == Win32Error.Succeeded(hr))
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }
            }
            catch (ArgumentException)
            {
                error = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            catch (System.FormatException)
            {
                error = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            catch (System.OverflowException)
            {
                error = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            catch (COMException ex)
            {
                HRESULT exHR = (HRESULT)ex.ErrorCode;
                error = Win32Error.FromHResult(exHR);
            }
            catch (Exception)
            {
                error = Win32Error.GetLastError();
                if (SystemErrorCodes.ERROR_SUCCESS == error)
                {
                    error = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                }
            }
            finally
            {
                // release connection
                if (null != connection)
                {
                    // The connection comes from NetCfgHelper, so it is handed back through the
                    // matching helper and not through ReleaseComObject.
                    NetCfgHelper.ReleaseConnection(connection);
                }
            }

        Exit:
            return error;
        }

        // +++++++++++++++++++++++++++++
        // METHOD:  OpenTcpIpPropertiesDlg
        // 
        // An administrative privilege is needed to call this method
        // +++++++++++++++++++++++++++++
        public static SystemErrorCodes OpenTcpIpPropertiesDlg(
                                                        string      strDeviceGuid,
                                                        IntPtr      hwndParent,
                                                        UInt32      nLockTimeout,
                                                        string      strAppName,
                                                        out string  strLockedBy
                                                        )
        {
            SystemErrorCodes error = SystemErrorCodes.ERROR_SUCCESS;
            strLockedBy = null;


            INetCfg inetCfg = null;
            INetCfgComponent component = null;
            INetConnection connection = null;
            INetConnectionPropertyUi propertyUI = null;

            try
            {
                // get an exclusive write lock on the network connections configuration
                error = NetCfgHelper.GetINetCfg(
                                                        nLockTimeout,
                                                        strAppName,
                                                        ref inetCfg,
                                                        ref strLockedBy
                                                        );

                if (SystemErrorCodes.ERROR_SUCCESS != error)
                {
                    goto Exit;
                }

                // find the reference to component
                HRESULT hr;
                // "ms_tcpip" is the component id of the TCP/IP protocol. Its property UI is the
                // one raised below.
                hr = inetCfg.FindComponent("ms_tcpip", ref component);
                if (false == Win32Error.Succeeded(hr))
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }

                // find the network connection object via the guid
                Guid guidDevicer = new Guid(strDeviceGuid);

                // find the device
                error = NetCfgHelper.FindNetConnection(guidDevicer, ref connection);
                if (SystemErrorCodes.ERROR_SUCCESS != error)
                {
                    goto Exit;
                }

                // now retrieve the UI controller
                // and its corresponding guid id
                Guid guidUIClassID = Guid.Empty;
                // The connection names the COM class of its own property UI. That class is created
                // below and bound to the connection before the TCP/IP page is raised.
                hr = connection.GetUiObjectClassId(ref guidUIClassID);
                if (false == Win32Error.Succeeded(hr))
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }

                // create and get the control UI
                Type t = Type.GetTypeFromCLSID(guidUIClassID);
                object retObject = System.Activator.CreateInstance(t);
                propertyUI = (INetConnectionPropertyUi)retObject;

                // get the ui interface for the network connection
                hr = propertyUI.SetConnection(connection);
                if (false == Win32Error.Succeeded(hr))
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }

                // start the property page
                hr = component.RaisePropertyUi(
                                                    hwndParent,
                                                    NCRP_FLAGS.NCRP_SHOW_PROPERTY_UI,
                                                    propertyUI
                                                    );
                if (false == Win32Error.Succeeded(hr))
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }

                // apply the changes (maybe)
                hr = inetCfg.Apply();
                if (false == Win32Error.Succeeded(hr))
                {
                    error = Win32Error.FromHResult(hr);
                    goto Exit;
                }
            }
            catch (ArgumentException)
            {
                error = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            catch (System.FormatException)
            {
                error = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            catch (System.OverflowException)
            {
                error = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            catch (COMException ex)
            {
                HRESULT exHR = (HRESULT)ex.ErrorCode;
                error = Win32Error.FromHResult(exHR);
            }
            catch (Exception)
            {
                error = Win32Error.GetLastError();
                if (SystemErrorCodes.ERROR_SUCCESS == error)
                {
                    error = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                }
            }
            finally
            {
                // release UI controller
                if (null != propertyUI)
                {
                    Marshal.ReleaseComObject(propertyUI);
                }

                // release connection
                if (null != connection)
                {
                    NetCfgHelper.ReleaseConnection(connection);
                }

                // release component
                if (null != component)
                {
                    Marshal.ReleaseComObject(component);
                }

                // release net cfg
                if (null != inetCfg)
                {
                    NetCfgHelper.ReleaseINetCfg(inetCfg);
                }
            }

        Exit:
            return error;
        }
        #endregion
#endif

        #region test
        /// <summary>
        /// Calls to this method are dropped unless DEBUG_OUT is defined in the calling file. It is
        /// not defined in this file, so these traces are left out here.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        static void Debugout(string str)
        {
            Fendavel.OS.OutputHelper.WriteLine("shell:  SystemControlPanel: " + str);
        }
        #endregion
    } // SystemControlPanel
}
