/*
 * Keeps the stored state of a TR-064 router as a data-contract object, with two nested data
 * classes for extended WLAN/VoIP status and device info. A new instance gets a fresh ID and type
 * tag, is filled from a query, and is then folded into a stored copy with Merge, which passes
 * every field through the shared merge helpers and returns one running change value. Serialnumber
 * serves as the key: DBEqual compares on it and Merge never assigns it, only logging
 * disagreements. DBInit clears the connection and status fields while keeping identity,
 * provisioning code, bit rates and byte counters.
 */
namespace Fendavel.MInfraIS2.Info
{
	#region Using directives

	using Fendavel.MInfraIS2.Info;
	using Fendavel.MSystemHlp;
	using Fendavel.MSystemHlp.Container;
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.Runtime.Serialization;

	#endregion Using directives

	[Serializable]
	[DataContract]
	public class CMIOB_TR64Router : CMIOB_VisibilityBaseOb, IDBHelper<CMIOB_TR64Router>
	{
		/// <summary>
		/// The Order values fix the serialized member order; a new member takes the next free
		/// number after 29 so existing data keeps its layout.
		/// </summary>
		[DataMemberAttribute(Order = 1)]
		public string Serialnumber { get; set; }
		[DataMemberAttribute(Order = 2)]
		public string Modelname { get; set; }

		[DataMemberAttribute(Order = 3)]
		public InfoRouterType RouterType { get; set; }
		[DataMemberAttribute(Order = 4)]
		public string Firmwareversion { get; set; }

		[DataMemberAttribute(Order = 5)]
		public string LocalIPAddr { get; set; }

		[DataMemberAttribute(Order = 6)]
		public MACAddress MacAddressRtr { get; set; }

		[DataMemberAttribute(Order = 7)]
		public string DeviceIDAdapterLastSeen_Ref { get; set; }

		[DataMemberAttribute(Order = 8)]
		public bool IsWANConnected { get; set; }
		[DataMemberAttribute(Order = 9)]
		public string WANIpAddr { get; set; }
		[DataMemberAttribute(Order = 10)]
		public string LastConnectionError { get; set; }
		[DataMemberAttribute(Order = 11)]
		public string InetStatus { get; set; }
		[DataMemberAttribute(Order = 12)]
		public long DownstreamBitRate { get; set; }
		[DataMemberAttribute(Order = 13)]
		public long UpstreamBitRate { get; set; }

		[DataMemberAttribute(Order = 14)]
		public string ProvisioningCode { get; set; }

		[DataMemberAttribute(Order = 15)]
		public long UpTime { get; set; }      //Uptime in sec.

		[DataMemberAttribute(Order = 16)]
		public bool WanIPDetectable { get; set; }

		[DataMemberAttribute(Order = 17)]
		public bool LastDetectSuccessful { get; set; }

		[DataMemberAttribute(Order = 18)]
		public bool LastStatusSuccessfull { get; set; }

		[DataMemberAttribute(Order = 19)]
		public bool IsTR064 { get; set; }

		[DataMemberAttribute(Order = 20)]
		public bool IsTOnlineProvider { get; set; }
		[DataMemberAttribute(Order = 21)]
		public long WANUpTime { get; set; }      //Uptime in sec.
		[DataMemberAttribute(Order = 22)]
		public RTR_CONNECTION_STATUS Connection_Status { get; set; }
		[DataMemberAttribute(Order = 23)]
		public RouterStatusExtData StatusExtData { get; set; }


		/// <summary>
		/// DataContractSerializer also writes private members marked DataMember, so only this
		/// backing property is stored. On deserialization it is filled directly, bypassing the
		/// DeviceInfo setter, so the flat fields keep their own stored values.
		/// </summary>
		[DataMemberAttribute(Order = 24)]
		private DeviceInfo_GetInfo _DeviceInfo { get; set; }

		public DeviceInfo_GetInfo DeviceInfo
		{
			// Creates an empty instance on first read, so callers never get null; that instance
			// leaves Modelname and the other flat fields untouched.
			get
			{
				if (_DeviceInfo == null)
				{
					_DeviceInfo = new DeviceInfo_GetInfo();
				}
				return _DeviceInfo;
			}
			set
			{
				_DeviceInfo = value;
				// Copies four values into the flat properties only when a non-null object is set;
				// setting null keeps the flat values and the next read builds an empty instance.
				if (value != null)
				{
					Modelname = value.Modelname;
					Firmwareversion = value.Firmwareversion;
					ProvisioningCode = value.ProvisioningCode;
					UpTime = value.UpTime;
				}
			}
		}

