/*
 * Wraps the native Wireless LAN API and, for older adapters, direct NDIS device queries, and turns
 * failures such as a missing DLL or entry point into SystemErrorCodes values instead of
 * exceptions. Callers open a client handle with WlanOpen, which the WLAN wrappers then pass to
 * native code, and release it with WlanClose or Dispose; the NDIS methods open and close their own
 * device handle within each call. Native lists are walked by pointer arithmetic from a header,
 * copied into managed arrays and then freed before the method returns. BSS scan results from both
 * paths are keyed by MAC address and merged into a shared per-adapter cache, and profiles are
 * matched to BSS entries by SSID, encryption, BSS type and key. Connection notifications are
 * registered with the native API when the first handler subscribes and are delivered to
 * subscribers on background threads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.Container;
using System.Net.NetworkInformation;
using System.Threading;

namespace Fendavel.MSystemHlp.WLAN
{
	/// <summary>
	/// Summary description for WlanApiHelper.
	/// </summary>
	public class WlanApiHelper : IDisposable
	{
		/// <summary>
		/// If the client negotiates a version that it does not support, WlanOpenHandle sets this parameter to the highest client version that the client supports. 
		/// For example, if the client supports client versions 1 and 2, but requests client version 3, 
		/// WlanOpenHandle sets the pdwNegotiatedVersion parameter to 2. Zero is an invalid client version. 
		/// WlanOpenHandle sets this parameter to zero only when dwClientVersion is zero.
		/// </summary>
		private WlanClientVersionFlags m_negVersion;

		/// <summary>
		/// Native WLAN client handle stored by WlanOpen; IntPtr.Zero means no handle is open.
		/// IsWlanOpen, Dispose and WlanClose test it, and WlanClose resets it to zero even when
		/// unregistering or closing fails.
		/// </summary>
		private nint m_hClientHandle = IntPtr.Zero;
		/// <summary>
		/// Holds the delegate passed to WlanRegisterNotification so it stays referenced for as long
		/// as native code can call it; a delegate reclaimed by the garbage collector would leave
		/// the native side calling into freed memory. The XP and Vista registrations both store
		/// into this field, and a successful unregister clears it.
		/// </summary>
		private WlanNotificationCallback m_wlanNotificationCallback;

		/// <summary>
		/// Per-adapter store of BSS entries that CreateBssidList and NdisQueryBssidList merge their
		/// results into. Dispose sets it to null, so each method that uses it first recreates it
		/// when it is missing.
		/// </summary>
		private WlanBssidCache m_bssidCache = new WlanBssidCache();

		/// <summary>
		/// Guards the XP subscriber list: the event accessors, RemoveAllConnectionNotifications and
		/// RaiseWlanConnectionNotification all take it before reading or changing the list.
		/// </summary>
		private object connNotifyLock = new object();
		/// <summary>
		/// Subscribers of WlanConnectionNotificationEvent; going from empty to one entry registers
		/// the native callback and going back to empty unregisters it.
		/// </summary>
		private List<WlanConnectionNotificationEventHandler> WlanConnectionNotificationEventDelegates = new List<WlanConnectionNotificationEventHandler>();
		/// <summary>
		/// Plays the same role as connNotifyLock for the Vista subscriber list, so the two lists
		/// can be changed independently.
		/// </summary>
		private object connNotifyLockVistaEx = new object();
		/// <summary>
		/// Subscribers of WlanConnectionNotificationVistaExEvent, with the same register-on-first,
		/// unregister-on-last rule as the XP list.
		/// </summary>
		private List<WlanConnectionNotificationVistaExEventHandler> WlanConnectionNotificationVistaExEventDelegates = new List<WlanConnectionNotificationVistaExEventHandler>();

		public const int INVALID_HANDLE_VALUE = -1;
		/// <summary>
		/// Win32 device namespace prefix; NdisOpenDevice appends the adapter GUID in braces to
		/// build the path it gives to CreateFile.
		/// </summary>
		public const string DEVICE_PREFIX = "\\\\.\\";

		/// <summary>
		/// Control code that NdisQueryGlobalStats sends through DeviceIoControl to ask the adapter
		/// driver for the value of a single NDIS OID.
		/// </summary>
		public const uint IOCTL_NDIS_QUERY_GLOBAL_STATS = 0x170002;

		/// <summary>
		/// Opens nothing; WlanOpen must succeed before any method that hands m_hClientHandle to
		/// native code, while the static and NDIS methods work without it.
		/// </summary>
		public WlanApiHelper()
		{
		}

		#region IDisposable Members

		/// <summary>
		/// Closes the client handle if one is open, which also empties both subscriber lists and
		/// unregisters their callbacks, then drops the BSS cache. Methods that use the cache
		/// recreate it, and a later WlanOpen stores a new handle, so the instance can still be
		/// reopened after this.
		/// </summary>
		public void Dispose()
		{
			if (IntPtr.Zero != m_hClientHandle)
				WlanClose();

			m_bssidCache = null;
		}

		#endregion

		/// <summary>
		/// True while a nonzero client handle is stored, that is after WlanOpen has stored one and
		/// before WlanClose or Dispose clears it.
		/// </summary>
		public bool IsWlanOpen
		{
			get 
			{
				if (m_hClientHandle == IntPtr.Zero)
					return false;
				return true;
			}
		}

		#region Available

		/// <summary>
		/// Probes whether the native WLAN API can be used and keeps no state: on 32-bit XP it first
		/// rejects service packs below 2 and, on SP2, checks two registry keys; then it opens a
		/// throwaway handle and closes it at once. The open status picks the answer, for example
		/// ERROR_SERVICE_NOT_ACTIVE gives ZeroConfigNotRunning, and any status not listed below
		/// leaves NotAvailable.
		/// </summary>
		public static WlanApiAvailability WlanIsApiAvailable()
		{
			// Starting value, returned on every path that finds no other answer, including open
			// errors that the mapping below does not list.
			WlanApiAvailability Availability = WlanApiAvailability.NotAvailable;
			nint  hClientHandle = IntPtr.Zero;
			WlanClientVersionFlags  negVersion;

			// Other Windows versions skip these checks and go straight to the open test; XP with a
			// service pack above 2 also falls through to it.
			if (OSInfo.IsOsWinXP32())
			{
                int ServicePackMajor = OSInfo.GetServicePackMajor();
				// Example: SP1 returns NotAvailable at once, without loading the DLL or reading
				// the registry.
				if (ServicePackMajor < 2)
				{
					Availability = WlanApiAvailability.NotAvailable;
					goto end;
				}
				else if (ServicePackMajor == 2)
				{
					// On SP2 the API counts as present only when both registry keys are found; the
					// WLAN API key is checked before the WPA2 patch key, so a machine lacking both
					// reports WinXPSP2NoWlanApi.
					if (RegistryError.INVALID_REGKEY == WlanXPSP2Registry.FindRegKeyWlanApi())
					{
						Availability = WlanApiAvailability.WinXPSP2NoWlanApi;
						goto end;
					}
					if (RegistryError.INVALID_REGKEY == WlanXPSP2Registry.FindRegKeyWpa2Patch())
					{
						Availability = WlanApiAvailability.WinXPSP2NoWpa2Patch;
						goto end;
					}
				}
			}

			try 
			{
				// Requests the same XP client version as the parameterless WlanOpen, so the probe
				// tests what WlanOpen will later ask for.
				SystemErrorCodes status = WlanApiInterop.WlanOpenHandle(WlanClientVersionFlags.XP, IntPtr.Zero, out negVersion, out hClientHandle);
				if (SystemErrorCodes.SUCCESS == status)
				{
					// The handle exists only for this test and is closed straight away; the close
					// status is not checked.
					WlanApiInterop.WlanCloseHandle(hClientHandle, IntPtr.Zero);
					Availability = WlanApiAvailability.Available;
				}
				else
				{
					// A stopped service gives ZeroConfigNotRunning; memory shortage and too many
					// remote sessions give TemporarilyNotAvailable, marking conditions that can
					// pass; every other error stays NotAvailable.
					if (SystemErrorCodes.ERROR_SERVICE_NOT_ACTIVE == status)
						Availability = WlanApiAvailability.ZeroConfigNotRunning;
					else
						if (SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY  == status ||
						SystemErrorCodes.ERROR_REMOTE_SESSION_LIMIT_EXCEEDED == status)
						Availability = WlanApiAvailability.TemporarilyNotAvailable;
				}
			}
			catch (DllNotFoundException )
			{
				// The DLL or function behind WlanApiInterop could not be loaded, so the API is
				// reported as absent rather than temporarily unavailable.
				Availability = WlanApiAvailability.NotAvailable;
			}
			catch (EntryPointNotFoundException )
			{
				// A DLL that loads but lacks the open function is treated the same as a missing
				// DLL.
				Availability = WlanApiAvailability.NotAvailable;
			}
			catch (OutOfMemoryException )
			{
				// Running out of memory during the probe is reported as a temporary condition,
				// matching ERROR_NOT_ENOUGH_MEMORY from the native call.
				Availability = WlanApiAvailability.TemporarilyNotAvailable;
			}

			// Target of the early XP checks, which jump here so they bypass the open test
			// entirely.
			end:
			return Availability;
		}

		#endregion

		#region Open/Close API

		/// <summary>
		/// WlanOpenHandle
		/// </summary>
		/// <returns></returns>
		public SystemErrorCodes WlanOpen()
		{
			// Stores the negotiated version and the client handle in fields; on success the
			// instance's WLAN wrappers use this handle. Opening again writes over m_hClientHandle,
			// and only the handle stored last is closed by WlanClose. Load failures and memory
			// shortage come back as status codes instead of exceptions.
			try 
			{
				return WlanApiInterop.WlanOpenHandle(WlanClientVersionFlags.XP, IntPtr.Zero, out m_negVersion, out m_hClientHandle);
			}
			catch (DllNotFoundException )
			{
				return SystemErrorCodes.ERROR_DLL_NOT_FOUND;
			}
			catch (EntryPointNotFoundException )
			{
				return SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
			}
			catch (OutOfMemoryException )
			{
				return SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
			}
		}
		/// <summary>
		/// WlanOpenHandle
		/// </summary>
		/// <returns></returns>
		public SystemErrorCodes WlanOpen(WlanClientVersionFlags ver)
		{
			// Same as WlanOpen() but lets the caller choose the client version to request;
			// m_negVersion receives the version actually agreed with the service.
			try 
			{
				return WlanApiInterop.WlanOpenHandle(ver, IntPtr.Zero, out m_negVersion, out m_hClientHandle);	
			}
			catch (DllNotFoundException )
			{
				return SystemErrorCodes.ERROR_DLL_NOT_FOUND;
			}
			catch (EntryPointNotFoundException )
			{
				return SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
			}
			catch (OutOfMemoryException )
			{
				return SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
			}
		}
		/// <summary>
		/// WlanCloseHandle
		/// </summary>
		/// <returns></returns>
		public SystemErrorCodes WlanClose()
		{
			// Stays SUCCESS only if both unregistering and closing succeed; a helper that was
			// never opened, or is already closed, returns ERROR_INVALID_HANDLE without any native
			// call.
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
			try 
			{
				if (IntPtr.Zero != m_hClientHandle)
				{
					// Notifications must be unregistered while the handle is still valid. If
					// unregistration fails, the handle is still closed and that error is returned.
					status = RemoveAllConnectionNotifications();
					SystemErrorCodes closeStatus = WlanApiInterop.WlanCloseHandle(m_hClientHandle, IntPtr.Zero);
					// The close status is used only when unregistering succeeded, so the first
					// error in call order is the one reported to the caller.
					if (status == SystemErrorCodes.SUCCESS)
						status = closeStatus;
				}
                else status = SystemErrorCodes.ERROR_INVALID_HANDLE;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }

			// Cleared on every path, including errors and the exceptions caught above, so
			// IsWlanOpen is false afterwards and a second WlanClose returns ERROR_INVALID_HANDLE.
			m_hClientHandle = IntPtr.Zero;
			return status;
		}
		/// <summary>
		/// Empties both subscriber lists and unregisters the native callback for each list that had
		/// subscribers. Lists are cleared before unregistering, so subscribers are dropped even
		/// when the native call fails. When both lists had subscribers the XP result overwrites the
		/// Vista one; with no subscribers at all it returns SUCCESS without a native call.
		/// </summary>
		private SystemErrorCodes RemoveAllConnectionNotifications()
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
			// Each list is handled under its own lock, and the two locks are taken one after the
			// other, never held together.
			lock (connNotifyLockVistaEx)
			{
				if (WlanConnectionNotificationVistaExEventDelegates.Count > 0)
				{
					WlanConnectionNotificationVistaExEventDelegates.Clear();
					status = UnregisterWlanCallbackVistaEx();
				}
			}
			lock (connNotifyLock)
			{
				if (WlanConnectionNotificationEventDelegates.Count > 0)
				{
					WlanConnectionNotificationEventDelegates.Clear();
					status = UnregisterWlanCallback();
				}
			}
			return status;
		}

		#endregion

		#region Radio Notification

		/// <summary>
		/// Creates a fresh delegate bound to OnWlanNotification, keeps it in
		/// m_wlanNotificationCallback and registers it for ACM notifications only. The XP event's
		/// add accessor calls it when the first handler subscribes.
		/// </summary>
		private SystemErrorCodes RegisterWlanCallback()
		{
			// The delegate is stored before the native call so it is already referenced when the
			// registration starts using it.
			m_wlanNotificationCallback = new WlanNotificationCallback(OnWlanNotification);

            try
            {
                WlanNotificationSourceFlags prevSource;
                // prevSource receives the source flags that were registered before this call;
                // nothing here reads it.
                return WlanApiInterop.WlanRegisterNotification(m_hClientHandle,
                                                               WlanNotificationSourceFlags.ACM,
                                                               false,
                                                               m_wlanNotificationCallback,
                                                               System.IntPtr.Zero,
                                                               System.IntPtr.Zero,
                                                               out prevSource);
            }
            catch (System.DllNotFoundException)
            {
                return SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (System.EntryPointNotFoundException)
            {
                return SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (System.OutOfMemoryException)
            {
                return SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
		}
		/// <summary>
		/// Called when the XP subscriber list becomes empty and by
		/// RemoveAllConnectionNotifications. The stored delegate is released only when the native
		/// call succeeds, so a failed attempt keeps it referenced while the old registration may
		/// still deliver callbacks.
		/// </summary>
		private SystemErrorCodes UnregisterWlanCallback()
		{
			WlanNotificationSourceFlags prevSource;
			SystemErrorCodes status;

            try
            {
                // registering with source "none" means unregistering
                status = WlanApiInterop.WlanRegisterNotification(m_hClientHandle,
                                                             WlanNotificationSourceFlags.None,
                                                             false,
                                                             null,
                                                             System.IntPtr.Zero,
                                                             System.IntPtr.Zero,
                                                             out prevSource);
                if (status == SystemErrorCodes.SUCCESS)
                {
                    m_wlanNotificationCallback = null;
                }
            }
            catch (System.DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (System.EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (System.OutOfMemoryException)
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
			return status;
		}

		#endregion

		#region Scan

		//   This function requests a network scan to be performed on the interface that is represented by the specified GUID. 
		//   WlanScan is an asynchronous operation that might not complete until after the function returns. 
		//   This function does not return a list of updated networks. To get the list of updated networks, 
		//   register for scan completion/scan error notifications and call WlanGetAvailableNetworkList upon completion.

		/// <summary>
		/// This function requests a network scan to be performed on the adapter that is represented by the specified GUID. 
		/// WlanScan is an asynchronous operation that might not complete until after the function returns. 
		/// This function does not return a list of updated networks. To get the list of updated networks, 
		/// register for scan completion/scan error notifications and call <see cref="WlanGetAvailableNetworkList"/> upon completion.
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanScan(Guid guid)
		{
            try
            {
                // Passes IntPtr.Zero for the SSID and the two trailing pointers, so the scan
                // request is not limited to one network.
                return WlanApiInterop.WlanScan(m_hClientHandle, guid, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero);
            }
            catch (System.DllNotFoundException)
            {
                return SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (System.EntryPointNotFoundException)
            {
                return SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (System.OutOfMemoryException)
            {
                return SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
		}

		/// <summary>
		/// This function requests a network scan to be performed on the adapter that is represented by the specified GUID. 
        /// The scan is done targeted at the specified SSID.
		/// WlanScan is an asynchronous operation that might not complete until after the function returns. 
		/// This function does not return a list of updated networks. To get the list of updated networks, 
		/// register for scan completion/scan error notifications and call <see cref="WlanGetAvailableNetworkList"/> upon completion.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="ssid"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanScan(Guid guid, string ssid)
		{
			// Builds a Dot11Ssid in unmanaged memory because the native call takes a pointer to
			// it; the finally block releases that memory after success, after a caught failure and
			// after any exception that escapes the catch blocks.
			SystemErrorCodes status;
			IntPtr pDot11Ssid = IntPtr.Zero;

			try
			{
				// Exceptions of types other than the three caught below propagate to the caller,
				// after the finally block has released any buffer already allocated.
				Dot11Ssid dot11ssid = new Dot11Ssid(ssid);
				pDot11Ssid = Marshal.AllocHGlobal(Marshal.SizeOf(dot11ssid));
				// fDeleteOld is false because the freshly allocated block holds no earlier
				// structure whose fields would need releasing.
				Marshal.StructureToPtr(dot11ssid, pDot11Ssid, false);
                
                // The SSID pointer stays valid until the finally block runs, which is after the
                // native call has returned.
                status = WlanApiInterop.WlanScan(m_hClientHandle, guid, pDot11Ssid, System.IntPtr.Zero, System.IntPtr.Zero);
                goto end;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
			finally 
			{
				if (IntPtr.Zero != pDot11Ssid)
				{
					// DestroyStructure frees any memory the marshaller allocated for the
					// structure's fields before the block itself is freed with FreeHGlobal.
					Marshal.DestroyStructure(pDot11Ssid, typeof(Dot11Ssid));
					Marshal.FreeHGlobal(pDot11Ssid);
				}				
			}

            // Every path jumps here only after finally has run, so the status is returned once the
            // buffer is released.
            end:
            return status;
		}

		#endregion

		#region Interfaces

		/// <summary>
		/// This function enumerates all of the wireless LAN interfaces currently enabled on the local computer.
		/// </summary>
		/// <param name="interfaces"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanEnumInterfaces(out WlanInterfaceInfo[] interfaces)
		{
			// interfaces stays null unless the native call succeeds; on success the caller
			// receives managed copies, because the native list is freed in finally before
			// returning.
			interfaces = null;
			IntPtr ppInterfaceList = IntPtr.Zero;

			SystemErrorCodes status;

            try
            {
                // On success ppInterfaceList points to a WlanListHeader followed directly by
                // dwNumberOfItems WlanInterfaceInfo records packed back to back.
                status = WlanApiInterop.WlanEnumInterfaces(m_hClientHandle, IntPtr.Zero, out ppInterfaceList);
                if (SystemErrorCodes.SUCCESS == status)
                {
                    WlanListHeader ifListHeader = (WlanListHeader)Marshal.PtrToStructure(ppInterfaceList, typeof(WlanListHeader));
                    // Address arithmetic runs on Int64 so it works with both 32- and 64-bit
                    // pointers. Example: with a header of H bytes and records of S bytes, record i
                    // is read at base + H + i * S.
                    long indexPtr = ppInterfaceList.ToInt64() + Marshal.SizeOf(ifListHeader);
                    // An adapter-free system gives dwNumberOfItems 0 and therefore an empty array,
                    // not null.
                    interfaces = new WlanInterfaceInfo[ifListHeader.dwNumberOfItems];
                    for (int i = 0; i < ifListHeader.dwNumberOfItems; ++i)
                    {
                        WlanInterfaceInfo ifInfo = (WlanInterfaceInfo)Marshal.PtrToStructure(new IntPtr(indexPtr), typeof(WlanInterfaceInfo));
                        indexPtr += Marshal.SizeOf(ifInfo);
                        interfaces[i] = ifInfo;
                    }
                }
                goto end;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                // Any other managed exception, for example from marshalling a record, is turned
                // into the value Win32Error.GetLastError reports at that moment.
                status = Win32Error.GetLastError();
                goto end;
            }
			finally 
			{
				// The native list is freed whether or not copying finished; only the managed
				// copies outlive this method.
				if (IntPtr.Zero != ppInterfaceList)
					WlanApiInterop.WlanFreeMemory(ppInterfaceList);
			}

            end:
            return status;
		}

		#endregion

		#region Available networks

		/// <summary>
		/// Retrieves the list of available networks on a wireless LAN interface. 
		/// </summary>
		/// <param name="guid">GUID of the NIC</param>
		/// <param name="networks">networks available</param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetAvailableNetworkList(Guid guid, out WlanAvailableNetwork[] networks)
		{		
			// Same header-plus-records walk as WlanEnumInterfaces, applied to WlanAvailableNetwork
			// records for one adapter; networks stays null when the call fails.
			SystemErrorCodes status;
			networks = null;
			IntPtr ppAvailableNetworkList = IntPtr.Zero;

            try
            {
			    // Requests all ad hoc profiles and all manual hidden-network profiles in addition
			    // to the default list, combined as one flag value.
			    WlanGetAvailableNetworkFlags flags = WlanGetAvailableNetworkFlags.IncludeAllAdhocProfiles 
				    | WlanGetAvailableNetworkFlags.IncludeAllManualHiddenProfiles;

                status = WlanApiInterop.WlanGetAvailableNetworkList(m_hClientHandle, guid, flags, IntPtr.Zero, out ppAvailableNetworkList);
                if (SystemErrorCodes.SUCCESS == status)
                {
                    WlanListHeader anListHeader = (WlanListHeader)Marshal.PtrToStructure(ppAvailableNetworkList, typeof(WlanListHeader));
                    long indexPtr = ppAvailableNetworkList.ToInt64() + Marshal.SizeOf(anListHeader);
                    networks = new WlanAvailableNetwork[anListHeader.dwNumberOfItems];
                    for (int i = 0; i < anListHeader.dwNumberOfItems; ++i)
                    {
                        WlanAvailableNetwork an = (WlanAvailableNetwork)Marshal.PtrToStructure(new IntPtr(indexPtr), typeof(WlanAvailableNetwork));
                        // The step uses the type's size, which equals SizeOf(an) for this
                        // structure, so each iteration lands on the next record.
                        indexPtr += Marshal.SizeOf(typeof(WlanAvailableNetwork));
                        networks[i] = an;
                    }
                }
                goto end;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
			finally 
			{
				// The native buffer is released on every path, including after a marshalling
				// exception turned into a status above.
				if (IntPtr.Zero != ppAvailableNetworkList)
					WlanApiInterop.WlanFreeMemory(ppAvailableNetworkList);
			}

            end:
			return status;
		}

		#endregion
		
		#region Profiles

		/// <summary>
		/// Retrieves a list of profiles with save order information.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="profiles"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetProfileInfoList(Guid guid, out WlanProfileInfo[] profiles)
		{
			// Returns WlanProfileInfo records for one adapter; WlanGetProfileList uses their
			// strProfileName values to fetch each full profile in turn.
			SystemErrorCodes status;
			profiles = null;
			IntPtr ppProfileList = IntPtr.Zero;
            try
            {
				// Uses the same list layout as the other enumerations: a WlanListHeader followed
				// by fixed-size records.
				status = WlanApiInterop.WlanGetProfileList(m_hClientHandle, guid, IntPtr.Zero, out ppProfileList);
                if (SystemErrorCodes.SUCCESS == status)
                {
                    WlanListHeader pListHeader = (WlanListHeader)Marshal.PtrToStructure(ppProfileList, typeof(WlanListHeader));
                    long indexPtr = ppProfileList.ToInt64() + Marshal.SizeOf(pListHeader);
                    profiles = new WlanProfileInfo[pListHeader.dwNumberOfItems];
                    for (int i = 0; i < pListHeader.dwNumberOfItems; ++i)
                    {
                        WlanProfileInfo profileInfo = (WlanProfileInfo)Marshal.PtrToStructure(new IntPtr(indexPtr), typeof(WlanProfileInfo));
                        indexPtr += Marshal.SizeOf(profileInfo);
                        profiles[i] = profileInfo;
                    }
                }
                goto end;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                if (IntPtr.Zero != ppProfileList)
					WlanApiInterop.WlanFreeMemory(ppProfileList);
            }
            end:
			return status;
		}
		/// <summary>
		/// This function retrieves a list of all wireless profiles on the system.
		/// This list does not include temporary profiles that are created to connect to an ad hoc network. 
		/// This list includes all profiles in the save list for the wireless interface. 
		/// It may contain profiles that are not shown in the Wireless Network Properties dialog of a wireless network interface.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="profiles"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetProfileList(Guid guid, out WLanProfile[] profiles)
		{			
			// Works in two stages: list the profile names, then read and parse each profile with
			// WlanGetProfile. A profile that cannot be read or parsed is left out and does not
			// change the returned status, so SUCCESS can come with fewer profiles than the list
			// named. Example: three names where the second fails to parse give a two-element array
			// and SUCCESS.
			profiles = null;

			// Get a list of wireless profiles
			WlanProfileInfo[] profilesInfo = null;
			SystemErrorCodes status = WlanGetProfileInfoList(guid, out profilesInfo);
			// profiles stays null when listing fails; on success it is an array, possibly empty.
			if (SystemErrorCodes.SUCCESS == status)
			{
				WLanProfile entry;

				// Make sure we finish parsing results
				List<WLanProfile> listWithProfiles = new List<WLanProfile>();

				foreach (WlanProfileInfo profileInfo in profilesInfo)  //for each profile...
				{
					SystemErrorCodes profileStatus = WlanGetProfile(guid, profileInfo.strProfileName, out entry);
					if (SystemErrorCodes.SUCCESS == profileStatus)
					{
						listWithProfiles.Add(entry);
					}
				}

				// convert list -> array
				profiles = listWithProfiles.ToArray();
			}
			
			return status;
		}

		/// <summary>
		/// This function retrieves a list of all wireless profiles on the system.
		/// This list does not include temporary profiles that are created to connect to an ad hoc network. 
		/// This list includes all profiles in the save list for the wireless interface. 
		/// It may contain profiles that are not shown in the Wireless Network Properties dialog of a wireless network interface.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="profilesEx"></param>
		/// <param name="bVista"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetProfileListEx(Guid guid, bool bVista, out WLanProfileEx[] profilesEx)
		{
			// Builds WLanProfileEx entries for each readable profile and annotates them with
			// hotspot data and the best matching BSS entry, taken from the native BSS list when
			// bVista is true and from an NDIS query otherwise. profilesEx stays null if listing
			// profiles or getting BSS entries fails, except that the NDIS path also accepts
			// ERROR_GEN_FAILURE, fills profilesEx from the cached entries and returns that status.
			profilesEx = null;

			WLanProfile[] profiles = null;
			SystemErrorCodes status = WlanGetProfileList(guid, out profiles);
			if (SystemErrorCodes.SUCCESS == status)
			{
                if (bVista)
                {
                    WlanBssidEntry[] bssidList = null;
                    status = WlanGetNetworkBssList(guid, out bssidList);
                    if (SystemErrorCodes.SUCCESS == status)
                    {
                        profilesEx = new WLanProfileEx[profiles.Length];

                        // ProfilePosition is the index in the returned array, so a profile dropped
                        // by WlanGetProfileList shifts the positions of all profiles after it.
                        for (uint i = 0; i < profiles.Length; ++i)
                        {
                            profilesEx[i] = new WLanProfileEx(profiles[i]);
                            // IsHotspotSsid writes HotspotAuth and HotspotCountryList straight
                            // into the array element through its out arguments.
                            profilesEx[i].IsHotspot = WlanHotspotSsids.IsHotspotSsid(profilesEx[i].SSID, 
                                                                                     out profilesEx[i].HotspotAuth,
                                                                                     out profilesEx[i].HotspotCountryList);
                            profilesEx[i].ProfilePosition = i;

                            WlanBssidEntry bssidEntry = null;
                            // Picks the best BSS for this profile: a full Match beats any partial
                            // match, and within each group the strongest RSSI wins; SsidMismatch
                            // means no entry with this SSID was chosen and bssidEntry is null.
                            WlanMatchType matchType = WlanFindBssidEntryForProfile(bssidList, profiles[i], out bssidEntry);
                            if (WlanMatchType.SsidMismatch != matchType)
                            {
                                profilesEx[i].Rssi = bssidEntry.Entry.lRssi;
                                // An entry counts as available only when its RSSI is above -95:
                                // -94 is available, -95 is not. The rule is applied to partial
                                // matches such as EncryptMismatch as well.
                                profilesEx[i].IsAvailable = profilesEx[i].Rssi > -95;
                                profilesEx[i].MatchingBssid = matchType;
                            }
                            else
                            {
                                // When no BSS carries the SSID, a non-broadcast profile that is
                                // not a hotspot is marked available and MatchingBssid keeps the
                                // value the WLanProfileEx constructor gave it; any other unmatched
                                // profile is marked SsidMismatch and keeps IsAvailable unchanged.
                                if(profilesEx[i].NonBroadcast && !profilesEx[i].IsHotspot)
                                {
                                    // we don't know whether it's available
                                    profilesEx[i].IsAvailable = true;
                                }
                                else profilesEx[i].MatchingBssid = WlanMatchType.SsidMismatch;
                            }
                        }
                    }
                }
                else
                {
                    NdisBssidEntry[] bssidList = null;
                    status = NdisQueryBssidList(guid, out bssidList);
                    // ERROR_GEN_FAILURE is accepted because NdisQueryBssidList returns it together
                    // with a list built from the cache; the status is still passed back to the
                    // caller unchanged.
                    if (SystemErrorCodes.SUCCESS == status || SystemErrorCodes.ERROR_GEN_FAILURE == status)
                    {
                        profilesEx = new WLanProfileEx[profiles.Length];

                        for (uint i = 0; i < profiles.Length; ++i)
                        {
                            profilesEx[i] = new WLanProfileEx(profiles[i]);
                            profilesEx[i].IsHotspot = WlanHotspotSsids.IsHotspotSsid(profilesEx[i].SSID, 
                                                                                    out profilesEx[i].HotspotAuth,
                                                                                    out profilesEx[i].HotspotCountryList);
                            profilesEx[i].ProfilePosition = i;

                            NdisBssidEntry bssidEntry = null;
                            WlanMatchType matchType = NdisFindBssidEntryForProfile(bssidList, profiles[i], out bssidEntry);
                            if (WlanMatchType.SsidMismatch != matchType)
                            {
                                // NDIS entries carry the signal in Header.Rssi rather than
                                // Entry.lRssi; the -95 rule is the same as on the Vista path.
                                profilesEx[i].Rssi = bssidEntry.Header.Rssi;
                                profilesEx[i].IsAvailable = profilesEx[i].Rssi > -95;
                                profilesEx[i].MatchingBssid = matchType;
                            }
                            else
                            {
                                // Unlike the Vista path, every non-hotspot profile without a
                                // matching SSID is treated as available here, whether or not it is
                                // non-broadcast.
                                if (!profilesEx[i].IsHotspot)
                                {
                                    // we don't know whether it's available
                                    profilesEx[i].IsAvailable = true;
                                }
                                else profilesEx[i].MatchingBssid = WlanMatchType.SsidMismatch;
                            }
                        }
                    }
                }
			}
			return status;
		}

		/// <summary>
		/// Converts a native BSS list into WlanBssidEntry objects keyed by MAC, optionally keeping
		/// only one SSID, then merges them into the per-adapter cache and returns the merged set as
		/// an array. Every entry made in one call gets the same dtLastSeen. The caller owns
		/// ppWlanBssList and frees it after this returns.
		/// </summary>
		private void CreateBssidList(Guid guid, System.IntPtr ppWlanBssList, out WlanBssidEntry[] bssidList, string ssid)
		{
			DateTime dtNow = DateTime.Now;
			WlanBssListHeader wlanBssListHdr = (WlanBssListHeader)Marshal.PtrToStructure(ppWlanBssList, typeof(WlanBssListHeader));
            // Records of SizeOf(WlanBssEntry) bytes follow the header back to back; indexPtr must
            // advance by that size on every iteration, including skipped ones, or later records
            // would be read from the wrong offset.
            long indexPtr = ppWlanBssList.ToInt64() + Marshal.SizeOf(typeof(WlanBssListHeader));

			Dictionary<MACAddress, WlanBssidEntry> dict = new Dictionary<MACAddress, WlanBssidEntry>();

            for (int i = 0; i < wlanBssListHdr.dwNumberOfItems; i++)
            {
                WlanBssEntry wlanBssEntry = (WlanBssEntry)Marshal.PtrToStructure(new IntPtr(indexPtr), typeof(WlanBssEntry));

				// A null ssid keeps every entry; otherwise the test is an exact, case-sensitive
				// match against the SSID text.
				if ((ssid != null && !(wlanBssEntry.dot11Ssid.ToString().Equals(ssid))))
				{
					indexPtr += Marshal.SizeOf(typeof(WlanBssEntry));
					continue;
				}

				WlanBssidEntry profileEntry = new WlanBssidEntry();
				profileEntry.Entry = wlanBssEntry;
                profileEntry.dtLastSeen = dtNow;

                WL802Dot11WpaEncryption wpaType;
                WLWpsInfoData wpsEnabled;
                WlanBssidChannelData chanData;
                // The decoder receives the record's address in native memory, so this step has to
                // run before the caller frees the list.
                WlanIEDecoder.GetIEsFromBssEntry(indexPtr, out wpaType, out wpsEnabled, out chanData);

                // The encryption type combines the decoded WPA data with the privacy bit of the
                // entry.
                profileEntry.encryptType = WlanAuthNCipherDataConverter.GetEncryptionType(wpaType, wlanBssEntry.Privacy());
                profileEntry.wpsData = wpsEnabled;
                profileEntry.ChannelData = chanData;

				MACAddress mac = new MACAddress(profileEntry.Entry.dot11Bssid);
                // Indexer assignment means a MAC seen twice keeps the later record instead of
                // throwing, unlike dict.Add on the NDIS path.
                dict[mac] = profileEntry;
				indexPtr += Marshal.SizeOf(typeof(WlanBssEntry));
			}

			if (m_bssidCache == null) m_bssidCache = new WlanBssidCache();
			// The merge receives the dictionary by ref and the array below is built from it
			// afterwards, so the caller gets the dictionary as it stands after the merge.
			m_bssidCache.WlanMergeWithBssidCache(guid, ref dict);

			bssidList = new WlanBssidEntry[dict.Count];
			dict.Values.CopyTo(bssidList, 0);
		}

		/// <summary>
		/// Retrieves list of basic service set (BSS) entries of the wireless network or networks that are associated with the specified SSID. 
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="bssidList"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetNetworkBssList(Guid guid, out WlanBssidEntry[] bssidList)
		{
			// A null SSID turns off the filter in CreateBssidList, so every BSS entry of the
			// adapter is returned.
			return WlanGetNetworkBssList(guid, out bssidList, (string)null);
		}

		/// <summary>
		/// Retrieves a basic service set (BSS) entry of the wireless network or networks that are associated with the specified SSID. 
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="bssid"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetNetworkBss(Guid guid, out WlanBssidEntry bssid, string forSsid)
		{
			// Succeeds only when exactly one BSS entry carries forSsid: none gives
			// ERROR_NOT_FOUND, and more than one, for example the same SSID heard from two access
			// points, gives ERROR_INVALID_FUNCTION with bssid left null. The count is taken after
			// the cache merge.
			bssid = null;
			SystemErrorCodes status = SystemErrorCodes.ERROR_INVALID_FUNCTION;
			WlanBssidEntry[] bssidList = null;

			status = WlanGetNetworkBssList(guid, out bssidList, forSsid);
			if(SystemErrorCodes.SUCCESS != status)
				return status;
			if (0 == bssidList.Length) 
				return SystemErrorCodes.ERROR_NOT_FOUND;
			if (1 != bssidList.Length)
				return SystemErrorCodes.ERROR_INVALID_FUNCTION;

			bssid = bssidList[0];
			return status;
		}

		/// <summary>
		/// Retrieves list of basic service set (BSS) entries of the wireless network or networks that are associated with the specified SSID. 
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="bssidList"></param>
		/// <param name="ssid"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetNetworkBssList(Guid guid, out WlanBssidEntry[] bssidList, string ssid)
		{
			// bssidList remains null unless the native call succeeds.
			bssidList = null;
			IntPtr ppWlanBssList = IntPtr.Zero;
			DateTime dtNow = DateTime.Now;

			SystemErrorCodes status;
            try
            {
                // No SSID pointer and BssType Any are passed, so the native list covers the
                // adapter's BSS entries without an SSID filter; filtering by SSID happens
                // afterwards in CreateBssidList.
                status = WlanApiInterop.WlanGetNetworkBssList(m_hClientHandle, guid, IntPtr.Zero,
                                                              Dot11BssType.Any, false,
                                                              IntPtr.Zero,
                                                              out ppWlanBssList);
                if (SystemErrorCodes.SUCCESS == status)
                {
                    // Conversion runs inside the try so the native list is still allocated while
                    // it is read and is freed by the finally block afterwards.
                    CreateBssidList(guid, ppWlanBssList, out bssidList, ssid);
                }
                goto end;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (AccessViolationException )
            {
                // A bad read while walking the native list is reported as ERROR_INVALID_DATA
                // rather than as a Win32 error.
                status = SystemErrorCodes.ERROR_INVALID_DATA;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                // Freed after CreateBssidList has copied every record it keeps, on success and on
                // every caught failure alike.
                if (IntPtr.Zero != ppWlanBssList)
                    WlanApiInterop.WlanFreeMemory(ppWlanBssList);
            }

            end:
			return status;
		}

		/// <summary>
		/// Retrieves list of basic service set (BSS) entries of the wireless network or networks that are associated with the specified SSID. 
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="bssidListEx"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetNetworkBssListEx(Guid guid, out WlanBssidEntryEx[] bssidListEx)
		{
			// Pairs each BSS entry with the profile that suits it best and marks hotspot SSIDs.
			// Both the BSS list and the profile list must load; otherwise bssidListEx stays null
			// and the first failing status is returned.
			bssidListEx = null;
			WlanBssidEntry[] bssidList = null;
			SystemErrorCodes status = WlanGetNetworkBssList(guid, out bssidList);
			if (SystemErrorCodes.SUCCESS == status)
			{
				WLanProfile[] profiles = null;
				status = WlanGetProfileList(guid, out profiles);
				if (SystemErrorCodes.SUCCESS == status)
				{
					// On SUCCESS the BSS list is always an array, so the null guard only protects
					// against an empty result in the count.
					int bssidCount = (null != bssidList) ? bssidList.Length : 0;
					bssidListEx = new WlanBssidEntryEx[bssidCount];
					for (int i = 0; i < bssidCount; ++i)
					{
						bssidListEx[i] = new WlanBssidEntryEx(bssidList[i]);

						WLanProfile profileEntry = null;
						// Finds the first profile with a full match or, failing that, the last
						// profile whose SSID matched; profileEntry is null only for SsidMismatch.
						WlanMatchType matchType = WlanFindProfileForBssid(profiles, bssidList[i], out profileEntry);
						if (WlanMatchType.SsidMismatch != matchType)
						{
							bssidListEx[i].profileName = profileEntry.Name;
							bssidListEx[i].MatchingProfile = matchType;
						}
						else
						{
							bssidListEx[i].profileName = string.Empty;
							// A BSS with an empty SSID keeps the MatchingProfile value from the
							// WlanBssidEntryEx constructor instead of SsidMismatch, which sets it
							// apart from a named network that has no profile.
							if (!string.IsNullOrEmpty(bssidListEx[i].Entry.dot11Ssid.ToString()))
							{
								bssidListEx[i].MatchingProfile = WlanMatchType.SsidMismatch;
							}
						}

						bssidListEx[i].IsHotspot = WlanHotspotSsids.IsHotspotSsid(bssidListEx[i].Entry.dot11Ssid.ToString(), out bssidListEx[i].HotspotAuth, out bssidListEx[i].HotspotCountryList);
					}
				}
			}
			return status;
		}

		/// <summary>
		/// Retrieves all user profile properties of a wireless LAN interface.
		/// If the profile is user specific - is valid only if the currently logged on user is the one who created it.
        /// We don't know text encoding at this level, so we perform conversion from text to binary data in higher-level classes.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="strProfileName"></param>
		/// <param name="wlanProfile"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanGetProfile(Guid guid, string strProfileName, out WLanProfile wlanProfile)
		{
			// Fetches the profile XML for one name and parses it into wlanProfile. wlanProfile is
			// never null on return, even on failure, so callers must check the status rather than
			// the object. XML the converter rejects yields ERROR_INVALID_DATA.
			IntPtr pstrProfileXml = IntPtr.Zero;
			WlanProfileFlags userProfileFlags = WlanProfileFlags.AllUser;
			WlanAccessFlags userAccessFlags = WlanAccessFlags.None;
			string strProfileXml = string.Empty;

			wlanProfile = new WLanProfile();

			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
            try
            {

                status = WlanApiInterop.WlanGetProfile(m_hClientHandle,
                                                       guid,
                                                       strProfileName,
                                                       IntPtr.Zero,
                                                       out pstrProfileXml,
                                                       out userProfileFlags,
                                                       out userAccessFlags);

                if (SystemErrorCodes.SUCCESS == status)
                {
                    // The native string is UTF-16 and is copied into a managed string before the
                    // finally block frees the native buffer.
                    strProfileXml = Marshal.PtrToStringUni(pstrProfileXml);
                    // Flags are copied before parsing, so they are set on wlanProfile even when
                    // XMLToProfile then fails.
                    wlanProfile.ProfileFlags = userProfileFlags;
                    wlanProfile.AccessFlags = userAccessFlags;

                    if (!WlanProfileXMLConverter.XMLToProfile(strProfileXml, ref wlanProfile))
                    {
                        status = SystemErrorCodes.ERROR_INVALID_DATA;
                        goto end;
                    }
                }
                goto end;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                // The XML buffer is freed on every path that received one, including the parse
                // failure that jumps to end.
                if (IntPtr.Zero != pstrProfileXml)
                    WlanApiInterop.WlanFreeMemory(pstrProfileXml);
            }

            end:
			return status;
		}

		/// <summary>
		/// Only User profiles are supported, Platform is vista only.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="wlanProfile"></param>
		/// <param name="overwrite"></param>
		/// <param name="reasonCode"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanSetProfile(Guid guid, WLanProfile wlanProfile, bool overwrite, out WlanReasonCode reasonCode)
		{
			// Serialises wlanProfile to XML and hands it to the native call with the profile's own
			// flags; overwrite tells the service whether an existing profile with the same name
			// may be replaced. reasonCode stays BASE unless the native call sets it.
			reasonCode = WlanReasonCode.BASE;
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
            try
            {
                string strProfileXml;

                // A profile the converter cannot turn into XML stops here with ERROR_INVALID_DATA
                // and no native call.
                if (!WlanProfileXMLConverter.ProfileToXML(wlanProfile, out strProfileXml))
                {
                    status = SystemErrorCodes.ERROR_INVALID_DATA;
                    goto end;
                }

                status = WlanApiInterop.WlanSetProfile(m_hClientHandle,
                                                       guid,
                                                       wlanProfile.ProfileFlags,
                                                       strProfileXml,
                                                       null,
                                                       overwrite,
                                                       IntPtr.Zero,
                                                       out reasonCode);
                goto end;
            }
            catch (DllNotFoundException )
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }

            end:
			return status;
		}

		/// <summary>
		/// Deletes the named profile from the adapter's list through the native call, mapping load
		/// failures, memory shortage and other exceptions to status codes as the other wrappers do.
		/// </summary>
		public SystemErrorCodes WlanDeleteProfile(Guid guid, string strProfileName)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
            try
            {
				status = WlanApiInterop.WlanDeleteProfile(m_hClientHandle, guid, strProfileName, IntPtr.Zero);
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (EntryPointNotFoundException)
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
            }
			return status;
		}

		/// <summary>
		/// This function sets the position of profile in profile save list.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="strProfileName"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanSetProfilePosition(Guid guid, string strProfileName, uint position)
		{
			// Moves a named profile to the given position in the adapter's list; the native call
			// does the reordering and this method only maps exceptions to status codes.
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
            try
            {
				status = WlanApiInterop.WlanSetProfilePosition(m_hClientHandle, guid, strProfileName, position, IntPtr.Zero);
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
            }
			return status;
		}
		#endregion
		
		#region Connect
		/// <summary>
		/// Connects with a stored profile: it first reads the profile to learn its BSS type and
		/// SSID, then connects in Profile mode passing only the name. If reading the profile fails,
		/// that status is returned and no connection is attempted.
		/// </summary>
		public SystemErrorCodes WlanConnect(Guid guid, string strProfileName)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
            try
            {
                WLanProfile profile = null;
                status = WlanGetProfile(guid, strProfileName, out profile);
                if (status == SystemErrorCodes.SUCCESS)
                    status = WlanConnect(guid, WlanConnectionMode.Profile, profile.ConnectionType, strProfileName, profile.SSID, WlanConnectionFlags.None);
            }
            catch (DllNotFoundException )
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
            }
			return status;
		}
		/// <summary>
		/// Connects with a profile that is not stored: it is serialised to XML and passed in place
		/// of a profile name in TemporaryProfile mode. A null profile returns
		/// ERROR_INVALID_PARAMETER and a failed conversion ERROR_BAD_PROFILE, both without a native
		/// call.
		/// </summary>
		public SystemErrorCodes WlanConnect(Guid guid, WLanProfile wlanProfile)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
            try
            {
                if (wlanProfile != null)
                {
                    string strProfileXml = null;
                    if(WlanProfileXMLConverter.ProfileToXML(wlanProfile, out strProfileXml))
					    status = WlanConnect(guid, WlanConnectionMode.TemporaryProfile, wlanProfile.ConnectionType, strProfileXml,
						    wlanProfile.SSID, WlanConnectionFlags.None);
                    else status = SystemErrorCodes.ERROR_BAD_PROFILE;
                }
                else status = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            catch (DllNotFoundException )
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
            }
			return status;
		}
		/// <summary>
		/// Builds WlanConnectionParameters for either mode: profileNameOrXml is a name in Profile
		/// mode and XML text in TemporaryProfile mode. It has no catch blocks, so load failures
		/// reach the public overloads' handlers; the finally block still frees the SSID buffer
		/// first.
		/// </summary>
		private SystemErrorCodes WlanConnect(Guid guid, WlanConnectionMode connectionMode, Dot11BssType bssType, string profileNameOrXml, string ssid, WlanConnectionFlags flags)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
			WlanConnectionParameters connectionParams = new WlanConnectionParameters();
			try 
			{
				connectionParams.wlanConnectionMode = connectionMode;

				// A null SSID leaves pDot11Ssid zero, so no buffer is allocated and the finally
				// block frees nothing.
				if (null != ssid)
				{
					Dot11Ssid dot11ssid = new Dot11Ssid(ssid);
					connectionParams.pDot11Ssid = Marshal.AllocHGlobal(Marshal.SizeOf(dot11ssid));
					Marshal.StructureToPtr(dot11ssid, connectionParams.pDot11Ssid, false);
				}
				else
				{
					connectionParams.pDot11Ssid = IntPtr.Zero;
				}

				connectionParams.dot11BssType = bssType;
				connectionParams.dwFlags = flags;
				// strProfile carries either the name or the full XML; which one it is follows from
				// wlanConnectionMode set above.
				connectionParams.strProfile = profileNameOrXml;

				// connect
				status = WlanConnect(guid, connectionParams);
			}
			finally 
			{
				// pDot11Ssid is nonzero only if AllocHGlobal succeeded, so this releases exactly
				// what was allocated.
				if (IntPtr.Zero != connectionParams.pDot11Ssid)
				{
					Marshal.DestroyStructure(connectionParams.pDot11Ssid, typeof(Dot11Ssid));
					Marshal.FreeHGlobal(connectionParams.pDot11Ssid);
				}				
			}
			return status;
		}

		/// <summary>
		/// The structure is passed by ref, including the SSID pointer, which stays valid until the
		/// caller's finally block runs after this returns.
		/// </summary>
		private SystemErrorCodes WlanConnect(Guid guid, WlanConnectionParameters connectionParams)
		{
			return WlanApiInterop.WlanConnect(m_hClientHandle, guid, ref connectionParams, IntPtr.Zero);
		}
		#endregion

		#region Disconnect
		/// <summary>
		/// This function requests that the wireless LAN interface stop the association process with an access point and return to the disassociated state.
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanDisconnect(Guid guid)
		{
			// Asks the native API to disconnect the adapter; like the other wrappers it converts
			// load failures, memory shortage and other exceptions into status codes.
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;

            try
            {
				status = WlanApiInterop.WlanDisconnect(m_hClientHandle, guid, IntPtr.Zero);
            }
            catch (DllNotFoundException )
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
            }
			return status;
		}
		#endregion

		#region Query Interface
		// 
		// WlanQueryInterface
		//

		/// <summary>
		/// This function queries various information about a wireless LAN interface.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="opcode"></param>
		/// <param name="dataSize"></param>
		/// <param name="ppData"></param>
		/// <param name="pWlanOpcodeValueType"></param>
		/// <returns></returns>
		private SystemErrorCodes WlanQueryInterface(Guid guid, WlanIntfOpcode opcode, out int dataSize, out nint ppData, out WlanOpcodeValueType pWlanOpcodeValueType)
		{
			// Thin wrapper used by the WlanQuery methods. On success ppData points to native
			// memory that the caller must release with WlanFreeMemory, which each caller here does
			// in its finally block. The outs are written through before the native call, so if it
			// throws the caller's finally block sees IntPtr.Zero and frees nothing.
			ppData = IntPtr.Zero;
			dataSize = 0;
			pWlanOpcodeValueType = WlanOpcodeValueType.Invalid;
			return WlanApiInterop.WlanQueryInterface(m_hClientHandle, guid, opcode, IntPtr.Zero, out dataSize, out ppData, out pWlanOpcodeValueType);
		}

		/// <summary>
		/// Queries whether auto configuration is enabled on a specified wireless LAN interface. 
		/// </summary>
		/// <param name="guid">GUID of the NIC</param>
		/// <param name="iEnabled">Indicates whether auto config is enabled.</param>
		/// <returns></returns>
		public SystemErrorCodes WlanQueryAutoconfEnabled(Guid guid, out int iEnabled)
		{
			int dataSize = 0;
            nint ppData = IntPtr.Zero;
			
			// iEnabled stays 0 unless the query succeeds; on success it is the raw 32-bit value
			// read from the returned buffer.
			iEnabled = 0;
			WlanOpcodeValueType pWlanOpcodeValueType;
			SystemErrorCodes status;
            try
            {
                status = WlanQueryInterface(guid, WlanIntfOpcode.AutoconfEnabled, out dataSize, out ppData, out pWlanOpcodeValueType);
                if (status == SystemErrorCodes.SUCCESS)
                {
                    // The value is read before the finally block frees ppData.
                    iEnabled = (int)Marshal.ReadInt32(ppData);
                }
                goto end;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                if (IntPtr.Zero != ppData)
					WlanApiInterop.WlanFreeMemory(ppData);
            }
            end:
            return status;
		}

		/// <summary>
		/// This parameter queries or sets the basic service set (BSS) type that is used for wireless LAN (WLAN) operations.  
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="bssType"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanQueryBssType(Guid guid, out Dot11BssType bssType)
		{
			int dataSize = 0;
            nint ppData = IntPtr.Zero;
			
			// Any is only the fallback when the query fails; on success the 32-bit value is
			// converted through uint to Dot11BssType.
			bssType = Dot11BssType.Any;
			WlanOpcodeValueType pWlanOpcodeValueType;
			SystemErrorCodes status;
            try
            {
                status = WlanQueryInterface(guid, WlanIntfOpcode.BssType, out dataSize, out ppData, out pWlanOpcodeValueType);
                if (status == SystemErrorCodes.SUCCESS)
                {
                    bssType = (Dot11BssType)(uint)Marshal.ReadInt32(ppData);
                }
                goto end;
            }
            catch (DllNotFoundException )
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                if (IntPtr.Zero != ppData)
					WlanApiInterop.WlanFreeMemory(ppData);
            }
            end:
            return status;
		}

		/// <summary>
		/// Queries the current state of a specified wireless LAN (WLAN) interface.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="interfaceState"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanQueryInterfaceState(Guid guid, out WlanInterfaceState interfaceState)
		{
			int dataSize = 0;
            nint ppData = IntPtr.Zero;

			// NotReady is only the value reported when the query fails, not a state read from the
			// adapter.
			interfaceState = WlanInterfaceState.NotReady;
			WlanOpcodeValueType pWlanOpcodeValueType;
			SystemErrorCodes status;
            try
            {
                // Reads the 32-bit value returned for the InterfaceState opcode and casts it to the
                // interface state.
                status = WlanQueryInterface(guid, WlanIntfOpcode.InterfaceState, out dataSize, out ppData, out pWlanOpcodeValueType);
                if (status == SystemErrorCodes.SUCCESS)
                {
                    interfaceState = (WlanInterfaceState)Marshal.ReadInt32(ppData);
                }
                goto end;
            }
            catch (DllNotFoundException )
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                if (IntPtr.Zero != ppData)
					WlanApiInterop.WlanFreeMemory(ppData);
            }

            end:
			return status;
		}

		/// <summary>
		/// Queries the attributes of the current connection on a specified wireless LAN interface.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="connAttributes"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanQueryCurrentConnection(Guid guid, out WlanConnectionAttributes? connAttributes)
		{
			int dataSize = 0;
            nint ppData = IntPtr.Zero;
			
			// connAttributes stays null unless the query succeeds, which lets callers tell missing
			// data apart from a zeroed structure.
			connAttributes = null;
			WlanOpcodeValueType pWlanOpcodeValueType;
			SystemErrorCodes status;
            try
            {
                status = WlanQueryInterface(guid, WlanIntfOpcode.CurrentConnection, out dataSize, out ppData, out pWlanOpcodeValueType);
                if (status == SystemErrorCodes.SUCCESS)
                {
                    // The structure is copied out of native memory here, since ppData is freed in
                    // finally before the method returns.
                    connAttributes = (WlanConnectionAttributes)Marshal.PtrToStructure(ppData, typeof(WlanConnectionAttributes));
                }
                goto end;
            }
            catch (DllNotFoundException )
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                if (IntPtr.Zero != ppData)
					WlanApiInterop.WlanFreeMemory(ppData);
            }

            end:
			return status;
		}

		/// <summary>
		/// Queries the current radio state of the specified physical layer (PHY) on a specified wireless LAN interface.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="phyRadioStates"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanQueryRadioState(Guid guid, out WlanPhyRadioState[] phyRadioStates)
		{
			int dataSize = 0;
            nint ppData = IntPtr.Zero;
			
			phyRadioStates = null;
			WlanOpcodeValueType pWlanOpcodeValueType;
			SystemErrorCodes status;
            try
            {
                status = WlanQueryInterface(guid, WlanIntfOpcode.RadioState, out dataSize, out ppData, out pWlanOpcodeValueType);
                if (status == SystemErrorCodes.SUCCESS)
                {
                    // Buffer layout: a 32-bit count followed by that many WlanPhyRadioState
                    // records. Example: a count of 2 puts the records at base + 4 and base + 4 +
                    // SizeOf(WlanPhyRadioState).
                    int numberOfPhys = Marshal.ReadInt32(ppData);
                    phyRadioStates = new WlanPhyRadioState[numberOfPhys];
                    long indexPtr = ppData.ToInt64() + Marshal.SizeOf(numberOfPhys);
                    for (int i = 0; i < numberOfPhys; i++)
                    {
                        WlanPhyRadioState phyRadioState = (WlanPhyRadioState)Marshal.PtrToStructure(new IntPtr(indexPtr), typeof(WlanPhyRadioState));
                        indexPtr += Marshal.SizeOf(phyRadioState);
                        phyRadioStates[i] = phyRadioState;
                    }
                }
                goto end;
            }
            catch (DllNotFoundException )
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                // Released after all records are copied, and on every caught failure as well.
                if (IntPtr.Zero != ppData)
					WlanApiInterop.WlanFreeMemory(ppData);
            }

            end:
            return status;
		}
		#endregion

		#region Interface notification
		/// <summary>
		/// Copies the connection payload out of a notification, or returns null when dwDataSize is
		/// smaller than the managed structure. When wlanReasonCode is 0 the profile XML is also
		/// read as a UTF-16 string starting at the strProfileXml field's offset inside the native
		/// payload; otherwise strProfileXml keeps what the structure copy gave it.
		/// </summary>
		private WlanConnectionNotificationData? GetWlanConnectionNotificationData(ref WlanNotificationData notifyData)
		{
			// The size check keeps PtrToStructure from reading past the end of a shorter native
			// payload.
			int valueSize = Marshal.SizeOf(typeof(WlanConnectionNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				WlanConnectionNotificationData connNotifyData = (WlanConnectionNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanConnectionNotificationData));

				if (connNotifyData.wlanReasonCode == 0)
				{
					// Example: if strProfileXml sits at offset N within the structure, the text is
					// read from pData + N up to the first null character.
					IntPtr profileXmlPtr = new IntPtr(notifyData.pData.ToInt64() +
						(long)Marshal.OffsetOf(typeof(WlanConnectionNotificationData), "strProfileXml"));
					connNotifyData.strProfileXml = Marshal.PtrToStringUni(profileXmlPtr);
				}
				return connNotifyData;
			}
			return null;
		}

		/// <summary>
		/// Returns the MSM payload copied from native memory, or null when dwDataSize is smaller
		/// than the structure; callers then raise the event without a payload.
		/// </summary>
		private WlanMsmNotificationData? GetWlanMsmNotificationData(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanMsmNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanMsmNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanMsmNotificationData));
			}
			return null;
		}

		/// <summary>
		/// Same size-checked copy for the radio state carried by a radio change notification.
		/// </summary>
		private WlanPhyRadioState? GetWlanPhyRadioState(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanPhyRadioState));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanPhyRadioState)Marshal.PtrToStructure(notifyData.pData, typeof(WlanPhyRadioState));
			}
			return null;
		}

		/// <summary>
		/// This function converts a WLAN reason code to a string. 
		/// </summary>
		/// <param name="wlanReason"></param>
		/// <param name="Text"></param>
		/// <returns></returns>
		public SystemErrorCodes WlanReasonCodeToString(WlanReasonCode wlanReason, out string Text)
		{
			// Converts a reason code to text through a buffer allocated by the WLAN API itself and
			// released in finally. Text stays empty only if an exception occurs before the string
			// is read.
			IntPtr pString = IntPtr.Zero;
			Text = string.Empty;
			SystemErrorCodes status;
            try
            {
				// A buffer of 1024 wide characters is allocated and that character count is passed
				// to the native call. Longer texts come back truncated by the native function.
				pString = WlanApiInterop.WlanAllocateMemory(1024 * sizeof(char));
				status = WlanApiInterop.WlanReasonCodeToString(wlanReason, 1024, pString, IntPtr.Zero);
                // The managed copy is taken before the finally block releases the native buffer.
                Text = Marshal.PtrToStringUni(pString);
                goto end;
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                goto end;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                goto end;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                goto end;
            }
            catch (Exception )
            {
                status = Win32Error.GetLastError();
                goto end;
            }
            finally
            {
                if (IntPtr.Zero != pString)
					WlanApiInterop.WlanFreeMemory(pString);
            }
            end:
			return status;
		}
		// vista

		private WlanMsmSignalQualityNotificationData? GetWlanMsmSignalQualityNotificationData(ref WlanNotificationData notifyData)
		{
			// Vista payload extractors: each copies one notification structure when dwDataSize is
			// at least its size and returns null otherwise, so OnWlanNotificationVistaEx can fall
			// back to event arguments without a payload.
			int valueSize = Marshal.SizeOf(typeof(WlanMsmSignalQualityNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanMsmSignalQualityNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanMsmSignalQualityNotificationData));
			}
			return null;
		}

		/// <summary>
		/// Payload for an adapter operation mode change, with the same size check.
		/// </summary>
		private WlanMsmAdapterOperationModeNotificationData? GetWlanMsmAdapterOperationModeNotificationData(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanMsmAdapterOperationModeNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanMsmAdapterOperationModeNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanMsmAdapterOperationModeNotificationData));
			}
			return null;
		}

		/// <summary>
		/// Payload for an ACM BSS type change, with the same size check.
		/// </summary>
		private WlanAcmBssTypeNotificationData? GetWlanAcmBssTypeNotificationData(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanAcmBssTypeNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanAcmBssTypeNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanAcmBssTypeNotificationData));
			}
			return null;
		}

		/// <summary>
		/// Payload for an ACM power setting change, with the same size check.
		/// </summary>
		private WlanAcmPowerSettingNotificationData? GetWlanAcmPowerSettingNotificationData(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanAcmPowerSettingNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanAcmPowerSettingNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanAcmPowerSettingNotificationData));
			}
			return null;
		}
		
		/// <summary>
		/// Payload for an ACM scan failure, with the same size check.
		/// </summary>
		private WlanAcmScanFailNotificationData? GetWlanAcmScanFailNotificationData(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanAcmScanFailNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanAcmScanFailNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanAcmScanFailNotificationData));
			}
			return null;
		}
		
		/// <summary>
		/// Payload for an ACM profile name change, with the same size check.
		/// </summary>
		private WlanAcmProfileNameNotificationData? GetWlanAcmProfileNameNotificationData(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanAcmProfileNameNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanAcmProfileNameNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanAcmProfileNameNotificationData));
			}
			return null;
		}
		
		/// <summary>
		/// Payload for an ad hoc network state change, with the same size check.
		/// </summary>
		private WlanAcmAdhocNetworkStateNotificationData? GetWlanAcmAdhocNetworkStateNotificationData(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanAcmAdhocNetworkStateNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanAcmAdhocNetworkStateNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanAcmAdhocNetworkStateNotificationData));
			}
			return null;
		}

		/// <summary>
		/// Payload for a screen power change, with the same size check.
		/// </summary>
		private WlanAcmScreenPowerNotificationData? GetWlanAcmScreenPowerNotificationData(ref WlanNotificationData notifyData)
		{
			int valueSize = Marshal.SizeOf(typeof(WlanAcmScreenPowerNotificationData));
			if (notifyData.dwDataSize >= valueSize)
			{
				return (WlanAcmScreenPowerNotificationData)Marshal.PtrToStructure(notifyData.pData, typeof(WlanAcmScreenPowerNotificationData));
			}
			return null;
		}

		#endregion

		#region Event handling helpers - XP
		/// <summary>
		/// Handler type for the XP event; handlers receive the helper itself as sender and
		/// WlanConnectionNotificationEventArgs that describe a connect or disconnect.
		/// </summary>
		public delegate void WlanConnectionNotificationEventHandler(object sender, WlanConnectionNotificationEventArgs e);

		/// <summary>
		/// Custom accessors tie the native registration to the subscriber count: the first add
		/// registers the ACM callback and the last remove unregisters it. A failed native call
		/// throws ApplicationException from the accessor, and a failed registration leaves the
		/// handler unsubscribed.
		/// </summary>
		public event WlanConnectionNotificationEventHandler WlanConnectionNotificationEvent
		{
			add
			{
				lock(connNotifyLock)
				{
					if (WlanConnectionNotificationEventDelegates.Count == 0)
					{
						SystemErrorCodes status = RegisterWlanCallback();

						// if Registering went wrong - throw exception
						if (status != SystemErrorCodes.SUCCESS)
						{
							throw new ApplicationException("Wlan registering event failed!");
						}
					}
					// Adding the same delegate twice has no effect, so one handler is never called
					// twice for one notification.
					if (!WlanConnectionNotificationEventDelegates.Contains(value))
						WlanConnectionNotificationEventDelegates.Add(value);
				}
			}
			remove
			{
				lock (connNotifyLock)
				{
					if (WlanConnectionNotificationEventDelegates.Contains(value))
						WlanConnectionNotificationEventDelegates.Remove(value);
					// Checked even when value was not in the list, so removing from an already
					// empty list still calls the native unregister.
					if (WlanConnectionNotificationEventDelegates.Count == 0)
					{
						SystemErrorCodes status = UnregisterWlanCallback();

						// if Unregistering went wrong - throw exception
						if (status != SystemErrorCodes.SUCCESS)
						{
							throw new ApplicationException("Wlan unregistering event failed!");
						}
					}
				}
			}
		}

		/// <summary>
		/// Calls each subscriber in turn from a snapshot of the list taken under connNotifyLock;
		/// handlers run while the lock is held, so subscribers added or removed from other threads
		/// wait until all handlers return. An exception from one handler is swallowed and does not
		/// stop the rest. The sender argument is not passed on; handlers receive this.
		/// </summary>
		private void RaiseWlanConnectionNotification(object sender, WlanInterfaceState connectionState, Guid guid, WlanConnectionNotificationData? connNotifyData)
		{
            try
            {
            lock (connNotifyLock)
            {
                if (WlanConnectionNotificationEventDelegates.Count > 0)
                {
                    // The ToArray snapshot lets a handler subscribe or unsubscribe on the same
                    // thread during the loop, since Monitor locks are reentrant, without
                    // disturbing the enumeration.
                    foreach (WlanConnectionNotificationEventHandler handler in WlanConnectionNotificationEventDelegates.ToArray())
                    {
                        try
                        {
                            handler(this, new WlanConnectionNotificationEventArgs(connectionState, guid, connNotifyData));
                        }
                        catch (Exception) { }
                    }
                }
            }
            }
            catch (Exception) { }
		}

		/// <summary>
		/// Native callback for the XP registration. It copies what it needs out of notifyData on
		/// the calling thread, then starts a background thread that raises the event with Connected
		/// for ConnectionComplete and Disconnected for Disconnected. Other ACM codes still start a
		/// thread that raises nothing; notifications from other sources start none.
		/// </summary>
		private void OnWlanNotification(ref WlanNotificationData notifyData, nint context)
		{
			if (WlanNotificationSourceFlags.ACM == notifyData.notificationSource)
			{
				// Extracted before the thread starts because notifyData is a ref parameter that
				// the lambda cannot capture; the thread works only on these copies.
				WlanConnectionNotificationData? connNotifyData = GetWlanConnectionNotificationData(ref notifyData);
				Guid adapterGuid = notifyData.interfaceGuid;
				WlanNotificationCodeAcm codeAcm = (WlanNotificationCodeAcm)notifyData.NotificationCode;

                Thread thr = new Thread(new ThreadStart(delegate
                {
                    try
                    {
				// Only these two codes raise the XP event; both carry the connection payload,
				// which is null if dwDataSize was too small.
				if (WlanNotificationCodeAcm.ConnectionComplete == codeAcm)	// If we are now connected.
					RaiseWlanConnectionNotification(this, WlanInterfaceState.Connected, adapterGuid, connNotifyData);
                        else if (WlanNotificationCodeAcm.Disconnected == codeAcm)	// If we just got disconnected.
                            RaiseWlanConnectionNotification(this, WlanInterfaceState.Disconnected, adapterGuid, connNotifyData);
                    }
                    catch (Exception) { }
                }));
                // Background threads do not keep the process alive, and starting a new thread here
                // returns control to the native callback without waiting for handlers.
                thr.IsBackground = true;
                thr.Name = "WAH.Notif";
                thr.Start();
			}
		}
		#endregion

		#region Event handling helpers - Vista

		/// <summary>
		/// Handler type for the Vista event, whose arguments carry an ACM or MSM code, the adapter
		/// GUID and, when available, a decoded payload.
		/// </summary>
		public delegate void WlanConnectionNotificationVistaExEventHandler(object sender, WlanConnectionNotificationVistaExEventArgs e);

		/// <summary>
		/// Registers OnWlanNotificationVistaEx for every notification source; it shares
		/// m_wlanNotificationCallback with the XP registration, so the field holds whichever
		/// delegate was stored last.
		/// </summary>
		private SystemErrorCodes RegisterWlanCallbackVistaEx()
		{
            m_wlanNotificationCallback = new WlanNotificationCallback(OnWlanNotificationVistaEx);

            try
            {
                WlanNotificationSourceFlags prevSource;
                return WlanApiInterop.WlanRegisterNotification(m_hClientHandle,
                                                               WlanNotificationSourceFlags.All,
                                                               false,
                                                               m_wlanNotificationCallback,
                                                               IntPtr.Zero,
                                                               IntPtr.Zero,
                                                               out prevSource);
            }
            catch (DllNotFoundException)
            {
                return  SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (EntryPointNotFoundException)
            {
                return SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (OutOfMemoryException)
            {
                return SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
		}

		/// <summary>
		/// Called when the Vista subscriber list becomes empty and by
		/// RemoveAllConnectionNotifications; the stored delegate is released only on success, so it
		/// stays referenced while a registration may still be active.
		/// </summary>
		private SystemErrorCodes UnregisterWlanCallbackVistaEx()
		{
			WlanNotificationSourceFlags prevSource;
            SystemErrorCodes status;
            try
            {
                // registering with source "none" means unregistering
                status = WlanApiInterop.WlanRegisterNotification(m_hClientHandle,
                        WlanNotificationSourceFlags.None,
                        false,
                        null,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        out prevSource);

                if (status == SystemErrorCodes.SUCCESS)
                {
                    m_wlanNotificationCallback = null;
                }
            }
            catch (DllNotFoundException)
            {
                status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (EntryPointNotFoundException )
            {
                status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
            }
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }

			return status;
		}

		/// <summary>
		/// Same register-on-first, unregister-on-last accessors as the XP event, using
		/// connNotifyLockVistaEx and the all-sources registration; native failures throw
		/// ApplicationException.
		/// </summary>
		public event WlanConnectionNotificationVistaExEventHandler WlanConnectionNotificationVistaExEvent
		{
			add
			{
				lock(connNotifyLockVistaEx)
				{
					if (WlanConnectionNotificationVistaExEventDelegates.Count == 0)
					{
						SystemErrorCodes status = RegisterWlanCallbackVistaEx();

						// if Registering went wrong - throw exception
						if (status != SystemErrorCodes.SUCCESS)
						{
							throw new ApplicationException("Wlan registering event failed!");
						}
					}
					if (!WlanConnectionNotificationVistaExEventDelegates.Contains(value))
						WlanConnectionNotificationVistaExEventDelegates.Add(value);
				}
			}
			remove
			{
				lock (connNotifyLockVistaEx)
				{
					if (WlanConnectionNotificationVistaExEventDelegates.Contains(value))
						WlanConnectionNotificationVistaExEventDelegates.Remove(value);
					if (WlanConnectionNotificationVistaExEventDelegates.Count == 0)
					{
						SystemErrorCodes status = UnregisterWlanCallbackVistaEx();

						// if Unregistering went wrong - throw exception
						if (status != SystemErrorCodes.SUCCESS)
						{
							throw new ApplicationException("Wlan unregistering event failed!");
						}
					}
				}
			}
		}

		/// <summary>
		/// Starts one background thread per notification, which calls each Vista subscriber under
		/// connNotifyLockVistaEx and swallows handler exceptions one by one. Because each
		/// notification gets its own thread, two notifications can reach handlers in either order.
		/// </summary>
		private void RaiseWlanConnectionNotificationVista(object sender, WlanConnectionNotificationVistaExEventArgs args)
		{
            Thread thr = new Thread(new ThreadStart(delegate
            {
                try
                {
            lock(connNotifyLockVistaEx)
            {
                if (WlanConnectionNotificationVistaExEventDelegates.Count > 0)
                {
                    foreach (WlanConnectionNotificationVistaExEventHandler handler in WlanConnectionNotificationVistaExEventDelegates)
                    {
                        try
                        {
                            handler(this, args);
                        }
                        catch (Exception) { }
                    }
                }
            }
                }
                catch (Exception) { }
            }));
            thr.IsBackground = true;
            thr.Name = "WAH.ConnNotif";
            thr.Start();
		}

		/// <summary>
		/// Native callback for the all-sources registration: decodes source and code into
		/// WlanConnectionNotificationVistaExEventArgs and raises the Vista event. ACM and MSM
		/// notifications are forwarded, with a payload when the code carries one and dwDataSize is
		/// large enough; None, Security and IHV notifications are dropped.
		/// </summary>
		private void OnWlanNotificationVistaEx(ref WlanNotificationData notifyData, nint context)
		{
			Guid adapterGuid = notifyData.interfaceGuid;
			WlanNotificationSourceFlags wlanNotificationSourceFlags = notifyData.notificationSource;
			switch (wlanNotificationSourceFlags)
			{
				case WlanNotificationSourceFlags.None:
					break;
				case WlanNotificationSourceFlags.ACM:
					{
						WlanNotificationCodeAcm codeAcm = (WlanNotificationCodeAcm)notifyData.NotificationCode;
						WlanConnectionNotificationVistaExEventArgs args = null;

						switch (codeAcm)
						{
							// ACM codes for which no payload is decoded here; they become
							// arguments holding just the code and the adapter GUID.
							case WlanNotificationCodeAcm.AutoconfEnabled:
							case WlanNotificationCodeAcm.AutoconfDisabled:
							case WlanNotificationCodeAcm.BackgroundScanEnabled:
							case WlanNotificationCodeAcm.BackgroundScanDisabled:
							case WlanNotificationCodeAcm.ScanComplete:
							case WlanNotificationCodeAcm.FilterListChange:
							case WlanNotificationCodeAcm.InterfaceArrival:
							case WlanNotificationCodeAcm.InterfaceRemoval:
							case WlanNotificationCodeAcm.ProfileChange:
							case WlanNotificationCodeAcm.ProfilesExhausted:
							case WlanNotificationCodeAcm.NetworkNotAvailable:
							case WlanNotificationCodeAcm.NetworkAvailable:
							case WlanNotificationCodeAcm.ProfileUnblocked:
							case WlanNotificationCodeAcm.ProfileBlocked:
							case WlanNotificationCodeAcm.ScanListRefresh:
								args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid);
								break;
							case WlanNotificationCodeAcm.BssTypeChange:
								{
									WlanAcmBssTypeNotificationData? acmBssTypeNotifyData = GetWlanAcmBssTypeNotificationData(ref notifyData);
									if (acmBssTypeNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid, acmBssTypeNotifyData.Value);
								}
								break;
							case WlanNotificationCodeAcm.PowerSettingChange:
								{
									WlanAcmPowerSettingNotificationData? acmPsNotifyData = GetWlanAcmPowerSettingNotificationData(ref notifyData);
									if (acmPsNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid, acmPsNotifyData.Value);
								}
								break;
							case WlanNotificationCodeAcm.ScanFail:
								{
									WlanAcmScanFailNotificationData? acmSfNotifyData = GetWlanAcmScanFailNotificationData(ref notifyData);
									if (acmSfNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid, acmSfNotifyData.Value);
								}
								break;
							case WlanNotificationCodeAcm.ProfileNameChange:
								{
									WlanAcmProfileNameNotificationData? acmPnNotifyData = GetWlanAcmProfileNameNotificationData(ref notifyData);
									if (acmPnNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid, acmPnNotifyData.Value);
								}
								break;
							case WlanNotificationCodeAcm.ConnectionStart:
							case WlanNotificationCodeAcm.ConnectionComplete:
							case WlanNotificationCodeAcm.ConnectionAttemptFail:
							case WlanNotificationCodeAcm.Disconnecting:
							case WlanNotificationCodeAcm.Disconnected:
								{
									// The five connection-progress codes share one payload type,
									// read by GetWlanConnectionNotificationData together with the
									// profile XML when the reason code is 0.
									WlanConnectionNotificationData? connNotifyData = GetWlanConnectionNotificationData(ref notifyData);
									if (connNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid, connNotifyData.Value);
								}
								break;
							case WlanNotificationCodeAcm.AdhocNetworkStateChange:
								{
									WlanAcmAdhocNetworkStateNotificationData? acmAnsNotifyData = GetWlanAcmAdhocNetworkStateNotificationData(ref notifyData);
									if (acmAnsNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid, acmAnsNotifyData.Value);
								}
								break;
							case WlanNotificationCodeAcm.ScreenPowerChange:
								{
									WlanAcmScreenPowerNotificationData? acmSpNotifyData = GetWlanAcmScreenPowerNotificationData(ref notifyData);
									if (acmSpNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid, acmSpNotifyData.Value);
								}
								break;
						}
						// Covers codes not listed above and payloads that were too small, so every
						// ACM notification still raises an event.
						if (null == args)
							args = new WlanConnectionNotificationVistaExEventArgs(codeAcm, adapterGuid);
						RaiseWlanConnectionNotificationVista(this, args);
					}
					break;
				case WlanNotificationSourceFlags.MSM:
					{
						WlanNotificationMsm codeMsm = (WlanNotificationMsm)notifyData.NotificationCode;
						WlanConnectionNotificationVistaExEventArgs args = null;

						switch (codeMsm)
						{
							// Radio state changes carry a WlanPhyRadioState, the same structure
							// WlanQueryRadioState reads from its list.
							case WlanNotificationMsm.RadioStateChange:
								{
									WlanPhyRadioState? msmRsNotifyData = GetWlanPhyRadioState(ref notifyData);
									if (msmRsNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeMsm, adapterGuid, msmRsNotifyData.Value);
								}
								break;
							case WlanNotificationMsm.SignalQualityChange:
								{
									WlanMsmSignalQualityNotificationData? msmSqNotifyData = GetWlanMsmSignalQualityNotificationData(ref notifyData);
									if (msmSqNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeMsm, adapterGuid, msmSqNotifyData.Value);
								}
								break;
							case WlanNotificationMsm.AdapterOperationModeChange:
								{
									WlanMsmAdapterOperationModeNotificationData? msmAomNotifyData = GetWlanMsmAdapterOperationModeNotificationData(ref notifyData);
									if (msmAomNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeMsm, adapterGuid, msmAomNotifyData.Value);
								}
								break;
							// MSM connection-progress codes share the WlanMsmNotificationData
							// payload.
							case WlanNotificationMsm.Start:
							case WlanNotificationMsm.Associating:
							case WlanNotificationMsm.Associated:
							case WlanNotificationMsm.Authenticating:
							case WlanNotificationMsm.Connected:
							case WlanNotificationMsm.Roaming_start:
							case WlanNotificationMsm.Roaming_end:
							case WlanNotificationMsm.Disassociating:
							case WlanNotificationMsm.Disconnected:
							case WlanNotificationMsm.PeerJoin:
							case WlanNotificationMsm.PeerLeave:
							case WlanNotificationMsm.AdapterRemoval:
								{
									WlanMsmNotificationData? msmNotifyData = GetWlanMsmNotificationData(ref notifyData);
									if (msmNotifyData.HasValue)
										args = new WlanConnectionNotificationVistaExEventArgs(codeMsm, adapterGuid, msmNotifyData.Value);
								}
								break;
						}
						// Same fallback as for ACM: unknown MSM codes and short payloads still
						// raise an event without payload.
						if (null == args)
							args = new WlanConnectionNotificationVistaExEventArgs(codeMsm, adapterGuid);
						RaiseWlanConnectionNotificationVista(this, args);
					}
					break;
				// Security notifications are cast but not forwarded; no event is raised for this
				// source or for IHV.
				case WlanNotificationSourceFlags.Security:
					{
						WlanNotificationSecurity securityNotification = (WlanNotificationSecurity)notifyData.NotificationCode;
					}
					break;
				case WlanNotificationSourceFlags.IHV:
					break;
			}
		}
		#endregion

		#region NDIS query
		/// <summary>
		/// This routine opens a handle to an NDIS device
		/// </summary>
		/// <param name="serviceName">The name of a service installed to service a particular network device.</param>
		/// <param name="hDevice"></param>
		/// <returns></returns>
		private SystemErrorCodes NdisOpenDevice(string serviceName, out nint hDevice)
		{
			// Opens the adapter's NDIS device so DeviceIoControl requests can be sent to it.
			// Example: GUID 01234567-89ab-cdef-0123-456789abcdef becomes
			// \\.\{01234567-89ab-cdef-0123-456789abcdef}. A failed open returns the last Win32
			// error, and hDevice then holds the invalid handle value, which callers do not close.
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
			string deviceName = DEVICE_PREFIX + "{" + serviceName + "}";
			hDevice = WlanNdisInterop.CreateFile(deviceName,
                           0,
						   FileShareFlags.FILE_SHARE_READ,
                           IntPtr.Zero,
						   FileCreateFlags.OPEN_EXISTING,
                           0,
                           IntPtr.Zero);

			// CreateFile signals failure with the handle value -1, which ToInt32 shows as -1 in
			// both 32- and 64-bit processes.
			if (-1 == hDevice.ToInt32())
			{
				status = Win32Error.GetLastError();
			}
			return status;
		}

		/// <summary>
		/// CloseHandle returns zero on failure; the last Win32 error is then returned instead of
		/// SUCCESS.
		/// </summary>
		private SystemErrorCodes NdisCloseDevice(nint hDevice)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
            if (WlanNdisInterop.CloseHandle(hDevice) == 0)
			{
				status = Win32Error.GetLastError();
			}
			return status;
		}

		/// <summary>
		/// Sends one OID query to an open NDIS device: the OID code is written as a 4-byte input
		/// buffer, the driver fills buffer and reports the filled size in bytesRead. A zero return
		/// from DeviceIoControl becomes the last Win32 error. The input buffer is freed in finally;
		/// the output buffer belongs to the caller.
		/// </summary>
		private SystemErrorCodes NdisQueryGlobalStats(nint deviceHandle, Oid oidCode, nint buffer, 
			int bufferSize, ref int bytesRead)  
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
			nint dataInBuffer = IntPtr.Zero;  

			// ByteOffset set to specify a Config Manager property identifier.
			// This member is set to zero if the IRP is for an NDIS object identifier.(OID)

			try
			{
				// Set Oid code to buffer
				dataInBuffer = Marshal.AllocHGlobal(sizeof(Int32));
				Marshal.WriteInt32(dataInBuffer, (int)oidCode);

				// For a scan request NdisScanBssidList passes IntPtr.Zero with size 0 here, since
				// it reads no data back.
				if (0 == WlanNdisInterop.DeviceIoControl(deviceHandle,
					IOCTL_NDIS_QUERY_GLOBAL_STATS, dataInBuffer,
					sizeof(Int32), buffer, bufferSize,
					ref bytesRead, IntPtr.Zero))
				{
					status = Win32Error.GetLastError();
				}
			}
			finally 
			{
				if (IntPtr.Zero != dataInBuffer)
					Marshal.FreeHGlobal(dataInBuffer);
			}

			return status;
		}

		/// <summary>
		/// Convert BSSID Dictionary
		/// </summary>
		/// <param name="bssidListPtr"></param>
		/// <returns></returns>
		private Dictionary<MACAddress, NdisBssidEntry> NdisConvertBssidListPtr(IntPtr bssidListPtr)
		{
			// Parses an NDIS BSSID list buffer into entries keyed by MAC. Unlike the WLAN list,
			// these records vary in length, so each step advances by the record's own Length
			// field. A MAC that appears twice makes dict.Add throw ArgumentException, which
			// NdisQueryBssidList reports as ERROR_INVALID_DATA.
			DateTime dtNow = DateTime.Now;
            Ndis802Dot11BssidHeaderListEx NdisBssidListInfo = (Ndis802Dot11BssidHeaderListEx)Marshal.PtrToStructure(bssidListPtr, typeof(Ndis802Dot11BssidHeaderListEx));
			Dictionary<MACAddress, NdisBssidEntry> dict = new Dictionary<MACAddress, NdisBssidEntry>();

            if (NdisBssidListInfo.NumberOfItems > 0)
            {
                // The first record starts directly after the NumberOfItems field of the list
                // header.
                long indexPtr = bssidListPtr.ToInt64() + Marshal.SizeOf(NdisBssidListInfo.NumberOfItems);

                // For each BSSID in NDIS BSSID list, convert to a BSSID entry
                for (int i = 0; i < NdisBssidListInfo.NumberOfItems; i++)
                {
                    NdisWlanBssidExHeader ndisBssEntry = (NdisWlanBssidExHeader)Marshal.PtrToStructure(new IntPtr(indexPtr), typeof(NdisWlanBssidExHeader));
                    NdisBssidEntry profileEntry = new NdisBssidEntry();
                    profileEntry.dtLastSeen = dtNow;
                    profileEntry.Header = ndisBssEntry;

                    WL802Dot11WpaEncryption wpaType;
                    WLWpsInfoData wpsEnabled;
                    WlanBssidChannelData chanData;
                    // Records shorter than 120 bytes are treated as carrying no IE data: IELength
                    // is forced to 0, SupportedRates entries 8 to 15 are zeroed, and the
                    // encryption type is derived with a null WPA type and the privacy bit.
                    if (profileEntry.Header.Length < 120)
                    {
                        // IEs were not available
                        profileEntry.Header.IELength = 0;
                        for (int cnt = 8; cnt < 16; ++cnt)
                            profileEntry.Header.SupportedRates[cnt] = 0;
                        wpaType = null;
                        wpsEnabled = null;
                        chanData = null;
                    }
                    else
                        WlanIEDecoder.GetIEsFromBSSIDInfo(indexPtr, out wpaType, out wpsEnabled, out chanData);

                    profileEntry.encryptType = WlanAuthNCipherDataConverter.GetEncryptionType(wpaType, ndisBssEntry.Privacy());
                    profileEntry.wpsData = wpsEnabled;
                    profileEntry.ChannelData = chanData;

                    MACAddress mac = new MACAddress(profileEntry.Header.MacAddress);
                    dict.Add(mac, profileEntry);
                    // Example: records of 150 and 200 bytes put the third record at start + 350.
                    indexPtr += ndisBssEntry.Length;
                }
            }
			return dict;
		}

		/// <summary>
		/// Queries the list of basic service set (BSS) identifiers, also known as service set identifiers (SSIDs).
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="bssidList"></param>
		/// <returns></returns>
		public SystemErrorCodes NdisQueryBssidList(Guid guid, out NdisBssidEntry[] bssidList)
		{
			// Reads the adapter's BSSID list through NDIS into a fixed buffer, converts it, merges
			// it into the cache and returns the merged entries. ERROR_GEN_FAILURE from the driver
			// is kept as the status but still returns the cache merged with an empty set; a
			// successful query that wrote zero bytes gives ERROR_INVALID_DATA and a null list. The
			// device is opened and closed within this call.
			bssidList = null;
			IntPtr pBssidBuffer = IntPtr.Zero;
			IntPtr hHandle = IntPtr.Zero;
			SystemErrorCodes status = NdisOpenDevice(guid.ToString(), out hHandle);
			if (SystemErrorCodes.SUCCESS == status)
			{
                try
                {
                    int bufferSize = 0x4000 + 10; // 16KByte + some offset
                    pBssidBuffer = Marshal.AllocHGlobal(bufferSize);

                    int bytesWritten = 0;
                    status = NdisQueryGlobalStats(hHandle, Oid.OID_802_11_BSSID_LIST, pBssidBuffer, bufferSize, ref bytesWritten);
                    if (SystemErrorCodes.SUCCESS == status)
                    {
                        // A successful call that wrote nothing leaves no header to parse, so it is
                        // reported as bad data.
                        if (bytesWritten > 0)
                        {
                            Dictionary<MACAddress, NdisBssidEntry> dict = NdisConvertBssidListPtr(pBssidBuffer);
                            if (m_bssidCache == null) m_bssidCache = new WlanBssidCache();
                            m_bssidCache.NdisMergeWithBssidCache(guid, ref dict);

                            bssidList = new NdisBssidEntry[dict.Count];
                            dict.Values.CopyTo(bssidList, 0);
                        }
                        else
                        {
                            status = SystemErrorCodes.ERROR_INVALID_DATA;
                        }
                    }
                    else if (SystemErrorCodes.ERROR_GEN_FAILURE == status)
                    {
                        // no access point found
                        Dictionary<MACAddress, NdisBssidEntry> dict = new Dictionary<MACAddress, NdisBssidEntry>();
                        // An empty set is merged so the returned list is what the cache yields for
                        // this adapter with nothing new added; the status remains
                        // ERROR_GEN_FAILURE.
                        if (m_bssidCache == null) m_bssidCache = new WlanBssidCache();
                        m_bssidCache.NdisMergeWithBssidCache(guid, ref dict);

                        bssidList = new NdisBssidEntry[dict.Count];
                        dict.Values.CopyTo(bssidList, 0);
                    }
                    goto end;
                }
                catch (DllNotFoundException )
                {
                    status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                    goto end;
                }
                catch (EntryPointNotFoundException )
                {
                    status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                    goto end;
                }
                catch (AccessViolationException )
                {
                    status = SystemErrorCodes.ERROR_INVALID_DATA;
                    goto end;
                }
                catch (OutOfMemoryException )
                {
                    status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                    goto end;
                }
                catch (Exception )
                {
                    // Any other exception, including a duplicate MAC from NdisConvertBssidListPtr,
                    // is reported as ERROR_INVALID_DATA rather than as a Win32 error.
                    status = SystemErrorCodes.ERROR_INVALID_DATA;
                    goto end;
                }
                finally
                {
					if (IntPtr.Zero != pBssidBuffer)
                        Marshal.FreeHGlobal(pBssidBuffer);

					// The device is closed on every path that opened it; the close status replaces
					// the result only when everything before succeeded, so an earlier error is not
					// hidden by a successful close.
					if (SystemErrorCodes.SUCCESS != status)
						NdisCloseDevice(hHandle);
					else status = NdisCloseDevice(hHandle);
                }
            }

            // Reached directly when NdisOpenDevice fails, in which case there is no handle to
            // close.
            end:
			return status;
		}
		/// <summary>
		/// NDIS counterpart of WlanGetNetworkBssListEx. ERROR_GEN_FAILURE from the BSSID query is
		/// accepted, but the profile list must still load, otherwise bssidListEx stays null. A
		/// successful query returns the profile status, while ERROR_GEN_FAILURE is returned as is
		/// even when bssidListEx was filled.
		/// </summary>
		public SystemErrorCodes NdisQueryBssidListEx(Guid guid, out NdisBssidEntryEx[] bssidListEx)
		{
			bssidListEx = null;
			NdisBssidEntry[] bssidList = null;
			SystemErrorCodes status = NdisQueryBssidList(guid, out bssidList);
			if (SystemErrorCodes.SUCCESS == status || SystemErrorCodes.ERROR_GEN_FAILURE == status)
			{
				WLanProfile[] profiles = null;
                SystemErrorCodes profileErr = WlanGetProfileList(guid, out profiles);
                if (SystemErrorCodes.SUCCESS == profileErr)
				{
					int bssidCount = (null != bssidList) ? bssidList.Length : 0;
					bssidListEx = new NdisBssidEntryEx[bssidCount];
					for (int i = 0; i < bssidCount; ++i)
					{
						bssidListEx[i] = new NdisBssidEntryEx(bssidList[i]);

						WLanProfile profileEntry = null;
						WlanMatchType matchType = WlanFindProfileForBssid(profiles, bssidList[i], out profileEntry);
						if (WlanMatchType.SsidMismatch != matchType)
						{
							bssidListEx[i].profileName = profileEntry.Name;
							bssidListEx[i].MatchingProfile = matchType;
						}
						else
						{
							bssidListEx[i].profileName = string.Empty;
							// An empty SSID keeps the MatchingProfile value from the
							// NdisBssidEntryEx constructor rather than SsidMismatch, as on the
							// WLAN path.
							if (!string.IsNullOrEmpty(bssidListEx[i].Header.Dot11Ssid))
							{
								bssidListEx[i].MatchingProfile = WlanMatchType.SsidMismatch;
							}
						}

						bssidListEx[i].IsHotspot = WlanHotspotSsids.IsHotspotSsid(bssidListEx[i].Header.Dot11Ssid, out bssidListEx[i].HotspotAuth, out bssidListEx[i].HotspotCountryList);
					}
				}
				// Example: query SUCCESS with profile listing failing as E returns E; query
				// ERROR_GEN_FAILURE with profile listing SUCCESS returns ERROR_GEN_FAILURE.
				status = (SystemErrorCodes.SUCCESS == status) ? profileErr : status;
			}
			return status;
		}

		/// <summary>
		/// Initiates a new scan for available access points by using the specified adapter.
		/// </summary>
		/// <param name="guid">GUID of NIC</param>
		/// <returns></returns>
		public SystemErrorCodes NdisScanBssidList(Guid guid)
		{
			// Asks the driver to start a BSSID scan by sending the scan OID with no output buffer;
			// results are read afterwards with NdisQueryBssidList. The device handle is closed
			// before returning, with the same status rule as the other NDIS queries.
			int bufferSize = 0;
			int bytesWritten = 0;

			IntPtr hHandle = IntPtr.Zero;
			SystemErrorCodes status = NdisOpenDevice(guid.ToString(), out hHandle);
			if (SystemErrorCodes.SUCCESS == status)
			{
                try
                {
                    status = NdisQueryGlobalStats(hHandle, Oid.OID_802_11_BSSID_LIST_SCAN, IntPtr.Zero, bufferSize, ref bytesWritten);
                    goto end;
                }
                catch (DllNotFoundException )
                {
                    status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                    goto end;
                }
                catch (EntryPointNotFoundException )
                {
                    status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                    goto end;
                }
                catch (OutOfMemoryException )
                {
                    status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                    goto end;
                }
                finally
                {
					if (SystemErrorCodes.SUCCESS != status)
						NdisCloseDevice(hHandle);
					else status = NdisCloseDevice(hHandle);
                }
            }

            end:
			return status;
		}

        /// <summary>
        /// queries current SSID from nic
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="ssid"></param>
        /// <returns></returns>
		public SystemErrorCodes NdisQuerySsid(Guid guid, out Dot11Ssid? ssid)
		{
			// Reads the adapter's current SSID through NDIS; ssid stays null unless the driver
			// succeeded and wrote at least one byte. NdisIsWlanDevice uses the success of this
			// query as its first test.
			ssid = null;
			IntPtr pSsid = IntPtr.Zero;

            IntPtr hHandle = IntPtr.Zero;
			SystemErrorCodes status = NdisOpenDevice(guid.ToString(), out hHandle);
			if (SystemErrorCodes.SUCCESS == status)
			{
                try
                {
                    int bufferSize = Marshal.SizeOf(typeof(Dot11Ssid)) + 10;
                    pSsid = Marshal.AllocHGlobal(bufferSize);

                    int bytesWritten = 0;
                    status = NdisQueryGlobalStats(hHandle, Oid.OID_802_11_SSID, pSsid, bufferSize, ref bytesWritten);
                    if (SystemErrorCodes.SUCCESS == status)
                    {
                        // bytesWritten 0 means no SSID came back; that is reported as
                        // ERROR_INVALID_DATA with ssid left null.
                        if (bytesWritten > 0)
                        {
                            ssid = (Dot11Ssid)Marshal.PtrToStructure(pSsid, typeof(Dot11Ssid));
                        }
                        else
                        {
                            status = SystemErrorCodes.ERROR_INVALID_DATA;
                        }
                    }
                    goto end;
                }
                catch (DllNotFoundException )
                {
                    status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                    goto end;
                }
                catch (EntryPointNotFoundException )
                {
                    status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                    goto end;
                }
                catch (AccessViolationException )
                {
                    status = SystemErrorCodes.ERROR_INVALID_DATA;
                    goto end;
                }
                catch (OutOfMemoryException )
                {
                    status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                    goto end;
                }
                catch (Exception )
                {
                    status = Win32Error.GetLastError();
                    goto end;
                }
                finally
                {
					if (IntPtr.Zero != pSsid)
                        Marshal.FreeHGlobal(pSsid);

					if (SystemErrorCodes.SUCCESS != status)
						NdisCloseDevice(hHandle);
					else status = NdisCloseDevice(hHandle);
                }
            }

            end:
			return status;
		}

		/// <summary>
		/// Queries the physical layer (PHY) medium that a miniport adapter is using so that the operating system can guide the selection of an automatic configuration driver. 
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="physMedium"></param>
		/// <returns></returns>
		public SystemErrorCodes NdisQueryPhysicalMedium(Guid guid, out NdisPhysicalMedium physMedium)
		{
			// Reads the adapter's 32-bit physical medium value through NDIS; physMedium stays
			// Unspecified on any failure.
			physMedium = NdisPhysicalMedium.NdisPhysicalMediumUnspecified;

			IntPtr pMedium = IntPtr.Zero;

			IntPtr hHandle = IntPtr.Zero;
			SystemErrorCodes status = NdisOpenDevice(guid.ToString(), out hHandle);
			if (SystemErrorCodes.SUCCESS == status)
			{
                try
                {
                    int bufferSize = sizeof(Int32);
                    pMedium = Marshal.AllocHGlobal(bufferSize);

                    int bytesWritten = 0;
                    status = NdisQueryGlobalStats(hHandle, Oid.OID_GEN_PHYSICAL_MEDIUM, pMedium, bufferSize, ref bytesWritten);
                    if (SystemErrorCodes.SUCCESS == status)
                    {
                        // Fewer than 4 bytes cannot hold the medium value, so a short answer is
                        // reported as ERROR_INVALID_DATA.
                        if (bytesWritten >= sizeof(Int32))
                        {
                            physMedium = (NdisPhysicalMedium)(uint)Marshal.ReadInt32(pMedium);
                        }
                        else
                        {
                            status = SystemErrorCodes.ERROR_INVALID_DATA;
                        }
                    }
                    goto end;
                }
                catch (DllNotFoundException)
                {
                    status = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
                    goto end;
                }
                catch (EntryPointNotFoundException )
                {
                    status = SystemErrorCodes.ERROR_BAD_DLL_ENTRYPOINT;
                    goto end;
                }
                catch (AccessViolationException )
                {
                    status = SystemErrorCodes.ERROR_INVALID_DATA;
                    goto end;
                }
                catch (OutOfMemoryException )
                {
                    status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
                    goto end;
                }
                catch (Exception )
                {
                    status = Win32Error.GetLastError();
                    goto end;
                }
                finally
                {
					if (IntPtr.Zero != pMedium)
                        Marshal.FreeHGlobal(pMedium);

					if (SystemErrorCodes.SUCCESS != status)
						NdisCloseDevice(hHandle);
					else status = NdisCloseDevice(hHandle);
                }
            }

            end:
			return status;
		}

        /// <summary>
        /// Helper method for determining whether given adapter is of wlan type or not according to standard method.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
		public bool NdisIsWlanDevice(Guid guid)
		{
			// Treats an adapter as wireless if its driver answers the SSID query, and otherwise if
			// its physical medium is wireless LAN or native 802.11. Each query opens and closes
			// the device on its own, and when both checks fail the result is false rather than an
			// error.
			bool bIsWlanDevice = false;
            Dot11Ssid? ssid;
            if (SystemErrorCodes.SUCCESS == NdisQuerySsid(guid, out ssid))
			{
				bIsWlanDevice = true;
			}
			else
			{
				NdisPhysicalMedium wiredWireless = NdisPhysicalMedium.NdisPhysicalMediumUnspecified;
				if (SystemErrorCodes.SUCCESS == NdisQueryPhysicalMedium(guid, out wiredWireless))
				{
					if (NdisPhysicalMedium.NdisPhysicalMediumWirelessLan == wiredWireless || 
						NdisPhysicalMedium.NdisPhysicalMediumNative802_11 == wiredWireless)
					{
						bIsWlanDevice = true;
					}
				}
			}
			return bIsWlanDevice;
		}
		#endregion NDIS

		#region Encryption Datatype Converter

		/// <summary>
		/// Maps a combined encryption type to the authentication, cipher, key type and privacy flag
		/// used in profiles. Values not listed in the switch leave the defaults set below: no
		/// authentication, no cipher, Unknown key type and privacy 1.
		/// </summary>
		public static void ConvEncType2AuthMode(WL802Dot11EcryptType eEncryptionType, int PSKLen, 
			out Dot11AuthAlgorithm lAuthMode,
			out WLanKeyType KeyTyp,
			out int iPrivacy,
			out Dot11CipherAlgorithm cipher)
		{
			// init
			lAuthMode = Dot11AuthAlgorithm.ALGO_None;
			// Privacy defaults to on; only the None case turns it off.
			iPrivacy = 1;
			KeyTyp = WLanKeyType.Unknown;
			cipher = Dot11CipherAlgorithm.ALGO_None;

			switch (eEncryptionType) 
			{
				case WL802Dot11EcryptType.None:
					lAuthMode = Dot11AuthAlgorithm.ALGO_80211_Open;
					KeyTyp = WLanKeyType.NetworkKey;
					iPrivacy = 0;
					cipher = Dot11CipherAlgorithm.ALGO_None;
					break;
				case WL802Dot11EcryptType.WepOpen:
					lAuthMode = Dot11AuthAlgorithm.ALGO_80211_Open;
					KeyTyp = WLanKeyType.NetworkKey;
					cipher = Dot11CipherAlgorithm.ALGO_WEP;
					break;
				case WL802Dot11EcryptType.WepShared:
					lAuthMode = Dot11AuthAlgorithm.ALGO_80211_SharedKey;
					KeyTyp = WLanKeyType.NetworkKey;
					cipher = Dot11CipherAlgorithm.ALGO_WEP;
					break;
				case WL802Dot11EcryptType.WepAutoswitch:
					lAuthMode = Dot11AuthAlgorithm.ALGO_80211_Open;
					KeyTyp = WLanKeyType.NetworkKey;
					cipher = Dot11CipherAlgorithm.ALGO_WEP;
					break;
				case WL802Dot11EcryptType.WpaTkipPsk:
					lAuthMode = Dot11AuthAlgorithm.ALGO_WPA_PSK;
					// PSKLen decides the key type: below 64 gives PSK, 64 or more gives
					// NetworkKey. Example: 8 gives PSK, 64 gives NetworkKey.
					KeyTyp = PSKLen < 64 ? WLanKeyType.PSK : WLanKeyType.NetworkKey;
					cipher = Dot11CipherAlgorithm.ALGO_TKIP;
					break;
				case WL802Dot11EcryptType.WpaTkip:
					lAuthMode = Dot11AuthAlgorithm.ALGO_WPA;
					// The non-PSK WPA and WPA2 cases use Passphrase regardless of PSKLen.
					KeyTyp = WLanKeyType.Passphrase;
					cipher = Dot11CipherAlgorithm.ALGO_TKIP;
					break;
				case WL802Dot11EcryptType.Wpa2AesccmpPsk:
					lAuthMode = Dot11AuthAlgorithm.ALGO_RSNA_PSK;
					KeyTyp = PSKLen < 64 ? WLanKeyType.PSK : WLanKeyType.NetworkKey;
					cipher = Dot11CipherAlgorithm.ALGO_CCMP;
					break;
				case WL802Dot11EcryptType.Wpa2Aesccmp:
					lAuthMode = Dot11AuthAlgorithm.ALGO_RSNA;
					KeyTyp = WLanKeyType.Passphrase;
					cipher = Dot11CipherAlgorithm.ALGO_CCMP;
					break;
				case WL802Dot11EcryptType.Wpa2AesccmpPskNorsn:
					lAuthMode = Dot11AuthAlgorithm.ALGO_RSNA_PSK;
					KeyTyp = PSKLen < 64 ? WLanKeyType.PSK : WLanKeyType.NetworkKey;
					cipher = Dot11CipherAlgorithm.ALGO_CCMP;
					break;
				// these are not supported by Windows!!!
				case WL802Dot11EcryptType.Wpa2AesCcmpPskGtkTkip:
				// Both values map exactly like Wpa2AesccmpPsk: RSNA-PSK authentication with CCMP
				// and the same PSKLen rule.
				case WL802Dot11EcryptType.Wpa2AesCcmpPskGtkTkipNoRsn:
					lAuthMode = Dot11AuthAlgorithm.ALGO_RSNA_PSK;
					KeyTyp = PSKLen < 64 ? WLanKeyType.PSK : WLanKeyType.NetworkKey;
					cipher = Dot11CipherAlgorithm.ALGO_CCMP;
					break;
			}
		}

		/// <summary>
		/// Same mapping without key type or privacy; DoesProfileMatchBssid uses it to turn a BSS
		/// entry's encryptType into values it can compare with a profile.
		/// </summary>
		public static void ConvEncType2AuthMode(WL802Dot11EcryptType eEncryptionType, 
			out Dot11AuthAlgorithm lAuthMode,
			out Dot11CipherAlgorithm cipher)
		{
			// init
			lAuthMode = Dot11AuthAlgorithm.ALGO_None;
			cipher = Dot11CipherAlgorithm.ALGO_None;

			switch (eEncryptionType) 
			{
				case WL802Dot11EcryptType.None:
					lAuthMode = Dot11AuthAlgorithm.ALGO_80211_Open;
					cipher = Dot11CipherAlgorithm.ALGO_None;
					break;
				case WL802Dot11EcryptType.WepOpen:
					lAuthMode = Dot11AuthAlgorithm.ALGO_80211_Open;
					cipher = Dot11CipherAlgorithm.ALGO_WEP;
					break;
				case WL802Dot11EcryptType.WepShared:
					lAuthMode = Dot11AuthAlgorithm.ALGO_80211_SharedKey;
					cipher = Dot11CipherAlgorithm.ALGO_WEP;
					break;
				case WL802Dot11EcryptType.WepAutoswitch:
					lAuthMode = Dot11AuthAlgorithm.ALGO_80211_Open;
					cipher = Dot11CipherAlgorithm.ALGO_WEP;
					break;
				case WL802Dot11EcryptType.WpaTkipPsk:
					lAuthMode = Dot11AuthAlgorithm.ALGO_WPA_PSK;
					cipher = Dot11CipherAlgorithm.ALGO_TKIP;
					break;
				case WL802Dot11EcryptType.WpaTkip:
					lAuthMode = Dot11AuthAlgorithm.ALGO_WPA;
					cipher = Dot11CipherAlgorithm.ALGO_TKIP;
					break;
				case WL802Dot11EcryptType.Wpa2AesccmpPsk:
					lAuthMode = Dot11AuthAlgorithm.ALGO_RSNA_PSK;
					cipher = Dot11CipherAlgorithm.ALGO_CCMP;
					break;
				case WL802Dot11EcryptType.Wpa2Aesccmp:
					lAuthMode = Dot11AuthAlgorithm.ALGO_RSNA;
					cipher = Dot11CipherAlgorithm.ALGO_CCMP;
					break;
				case WL802Dot11EcryptType.Wpa2AesccmpPskNorsn:
					lAuthMode = Dot11AuthAlgorithm.ALGO_RSNA_PSK;
					cipher = Dot11CipherAlgorithm.ALGO_CCMP;
					break;
				// these are not supported by Windows!!!
				case WL802Dot11EcryptType.Wpa2AesCcmpPskGtkTkip:
				case WL802Dot11EcryptType.Wpa2AesCcmpPskGtkTkipNoRsn:
					lAuthMode = Dot11AuthAlgorithm.ALGO_RSNA_PSK;
					cipher = Dot11CipherAlgorithm.ALGO_CCMP;
					break;
			}
		}
		#endregion

		#region Encryption checker

		/// <summary>
		/// Compares two authentication values by their XML text, ignoring case, so values match
		/// whenever the converter gives them the same text. If either value has no XML form the
		/// result is false, even when both values are identical.
		/// </summary>
		public static bool CompareAuthMode(Dot11AuthAlgorithm auth1, Dot11AuthAlgorithm auth2)
		{
			bool bAuthMatch = true;
			string strAuthMode;
			if (!WlanProfileXMLConverter.ProfileAuthToXML(auth1, out strAuthMode))
			{
				bAuthMatch = false;
			}
			else
			{
				string strProfileAuthMode;
				if (!WlanProfileXMLConverter.ProfileAuthToXML(auth2, out strProfileAuthMode))
				{
					bAuthMatch = false;
				}
				else
				{
					bAuthMatch = strAuthMode.Equals(strProfileAuthMode, StringComparison.OrdinalIgnoreCase);
				}
			}
			return bAuthMatch;
		}

		/// <summary>
		/// Same text-based comparison for ciphers: equal XML text ignoring case matches, and a
		/// value without an XML form never matches.
		/// </summary>
		public static bool CompareCipherAlgo(Dot11CipherAlgorithm cipher1, Dot11CipherAlgorithm cipher2)
		{
			bool bMatchCipherAlgo = true;
			string strCipherAlgo;
			if (!WlanProfileXMLConverter.ProfileEncryptToXML(cipher1, out strCipherAlgo))
			{
				bMatchCipherAlgo = false;
			}
			else
			{
				string strBssCipherAlgo;
				if (!WlanProfileXMLConverter.ProfileEncryptToXML(cipher2, out strBssCipherAlgo))
				{
					bMatchCipherAlgo = false;
				}
				else
				{
					bMatchCipherAlgo = strCipherAlgo.Equals(strBssCipherAlgo, StringComparison.OrdinalIgnoreCase);
				}
			}
			return bMatchCipherAlgo;			
		}

		/// <summary>
		/// Both parts must match; the cipher check runs only if authentication matched.
		/// </summary>
		public static bool CompareEncryption(Dot11AuthAlgorithm auth1, Dot11CipherAlgorithm cipher1,
			Dot11AuthAlgorithm auth2, Dot11CipherAlgorithm cipher2)
		{
			return CompareAuthMode(auth1, auth2) && CompareCipherAlgo(cipher1, cipher2);
		}
		#endregion

		#region Key helper

		/// <summary>
		/// Defers to the XML converter's rule for which authentication and cipher pairs need key
		/// material; DoesProfileMatchBssid uses it to detect profiles lacking a key.
		/// </summary>
		public static bool EncryptionNeedsKey(Dot11AuthAlgorithm auth, Dot11CipherAlgorithm cipher)
		{
			return WlanProfileXMLConverter.EncryptionNeedsKey(auth, cipher);
		}
		#endregion

		#region T-Online

		/// <summary>
		/// Reads the file into a string with FileHelper and parses it with WlanParseTOnlineProfile;
		/// a read error is returned without parsing. wlanTOProfile is never null on return.
		/// </summary>
		public static SystemErrorCodes WlanGetTOnlineProfile(string strProfilePath, out WlanTOnlineProfile wlanTOProfile)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
			string strTOProfileXml;

			wlanTOProfile = new WlanTOnlineProfile();
            try
            {
				status = FileHelper.FileToString(strProfilePath, out strTOProfileXml);

				if (SystemErrorCodes.SUCCESS == status)
				{
					status = WlanParseTOnlineProfile(strTOProfileXml, out wlanTOProfile);
				}
			}
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
				status = Win32Error.GetLastError();
            }

			return status;
		}

		/// <summary>
		/// The out object is created before parsing, so it is non-null even when the converter
		/// rejects the XML and ERROR_INVALID_DATA is returned.
		/// </summary>
		public static SystemErrorCodes WlanParseTOnlineProfile(string strTOProfileXml, out WlanTOnlineProfile wlanTOProfile)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;

			wlanTOProfile = new WlanTOnlineProfile();
			try
			{
				if (!WlanTOnlineProfileXMLConverter.XMLToProfile(strTOProfileXml, ref wlanTOProfile))
				{
					status = SystemErrorCodes.ERROR_INVALID_DATA;
				}
			}
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
				status = Win32Error.GetLastError();
            }

			return status;
		}

		/// <summary>
		/// Serialises the profile first and writes the text to strProfilePath only if that
		/// succeeded, so a failed conversion leaves the file untouched.
		/// </summary>
		public static SystemErrorCodes WlanSetTOnlineProfile(string strProfilePath, WlanTOnlineProfile wlanTOProfile)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
			try
			{
				string strTOProfileXml;
				status = WlanWriteTOnlineProfile(wlanTOProfile, out strTOProfileXml);
				if (SystemErrorCodes.SUCCESS == status)
				{
					status = FileHelper.StringToFile(strProfilePath, strTOProfileXml, false);
				}
			}
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
				status = Win32Error.GetLastError();
            }

			return status;
		}

		/// <summary>
		/// A null profile returns ERROR_INVALID_PARAMETER with the XML left empty; a conversion
		/// failure returns ERROR_INVALID_DATA.
		/// </summary>
		public static SystemErrorCodes WlanWriteTOnlineProfile(WlanTOnlineProfile wlanTOProfile, out string strTOProfileXml)
		{
			SystemErrorCodes status = SystemErrorCodes.SUCCESS;
			strTOProfileXml = string.Empty;
			try
			{
				if (null != wlanTOProfile)
				{
					if (!WlanTOnlineProfileXMLConverter.ProfileToXML(wlanTOProfile, out strTOProfileXml))
					{
						status = SystemErrorCodes.ERROR_INVALID_DATA;
					}
				}
				else
				{
					status = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				}
			}
            catch (OutOfMemoryException )
            {
                status = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception )
            {
				status = Win32Error.GetLastError();
            }
			return status;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// does a profile match a bssid entry...
		/// </summary>
		/// <param name="profile"></param>
		/// <param name="bssid"></param>
		/// <returns></returns>
		public static WlanMatchType DoesProfileMatchBssid(WLanProfile profile, NdisBssidEntry bssid)
		{
			// Check SSID - if no ssid specified vista will support it but
			// XP will not (NDIS based driver doesn't know about our virtual profile)
			WlanMatchType match = WlanMatchType.Match;
			// Checks run in a fixed order and the first failure decides: an empty or different
			// SSID (case-sensitive) gives SsidMismatch, then encryption, then BSS type, then a
			// missing key. Example: same SSID and encryption but profile infrastructure and BSS ad
			// hoc gives InfrastructureMismatch, even if the profile also lacks a needed key.
			if (null == bssid.Header.Dot11Ssid || string.Empty == bssid.Header.Dot11Ssid)
			{
                match = WlanMatchType.SsidMismatch;
			}
			else if (null == profile.SSID || string.Empty == profile.SSID)
			{
				match = WlanMatchType.SsidMismatch;
			}
			else if (!profile.SSID.Equals(bssid.Header.Dot11Ssid))
			{
				match = WlanMatchType.SsidMismatch;
			}
			else
			{
				Dot11AuthAlgorithm bssAuthMode;
				Dot11CipherAlgorithm bssCipherAlgo;
				// The BSS's combined encryption type is split into authentication and cipher so it
				// can be compared field by field with the profile.
				ConvEncType2AuthMode(bssid.encryptType, out bssAuthMode, out bssCipherAlgo);

				if (!CompareEncryption(bssAuthMode, bssCipherAlgo, profile.Authentication, profile.Encryption))
				{
					match = WlanMatchType.EncryptMismatch;
				}
				else if (profile.ConnectionType != bssid.Header.dot11BssType)
				{
					match = WlanMatchType.InfrastructureMismatch;
				}
				else if ((null == profile.KeyMaterial || string.Empty == profile.KeyMaterial) && EncryptionNeedsKey(bssAuthMode, bssCipherAlgo))
				{
					match = WlanMatchType.NeedKeyMismatch;
				}
			}
			return match;
		}

		/// <summary>
		/// does a profile match a bssid entry...
		/// </summary>
		/// <param name="profile"></param>
		/// <param name="bssid"></param>
		/// <returns></returns>
		public static WlanMatchType DoesProfileMatchBssid(WLanProfile profile, WlanBssidEntry bssid)
		{
			// Check SSID - if no ssid specified vista will support it but
			// XP will not (NDIS based driver doesn't know about our virtual profile)
			WlanMatchType match = WlanMatchType.Match;
			// Same order of checks as the NDIS overload, reading the SSID from the Dot11Ssid as
			// text.
			if (string.IsNullOrEmpty(bssid.Entry.dot11Ssid.ToString()))
			{
                match = WlanMatchType.SsidMismatch;
			}
			else if (null == profile.SSID || string.Empty == profile.SSID)
			{
				match = WlanMatchType.SsidMismatch;
			}
			else if (!profile.SSID.Equals(bssid.Entry.dot11Ssid.ToString()))
			{
				match = WlanMatchType.SsidMismatch;
			}
			else
			{
				Dot11AuthAlgorithm bssAuthMode;
				Dot11CipherAlgorithm bssCipherAlgo;
				ConvEncType2AuthMode(bssid.encryptType, out bssAuthMode, out bssCipherAlgo);

				if (!CompareEncryption(bssAuthMode, bssCipherAlgo, profile.Authentication, profile.Encryption))
				{
					match = WlanMatchType.EncryptMismatch;
				}
				else if (profile.ConnectionType != bssid.Entry.dot11BssType)
				{
					match = WlanMatchType.InfrastructureMismatch;
				}
				else if ((null == profile.KeyMaterial || string.Empty == profile.KeyMaterial) && EncryptionNeedsKey(bssAuthMode, bssCipherAlgo))
				{
					match = WlanMatchType.NeedKeyMismatch;
				}
			}
			return match;
		}

		/// <summary>
		/// Finds the available profile with specified profile name.
		/// </summary>
		/// <param name="networks"></param>
		/// <param name="ProfileName"></param>
		/// <returns></returns>
		public WlanAvailableNetwork? WlanFindAvailableProfile(WlanAvailableNetwork[] networks, string ProfileName)
		{
			// Returns the first network that has a stored profile with exactly this name; null for
			// a null or empty name, a null array or no hit. Networks without the HasProfile flag
			// are skipped even if their name field matches.
			WlanAvailableNetwork? an = null;
			if (null != ProfileName && string.Empty != ProfileName && null != networks)
			{
				foreach (WlanAvailableNetwork availableNetwork in networks)
				{
					if (((int)availableNetwork.dwFlags & (int)WlanAvailableNetworkFlags.HasProfile) == (int)WlanAvailableNetworkFlags.HasProfile &&
						availableNetwork.strProfileName.Equals(ProfileName))
					{
						an = availableNetwork;
						break;
					}
				}
			}
			return an;
		}

		/// <summary>
		/// Finds the available profile with specified SSID.
		/// </summary>
		/// <param name="networks"></param>
		/// <param name="Ssid"></param>
		/// <returns></returns>
		public WlanAvailableNetwork? WlanFindAvailableProfileBySsid(WlanAvailableNetwork[] networks, string Ssid)
		{
			// Same search keyed on SSID text, still only among networks that have a profile; the
			// first hit wins when several profiles share an SSID.
			WlanAvailableNetwork? an = null;
			if (null != Ssid && string.Empty != Ssid && null != networks)
			{
				foreach (WlanAvailableNetwork availableNetwork in networks)
				{
					if (((int)availableNetwork.dwFlags & (int)WlanAvailableNetworkFlags.HasProfile) == (int)WlanAvailableNetworkFlags.HasProfile)
					{
                        Dot11Ssid ssid = availableNetwork.dot11Ssid;
						if (ssid.ToString().Equals(Ssid))
						{
							an = availableNetwork;
							break;
						}
					}
				}
			}
			return an;
		}

		/// <summary>
		/// Finds the first profile that is connectable to the specified BSSID.
		/// </summary>
		/// <param name="profiles"></param>
		/// <param name="bssid"></param>
		/// <param name="profileEntry"></param>
		/// <returns></returns>
		public WlanMatchType WlanFindProfileForBssid(WLanProfile[] profiles, NdisBssidEntry bssid, out WLanProfile profileEntry)
		{
			// Scans profiles in order and stops at the first full Match. Otherwise the last
			// profile with a partial match wins, because each one overwrites the previous.
			// Example: A gives EncryptMismatch and B NeedKeyMismatch, so B and NeedKeyMismatch are
			// returned. An empty SSID or null profiles returns SsidMismatch with profileEntry
			// null.
			WlanMatchType retval = WlanMatchType.SsidMismatch; profileEntry = null;
			if (null != bssid.Header.Dot11Ssid && string.Empty != bssid.Header.Dot11Ssid && null != profiles)
			{
				foreach (WLanProfile profile in profiles)
				{
					WlanMatchType matchType = DoesProfileMatchBssid(profile, bssid);
					if (WlanMatchType.Match == matchType)
					{
						profileEntry = profile;
						retval = WlanMatchType.Match;
						break;
					}
					if (WlanMatchType.SsidMismatch != matchType)
					{
						profileEntry = profile;
						retval = matchType;
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Finds the first profile that is connectable to the specified BSSID.
		/// </summary>
		/// <param name="profiles"></param>
		/// <param name="bssid"></param>
		/// <param name="profileEntry"></param>
		/// <returns></returns>
		public WlanMatchType WlanFindProfileForBssid(WLanProfile[] profiles, WlanBssidEntry bssid, out WLanProfile profileEntry)
		{
			WlanMatchType retval = WlanMatchType.SsidMismatch; profileEntry = null;
			// The SSID text is built twice for this guard; an empty SSID skips the search and
			// returns SsidMismatch.
			if (bssid.Entry.dot11Ssid.ToString() != null && string.Empty != bssid.Entry.dot11Ssid.ToString() && null != profiles)
			{
				foreach (WLanProfile profile in profiles)
				{
					WlanMatchType matchType = DoesProfileMatchBssid(profile, bssid);
					if (WlanMatchType.Match == matchType)
					{
						profileEntry = profile;
						retval = WlanMatchType.Match;
						break;
					}
					if (WlanMatchType.SsidMismatch != matchType)
					{
						profileEntry = profile;
						retval = matchType;
					}
				}
			}
			return retval;
		}
		/// <summary>
		/// Finds the best available bssid entry for this profile.
		/// </summary>
		/// <param name="bssidList"></param>
		/// <param name="bssidEntry"></param>
		/// <param name="profile"></param>
		/// <returns></returns>
		public WlanMatchType NdisFindBssidEntryForProfile(NdisBssidEntry[] bssidList, WLanProfile profile, out NdisBssidEntry bssidEntry)
		{
			// find the BSS entry with the highest signal quality
            WlanMatchType maxSofar = WlanMatchType.SsidMismatch;
			   // Keeps the strongest entry, preferring any full Match over partial ones. Example:
			   // E1 EncryptMismatch at -60, E2 Match at -80, E3 Match at -70: E1 is taken first,
			   // E2 replaces it as a Match, and E3 replaces E2 with the higher RSSI, so E3 and
			   // Match are returned. bssidEntry is read only after one was chosen, because the
			   // first clause of each test short-circuits.
			   bssidEntry = null;
               if (null == profile.SSID || string.Empty == profile.SSID || null == bssidList)
            {
				return maxSofar;
            }
			foreach (NdisBssidEntry bssid in bssidList)
			{
				WlanMatchType matchType = DoesProfileMatchBssid(profile, bssid);
				if (WlanMatchType.Match == matchType)
				{
					if (WlanMatchType.Match != maxSofar || bssid.Header.Rssi > bssidEntry.Header.Rssi)
					{
						bssidEntry = bssid;
						maxSofar = WlanMatchType.Match;
					}
				}
				else if (WlanMatchType.SsidMismatch != matchType)
				{
					// A partial match never replaces a Match, and replaces another partial only
					// with a higher RSSI, whatever its mismatch kind.
					if (WlanMatchType.SsidMismatch == maxSofar || (WlanMatchType.Match != maxSofar && bssid.Header.Rssi > bssidEntry.Header.Rssi))
					{
						bssidEntry = bssid;
						maxSofar = matchType;
					}
				}
			}
			return maxSofar;
		}

		/// <summary>
		/// Finds the best available bssid entry for this profile.
		/// </summary>
		/// <param name="bssidList"></param>
		/// <param name="bssidEntry"></param>
		/// <param name="profile"></param>
		/// <returns></returns>
		public WlanMatchType WlanFindBssidEntryForProfile(WlanBssidEntry[] bssidList, WLanProfile profile, out WlanBssidEntry bssidEntry)
		{
			// find the BSS entry with the highest signal quality
			WlanMatchType maxSofar = WlanMatchType.SsidMismatch;
			// Same selection as NdisFindBssidEntryForProfile, using Entry.lRssi as the signal
			// value.
			bssidEntry = null;
			if (null == profile.SSID || string.Empty == profile.SSID || null == bssidList)
			{
				return maxSofar;
			}
			foreach (WlanBssidEntry bssid in bssidList)
			{
				WlanMatchType matchType = DoesProfileMatchBssid(profile, bssid);
				if (WlanMatchType.Match == matchType)
				{
					if (WlanMatchType.Match != maxSofar || bssid.Entry.lRssi > bssidEntry.Entry.lRssi)
					{
						bssidEntry = bssid;
						maxSofar = WlanMatchType.Match;
					}
				}
				else if (WlanMatchType.SsidMismatch != matchType)
				{
					if (WlanMatchType.SsidMismatch == maxSofar || (WlanMatchType.Match != maxSofar && bssid.Entry.lRssi > bssidEntry.Entry.lRssi))
					{
						bssidEntry = bssid;
						maxSofar = matchType;
					}
				}
			}
			return maxSofar;
		}

		/// <summary>
		/// Converts the RSSI percentualSignalStrength to RSSI dBm scale using the following relation:
		/// RssiPerc=(RssiDbm+100)*2;
		/// </summary>
		/// <param name="RssiPerc"></param>
		/// <returns></returns>
		public static int RssiPercToRssiDbm(uint RssiPerc)
		{
            // Integer division truncates odd percentages: 60 gives -70, 61 also gives -70, and 100
            // gives -50; values above 100 give results above -50.
            return -100 + (int)RssiPerc / 2;
		}

		/// <summary>
		/// Converts the RSSI dBm scale to RSSI percentualSignalStrength scale using the following relation:
		/// RssiPerc=(RssiDbm+100)*2;
		/// </summary>
		/// <param name="RssiDbm"></param>
		/// <returns></returns>
		public static uint RssiDbmToRssiPerc(int RssiDbm)
		{
			// Clamps to the -100 to -50 dBm range first, so the result lies between 0 and 100.
			// Example: -70 gives 60, -30 clamps to -50 and gives 100, -110 clamps to -100 and
			// gives 0.
			RssiDbm = Math.Max(-100, Math.Min(-50, RssiDbm));
			return (uint)(2 * (RssiDbm + 100));
		}
		#endregion

		#region BSSID Cache helpers
		/// <summary>
		/// Returns a copy of what the cache holds for this adapter without querying the driver; if
		/// Dispose had dropped the cache, a new one is created and read instead.
		/// </summary>
		public void WlanGetBssidCache(Guid guid, out WlanBssidEntry[] bssidList)
		{
			if (m_bssidCache == null) m_bssidCache = new WlanBssidCache();
			Dictionary<MACAddress, WlanBssidEntry> dict = null;
			m_bssidCache.WlanGetBssidCache(guid, out dict);
			bssidList = new WlanBssidEntry[dict.Count];
			dict.Values.CopyTo(bssidList, 0);
		}

		/// <summary>
		/// NDIS counterpart: copies the cached NDIS entries for this adapter into a new array.
		/// </summary>
		public void NdisGetBssidCache(Guid guid, out NdisBssidEntry[] bssidList)
		{
            if (m_bssidCache == null) m_bssidCache = new WlanBssidCache();
            Dictionary<MACAddress, NdisBssidEntry> dict = null;
			m_bssidCache.NdisGetBssidCache(guid, out dict);
			bssidList = new NdisBssidEntry[dict.Count];
			dict.Values.CopyTo(bssidList, 0);
		}

		/// <summary>
		/// The lifetime is stored in the cache; if Dispose dropped the cache, a new one is made
		/// first, so the value applies to that new cache.
		/// </summary>
		public void SetBssidCacheLifetime(TimeSpan BssidLifetime)
		{
			if (m_bssidCache == null) m_bssidCache = new WlanBssidCache();
			m_bssidCache.BssidLifetime = BssidLifetime;
		}

		public TimeSpan GetBssidCacheLifetime()
		{
			if (m_bssidCache == null) m_bssidCache = new WlanBssidCache();
			return m_bssidCache.BssidLifetime;
		}
		#endregion

        #region Hotspots
        /// <summary>
        /// Format for hotspot profile names: the bare name on XP and the name wrapped as NM_[name]
        /// elsewhere. Example: name X gives X on XP and NM_[X] on later systems.
        /// </summary>
        public static string HotSpotProfileNameFormat
        {
            get { return OSInfo.IsOSWinXP() ? "{0}" : "NM_[{0}]"; }
        }
        /// <summary>
        /// Returns the same fixed name on every platform.
        /// </summary>
        public static string DefaultHotSpotName
        {
            get 
			{
				// This may need to be adjusted as new hotspot providers come up - in these cases corresponding profile names
				// must be contained in the list of hotspot SSIDs (not sure whether profile must match the SSID in this matter)
				return "Telekom";
			}
        }
        #endregion

		#region debug

		/// <summary>
		/// Calls to this method are dropped unless the DEBUG_OUT symbol is defined where they are
		/// made, and their string argument is then not evaluated either.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG_OUT")]
		static private void Debugout(string str)
		{
			OutputHelper.WriteLine("wl:WlanApiHelper:" + str);
		}

		/// <summary>
		/// Same conditional output, enabled by the EXT_DEBUGOUT symbol instead.
		/// </summary>
		[System.Diagnostics.Conditional("EXT_DEBUGOUT")]
		static private void ExtDebugout(string str)
		{
			OutputHelper.WriteLine("wl:WlanApiHelper:" + str);
		}
		#endregion

	}
}
