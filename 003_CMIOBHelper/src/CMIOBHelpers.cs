/*
 * Helper methods that turn network-scan data (routers, connections, UPnP devices, nodes and
 * shares) into lookups, classifications and German display texts. Most members search arrays or
 * lists passed in and keep no state of their own. Only the share methods read state, fetching the
 * computer list through the injected async service, and the tracer from the factory receives debug
 * lines and asserts. Lookups usually return null or an empty value when input is missing, while
 * the connection-type methods throw on types they don't handle. DetermineWideType goes through
 * FindRASEntryForCMIOB, IsHotspotConnection and CheckOnConnectionType, so it can throw when a RAS
 * entry or a WLAN BSSID is missing.
 */
#region Using directives
using System;
using System.Linq;
using System.Collections.Generic;
using MInfraIS3IF.Info;
using Fendavel.CommonUtils;
using Interfaces;
using Fendavel.MInfraIS2.Info;
using Fendavel.MSystemHlp.Ras;
using System.Net;
using System.Runtime.CompilerServices;
using Fendavel.MSystemHlp.UPnP;
using CarrierServiceInterface;
using Fendavel.Transferrate;
using MInfraIS3IF;

#endregion

namespace CMIOBHelper
{
	public sealed partial class CMIOBHelpers : ICMIOBHelper
	{
		/// <summary>
		/// German status texts, one per connection state, matching the strings the two status
		/// converters return.
		/// </summary>
		private const string NoCredentialsText = "Keine Internet-Zugangsdaten eingegeben.";

		private const string ConnectingText = "Internetverbindung wird hergestellt.";

		private const string AuthenticatingText = "Internet-Authentifizierung läuft.";

		private const string ConnectedText = "Internetverbindung ist hergestellt.";

		private const string DisconnectingText = "Internetverbindung wird getrennt.";

		private const string DisconnectedText = "Nicht mit dem Internet verbunden.";

		private const string UnknownStatusText = "Unbekannter Verbindungsstatus.";

		/// <summary>
		/// Model names tested by substring against a UPnP friendly name in GetDeviceDetails.
		/// </summary>
		private const string BoxName = "FRITZ!Box";

		private const string Box7270Name = "FRITZ!Box Fon WLAN 7270";

		private const string Box7170Name = "FRITZ!Box Fon WLAN 7170";

		private const string Box3270Name = "FRITZ!Box WLAN 3270";

		private const string Box3170Name = "FRITZ!Box WLAN 3170";

		private const string Box7390Name = "FRITZ!Box Fon WLAN 7390";

		/// <summary>
		/// Debug tracer taken from the factory at construction; used for the
		/// ExtractWideConnectionType log line and the null-list assert.
		/// </summary>
		private ITrace _trace;

		/// <summary>
		/// Source of the computer list that the local-share methods read on each call.
		/// </summary>
		private IAsyncService _service;

		public CMIOBHelpers(ITraceFactory tFactory, IAsyncService service)
		{
			_trace = tFactory.GetDebugTracer();
			_service = service;
		}

		public CMIOB_TR64Router GetTR64Router4SerialNumber(string routerKey)
		{
			try
			{
				// Ordinal comparison via string.Equals; any exception thrown while searching, from
				// the lookup or the predicate, is swallowed and gives null.
				return FindFirstRouterThatMatches((CMIOB_TR64Router router) => string.Equals(routerKey, router.Serialnumber));
			}
			catch (Exception)
			{
				return null;
			}
		}

		public string FindIPAddressForWANConnection(string key)
		{
			ParameterTester.TestStringArgumentsOnNullOrEmpty(key);
			try
			{
				// Only signaled connections qualify, and the key is compared with == against the
				// combined identifier field.
				CMIOB_Connection connection = FindFirstConnectionWithPredicate((CMIOB_Connection candidate) => candidate.isSignaled && candidate.eConnectionTypeSNrOrBSSIDOrMACOrRuidHash == key);
				if (connection != null && connection.ExternalIPAddress != null)
				{
					return connection.ExternalIPAddress;
				}
			}
			catch
			{
			}
			// An empty string, not null, is returned when nothing matches, when the match has no
			// address, or when an exception was swallowed.
			return "";
		}