		[DataMemberAttribute(Order = 25)]
		public Adapter_RefList Adapter_RefList { get; set; }

		[DataMemberAttribute(Order = 26)]
		public string LastAuthErrorInfo { get; set; }

		[DataMemberAttribute(Order = 27)]
		public uint TotalBytesReceived { get; set; }

		[DataMemberAttribute(Order = 28)]
		public uint TotalBytesSent { get; set; }

		[DataMemberAttribute(Order = 29)]
		public string WANAccessMode { get; set; }

		/// <summary>
		/// Both constructors create the adapter list because DBInit and Merge use it without a null
		/// check.
		/// </summary>
		public CMIOB_TR64Router() : base()
		{
			this.InitBase();
			this.Adapter_RefList = new Adapter_RefList();
		}

		public CMIOB_TR64Router(string Serialnumber) : base()
		{
			this.InitBase();
			this.Serialnumber = Serialnumber;
			this.Adapter_RefList = new Adapter_RefList();
		}

		#region Implement Interface IDBHelper

		void InitBase()
		{
			// Each construction draws a new Guid, so two objects for the same router differ in ID
			// and are matched by Serialnumber instead.
			this.ID = Guid.NewGuid();
			this.Typ = CMIOBObjectType.TR64Router;
			this.Description = "CMIOB_TR64Router";
			base.Visibility = Visibility.NotInit;
			this.isSignaled = false;
		}

		override public string ToString()
		{
			// Serialnumber must be non-null here, which the parameterless constructor does not
			// ensure. With serial "X1" and null model and firmware this gives "X1[<model> FW:0]".
			return Serialnumber.ToString() + "[" + (this.Modelname != null ? this.Modelname.ToString() : "<model>") +
				" FW:" + (this.Firmwareversion != null ? this.Firmwareversion.ToString() : "0") + "]";
		}

		override public string ToExtString()
		{
			return this.ToString() + "<" + Visibility.ToString() + ">";
		}

		/// <summary>
		/// Returns true for every instance without reading any field.
		/// </summary>
		public bool IsSpeedport()
		{
			return (true);
		}

		public bool DBEqual(CMIOB_TR64Router source)
		{
			// Ordinal, case-insensitive match, so "ab12" equals "AB12"; this.Serialnumber must be
			// non-null.
			return (Serialnumber.Equals(source.Serialnumber, StringComparison.OrdinalIgnoreCase));
		}


