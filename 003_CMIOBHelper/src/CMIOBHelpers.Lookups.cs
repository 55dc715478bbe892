#region Using directives
using System;
using Interfaces;
using Fendavel.MInfraIS2.Info;
using CarrierServiceInterface;
#endregion

namespace CMIOBHelper
{
	/// <summary>
	/// The lookups over the service's lists: the first entry that matches, or null / default.
	/// </summary>
	public sealed partial class CMIOBHelpers
	{
		private IGetCMIOBLists Lists
		{
			get
			{
				return _service.Lists;
			}
		}

		/// <summary>
		/// Throws when no router matches.
		/// </summary>
		private CMIOB_TR64Router FindFirstRouterThatMatches(Predicate<CMIOB_TR64Router> predicate)
		{
			return GetFirstListElement(() => Lists.GetCMIOB_TR64RouterList(), predicate);
		}

		/// <summary>
		/// Throws when no connection matches.
		/// </summary>
		public CMIOB_Connection FindFirstConnectionWithPredicate(Predicate<CMIOB_Connection> predicate)
		{
			return GetFirstListElement(() => Lists.GetCMIOB_ConnectionList(), predicate);
		}

		public CMIOB_Connection FindFirstConnectionOrDefaultWithPredicate(Predicate<CMIOB_Connection> predicate)
		{
			return FindListElement(() => Lists.GetCMIOB_ConnectionList(), predicate);
		}

		/// <summary>
		/// The adapter the connection runs over (same adapter GUID), or null.
		/// </summary>
		private CMIOB_Adapter GetAdapterForWANConnectionOrDefault(CMIOB_Connection wan_conn)
		{
			return FindListElement(() => Lists.GetCMIOB_AdapterList(), (CMIOB_Adapter adapter) => adapter.wmiGUID == wan_conn.AdapterGUID);
		}

		public CMIOB_Adapter FindFirstOrDefaultAdapterForConnection(CMIOB_Connection defaultRouteConnection)
		{
			return GetAdapterForWANConnectionOrDefault(defaultRouteConnection);
		}

		/// <summary>
		/// The BSSID record of the SSID on the adapter, or null.
		/// </summary>
		public CMIOB_WLanBssid GetWLanBssid(Guid guid, string ssid)
		{
			return FindListElement(() => Lists.GetCMIOB_WLanBssidList(), (CMIOB_WLanBssid bssid) => bssid.AdapterGuid == guid && string.Equals(bssid.Ssid, ssid));
		}

		/// <summary>
		/// The RAS entry with the GUID, or null; with detected_only only a detected entry counts.
		/// </summary>
		public CMIOB_RASEntry GetRASEntry(Guid guid, bool detected_only)
		{
			return FindListElement(() => Lists.GetCMIOB_RASEntryList(), (CMIOB_RASEntry entry) => entry.Guid == guid && (!detected_only || entry.Visibility == Visibility.Detected));
		}
	}
}