		public CMIOB_Adapter GetAdapterForWANConnection(CMIOB_Connection wan_conn)
		{
			// Wraps the OrDefault lookup and turns a null into an ApplicationException naming the
			// connection.
			CMIOB_Adapter adapter = GetAdapterForWANConnectionOrDefault(wan_conn);
			if (adapter == null)
			{
				throw new ApplicationException($"No ADAPTER found for WAN CONNECTION {wan_conn}");
			}
			return adapter;
		}

		/// <summary>
		/// Throwing counterpart of FindListElement: a null list or no matching element ends in an
		/// ApplicationException.
		/// </summary>
		private T GetFirstListElement<T>(Func<T[]> getList, Predicate<T> match)
		{
			T val = FindListElement(getList, match);
			if (val == null)
			{
				throw new ApplicationException($"No {typeof(T).Name}-Element in list found.");
			}
			return val;
		}

		private T FindListElement<T>(Func<T[]> getList, Predicate<T> match)
		{
			// The delegate is invoked once per call; a null array is reported through the trace
			// assert and treated like no match.
			T[] array = getList();
			if (array == null)
			{
				_trace.AssertAndWriteLine("No {0}-Element in list found.", typeof(T).Name);
				return default(T);
			}
			// Linear scan; the first element the predicate accepts wins and later matches are
			// ignored.
			foreach (T val in array)
			{
				if (match(val))
				{
					return val;
				}
			}
			return default(T);
		}

		public WideAreaNetworkType ExtractWideConnectionType(CMIOB_TR64Router router)
		{
			// Logs model, local address, router type and access mode before mapping; a null router
			// throws here.
			_trace.Writeline("ExtractWideConnectionType: {0} / {1} / {2} / {3}", router.Modelname, router.LocalIPAddr, router.RouterType, router.WANAccessMode);
			string wanAccessMode;
			if ((wanAccessMode = router.WANAccessMode) != null)
			{
				// "ADSL" yields DSL; cable has no type of its own and yields Ethernet. Matching is
				// case-sensitive; any other or null mode gives Unknown.
				if (wanAccessMode == "Ethernet")
				{
					return WideAreaNetworkType.Ethernet;
				}
				if (wanAccessMode == "ADSL")
				{
					return WideAreaNetworkType.DSL;
				}
				if (wanAccessMode == "Cable")
				{
					return WideAreaNetworkType.Ethernet;
				}
			}
			return WideAreaNetworkType.Undefined;
		}

		public string TR64RouterUptime2String(long lTR64Uptime)
		{
			string text;
			if (lTR64Uptime != 0L)
			{
				// Multiplying by 10^7 turns seconds into TimeSpan ticks of 100 ns. Example: 90061
				// gives 1 day 01:01:01, returned as "1 Tage 01:01:01 Std."; 3725 gives "01:02:05
				// Std." with no day part.
				TimeSpan timeSpan = new TimeSpan(lTR64Uptime * 1000 * 1000 * 10);
				if (timeSpan.Days == 0 && timeSpan.Hours == 0 && timeSpan.Minutes == 0 && timeSpan.Seconds == 0)
				{
					text = "0";
				}
				else
				{
					text = string.Empty;
					if (timeSpan.Days > 0)
					{
						text = timeSpan.Days + " Tage ";
					}
					text = text + timeSpan.Hours.ToString().PadLeft(2, '0') + ":";
					text += timeSpan.Minutes.ToString().PadLeft(2, '0') + ":";
					text += timeSpan.Seconds.ToString().PadLeft(2, '0');
				}
			}
			else
			{
				// Zero uptime yields "0 Std.".
				text = "0";
			}
			return text + " Std.";
		}

		public TR64ProvisioningCodeAccessCode GetTR64ProvAccessCode(string provisioningCode)
		{
			// At least eight characters are needed; the seventh character (index 6) is parsed as
			// an enum name or numeric value, so "abcdef2x" parses "2". A non-numeric character
			// that names no member makes Enum.Parse throw.
			if (provisioningCode != null && provisioningCode.Length > 7)
			{
				string value = provisioningCode.Substring(6, 1);
				return (TR64ProvisioningCodeAccessCode)Enum.Parse(typeof(TR64ProvisioningCodeAccessCode), value);
			}
			// Null or too-short codes end here with an ArgumentException carrying the given code.
			throw new ArgumentException("Wrong [ProvisioningCode]: " + provisioningCode);
		}