		public int Merge(CMIOB_TR64Router source)
		{
			// Each merge helper receives this value by ref and adds to it, so the result reflects
			// changes across all fields, nested objects and the base merge.
			int changesBitMask = 0;

			//Check if Key Attributes do overwrite an existing value (not allowed!!)
			if (this.Serialnumber == null && source.Serialnumber != null)
			{
				Debugout(@"KEYOVERWRITE prevented this.Serialnumber: null vs. DeviceInfo.Serialnumber: " + source.Serialnumber);
			}
			else if (source.Serialnumber == null && this.Serialnumber != null)
			{
				Debugout(@"KEYOVERWRITE prevented this.Serialnumber: " + this.Serialnumber + @" vs. DeviceInfo.Serialnumber: null ");
			}
			else if (this.Serialnumber != null && !String.Equals(this.Serialnumber, source.Serialnumber))
			{
				Debugout(@"KEYOVERWRITE prevented Serialnumber: " + this.Serialnumber + @" vs. source.Serialnumber: " + source.Serialnumber);
			}

			//Merge all Attributes  
			this.Modelname = CMIOB_BaseOb.MergeStrings(this.Modelname, source.Modelname, ref changesBitMask);
			this.RouterType = CMIOB_BaseOb.Merge4ToString(this.RouterType, source.RouterType, ref changesBitMask);
			this.Firmwareversion = CMIOB_BaseOb.MergeStrings(this.Firmwareversion, source.Firmwareversion, ref changesBitMask);
			this.LocalIPAddr = CMIOB_BaseOb.MergeStrings(this.LocalIPAddr, source.LocalIPAddr, ref changesBitMask);
			this.MacAddressRtr = CMIOB_BaseOb.MergeValue(this.MacAddressRtr, source.MacAddressRtr, ref changesBitMask);
			this.DeviceIDAdapterLastSeen_Ref = CMIOB_BaseOb.MergeStrings(this.DeviceIDAdapterLastSeen_Ref, source.DeviceIDAdapterLastSeen_Ref, ref changesBitMask);
			this.IsWANConnected = CMIOB_BaseOb.Merge4ToString(this.IsWANConnected, source.IsWANConnected, ref changesBitMask);
			this.WANIpAddr = CMIOB_BaseOb.MergeStrings(this.WANIpAddr, source.WANIpAddr, ref changesBitMask);
			this.LastConnectionError = CMIOB_BaseOb.MergeStrings(this.LastConnectionError, source.LastConnectionError, ref changesBitMask);
			this.InetStatus = CMIOB_BaseOb.MergeStrings(this.InetStatus, source.InetStatus, ref changesBitMask);
			this.DownstreamBitRate = CMIOB_BaseOb.Merge4ToString(this.DownstreamBitRate, source.DownstreamBitRate, ref changesBitMask);
			this.UpstreamBitRate = CMIOB_BaseOb.Merge4ToString(this.UpstreamBitRate, source.UpstreamBitRate, ref changesBitMask);
			this.ProvisioningCode = CMIOB_BaseOb.MergeStrings(this.ProvisioningCode, source.ProvisioningCode, ref changesBitMask);
			this.UpTime = CMIOB_BaseOb.Merge4ToString(this.UpTime, source.UpTime, ref changesBitMask);
			this.WanIPDetectable = CMIOB_BaseOb.Merge4ToString(this.WanIPDetectable, source.WanIPDetectable, ref changesBitMask);
			this.LastDetectSuccessful = CMIOB_BaseOb.Merge4ToString(this.LastDetectSuccessful, source.LastDetectSuccessful, ref changesBitMask);
			this.LastStatusSuccessfull = CMIOB_BaseOb.Merge4ToString(this.LastStatusSuccessfull, source.LastStatusSuccessfull, ref changesBitMask);
			this.IsTR064 = CMIOB_BaseOb.Merge4ToString(this.IsTR064, source.IsTR064, ref changesBitMask);
			this.IsTOnlineProvider = CMIOB_BaseOb.Merge4ToString(this.IsTOnlineProvider, source.IsTOnlineProvider, ref changesBitMask);
			this.WANUpTime = CMIOB_BaseOb.Merge4ToString(this.WANUpTime, source.WANUpTime, ref changesBitMask);
			this.Connection_Status = CMIOB_BaseOb.Merge4ToString(this.Connection_Status, source.Connection_Status, ref changesBitMask);
			// Nested objects go through the local merge helpers, which can replace, clear or
			// update the target in place.
			this.StatusExtData = MergeRouterStatusExtData(this.StatusExtData, source.StatusExtData, ref changesBitMask);
			// Stored in the backing field, not through the DeviceInfo setter, so an empty DeviceInfo
			// does not copy null over the Modelname, Firmwareversion, ProvisioningCode and UpTime
			// just merged above. If the merged DeviceInfo is null, the next read of DeviceInfo
			// creates an empty instance.
			this._DeviceInfo = MergeDeviceInfo_GetInfo(this.DeviceInfo, source.DeviceInfo, ref changesBitMask);
			// Adapter references are merged by the list type's own static method with the same
			// running value.
			this.Adapter_RefList = Adapter_RefList.MergeAdapter_RefList(this.Adapter_RefList, source.Adapter_RefList, ref changesBitMask);

			this.LastAuthErrorInfo = CMIOB_BaseOb.MergeStrings(this.LastAuthErrorInfo, source.LastAuthErrorInfo, ref changesBitMask);
			this.TotalBytesReceived = CMIOB_BaseOb.Merge4ToString(this.TotalBytesReceived, source.TotalBytesReceived, ref changesBitMask);
			this.TotalBytesSent = CMIOB_BaseOb.Merge4ToString(this.TotalBytesSent, source.TotalBytesSent, ref changesBitMask);
			this.WANAccessMode = CMIOB_BaseOb.MergeStrings(this.WANAccessMode, source.WANAccessMode, ref changesBitMask);

			// The two-argument overload runs last, on the same running value, so the returned
			// value also covers what that overload merges.
			this.Merge(source, ref changesBitMask);

			return changesBitMask;
		}

