/*
 * Models one network connection (RAS, router, WLAN, LAN, WAN or unknown) as a serializable
 * data-contract record whose key is an MD5 hex digest of its connection type and identifying
 * string. The typed constructor derives that key and fills the one key field that fits the type.
 * DBEqual compares only the digest, so a caller can match a fresh record against a stored one.
 * Merge then folds the fresh values into the stored record and returns a count of what changed,
 * handing the nested WANConnectionData to that class's own Merge. DBInit clears the live status
 * fields while leaving identity and descriptive fields in place.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Diagnostics;

// MSystemHelpers:
using Fendavel.MSystemHlp.Container;  //for Enum to String, MACAddress
using Fendavel.MSystemHlp.WLAN;

namespace Fendavel.MInfraIS2.Info
{
    /*=======================================
     * NetMon Connection
     * 
    =========================================*/
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute]
    public class CMIOB_Connection : CMIOB_BaseOb, IDBHelper<CMIOB_Connection>
    {
        #region dbkeys
        // same value as ConnectionRef on DB, 
        [System.Runtime.Serialization.DataMemberAttribute(Order = 1)]
        public string eConnectionTypeSNrOrBSSIDOrMACOrRuidHash
        { get; set; } // key (we do not want many entries with same key)

        // additional keys for this type
        [System.Runtime.Serialization.DataMemberAttribute(Order = 2)]
        public Guid RASGuidEntry_Key
        { get; set; }
        /// <summary>
        /// Filled by the WLAN constructor from the first part of the serial string. Merge copies it
        /// only into a record where it is still null; it never overwrites an existing value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order = 3)]
        public MACAddress WLANBSSID_Key
        { get; set; }
        /// <summary>
        /// Shared key field for Router, LAN and WAN connections: all three constructor cases store
        /// the raw serial string here, and GetIdentifier4eConnectionType reads it back for the same
        /// three types.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order = 4)]
        public string RtrSerialnumber_Key
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 5)]
        public MACAddress RtrWLANMAC_Key
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 6)]
        public MACAddress RtrLANMAC_Key
        { get; set; }
        #endregion dbkeys

        #region content
        // Presence

        [System.Runtime.Serialization.DataMemberAttribute(Order = 7)]
        public ConnectionType eConnectionType
        { get; set; }

        /// <summary>
        /// Most status values here come in pairs of a current value and a matching Last value.
        /// Merge and DBInit handle each member of a pair on its own, so neither method moves the
        /// current value into its Last counterpart.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order = 8)]
        public bool bHttpINetAccessChecked
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 9)]
        public bool bHttpINetAvailable
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 10)]
        public bool bLastHttpINetAvailable
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 11)]
        public bool bHttpProxyInUse
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 12)]
        public bool bLastHttpProxyInUse
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 13)]
        public string ExternalIPAddress
        { get; set; }       // external IP as seen by INet
        [System.Runtime.Serialization.DataMemberAttribute(Order = 14)]
        public string LastExternalIPAddress
        { get; set; }

        // LAN ionformation
        [System.Runtime.Serialization.DataMemberAttribute(Order = 15)]
        public AdapterStateValues LanAdapterState
        { get; set; }

        // RAS information
        [System.Runtime.Serialization.DataMemberAttribute(Order = 16)]
        public string RASEntryName
        { get; set; }       // Friendly name of the RAS Entry
        [System.Runtime.Serialization.DataMemberAttribute(Order = 17)]
        public string RASDeviceType
        { get; set; }       // Device "Type"
        [System.Runtime.Serialization.DataMemberAttribute(Order = 18)]
        public string RASDeviceName
        { get; set; }       // Device Name e.g. COM1, COM2 ...
        [System.Runtime.Serialization.DataMemberAttribute(Order = 19)]
        public string RASPhonebook
        { get; set; }       // Phonebook
        /// <summary>
        /// The constructor never sets this value, so it stays 0 until a Merge copies a value from
        /// another record.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order = 20)]
        public int RASSubEntry
        { get; set; }       // Zero or Subentry number
        [System.Runtime.Serialization.DataMemberAttribute(Order = 21)]
        public bool RASConnected
        { get; set; }       // True if Established 
        [System.Runtime.Serialization.DataMemberAttribute(Order = 22)]
        public bool LastRASConnected
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 23)]
        public string RASWANIpAddr
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 24)]
        public string LastRASWANIpAddr
        { get; set; }

        // WLAN related info
        [System.Runtime.Serialization.DataMemberAttribute(Order = 25)]
        public WlanConnectionState WLANConnectedState
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 26)]
        public WlanConnectionState LastWLANConnectedState
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 27)]
        public string WLANSSID
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 28)]
        public string LastWLANSSID
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 29)]
        public int WLANRssi
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 30)]
        public Dot11AuthAlgorithm WLANAuthentication
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 31)]
        public Dot11CipherAlgorithm WLANEncryption
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 32)]
        public Dot11BssType WLANInfrastructureMode
        { get; set; }

        // Router related info
        [System.Runtime.Serialization.DataMemberAttribute(Order = 33)]
        public bool RtrVisibile
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 34)]
        public bool RtrIsWANConnected
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 35)]
        public bool LastRtrIsWANConnected
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 36)]
        public string RtrWANIpAddr
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 37)]
        public string LastRtrWANIpAddr
        { get; set; }

        // Common possible keys/additional information
        [System.Runtime.Serialization.DataMemberAttribute(Order = 38)]
        public string WLANorRtrDeviceID // else it is parts of WLANBSSID_Key.ToString()
        { get; set; }

        // common information
        [System.Runtime.Serialization.DataMemberAttribute(Order = 39)]
        public Guid AdapterGUID
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 40)]
        public bool IsBestRoute
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 41)]
        public bool IsBestProxyRoute
        { get; set; }

        // WLAN info
        [System.Runtime.Serialization.DataMemberAttribute(Order = 42)]
        public string WLANProfile
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 43)]
        public string LastWLANProfile
        { get; set; }

        // Category based on Vista Networkclassification
        [System.Runtime.Serialization.DataMemberAttribute(Order = 44)]
        public NetworkCategory Category
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 45)]
        public Guid VistaNetworkGuid
        { get; set; }

        // WAN profile or utilize information calculated by the CMIOB_ConnectionMgr merge function
        // BestProxyConnections - ueber welche Connection wird der HTTPProxy angesprochen ...
        [System.Runtime.Serialization.DataMemberAttribute(Order = 46)]
        public WANConnectionData WANConnData
        { get; set; }

        /// <summary>
        /// DBInit resets this flag and its Last counterpart to false. It is separate from
        /// bHttpINetAvailable, and no code here derives one flag from the other.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order = 47)]
        public bool ReliableINetAvailable
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 48)]
        public bool LastReliableINetAvailable
        { get; set; }
        #endregion content
        
        // Constructors
        public CMIOB_Connection(ConnectionType eConnectionType, string Serialnumber)
        {
            // Comp LanInfo
            InitBase();
            // LanInfo specific
            eConnectionTypeSNrOrBSSIDOrMACOrRuidHash = ComputeMD5Hash(eConnectionType, Serialnumber); // Key generation
            // The type is stored before the switch because the switch reads this.eConnectionType,
            // not the parameter.
            this.eConnectionType = eConnectionType;
            switch (this.eConnectionType)
            {
                case ConnectionType.RAS:
                    // For RAS the serial must be GUID text. Guid's constructor throws
                    // FormatException otherwise, so construction fails before any key field is
                    // set.
                    this.RASGuidEntry_Key = new Guid(Serialnumber);
                    break;
                case ConnectionType.Router:
                    this.RtrSerialnumber_Key = Serialnumber;
                    break;
                case ConnectionType.WLAN:
                    // For WLAN the serial must start with a 17-character MAC text such as
                    // "00:11:22:33:44:55". It is followed by one separator character, and the
                    // device ID takes everything from index 18. A serial shorter than 18
                    // characters makes Substring throw ArgumentOutOfRangeException.
                    string aMac = Serialnumber.Substring(0, 17);
                    this.WLANBSSID_Key = MACAddress.Parse(aMac);
                    this.WLANorRtrDeviceID = Serialnumber.Substring(18);
                    break;
                case ConnectionType.LAN:
                    this.RtrSerialnumber_Key = Serialnumber;
                    break;
                case ConnectionType.WAN:
                    RtrSerialnumber_Key = Serialnumber;
                    // Only WAN connections start with a WANConnectionData instance. Records of
                    // every other type keep WANConnData null until a Merge or direct assignment
                    // fills it.
                    WANConnData = new WANConnectionData();
                    break;
                case ConnectionType.Unknown:
                default:
                    break;
            }
        }
        /// <summary>
        /// Every instance built this way gets the same key, the digest of "UNKNOWN::", so DBEqual
        /// treats any two default-constructed records as equal.
        /// </summary>
        public CMIOB_Connection()
        {
            // Comp Basic information
            InitBase();
            // LanInfo specific
            this.eConnectionTypeSNrOrBSSIDOrMACOrRuidHash = CMIOB_Connection.ComputeMD5Hash(ConnectionType.Unknown, string.Empty); // Key generation
            this.eConnectionType = ConnectionType.Unknown;
        }
        private void InitBase()
        {
            // Comp Basic information
            ID = Guid.NewGuid();
            // Both constructors run this, so each new instance gets a fresh random ID. Two records
            // with the same connection key still carry different IDs.
            Typ = CMIOBObjectType.Connection;
            Description = "Connection";

            isSignaled = false;
        }
        public static string ComputeMD5Hash(ConnectionType eConnectionType, string SerialnumberOrBSSIDOrMACOrRuid)
        {
            StringBuilder sHash = new StringBuilder();
            MD5 md5Hash = MD5.Create();

            // The type name and the identifier are joined with "::" and upper-cased with the
            // invariant culture before hashing. For example, (WLAN, "ab") and (WLAN, "AB") both
            // hash "WLAN::AB", so the key ignores the case of the identifier.
            string compare = eConnectionType.ToString() + "::" + SerialnumberOrBSSIDOrMACOrRuid;    
            compare = compare.ToUpper (System.Globalization.CultureInfo.InvariantCulture);
            
            byte[] data;
            // The using block disposes the MD5 instance once ComputeHash returns, so each call
            // creates and releases its own hasher.
            using (md5Hash)
                data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes (compare));
            // MD5 yields 16 bytes, and "x2" writes each byte as two lowercase hex digits, so the
            // key is always 32 characters long.
            for (int i = 0; i < data.Length; i++)
            {
                sHash.Append(data[i].ToString("x2"));
            }
            return sHash.ToString();
        }
        public static bool VerifyMd5Hash(ConnectionType eConnectionType, string SerialnumberOrBSSIDOrMACOrRuid, string hash)
        {
            // Hash the input.
            string hashOfInput = ComputeMD5Hash (eConnectionType, SerialnumberOrBSSIDOrMACOrRuid);
            // The comparison ignores case, so a stored hash written in uppercase hex still matches
            // the lowercase output of ComputeMD5Hash.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            if (comparer.Compare(hashOfInput, hash) == 0)
                return true;
            
            return false;
        }
        public string GetIdentifier4eConnectionType()
        {
            string result = null;
            // The switch is driven by the stored type, so a record whose type changed through
            // Merge reports the key field that belongs to its new type.
            switch (eConnectionType)
            {
                case ConnectionType.RAS:
                    result = this.RASGuidEntry_Key.ToString();
                    break;
                case ConnectionType.WLAN:
                    // BSSID text and device ID are joined with no separator. That differs from the
                    // serial layout the WLAN constructor parses, which has one character between
                    // them.
                    result = this.WLANBSSID_Key.ToString() + this.WLANorRtrDeviceID.ToString();
                    break;
                case ConnectionType.Router:
                    // The Router case returns the field unchanged, so it can return null when no
                    // serial was ever stored.
                    result = this.RtrSerialnumber_Key;
                    break;
                case ConnectionType.LAN:
                    result = this.RtrSerialnumber_Key.ToString();
                    break;
                case ConnectionType.WAN:
                    result = this.RtrSerialnumber_Key.ToString();
                    break;
                case ConnectionType.Unknown:
                default:
                    result = string.Empty;
                    break;
            }
            return result;
        }
        #region Formatter und Information
        public static string GenerateWlanHashbase(string connectedBssid, string adapterDeviceID)
        {
            // Plain concatenation with no separator, giving the same shape as the WLAN branch of
            // GetIdentifier4eConnectionType.
            return connectedBssid + adapterDeviceID;
        }
        public override string ToString()
        {
            // Produces "Type[identifier]", for example "Router[SN123]" for a router record whose
            // serial is SN123.
            string aString = this.eConnectionType.ToString() + "[" + GetIdentifier4eConnectionType() + "]";
            return aString;
        }
        public override string ToExtString()
        {
            string aString;
            ConnectionType eConType = this.eConnectionType;

            switch (eConType)
            {
                case ConnectionType.WLAN:
                    // WLAN output shows the BSSID, at most the first 5 characters of the device
                    // ID, the connection state and the SSID. Each missing BSSID or device ID is
                    // shown as "..". Every other type falls back to ToString.
                    aString = string.Format("{0}[{1}{2} {3}]:: {4}",
                    this.eConnectionType.ToString(),
                    (this.WLANBSSID_Key != null ? this.WLANBSSID_Key.ToString() : ".."),
                    (!string.IsNullOrEmpty (this.WLANorRtrDeviceID)) ? this.WLANorRtrDeviceID.Substring(0, Math.Min(5, this.WLANorRtrDeviceID.Length)) : "..", 
                    this.WLANConnectedState.ToString(),
                    this.WLANSSID );
                    break;
                default:
                    aString = ToString();
                    break;
            }
            return aString;
        }
        #endregion Formatter und Information
        #region Teilfunktion fuer ConnectionMgr 

        public bool DBEqual(CMIOB_Connection source)
        {
            // Only the digest key is compared, so two records built from the same type and
            // identifier match whatever their other fields hold. Source must be non-null.
            return (this.eConnectionTypeSNrOrBSSIDOrMACOrRuidHash == source.eConnectionTypeSNrOrBSSIDOrMACOrRuidHash);
        }
        public int Merge(CMIOB_Connection source)
        {
            // Used as a running count, not as bit flags: each helper below gets it by ref and the
            // WAN-data step adds one. A result of 0 means nothing was reported as changed.
            int ChangesBitMask = 0;

            // merge only if not set or more recent
            if ((null == this.WLANBSSID_Key) && (null != source.WLANBSSID_Key))
            {
                this.WLANBSSID_Key = source.WLANBSSID_Key;
                ChangesBitMask++;
            }
            // Each field is passed through a helper along with its source counterpart, and the
            // helper's return value becomes the field's new value. The digest and every key field
            // except WLANBSSID_Key are left untouched. Source must be non-null because every line
            // dereferences it.
            this.eConnectionType = Merge4ToString<ConnectionType>(this.eConnectionType, source.eConnectionType, ref ChangesBitMask);
            this.bHttpINetAccessChecked = Merge4ToString<bool>(this.bHttpINetAccessChecked, source.bHttpINetAccessChecked, ref ChangesBitMask);
            this.bHttpINetAvailable = Merge4ToString<bool>(this.bHttpINetAvailable, source.bHttpINetAvailable, ref ChangesBitMask);
            this.bLastHttpINetAvailable = Merge4ToString<bool>(this.bLastHttpINetAvailable, source.bLastHttpINetAvailable, ref ChangesBitMask);
            this.bHttpProxyInUse = Merge4ToString<bool>(this.bHttpProxyInUse, source.bHttpProxyInUse, ref ChangesBitMask);
            this.bLastHttpProxyInUse = Merge4ToString<bool>(this.bLastHttpProxyInUse, source.bLastHttpProxyInUse, ref ChangesBitMask);
            this.ExternalIPAddress = MergeStrings(this.ExternalIPAddress, source.ExternalIPAddress, ref ChangesBitMask);
            this.LastExternalIPAddress = MergeStrings(this.LastExternalIPAddress, source.LastExternalIPAddress, ref ChangesBitMask);

            this.LanAdapterState = Merge4ToString<AdapterStateValues>(this.LanAdapterState, source.LanAdapterState, ref ChangesBitMask);

            this.RASEntryName = MergeStrings(this.RASEntryName, source.RASEntryName, ref ChangesBitMask);
            this.RASDeviceType = MergeStrings(this.RASDeviceType, source.RASDeviceType, ref ChangesBitMask);
            this.RASDeviceName = MergeStrings(this.RASDeviceName, source.RASDeviceName, ref ChangesBitMask);
            this.RASPhonebook = MergeStrings(this.RASPhonebook, source.RASPhonebook, ref ChangesBitMask);
            this.RASSubEntry = Merge4ToString<int>(this.RASSubEntry, source.RASSubEntry, ref ChangesBitMask);
            this.RASConnected = Merge4ToString<bool>(this.RASConnected, source.RASConnected, ref ChangesBitMask);
            this.LastRASConnected = Merge4ToString<bool>(this.LastRASConnected, source.LastRASConnected, ref ChangesBitMask);
            this.RASWANIpAddr = MergeStrings(this.RASWANIpAddr, source.RASWANIpAddr, ref ChangesBitMask);
            this.LastRASWANIpAddr = MergeStrings(this.LastRASWANIpAddr, source.LastRASWANIpAddr, ref ChangesBitMask);

            this.WLANConnectedState = Merge4ToString<WlanConnectionState>(this.WLANConnectedState, source.WLANConnectedState, ref ChangesBitMask);
            this.LastWLANConnectedState = Merge4ToString<WlanConnectionState>(this.LastWLANConnectedState, source.LastWLANConnectedState, ref ChangesBitMask);
            this.WLANSSID = MergeStrings(this.WLANSSID, source.WLANSSID, ref ChangesBitMask);
            this.LastWLANSSID = MergeStrings(this.LastWLANSSID, source.LastWLANSSID, ref ChangesBitMask);
            this.WLANRssi = Merge4ToString<int>(this.WLANRssi, source.WLANRssi, ref ChangesBitMask);
            this.WLANAuthentication = Merge4ToString<Dot11AuthAlgorithm>(this.WLANAuthentication, source.WLANAuthentication, ref ChangesBitMask);
            this.WLANEncryption = Merge4ToString<Dot11CipherAlgorithm>(this.WLANEncryption, source.WLANEncryption, ref ChangesBitMask);
            this.WLANInfrastructureMode = Merge4ToString<Dot11BssType>(this.WLANInfrastructureMode, source.WLANInfrastructureMode, ref ChangesBitMask);

            this.RtrVisibile = Merge4ToString<bool>(this.RtrVisibile, source.RtrVisibile, ref ChangesBitMask);
            this.RtrIsWANConnected = Merge4ToString<bool>(this.RtrIsWANConnected, source.RtrIsWANConnected, ref ChangesBitMask);
            this.LastRtrIsWANConnected = Merge4ToString<bool>(this.LastRtrIsWANConnected, source.LastRtrIsWANConnected, ref ChangesBitMask);
            this.RtrWANIpAddr = MergeStrings(this.RtrWANIpAddr, source.RtrWANIpAddr, ref ChangesBitMask);
            this.LastRtrWANIpAddr = MergeStrings(this.LastRtrWANIpAddr, source.LastRtrWANIpAddr, ref ChangesBitMask);

            this.WLANorRtrDeviceID = MergeStrings(this.WLANorRtrDeviceID, source.WLANorRtrDeviceID, ref ChangesBitMask);

            // Only the two Guid fields pass an extra StringComparison.OrdinalIgnoreCase argument.
            // All other Merge4ToString calls use the overload without it.
            this.AdapterGUID = Merge4ToString<Guid>(this.AdapterGUID, source.AdapterGUID, ref ChangesBitMask, StringComparison.OrdinalIgnoreCase);
            this.IsBestRoute = Merge4ToString<bool>(this.IsBestRoute, source.IsBestRoute, ref ChangesBitMask);
            this.IsBestProxyRoute = Merge4ToString<bool>(this.IsBestProxyRoute, source.IsBestProxyRoute, ref ChangesBitMask);

            this.WLANProfile = MergeStrings(this.WLANProfile, source.WLANProfile, ref ChangesBitMask);
            this.LastWLANProfile = MergeStrings(this.LastWLANProfile, source.LastWLANProfile, ref ChangesBitMask);

            this.Category = Merge4ToString<NetworkCategory>(this.Category, source.Category, ref ChangesBitMask);
            this.VistaNetworkGuid = Merge4ToString<Guid>(this.VistaNetworkGuid, source.VistaNetworkGuid, ref ChangesBitMask, StringComparison.OrdinalIgnoreCase);

            // The nested data is merged through MergeWANConnectionData, which adds at most one to
            // the count however many of its inner fields change.
            this.WANConnData = MergeWANConnectionData(this.WANConnData, source.WANConnData, ref ChangesBitMask);

            this.ReliableINetAvailable = Merge4ToString<bool>(this.ReliableINetAvailable, source.ReliableINetAvailable, ref ChangesBitMask);
            this.LastReliableINetAvailable = Merge4ToString<bool>(this.LastReliableINetAvailable, source.LastReliableINetAvailable, ref ChangesBitMask);
            // This overload runs last, with the same counter, so anything it counts is included in
            // the value returned to the caller.
            this.Merge(source, ref ChangesBitMask);
            return ChangesBitMask;
        }
        private WANConnectionData MergeWANConnectionData(WANConnectionData target, WANConnectionData source, ref int ChangesBitMask)
        {
            // A null target adopts the source instance itself, with no copy, and counts one
            // change. Both records then share that object. A null source leaves the target as it
            // is and adds nothing.
            if (null == target)
            {
                if (null != source)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }
            else
            {
                // Example: if the inner Merge reports 3 changes, the outer count still rises by
                // just 1.
                if (null != source && 0 < target.Merge(source))
                    ChangesBitMask++;
            }
            return target;
        }
        #endregion Teilfunktion fuer ConnectionMgr 
        public override void DBInit()
        {
            // The base reset runs first, then the live status values here. Identity and
            // descriptive fields, such as the keys, SSID, profiles, RAS entry data, category and
            // adapter GUID, keep their values.
            base.DBInit();
            this.bHttpINetAccessChecked = false;
            this.bHttpINetAvailable = false;
            this.bLastHttpINetAvailable = false;
            this.ExternalIPAddress = string.Empty;
            this.LastExternalIPAddress = string.Empty;
            this.LanAdapterState = AdapterStateValues.NotInit;
            this.RASConnected = false;
            this.LastRASConnected = false;
            this.RASWANIpAddr = string.Empty;
            this.LastRASWANIpAddr = string.Empty;
            this.WLANConnectedState = WlanConnectionState.NotReady;
            this.LastWLANConnectedState = WlanConnectionState.NotReady;
            this.WLANRssi = 0;
            this.RtrVisibile = false;
            this.RtrIsWANConnected = false;
            this.LastRtrIsWANConnected = false;
            this.RtrWANIpAddr = string.Empty;
            this.LastRtrWANIpAddr = string.Empty;
            this.IsBestRoute = false;
            this.IsBestProxyRoute = false;
            // Clearing this means the next Merge from a record that has WAN data adopts that
            // record's instance rather than merging into an old one.
            this.WANConnData = null;
            this.ReliableINetAvailable = false;
            this.LastReliableINetAvailable = false;
        }

        #region DEBUG Functions

        /// <summary>
        /// With the Conditional attribute, calls to these methods are compiled only when the
        /// SHOWMERGEREASON symbol is defined. Their bodies are empty as shown.
        /// </summary>
        [Conditional("SHOWMERGEREASON")]
        private void ShowMergeReasonInit()
        {
        }
        [Conditional("SHOWMERGEREASON")]
        private void ShowMergeReason (int changesBitMask, string strName)
        {
        }
        [Conditional("SHOWMERGEREASON")]
        private void SaveMergeReason()
        {
        }
        #endregion
    }

    /// <summary>
    /// Holds references to the connections picked as best route and best proxy route. It is merged
    /// field by field and read back by GetHttpConnectionRef.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute]
    public class WANConnectionData : IDBHelper<WANConnectionData>
    {
        // Values to be merged by CMIOB_ConnectionMgr
        // WAN profile or utilize information calculated by the CMIOB_ConnectionMgr merge function
        // BestProxyConnections - ueber welche Connection wird der HTTPProxy angesprochen, typically BestConnectionRef !!
        // The Proxy uses the default route, but maybe for certain http connections (TCPPort 80 and common external IP-Ranges)
        // the BestConnection could be overwritten !

        [System.Runtime.Serialization.DataMemberAttribute(Order = 1)]
        public string BestConnectionRef
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 2)]
        public string BestProxyConnectionRef
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 3)]
        public bool BestConnectionIsRAS
        { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 4)]
        public string BestConnectionRtrRef
        { get; set; }

        public WANConnectionData()
        {
            // BestConnectionRtrRef is not assigned here and keeps its default of null.
            BestConnectionRef = null;    // Is bType==RAS then Identifier = This Connection Ref or LanConnection or WLAN BSSID
            BestProxyConnectionRef = null;
            BestConnectionIsRAS = false;
        }
        public override string ToString()
        {
            // Null and empty references both print as "<null>", so this text cannot tell the two
            // apart.
            return "bestCon: " + (!string.IsNullOrEmpty ( BestConnectionRef ) ? BestConnectionRef : "<null>") + 
                " bestProxyCon: " + (!string.IsNullOrEmpty(BestProxyConnectionRef) ? BestProxyConnectionRef : "<null>") + 
                " isRas: " + this.BestConnectionIsRAS.ToString() + 
                " bestConRtr: " + (!string.IsNullOrEmpty(BestConnectionRtrRef) ? BestConnectionRtrRef : "<null>");
        }

        public int Merge(WANConnectionData source)
        {
            int ChangesBitMask = 0;
            // Same pattern as CMIOB_Connection.Merge: the four fields share one counter, and the
            // return value is the number of changes the helpers report.
            this.BestConnectionRef = CMIOB_Connection.MergeStrings(this.BestConnectionRef, source.BestConnectionRef, ref ChangesBitMask);
            this.BestProxyConnectionRef = CMIOB_Connection.MergeStrings(this.BestProxyConnectionRef, source.BestProxyConnectionRef, ref ChangesBitMask);
            this.BestConnectionIsRAS = CMIOB_Connection.Merge4ToString<bool>(this.BestConnectionIsRAS, source.BestConnectionIsRAS, ref ChangesBitMask);
            this.BestConnectionRtrRef = CMIOB_Connection.MergeStrings(this.BestConnectionRtrRef, source.BestConnectionRtrRef, ref ChangesBitMask);
            return ChangesBitMask;
        }
        /// <summary>
        /// Same when all four fields are the same.
        /// </summary>
        public bool DBEqual(WANConnectionData source)
        {
            // String fields are compared with ==, which is ordinal and case-sensitive, and two
            // null references count as equal. A null source returns false.
            return source != null && this.BestConnectionRef == source.BestConnectionRef && this.BestProxyConnectionRef == source.BestProxyConnectionRef
                && this.BestConnectionIsRAS == source.BestConnectionIsRAS && this.BestConnectionRtrRef == source.BestConnectionRtrRef;
        }
        public string GetHttpConnectionRef ()
        {
            // When the best connection is RAS, its reference wins even if a proxy reference is
            // set. Otherwise a non-empty proxy reference wins. Example: IsRAS false, proxy "P",
            // best "B" gives "P"; IsRAS false, proxy "" gives "B".
            if (this.BestConnectionIsRAS)
                return this.BestConnectionRef;
            else if (!string.IsNullOrEmpty(this.BestProxyConnectionRef))
                return this.BestProxyConnectionRef;
            else
                return this.BestConnectionRef;
        }
    }
}