		public string TR64RouterConnectionStatus2String(RTR_CONNECTION_STATUS status)
		{
			string result = string.Empty;
			RTR_CONNECTION_STATUS connectionStatus = status;
			// Both disconnect stages share one text, and any value not listed falls to the
			// unknown-status text.
			switch (connectionStatus)
			{
			case RTR_CONNECTION_STATUS.UNCONFIGURED:
				result = "Keine Internet-Zugangsdaten eingegeben.";
				break;
			case RTR_CONNECTION_STATUS.CONNECTING:
				result = "Internetverbindung wird hergestellt.";
				break;
			case RTR_CONNECTION_STATUS.AUTHENTICATING:
				result = "Internet-Authentifizierung läuft.";
				break;
			case RTR_CONNECTION_STATUS.CONNECTED:
				result = "Internetverbindung ist hergestellt.";
				break;
			case RTR_CONNECTION_STATUS.PENDING_DISCONNECTED:
			case RTR_CONNECTION_STATUS.DISCONNECTING:
				result = "Internetverbindung wird getrennt.";
				break;
			case RTR_CONNECTION_STATUS.DISCONNECTED:
				result = "Nicht mit dem Internet verbunden.";
				break;
			default:
				result = "Unbekannter Verbindungsstatus.";
				break;
			}
			return result;
		}

		public string IGDRouterConnectionStatus2String(ConnectionStatus status)
		{
			string result = string.Empty;
			ConnectionStatus connectionStatus = status;
			// Same texts as the TR-64 variant, so both status sources display identically.
			switch (connectionStatus)
			{
			case ConnectionStatus.Unconfigured:
				result = "Keine Internet-Zugangsdaten eingegeben.";
				break;
			case ConnectionStatus.Connecting:
				result = "Internetverbindung wird hergestellt.";
				break;
			case ConnectionStatus.Authenticating:
				result = "Internet-Authentifizierung läuft.";
				break;
			case ConnectionStatus.PendingDisconnect:
			case ConnectionStatus.Disconnecting:
				result = "Internetverbindung wird getrennt.";
				break;
			case ConnectionStatus.Connected:
				result = "Internetverbindung ist hergestellt.";
				break;
			case ConnectionStatus.Disconnected:
				result = "Nicht mit dem Internet verbunden.";
				break;
			default:
				result = "Unbekannter Verbindungsstatus.";
				break;
			}
			return result;
		}

		public bool GetDeviceDetails(UPnP_Ref upnpIGDRef, out string name, out ImagesEnum image, out NWIGDRouterType typ)
		{
			// Outputs start at the values for an unrecognised device, so a false return still
			// leaves them defined; a null friendly name throws at StartsWith.
			name = null;
			image = ImagesEnum.ANLogoutList_0;
			string friendlyName = upnpIGDRef.FriendlyName;
			bool result = false;
			typ = NWIGDRouterType.Unknown;
			// Any name with the box prefix is accepted as a generic box. The model checks below
			// are substring tests tried in order; the first that matches overrides name, image and
			// type, and a prefixed name matching no model keeps the full friendly name.
			if (friendlyName.StartsWith("FRITZ!Box"))
			{
				result = true;
				name = friendlyName;
				image = ImagesEnum.wndrtr_0;
				typ = NWIGDRouterType.fritzBox_any;
				if (friendlyName.Contains("FRITZ!Box Fon WLAN 7270"))
				{
					name = "FRITZ!Box Fon WLAN 7270";
					image = ImagesEnum.wndrtr_0;
					typ = NWIGDRouterType.fritzBox_FonWLAN7270;
				}
				else if (friendlyName.Contains("FRITZ!Box Fon WLAN 7170"))
				{
					name = "FRITZ!Box Fon WLAN 7170";
					image = ImagesEnum.mwndrtr_0;
					typ = NWIGDRouterType.fritzBox_FonWLAN7170;
				}
				else if (friendlyName.Contains("FRITZ!Box WLAN 3270"))
				{
					name = "FRITZ!Box WLAN 3270";
					image = ImagesEnum.wndrtr_0;
					typ = NWIGDRouterType.fritzBox_WLAN3270;
				}
				else if (friendlyName.Contains("FRITZ!Box WLAN 3170"))
				{
					name = "FRITZ!Box WLAN 3170";
					image = ImagesEnum.mwndrtr_0;
					typ = NWIGDRouterType.fritzBox_WLAN3170;
				}
				else if (friendlyName.Contains("FRITZ!Box Fon WLAN 7390"))
				{
					name = "FRITZ!Box Fon WLAN 7390";
					image = ImagesEnum.fritzboxLCDWLan3270_0;
					typ = NWIGDRouterType.fritzBox_FonWLAN7390;
				}
			}
			return result;
		}