		RouterStatusExtData MergeRouterStatusExtData(RouterStatusExtData childTarget, RouterStatusExtData childSource, ref int ChangesBitMask)
		{
			// Null target with a non-null source takes the source object itself, so both routers
			// then share one instance; two nulls change nothing and add nothing.
			if (childTarget == null)
			{
				if (childSource != null)
				{
					childTarget = childSource;
					ChangesBitMask += 1;
				}
			}
			else if (childSource == null)
			{
				// A null source clears existing extended data and counts as one change.
				childTarget = childSource;
				ChangesBitMask += 1;
			}
			else
			{
				childTarget.WLANBeacon = CMIOB_BaseOb.MergeStrings(childTarget.WLANBeacon, childSource.WLANBeacon, ref ChangesBitMask);
				childTarget.WLANBSSID = CMIOB_BaseOb.MergeStrings(childTarget.WLANBSSID, childSource.WLANBSSID, ref ChangesBitMask);
				childTarget.WLANSSID = CMIOB_BaseOb.MergeStrings(childTarget.WLANSSID, childSource.WLANSSID, ref ChangesBitMask);
				childTarget.WLANEnabled = CMIOB_BaseOb.Merge4ToString(childTarget.WLANEnabled, childSource.WLANEnabled, ref ChangesBitMask);

				// If either list is null the source list is taken and one change is counted, even
				// when both are null.
				if (childSource.NotVoIPEntries == null || childTarget.NotVoIPEntries == null)
				{
					childTarget.NotVoIPEntries = childSource.NotVoIPEntries;
					ChangesBitMask += 1;
				}
				else if (childSource.NotVoIPEntries.Count != childTarget.NotVoIPEntries.Count)
				{
					childTarget.NotVoIPEntries = childSource.NotVoIPEntries;
					ChangesBitMask += 1;
				}
				else
				{
					// Lists of equal length are walked pair by pair. Elements are cast to string,
					// so a non-string element throws InvalidCastException. A pair where either
					// side is null counts as equal. Example: target ["a","b"], source ["a","c"]
					// differ at the second pair, so the source list replaces the target and one
					// change is added.
					IEnumerator enumT = childTarget.NotVoIPEntries.GetEnumerator();
					IEnumerator enumS = childSource.NotVoIPEntries.GetEnumerator();
					if (enumT != null && enumS != null)
					{
						bool EqualData = true;
						while (enumS.MoveNext())
						{
							if (enumT.MoveNext())
							{
								string s1 = (string)enumS.Current;
								string s2 = (string)enumT.Current;
								if (s1 != null && s2 != null && !s1.Equals(s2))
								{
									EqualData = false;
									break;
								}
							}
						}
						if (EqualData == false)
						{
							// Replacement assigns the source's ArrayList reference, so later edits
							// to one list show in the other.
							childTarget.NotVoIPEntries = childSource.NotVoIPEntries;
							ChangesBitMask += 1;
						}
					}
				}

				// Same rules as the non-VoIP list above: null on either side or a different count
				// replaces the list, otherwise elements are compared in order.
				if (childSource.VoIPEntries == null || childTarget.VoIPEntries == null)
				{
					childTarget.VoIPEntries = childSource.VoIPEntries;
					ChangesBitMask += 1;
				}
				else if (childSource.VoIPEntries.Count != childTarget.VoIPEntries.Count)
				{
					childTarget.VoIPEntries = childSource.VoIPEntries;
					ChangesBitMask += 1;
				}
				else
				{
					IEnumerator enumT = childTarget.VoIPEntries.GetEnumerator();
					IEnumerator enumS = childSource.VoIPEntries.GetEnumerator();
					if (enumT != null && enumS != null)
					{
						bool EqualData = true;
						while (enumS.MoveNext())
						{
							if (enumT.MoveNext())
							{
								string s1 = (string)enumS.Current;
								string s2 = (string)enumT.Current;
								if (s1 != null && s2 != null && !s1.Equals(s2))
								{
									EqualData = false;
									break;
								}
							}
						}
						if (EqualData == false)
						{
							childTarget.VoIPEntries = childSource.VoIPEntries;
							ChangesBitMask += 1;
						}
					}
				}

				childTarget.LastDataRead = CMIOB_BaseOb.Merge4ToString(childTarget.LastDataRead, childSource.LastDataRead, ref ChangesBitMask);
			}
			// Returns the possibly replaced or null object; the caller must store this result,
			// since replacing or clearing only changes the local parameter.
			return childTarget;
		}