		public bool GetDeviceDetails(UPnP_Ref upnpIGDRef, out string name, out ImagesEnum image)
		{
			// Discards the router type from the full overload.
			NWIGDRouterType typ;
			return GetDeviceDetails(upnpIGDRef, out name, out image, out typ);
		}

		public string GetFriendlyNameOfRootDevice(CMIOB_UPnPDevice upnp)
		{
			string result = null;
			// A null device, a missing embedded list or an empty array gives null.
			if (upnp == null || upnp.EmbeddedDevices == null || upnp.EmbeddedDevices.Devices == null || upnp.EmbeddedDevices.Devices.Length == 0)
			{
				return result;
			}
			// A null or empty friendly name of the first embedded device gives null.
			if (!string.IsNullOrEmpty(upnp.EmbeddedDevices.Devices[0].FriendlyName))
			{
				result = upnp.EmbeddedDevices.Devices[0].FriendlyName;
			}
			return result;
		}

		public string TR64WLANBeacon2Encryption(string beacon)
		{
			string result;
			// Exact, case-sensitive match on the beacon mode; null and any other value give "???".
			// The mixed mode maps to both ciphers.
			switch (beacon)
			{
			case "Mixed WPA/WPA2":
				result = "TKIP/AES";
				break;
			case "WPA2":
				result = "AES";
				break;
			case "WPA":
				result = "TKIP";
				break;
			case "WEP":
				result = "WEP";
				break;
			case "NONE":
				result = "NONE";
				break;
			default:
				result = "???";
				break;
			}
			return result;
		}

		public bool ContainsMediaDevice(List<CMIOB_UPnPDevice> devices)
		{
			// Two passes over the list, one per media type; true as soon as either is found.
			if (ContainsDeviceOfType(devices, UPnPDeviceType.MediaServer))
			{
				return true;
			}
			if (ContainsDeviceOfType(devices, UPnPDeviceType.MediaRenderer))
			{
				return true;
			}
			return false;
		}

		private bool ContainsDeviceOfType(List<CMIOB_UPnPDevice> devices, UPnPDeviceType type)
		{
			if (devices == null)
			{
				return false;
			}
			foreach (CMIOB_UPnPDevice item in devices)
			{
				// Devices without a root embedded device or with an empty type URI are skipped
				// rather than classified.
				string text = GetDeviceTypeUri(item);
				if (!string.IsNullOrEmpty(text))
				{
					UPnPDeviceType deviceType = UPnPDeviceClassification.GetDeviceType(text);
					if (deviceType == type)
					{
						return true;
					}
				}
			}
			return false;
		}

		private string GetDeviceTypeUri(CMIOB_UPnPDevice upnp)
		{
			string result = null;
			UPnPEmbeddedDevice rootDevice = GetRootDevice(upnp);
			if (rootDevice != null)
			{
				result = rootDevice.DeviceTypeURI;
			}
			return result;
		}

		private UPnPEmbeddedDevice GetRootDevice(CMIOB_UPnPDevice upnp)
		{
			UPnPEmbeddedDevice result = null;
			if (upnp == null || upnp.EmbeddedDevices == null || upnp.EmbeddedDevices.Devices == null || upnp.EmbeddedDevices.Devices.Length < 0)
			{
				return result;
			}
			UPnPEmbeddedDevice[] devices = upnp.EmbeddedDevices.Devices;
			// The first embedded device flagged as root is taken; null if none is flagged.
			foreach (UPnPEmbeddedDevice device in devices)
			{
				if (device.IsRootDevice)
				{
					result = device;
					break;
				}
			}
			return result;
		}

		public List<CMIOB_UPnPDevice> GetAssociatedUPnPs(CMIOB_IPMac ipmac, CMIOB_UPnPDevice[] upnps)
		{
			List<CMIOB_UPnPDevice> list = new List<CMIOB_UPnPDevice>();
			// A null array gives null, not an empty list, so callers see both forms.
			if (upnps == null)
			{
				return null;
			}
			foreach (CMIOB_UPnPDevice device in upnps)
			{
				// Only devices that have an address and are both detected and signaled count; a
				// device whose address equals the node's is added directly.
				if (!string.IsNullOrEmpty(device.IPAddress) && device.Visibility == Visibility.Detected && device.isSignaled)
				{
					if (string.Equals(device.IPAddress, ipmac.IPAddress))
					{
						list.Add(device);
					}
					// A router node also collects every visible, signaled device at this fixed
					// address, each once.
					else if (ipmac.NodeTyp == IPMacType.Router && string.Equals(device.IPAddress, "192.168.178.1"))
					{
						list.Add(device);
					}
				}
			}
			return list;
		}

		public CMIOB_UPnPDevice GetAssociatedUPnP(UPnP_Ref upnpIGDRef, CMIOB_UPnPDevice[] upnps)
		{
			// Null or empty array, or a null reference, gives null; otherwise the first device
			// whose UDN equals the reference's UDN by == is returned.
			if (upnps == null || upnps.Length == 0)
			{
				return null;
			}
			if (upnpIGDRef == null)
			{
				return null;
			}
			foreach (CMIOB_UPnPDevice device in upnps)
			{
				if (device.UDN == upnpIGDRef.UPnP_UDNRef)
				{
					return device;
				}
			}
			return null;
		}

		public UPnP_Ref GetUPnPIGDRef(UPnP_RefList uPnP_RefList)
		{
			if (uPnP_RefList == null || uPnP_RefList.upnpdevices == null || uPnP_RefList.upnpdevices.Count == 0)
			{
				return null;
			}
			UPnP_Ref igdRef = null;
			// Keeps the first gateway device found, then replaces it only while it is not detected
			// and a later one is. Example: A (gateway, not detected), B (not a gateway), C
			// (gateway, detected) gives C; if A were detected, A would stay.
			foreach (KeyValuePair<string, UPnP_Ref> upnpdevice in uPnP_RefList.upnpdevices)
			{
				UPnP_Ref value = upnpdevice.Value;
				if (value == null)
				{
					continue;
				}
				if (value.Device != UPnPDetectType.InternetGatewayDevice)
				{
					continue;
				}
				if (igdRef == null)
				{
					igdRef = value;
				}
				if (igdRef.VisibilityOnUPnP == Visibility.Detected)
				{
					continue;
				}
				if (value.VisibilityOnUPnP == Visibility.Detected)
				{
					igdRef = value;
				}
			}
			return igdRef;
		}

		public IEnumerable<ShareData> GetShareFrom(CMIOB_IPMac ipmac, IUtilities utils)
		{
			List<ShareData> list = new List<ShareData>();
			// Router nodes report the shares of the first computer in the service's list instead
			// of their own NetBIOS shares.
			if (ipmac.NodeTyp == IPMacType.Router)
			{
				return GetLocalSharesForRouter(ipmac, utils);
			}
			if (ipmac.NBShareList != null && ipmac.NBShareList.SharesEx != null && ipmac.NBShareList.SharesEx.Count() > 0)
			{
				NBShare[] sharesEx = ipmac.NBShareList.SharesEx;
				foreach (NBShare share in sharesEx)
				{
					// Only shares marked as seen become ShareData entries.
					if (share.IsSeen)
					{
						ShareData item = new ShareData(share, ipmac.ID, utils, ipmac.IPAddress);
						list.Add(item);
					}
				}
			}
			return list;
		}

		private List<ShareData> GetLocalSharesForRouter(CMIOB_IPMac ipmac, IUtilities utils)
		{
			List<ShareData> list = new List<ShareData>();
			// Read from the injected service on each call; a null or empty list or a missing share
			// list gives an empty result.
			CMIOB_ComputerExtended[] computers = _service.Lists.GetCMIOB_ComputerExtendedList();
			if (computers == null || computers.Length == 0)
			{
				return list;
			}
			CMIOB_ComputerExtended computer = computers[0];
			if (computer.LocShareList == null || computer.LocShareList.LocalShares == null)
			{
				return list;
			}
			Local_Share[] localShares = computer.LocShareList.LocalShares;
			foreach (Local_Share share in localShares)
			{
				// Unlike the NetBIOS branch, this ShareData constructor also takes the node's
				// NetBIOS name.
				ShareData item = new ShareData(share, ipmac.ID, utils, ipmac.IPAddress, ipmac.NBName);
				list.Add(item);
			}
			return list;
		}