		/// <summary>
		/// This follows the same null rules as MergeRouterStatusExtData. A null source clears the
		/// target; the caller keeps the flat fields it merged either way.
		/// </summary>
		DeviceInfo_GetInfo MergeDeviceInfo_GetInfo(DeviceInfo_GetInfo childTarget, DeviceInfo_GetInfo childSource, ref int ChangesBitMask)
		{
			if (childTarget == null)
			{
				if (childSource != null)
				{
					childTarget = childSource;
					ChangesBitMask += 1;
				}
			}
			else if (childSource == null)
			{
				childTarget = childSource;
				ChangesBitMask += 1;
			}
			else
			{
				childTarget.ManufacturerName = CMIOB_BaseOb.MergeStrings(childTarget.ManufacturerName, childSource.ManufacturerName, ref ChangesBitMask);
				childTarget.ManufacturerOUI = CMIOB_BaseOb.MergeStrings(childTarget.ManufacturerOUI, childSource.ManufacturerOUI, ref ChangesBitMask);
				childTarget.Modelname = CMIOB_BaseOb.MergeStrings(childTarget.Modelname, childSource.Modelname, ref ChangesBitMask);
				childTarget.Description = CMIOB_BaseOb.MergeStrings(childTarget.Description, childSource.Description, ref ChangesBitMask);

				//Check if Key Attributes do overwrite an existing value (not allowed!!)
				if (childTarget.Serialnumber == null)
				{
					childTarget.Serialnumber = childSource.Serialnumber;
				}
				else if (childSource.Serialnumber == null && childTarget.Serialnumber != null)
				{
					Debugout(@"KEYOVERWRITE prevented target.Serialnumber: " + childTarget.Serialnumber + @" vs. DeviceInfo.Serialnumber: null ");
				}
				else if (childTarget.Serialnumber != null && !String.Equals(childTarget.Serialnumber, childSource.Serialnumber))
				{
					Debugout(@"KEYOVERWRITE prevented target.Serialnumber: " + childTarget.Serialnumber + @" vs. DeviceInfo.Serialnumber: " + childSource.Serialnumber);
				}

				childTarget.Firmwareversion = CMIOB_BaseOb.MergeStrings(childTarget.Firmwareversion, childSource.Firmwareversion, ref ChangesBitMask);
				childTarget.HardwareVersion = CMIOB_BaseOb.MergeStrings(childTarget.HardwareVersion, childSource.HardwareVersion, ref ChangesBitMask);
				childTarget.SpecVersion = CMIOB_BaseOb.MergeStrings(childTarget.SpecVersion, childSource.SpecVersion, ref ChangesBitMask);
				childTarget.ProvisioningCode = CMIOB_BaseOb.MergeStrings(childTarget.ProvisioningCode, childSource.ProvisioningCode, ref ChangesBitMask);
				childTarget.UpTime = CMIOB_BaseOb.Merge4ToString(childTarget.UpTime, childSource.UpTime, ref ChangesBitMask);
				childTarget.LastDataRead = CMIOB_BaseOb.Merge4ToString(childTarget.LastDataRead, childSource.LastDataRead, ref ChangesBitMask);
			}

			return childTarget;
		}

		/// <summary>
		/// Called for a reset; base state is cleared first, then the status and error fields below.
		/// </summary>
		override public void DBInit()
		{
			base.DBInit();
			LocalIPAddr = string.Empty;
			IsWANConnected = false;
			WANIpAddr = string.Empty;

			LastConnectionError = string.Empty;
			LastAuthErrorInfo = string.Empty;
			InetStatus = string.Empty;

			//upstream/ downstream not affected to reset

			//Next infos must not be changed durning reset last provisioning code is valuable 


			UpTime = 0L;
			LastDetectSuccessful = false;
			LastStatusSuccessfull = false;
			WANUpTime = 0L;
			Connection_Status = RTR_CONNECTION_STATUS.UNKNOWN;

			//One entry always exists and is used to reset Change state
			if (Adapter_RefList.adapters == null || Adapter_RefList.adapters.Length == 0)
			{
				Adapter_RefList.Add(DeviceIDAdapterLastSeen_Ref, LastModifiedDateTime, Visibility, string.Empty, true, string.Empty, string.Empty, string.Empty);
			}

			Adapter_RefList.DBInit();
		}