		public CMIOB_TR64Router GetAssociatedRouter(CMIOB_IPMac eachIPMac, CMIOB_TR64Router[] routers)
		{
			if (routers == null || routers.Count() == 0)
			{
				return null;
			}
			// Compares with the router MAC's own Equals, so a router with a null MAC throws; the
			// first match is returned, null if none.
			IEnumerable<CMIOB_TR64Router> enumerable = routers.Where((CMIOB_TR64Router router) => ((object)router.MacAddressRtr).Equals(eachIPMac.MacAddress));
			if (enumerable.Count() == 0)
			{
				return null;
			}
			return enumerable.ElementAt(0);
		}

		public MIO_UPnPRtr GetAssociatedIGDInfo(CMIOB_IPMac ipmac, MIO_UPnPRtr[] igdInfos)
		{
			if (ipmac.UPnP_RefList == null)
			{
				return null;
			}
			if (igdInfos == null)
			{
				return null;
			}
			foreach (MIO_UPnPRtr igdInfo in igdInfos)
			{
				// The first info that is visible and whose UDN appears in the node's UPnP
				// reference list wins.
				if (igdInfo.Visibility && ipmac.UPnP_RefList.Find(igdInfo.UDN) != null)
				{
					return igdInfo;
				}
			}
			return null;
		}

		public CMIOB_Connection GetBestRouteConnection(CMIOB_Connection[] connections)
		{
			CMIOB_Connection result = null;
			if (connections == null || connections.Length == 0)
			{
				return result;
			}
			// A best proxy route takes precedence; only when none exists is the first best route
			// used, else null.
			foreach (CMIOB_Connection connection in connections)
			{
				if (connection.IsBestProxyRoute)
				{
					result = connection;
					break;
				}
			}
			if (result == null)
			{
				foreach (CMIOB_Connection connection2 in connections)
				{
					if (connection2.IsBestRoute)
					{
						result = connection2;
						break;
					}
				}
			}
			return result;
		}

		public bool UserDataIsSet(CMIOB_IPMac ipmac)
		{
			if (ipmac != null && ipmac.UserInfo != null)
			{
				// True when a description is set; a null node or user info gives false.
				return !string.IsNullOrEmpty(ipmac.UserInfo.Description);
			}
			return false;
		}

		public ItemDetectionState DetermineDetectionState(CMIOB_IPMac ipmac)
		{
			// Not signaled means removed whatever the visibility; signaled and detected is
			// visible; signaled with any other visibility is invisible.
			if (!ipmac.isSignaled)
			{
				return ItemDetectionState.Removed;
			}
			if (ipmac.isSignaled && ipmac.Visibility == Visibility.Detected)
			{
				return ItemDetectionState.Visible;
			}
			return ItemDetectionState.InVisible;
		}

		public int GetCountOfLocalShares()
		{
			// Counts from the same source as GetLocalSharesForRouter, so the count equals the
			// number of shares a router node lists.
			CMIOB_ComputerExtended[] computers = _service.Lists.GetCMIOB_ComputerExtendedList();
			if (computers == null || computers.Length == 0)
			{
				return 0;
			}
			CMIOB_ComputerExtended computer = computers[0];
			if (computer.LocShareList == null || computer.LocShareList.LocalShares == null)
			{
				return 0;
			}
			return computer.LocShareList.LocalShares.Length;
		}

		public bool IsBestProxySet(CMIOB_Connection[] connections)
		{
			if (connections == null || connections.Length == 0)
			{
				return false;
			}
			// Same test as the first pass of GetBestRouteConnection.
			foreach (CMIOB_Connection connection in connections)
			{
				if (connection.IsBestProxyRoute)
				{
					return true;
				}
			}
			return false;
		}

		public WideAreaNetworkType DetermineWideType(CMIOB_Connection cmiob)
		{
			// RAS and WLAN branches throw ApplicationException when the RAS entry or the WLAN
			// BSSID is missing; types other than the three listed throw
			// ArgumentOutOfRangeException.
			switch (cmiob.eConnectionType)
			{
			case ConnectionType.RAS:
				return GetWideForRAS(FindRASEntryForCMIOB(cmiob));
			case ConnectionType.WLAN:
				if (!IsHotspotConnection(cmiob))
				{
					return WideAreaNetworkType.Undefined;
				}
				return WideAreaNetworkType.HOTSPOT;
			case ConnectionType.Router:
				return WideAreaNetworkType.Undefined;
			default:
				throw new ArgumentOutOfRangeException($"unknown connection-type: {cmiob.eConnectionType}");
			}
		}

		public LocalAreaNetworkType DetermineLocalType(CMIOB_Connection cmiob)
		{
			// Router connections map to HOMEPLUG; unlisted types throw ApplicationException,
			// unlike the ArgumentOutOfRangeException of DetermineWideType.
			switch (cmiob.eConnectionType)
			{
			case ConnectionType.RAS:
				return LocalAreaNetworkType.LAN;
			case ConnectionType.Router:
				return LocalAreaNetworkType.HOMEPLUG;
			case ConnectionType.WLAN:
				return LocalAreaNetworkType.WLAN;
			default:
				throw new ApplicationException("unknown connection-type");
			}
		}

		public WideAreaNetworkType GetWideForRAS(CMIOB_RASEntry entry)
		{
			// Phone entries map to ISDN_Analog and broadband entries to DSL; every other entry
			// type is Undefined.
			RasEntryTypes dwType = entry.dwType;
			switch (dwType)
			{
			case RasEntryTypes.RASET_Phone:
				return WideAreaNetworkType.ISDN_Analog;
			case RasEntryTypes.RASET_Broadband:
				return WideAreaNetworkType.DSL;
			default:
				return WideAreaNetworkType.Undefined;
			}
		}

		public bool IsHotspotConnection(CMIOB_Connection cmiob)
		{
			// Throws ArgumentException for non-WLAN connections before the BSSID is looked up by
			// adapter GUID and SSID.
			CheckOnConnectionType(cmiob, ConnectionType.WLAN);
			CMIOB_WLanBssid bssid = GetWLanBssid(cmiob.AdapterGUID, cmiob.WLANSSID);
			if (bssid == null)
			{
				throw new ApplicationException("Locale-WLAN-BSSID doesn't exist.");
			}
			return bssid.IsHotspot;
		}

		public CMIOB_RASEntry FindRASEntryForCMIOB(CMIOB_Connection cmiob)
		{
			CMIOB_RASEntry result;
			CheckOnConnectionType(cmiob, ConnectionType.RAS);
			// A null result becomes an ApplicationException naming the key.
			result = GetRASEntry(cmiob.RASGuidEntry_Key, true);
			if (result == null)
			{
				throw new ApplicationException($"RAS-Entry with {cmiob.RASGuidEntry_Key} doesn't exist.");
			}
			return result;
		}

		public void CheckOnConnectionType(CMIOB_Connection cmiob, params ConnectionType[] types)
		{
			// Throws unless the connection's type is among the listed ones; with no types given it
			// always throws.
			if (!types.Contains(cmiob.eConnectionType))
			{
				throw new ArgumentException(string.Format("Internal: Connection-Type {0} not expected.", cmiob.eConnectionType));
			}
		}

		public string GetConnectionName(CMIOB_Connection cmiob)
		{
			// Router connections are named by their SSID, WLAN ones by profile and RAS ones by
			// entry name.
			switch (cmiob.eConnectionType)
			{
			case ConnectionType.RAS:
				return cmiob.RASEntryName;
			case ConnectionType.WLAN:
				return cmiob.WLANProfile;
			case ConnectionType.Router:
				return cmiob.WLANSSID;
			default:
				throw new ArgumentOutOfRangeException($"Internal: Connection-Type {cmiob.eConnectionType} not expected.");
			}
		}

		public string GetHomeplugName(CMIOB_IPMac ipmac)
		{
			// Only HomePlug nodes with HomePlug info get a name; anything else gives null.
			if (ipmac == null || ipmac.NodeTyp != IPMacType.HomePlug || ipmac.HomePlugInfo == null)
			{
				return null;
			}
			// Checks run in order: one of two listed manufacturer strings gives a fixed label,
			// then an LEAPowerline model with a user name gives that name, then any other
			// manufacturer string, else the generic label.
			if (ipmac.HomePlugInfo.PlcInfo != null && !string.IsNullOrEmpty(ipmac.HomePlugInfo.PlcInfo.mfg) && (ipmac.HomePlugInfo.PlcInfo.mfg == "AVM GmbH" || ipmac.HomePlugInfo.PlcInfo.mfg == "DEVOLO AG"))
			{
				return "PowerLine";
			}
			if (ipmac.HomePlugInfo.PlcInfo != null && ipmac.HomePlugInfo.HomePlugModel == HomePlugModel.LEAPowerline && !string.IsNullOrEmpty(ipmac.HomePlugInfo.PlcInfo.usr))
			{
				return ipmac.HomePlugInfo.PlcInfo.usr;
			}
			if (ipmac.HomePlugInfo.PlcInfo != null && !string.IsNullOrEmpty(ipmac.HomePlugInfo.PlcInfo.mfg))
			{
				return ipmac.HomePlugInfo.PlcInfo.mfg;
			}
			return "Homeplug";
		}