		/// <summary>
		/// With the Conditional attribute, calls to these empty methods are dropped at compile time
		/// unless SHOWMERGEREASON is defined.
		/// </summary>
		[Conditional("SHOWMERGEREASON")]
		void ShowMergeReasonInit()
		{
		}

		[Conditional("SHOWMERGEREASON")]
		void ShowMergeReason(int changesBitMask, string strName)
		{
		}

		[Conditional("SHOWMERGEREASON")]
		void SaveMergeReason()
		{
		}

		private void Debugout(string str)
		{
			// Prefixes each message with the object type and ID so log lines from several routers
			// can be told apart.
			OutputHelper.WriteLine(Typ.ToString() + @": " + ID + " " + str);
		}

		#endregion Implement Interface IDBHelper

		/// <summary>
		/// Reads the seventh character of the provisioning code as a number and returns it, or 0
		/// when it cannot. Example: "ABCDEF3XYZ" gives the digit "3", so 3 is returned.
		/// </summary>
		public static int DecodeProvisioningCodeConfigured(CMIOB_TR64Router rtr)
		{
			int ret = 0;

			if (!string.IsNullOrEmpty(rtr.ProvisioningCode))
			{
				try
				{
					// A code shorter than seven characters makes Substring throw
					// ArgumentOutOfRangeException, which is caught and leaves the result 0.
					string part = rtr.ProvisioningCode.Substring(6, 1);
					Int16 conf = 0;
					// A non-digit character fails TryParse and also leaves 0.
					if (Int16.TryParse(part, out conf))
					{
						ret = conf;
					}
				}
				catch (ArgumentOutOfRangeException) { ; }
			}
			return ret;
		}
	}


	/// <summary>
	/// Extended status read from the router: WLAN settings, two string lists compared element by
	/// element during merge, and the time of the last read.
	/// </summary>
	[Serializable]
	[DataContract]
	public class RouterStatusExtData
	{
		[DataMemberAttribute(Order = 1)]
		public string WLANBeacon { get; set; }
		[DataMemberAttribute(Order = 2)]
		public string WLANBSSID { get; set; }
		[DataMemberAttribute(Order = 3)]
		public string WLANSSID { get; set; }
		[DataMemberAttribute(Order = 4)]
		public bool WLANEnabled { get; set; }

		[DataMemberAttribute(Order = 5)]
		public ArrayList NotVoIPEntries { get; set; }

		[DataMemberAttribute(Order = 6)]
		public ArrayList VoIPEntries { get; set; }

		[DataMemberAttribute(Order = 7)]
		public DateTime LastDataRead { get; set; }

		public RouterStatusExtData()
		{
		}
	}


	/// <summary>
	/// Holds the device-info fields; Modelname, Firmwareversion, ProvisioningCode and UpTime are
	/// also copied onto the router's flat properties when an instance is set through DeviceInfo.
	/// </summary>
	[Serializable]
	[DataContract]
	public class DeviceInfo_GetInfo
	{
		[DataMemberAttribute(Order = 1)]
		public string ManufacturerName { get; set; }
		[DataMemberAttribute(Order = 2)]
		public string ManufacturerOUI { get; set; }
		[DataMemberAttribute(Order = 3)]
		public string Modelname { get; set; }
		[DataMemberAttribute(Order = 4)]
		public string Description { get; set; }
		[DataMemberAttribute(Order = 5)]
		public string Serialnumber { get; set; }

		[DataMemberAttribute(Order = 6)]
		public string Firmwareversion { get; set; }
		[DataMemberAttribute(Order = 7)]
		public string HardwareVersion { get; set; }
		[DataMemberAttribute(Order = 8)]
		public string SpecVersion { get; set; }
		[DataMemberAttribute(Order = 9)]
		public string ProvisioningCode { get; set; }

		//Uptime in sec.
		[DataMemberAttribute(Order = 10)]
		public long UpTime { get; set; }

		[DataMemberAttribute(Order = 11)]
		public DateTime LastDataRead { get; set; }

		public DeviceInfo_GetInfo()
		{
		}
	}
}