		public bool IsSpeedportW100Bridge(CMIOB_IPMac ipmac)
		{
			if (ipmac == null)
			{
				return false;
			}
			// Any of the three W100 bridge device types counts; the two adapter checks below reuse
			// this test, which also guards HttpInfo against null.
			if (ipmac.HttpInfo != null && (ipmac.HttpInfo.Device == HTTPDeviceType.Speedport_W_100_Bridge || ipmac.HttpInfo.Device == HTTPDeviceType.Speedport_W_100_Bridge_MediaReceiverAdapter || ipmac.HttpInfo.Device == HTTPDeviceType.Speedport_W_100_Bridge_RouterAdapter))
			{
				return true;
			}
			return false;
		}

		public bool IsSpeedportW100Bridge_RouterAdapter(CMIOB_IPMac ipmac)
		{
			if (!IsSpeedportW100Bridge(ipmac))
			{
				return false;
			}
			return ipmac.HttpInfo.Device == HTTPDeviceType.Speedport_W_100_Bridge_RouterAdapter;
		}

		public bool IsSpeedportW100Bridge_MediaReceiverAdapter(CMIOB_IPMac ipmac)
		{
			if (!IsSpeedportW100Bridge(ipmac))
			{
				return false;
			}
			return ipmac.HttpInfo.Device == HTTPDeviceType.Speedport_W_100_Bridge_MediaReceiverAdapter;
		}

		public bool IsSpeedportW102Bridge(CMIOB_IPMac ipmac)
		{
			bool result = false;
			// Looks for any UPnP reference of the three W102 bridge types; null values in the map
			// are skipped.
			if (ipmac != null && ipmac.UPnP_RefList != null && ipmac.UPnP_RefList.upnpdevices != null && ipmac.UPnP_RefList.upnpdevices.Count > 0)
			{
				foreach (KeyValuePair<string, UPnP_Ref> upnpdevice in ipmac.UPnP_RefList.upnpdevices)
				{
					UPnP_Ref value = upnpdevice.Value;
					if (value != null && (value.Device == UPnPDetectType.Speedport_W102_Bridge || value.Device == UPnPDetectType.Speedport_W102_Bridge_Basisstation || value.Device == UPnPDetectType.Speedport_W102_Bridge_WLANAdapter))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		public bool IsSpeedportW102Bridge_Basisstation(CMIOB_IPMac ipmac)
		{
			if (!IsSpeedportW102Bridge(ipmac))
			{
				return false;
			}
			bool result = false;
			// The earlier check guarantees the reference list and its map are present here.
			foreach (KeyValuePair<string, UPnP_Ref> upnpdevice in ipmac.UPnP_RefList.upnpdevices)
			{
				UPnP_Ref value = upnpdevice.Value;
				if (value != null)
				{
					if (value.Device == UPnPDetectType.Speedport_W102_Bridge_Basisstation)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		public bool IsSpeedportW102Bridge_WLANAdapter(CMIOB_IPMac ipmac)
		{
			if (!IsSpeedportW102Bridge(ipmac))
			{
				return false;
			}
			bool result = false;
			// Same scan as the base-station check, looking for the WLAN adapter type instead.
			foreach (KeyValuePair<string, UPnP_Ref> upnpdevice in ipmac.UPnP_RefList.upnpdevices)
			{
				UPnP_Ref value = upnpdevice.Value;
				if (value != null)
				{
					if (value.Device == UPnPDetectType.Speedport_W102_Bridge_WLANAdapter)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		public bool IsFritzBox(CMIOB_IPMac ipmac)
		{
			if (ipmac == null)
			{
				return false;
			}
			// Exact, ordinal comparisons: the NetBIOS comment must equal the box name, or the DNS
			// name one of three host names; a different case does not match.
			if (string.Equals(ipmac.NetBiosComment, "FRITZ!Box"))
			{
				return true;
			}
			if (string.Equals(ipmac.DNSName, "fritzbox"))
			{
				return true;
			}
			if (string.Equals(ipmac.DNSName, "fritz.box"))
			{
				return true;
			}
			if (string.Equals(ipmac.DNSName, "www.fritz.box"))
			{
				return true;
			}
			return false;
		}
	}
}
