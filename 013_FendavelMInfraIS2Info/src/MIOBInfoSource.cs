/*
 * Defines serializable records for a network adapter and for a wireless BSSID seen by an adapter,
 * plus a small supported-rate value type. Each record gets a fresh Guid ID and a type tag when it
 * is built. Two records with the same key are folded together with Merge: the adapter's key is its
 * DeviceID, and the BSSID's key is an MD5 hash of the BSSID and device ID. Merge calls helpers
 * inherited from the base type once per field, passes them a change bitmask by ref, and returns
 * that mask. The adapter's AdapterState setter records when each state was entered and which state
 * came before, but Merge, Clone and DBInit write the backing field directly and skip that
 * bookkeeping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using Fendavel.MInfraIS2;
using Fendavel.MSystemHlp;
using Fendavel.MSystemHlp.Container;
using Fendavel.MInfraIS2.Info;

namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// Adapter record keyed by DeviceID. The DataMember Order values fix the serialized field
    /// order, so a new member needs a new, higher number.
    /// </summary>
    [Serializable]
    [DataContract]
    public class
    CMIOB_Adapter : CMIOB_BaseOb, IDBHelper<CMIOB_Adapter>
    {

        [DataMember(Order=1)]
        public string DeviceID { get; set; }

        [DataMember(Order=2)]
        public string MACAddress { get; set; }

        [DataMember(Order=3)]
        public AdapterTypeIdValues AdapterTypeID { get; set; }

        /// <summary>
        /// Serialized backing value of AdapterState. Writing it directly changes the state without
        /// touching _LastAdapterState or any transition timestamp.
        /// </summary>
        [DataMember(Order=4)]
        public AdapterStateValues _AdapterState { get; set; }

        // We have two adapter states. the shadow state and the self set state.
        // 
        public AdapterStateValues AdapterState
        {
            get { return _AdapterState; }
            set
            {
                // Assigning the current state again is a no-op, so repeated reports of the same
                // state keep the first transition time.
                if (_AdapterState.Equals(value) == false)
                {
                    // Local wall-clock time, shared by the timestamp set below so that it marks
                    // the moment of this transition.
                    DateTime setTime = DateTime.Now;

                    // The outgoing state must be saved before _AdapterState is overwritten, or it
                    // would be lost.
                    _LastAdapterState = _AdapterState;
                    // Stamps the time the adapter entered the new state. For example, going from
                    // Disabled to L3IP_Up sets _LastAdapterState to Disabled and
                    // LastAdapterState2L3IP_UpDateTime to now. A value without a case here only
                    // changes the state.
                    switch (value)
                    {
                        case AdapterStateValues.NotInit: LastAdapterState2NotInitDateTime = setTime; break;
                        case AdapterStateValues.Error: LastAdapterState2ErrorDateTime = setTime; break;
                        case AdapterStateValues.L2MediaWLan_Down: LastAdapterState2L2MediaWLan_DownDateTime = setTime; break;
                        case AdapterStateValues.L3IP_Down: LastAdapterState2L3IP_DownDateTime = setTime; break;
                        case AdapterStateValues.L3IP_Up: LastAdapterState2L3IP_UpDateTime = setTime; break;
                        case AdapterStateValues.Disabled: LastAdapterState2DisabledDateTime = setTime; break;
                        case AdapterStateValues.NotFoundButInDB: LastAdapterState2NotFoundButInDBDateTime = setTime; break;
                        // disappear
                        case AdapterStateValues.HardwareRemoved: LastAdapterState2HardwareRemovedDateTime = setTime; break;
                    }
                    _AdapterState = value;
                }
            }
        }

        [DataMember(Order=5)]
        public string Name { get; set; }

        [DataMember(Order=6)]
        public
        string NetConnectionID { get; set; }

        [DataMember(Order=7)]
        public string[] IPAddressv4 { get; set; }

        [DataMember(Order=8)]
        public string[] IPAddressv6 { get; set; }

        [DataMember(Order=9)]
        public string[] IPSubnetv4 { get; set; }

        [DataMember(Order=10)]
        public string[] IPSubnetv6 { get; set; }

        [DataMember(Order=11)]
        public string[] DefaultIPGatewayIPv4 { get; set; }

        [DataMember(Order=12)]
        public string[] DefaultIPGatewayIPv6 { get; set; }

        [DataMember(Order=13)]
        public string DHCPServer { get; set; }

        [DataMember(Order=14)]
        public bool DHCPEnabled { get; set; }

        [DataMember(Order=15)]
        public UInt32 Index { get; set; }

        [DataMember(Order=16)]
        public string DNSDomain { get; set; }

        [DataMember(Order=17)]
        public string Caption { get; set; }

        [DataMember(Order = 18)]
        public AdapterOptions AdapterOptions { get; set; }

        [DataMember(Order=19)]
        public Int64 Speed { get; set; }

        [DataMember(Order=20)]
        public Guid wmiGUID { get; set; }

        /// <summary>
        /// State held before the most recent change through the AdapterState setter. DBInit, Clone
        /// and Merge also write it.
        /// </summary>
        [DataMember(Order=21)]
        public AdapterStateValues _LastAdapterState { get; set; }

        [DataMember(Order=22)]
        public DateTime LastAdapterState2NotInitDateTime { get; set; }

        [DataMember(Order=23)]
        public DateTime LastAdapterState2ErrorDateTime { get; set; }

        [DataMember(Order=24)]
        public DateTime LastAdapterState2L2MediaWLan_DownDateTime { get; set; }

        [DataMember(Order=25)]
        public DateTime LastAdapterState2L3IP_DownDateTime { get; set; }

        [DataMember(Order=26)]
        public DateTime LastAdapterState2L3IP_UpDateTime { get; set; }

        [DataMember(Order=27)]
        public DateTime LastAdapterState2DisabledDateTime { get; set; }

        [DataMember(Order=28)]
        public DateTime LastAdapterState2NotFoundButInDBDateTime { get; set; }

        [DataMember(Order=29)]
        public DateTime LastAdapterState2HardwareRemovedDateTime { get; set; }

        [DataMember(Order=30)]
        public string[] DNSServerIPv4 { get; set; }

        [DataMember(Order=31)]
        public string[] DNSServerIPv6 { get; set; }

        [DataMember(Order=32)]
        public ActionMode ActionMode { get; set; }

        [DataMember(Order=33)]
        public int MaxIPMacScans { get; set; }

        [DataMember(Order=34)]
        public int IPMacScanCount { get; set; }

        [DataMember(Order=35)]
        public int IPMacTestMax { get; set; }

        [DataMember(Order=36)]
        public int IPMacTestedCount { get; set; }

        [DataMember(Order=37)]
        public DateTime LastIPMacScanFinished { get; set; }

        [DataMember(Order=38)]
        public DateTime LastWLanScanFinished { get; set; }

        [DataMember(Order=39)]
        public DateTime LastRouterScanFinished { get; set; }

        /// <summary>
        /// DBInit resets this to ScanAll, while ActionMode is left as merged.
        /// </summary>
        [DataMember(Order=40)]
        public ActionMode volActionState { get; set; }

        //
        // Summary:
        //     Konstruktor 
        public CMIOB_Adapter(string DeviceID)
            : base()
        {
            // InitBase runs first, so every instance, including clones, gets a new Guid ID before
            // the key is set.
            InitBase();
            this.DeviceID = DeviceID;
        }

        //
        // Summary:
        //     Konstruktor 
        public CMIOB_Adapter()
            : base()
        {
            InitBase();
        }

        //
        // Summary:
        //     Konstruktor - initializes base data
        void InitBase()
        {
            // The ID is never copied from another instance. Clone therefore yields an object with
            // the same DeviceID but a different ID.
            ID = System.Guid.NewGuid();
            Typ = CMIOBObjectType.Adapter;
            Description = "CMIOB_Adapter";

            // Both constructors start unsignaled. Clone overwrites this with the source's flag
            // afterwards.
            isSignaled = false;
        }

        public override string ToString()
        {
            // Needs DeviceID and Name to be non-null, unlike ToExtString. A DeviceID of "ABCDEFG"
            // with name "eth" gives "ABCDE [eth] <ABCDEFG>".
            return string.Format("{0} [{1}] <{2}>",
                DeviceID.Substring(0, Math.Min(DeviceID.Length, 5)),
                  Name.ToString(),
                  DeviceID.ToString());
        }

        /// <summary>
        /// Formats a speed in bits per second with the largest unit the value reaches. The divisor
        /// starts at 1000^3 and drops by 1000 each step. For example, 54,000,000 fails the GBit
        /// test and then yields "54 MBit/s", and 1,500,000,000 yields "1.5 GBit/s".
        /// </summary>
        string Conv(Int64 value)
        {
            ulong svalue = (ulong)value;
            string[] magnit = { "GBit/s", "MBit/s", "kBit/s", "Bit/s" };
            ulong tester = (ulong)Math.Pow(1000, magnit.Length - 1);

            foreach (string mag in magnit)
            {
                // The quotient is computed before the range test, so it is discarded whenever the
                // value is below the current unit.
                decimal erg = decimal.Divide(svalue, tester);
                if (svalue >= tester)
                {
                    return string.Format("{0:##.##} {1}", erg, mag);
                }
                tester /= 1000;
            }

            // Reached only when every unit test failed, which for this loop means a value of zero.
            return "0 Bit/s";
        }

        /// <summary>
        /// Unlike ToString, this copes with a null or empty DeviceID or Name. It keeps at most 12
        /// characters of the name and shows the raw backing state, the tested count and the
        /// formatted speed.
        /// </summary>
        public override string ToExtString()
        {
            return string.Format("{0} [{1}] <{2}> #{3} '{4}'",
                !string.IsNullOrEmpty(DeviceID) ? DeviceID.Substring(0, Math.Min(DeviceID.Length, 5)) : DeviceID,
                !string.IsNullOrEmpty(Name) ? Name.Length > 12 ? Name.Substring(0, 12) : Name.ToString() : Name,
                this._AdapterState.ToString(),
                IPMacTestedCount.ToString(),
                Conv(Speed));
        }

        /// <summary>
        /// Copies fields into a new instance built through the DeviceID constructor. The array
        /// properties are assigned by reference, so the clone and the source share the same IP,
        /// gateway and DNS arrays.
        /// </summary>
        public static
        CMIOB_Adapter Clone(CMIOB_Adapter CMIOB_Adapter)
        {
            return new CMIOB_Adapter(CMIOB_Adapter.DeviceID)
            {
                MACAddress = CMIOB_Adapter.MACAddress,
                AdapterTypeID = CMIOB_Adapter.AdapterTypeID,
                _AdapterState = CMIOB_Adapter._AdapterState,
                Name = CMIOB_Adapter.Name,
                NetConnectionID = CMIOB_Adapter.NetConnectionID,
                IPAddressv4 = CMIOB_Adapter.IPAddressv4,
                IPAddressv6 = CMIOB_Adapter.IPAddressv6,
                IPSubnetv4 = CMIOB_Adapter.IPSubnetv4,
                IPSubnetv6 = CMIOB_Adapter.IPSubnetv6,
                DefaultIPGatewayIPv4 = CMIOB_Adapter.DefaultIPGatewayIPv4,
                DefaultIPGatewayIPv6 = CMIOB_Adapter.DefaultIPGatewayIPv6,
                DHCPServer = CMIOB_Adapter.DHCPServer,
                DHCPEnabled = CMIOB_Adapter.DHCPEnabled,
                Index = CMIOB_Adapter.Index,
                DNSDomain = CMIOB_Adapter.DNSDomain,
                Caption = CMIOB_Adapter.Caption,
                AdapterOptions = CMIOB_Adapter.AdapterOptions,
                Speed = CMIOB_Adapter.Speed,
                wmiGUID = CMIOB_Adapter.wmiGUID,
                LastModifiedDateTime = CMIOB_Adapter.LastModifiedDateTime,
                FirstSeenDateTime = CMIOB_Adapter.FirstSeenDateTime,
                DBVersion = CMIOB_Adapter.DBVersion,
                ContOfSignals = CMIOB_Adapter.ContOfSignals,
                _LastAdapterState = CMIOB_Adapter._LastAdapterState,
                LastAdapterState2DisabledDateTime = CMIOB_Adapter.LastAdapterState2DisabledDateTime,
                LastAdapterState2ErrorDateTime = CMIOB_Adapter.LastAdapterState2ErrorDateTime,
                LastAdapterState2HardwareRemovedDateTime = CMIOB_Adapter.LastAdapterState2HardwareRemovedDateTime,
                LastAdapterState2L2MediaWLan_DownDateTime = CMIOB_Adapter.LastAdapterState2L2MediaWLan_DownDateTime,
                LastAdapterState2L3IP_DownDateTime = CMIOB_Adapter.LastAdapterState2L3IP_DownDateTime,
                LastAdapterState2L3IP_UpDateTime = CMIOB_Adapter.LastAdapterState2L3IP_UpDateTime,
                LastAdapterState2NotFoundButInDBDateTime = CMIOB_Adapter.LastAdapterState2NotFoundButInDBDateTime,
                LastAdapterState2NotInitDateTime = CMIOB_Adapter.LastAdapterState2NotInitDateTime,

                DNSServerIPv4 = CMIOB_Adapter.DNSServerIPv4,
                DNSServerIPv6 = CMIOB_Adapter.DNSServerIPv6,
                ActionMode = CMIOB_Adapter.ActionMode,
                MaxIPMacScans = CMIOB_Adapter.MaxIPMacScans,
                IPMacScanCount = CMIOB_Adapter.IPMacScanCount,
                IPMacTestMax = CMIOB_Adapter.IPMacTestMax,
                IPMacTestedCount = CMIOB_Adapter.IPMacTestedCount,
                LastIPMacScanFinished = CMIOB_Adapter.LastIPMacScanFinished,
                LastWLanScanFinished = CMIOB_Adapter.LastWLanScanFinished,
                LastRouterScanFinished = CMIOB_Adapter.LastRouterScanFinished,
                volActionState = CMIOB_Adapter.volActionState,
                isSignaled = CMIOB_Adapter.isSignaled
            };
        }

        /// <summary>
        /// Source is also a Adapter with a same Device;
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool DBEqual(CMIOB_Adapter source)
        {
            // Identity test for stored records: two adapters match when their DeviceID strings are
            // equal, and all other fields are ignored.
            return DeviceID == source.DeviceID;
        }

        /// <summary>
        /// Merge member variables to a unique list. And assign difference changes in bitmask changesBitMask
        /// math two devices with same Key  e.g. Merge Source To Target
        /// </summary>
        /// <returns></returns>
        public int Merge(CMIOB_Adapter source)
        {
            // Collects the change flags from every field helper below, plus the base-class merge
            // at the end, and is returned to the caller.
            int changesBitMask = 0;

            // Merging records of different devices is refused. Callers should pair records with
            // DBEqual first. A null source DeviceID throws here as well.
            if (source.DeviceID.Equals(DeviceID) == false)
            {
                throw new InvalidOperationException();
            }

            MACAddress = MergeStrings(MACAddress, source.MACAddress, ref changesBitMask);
            AdapterTypeID = Merge4ToString<AdapterTypeIdValues>(AdapterTypeID, source.AdapterTypeID, ref changesBitMask);
            // Merges the backing field, not the AdapterState property, so a state taken from the
            // source records no transition time.
            _AdapterState = Merge4ToString<AdapterStateValues>(_AdapterState, source._AdapterState, ref changesBitMask);
            Name = MergeStrings(Name, source.Name, ref changesBitMask);
            NetConnectionID = MergeStrings(NetConnectionID, source.NetConnectionID, ref changesBitMask);

            IPAddressv4 = MergeStringArray(IPAddressv4, source.IPAddressv4, ref changesBitMask);
            IPAddressv6 = MergeStringArray(IPAddressv6, source.IPAddressv6, ref changesBitMask);
            IPSubnetv4 = MergeStringArray(IPSubnetv4, source.IPSubnetv4, ref changesBitMask);
            IPSubnetv6 = MergeStringArray(IPSubnetv6, source.IPSubnetv6, ref changesBitMask);


            DefaultIPGatewayIPv4 = MergeStringArray(DefaultIPGatewayIPv4, source.DefaultIPGatewayIPv4, ref changesBitMask);
            DefaultIPGatewayIPv6 = MergeStringArray(DefaultIPGatewayIPv6, source.DefaultIPGatewayIPv6, ref changesBitMask);

            DHCPServer = MergeStrings(DHCPServer, source.DHCPServer, ref changesBitMask);
            DHCPEnabled = Merge4ToString<bool>(DHCPEnabled, source.DHCPEnabled, ref changesBitMask);
            Index = Merge4ToString<UInt32>(Index, source.Index, ref changesBitMask);
            DNSDomain = MergeStrings(DNSDomain, source.DNSDomain, ref changesBitMask);
            Caption = MergeStrings(Caption, source.Caption, ref changesBitMask);

            AdapterOptions = Merge4ToString<AdapterOptions>(AdapterOptions, source.AdapterOptions, ref changesBitMask);
            Speed = Merge4ToString<Int64>(Speed, source.Speed, ref changesBitMask);
            // Only this call passes an explicit string comparison, which makes the Guid match
            // case-insensitive.
            wmiGUID = Merge4ToString<Guid>(wmiGUID, source.wmiGUID, ref changesBitMask, StringComparison.OrdinalIgnoreCase);

            _LastAdapterState = Merge4ToString<AdapterStateValues>(_LastAdapterState, source._LastAdapterState, ref changesBitMask);
            LastAdapterState2DisabledDateTime = Merge4ToString<DateTime>(LastAdapterState2DisabledDateTime, source.LastAdapterState2DisabledDateTime, ref changesBitMask);
            LastAdapterState2ErrorDateTime = Merge4ToString<DateTime>(LastAdapterState2ErrorDateTime, source.LastAdapterState2ErrorDateTime, ref changesBitMask);
            LastAdapterState2HardwareRemovedDateTime = Merge4ToString<DateTime>(LastAdapterState2HardwareRemovedDateTime, source.LastAdapterState2HardwareRemovedDateTime, ref changesBitMask);
            LastAdapterState2L2MediaWLan_DownDateTime = Merge4ToString<DateTime>(LastAdapterState2L2MediaWLan_DownDateTime, source.LastAdapterState2L2MediaWLan_DownDateTime, ref changesBitMask);
            LastAdapterState2L3IP_DownDateTime = Merge4ToString<DateTime>(LastAdapterState2L3IP_DownDateTime, source.LastAdapterState2L3IP_DownDateTime, ref changesBitMask);
            LastAdapterState2L3IP_UpDateTime = Merge4ToString<DateTime>(LastAdapterState2L3IP_UpDateTime, source.LastAdapterState2L3IP_UpDateTime, ref changesBitMask);
            LastAdapterState2NotFoundButInDBDateTime = Merge4ToString<DateTime>(LastAdapterState2NotFoundButInDBDateTime, source.LastAdapterState2NotFoundButInDBDateTime, ref changesBitMask);
            LastAdapterState2NotInitDateTime = Merge4ToString<DateTime>(LastAdapterState2NotInitDateTime, source.LastAdapterState2NotInitDateTime, ref changesBitMask);
            DNSServerIPv4 = MergeStringArray(DNSServerIPv4, source.DNSServerIPv4, ref changesBitMask);
            DNSServerIPv6 = MergeStringArray(DNSServerIPv6, source.DNSServerIPv6, ref changesBitMask);
            ActionMode = Merge4ToString<ActionMode>(ActionMode, source.ActionMode, ref changesBitMask);
            MaxIPMacScans = Merge4ToString<int>(MaxIPMacScans, source.MaxIPMacScans, ref changesBitMask);
            IPMacScanCount = Merge4ToString<int>(IPMacScanCount, source.IPMacScanCount, ref changesBitMask);
            IPMacTestMax = Merge4ToString<int>(IPMacTestMax, source.IPMacTestMax, ref changesBitMask);
            IPMacTestedCount = Merge4ToString<int>(IPMacTestedCount, source.IPMacTestedCount, ref changesBitMask);
            LastIPMacScanFinished = Merge4ToString<DateTime>(LastIPMacScanFinished, source.LastIPMacScanFinished, ref changesBitMask);
            LastWLanScanFinished = Merge4ToString<DateTime>(LastWLanScanFinished, source.LastWLanScanFinished, ref changesBitMask);
            LastRouterScanFinished = Merge4ToString<DateTime>(LastRouterScanFinished, source.LastRouterScanFinished, ref changesBitMask);
            volActionState = Merge4ToString<ActionMode>(volActionState, source.volActionState, ref changesBitMask);

            // Runs the base-class overload last, for the fields the base type owns, with the same
            // mask.
            Merge(source, ref changesBitMask);

            return changesBitMask;
        }

        /// <summary>
        /// Resets runtime data after the base reset. It puts the state to NotFoundButInDB through
        /// the backing field, so no timestamp is written. It also clears the hardware-removed time
        /// and both scan counters, and restores volActionState to ScanAll.
        /// </summary>
        public override void DBInit()
        {
            base.DBInit();
            _AdapterState = AdapterStateValues.NotFoundButInDB;
            _LastAdapterState = AdapterStateValues.NotInit;
            LastAdapterState2HardwareRemovedDateTime = DateTime.MinValue;

            IPMacScanCount = 0;
            IPMacTestedCount = 0;
            volActionState = ActionMode.ScanAll;
        }

        /// <summary>
        /// Calls to these empty methods are only compiled in when the SHOWMERGEREASON symbol is
        /// defined.
        /// </summary>
        [System.Diagnostics.Conditional("SHOWMERGEREASON")] void ShowMergeReasonInit() { }
        [System.Diagnostics.Conditional("SHOWMERGEREASON")] void ShowMergeReason(Int32 changesBitMask, string strName) { }
        [System.Diagnostics.Conditional("SHOWMERGEREASON")] void SaveMergeReason() { }

        /// <summary>
        /// Calls are dropped at compile time unless ADMIN_DATES is defined, and then each line is
        /// prefixed with the class name.
        /// </summary>
        [System.Diagnostics.Conditional("ADMIN_DATES")] void DebugOut(string str)
        {
            Fendavel.MSystemHlp.OutputHelper.WriteLine("CMIOB_Adapter: " + str);
        }

        public bool IsWlan()
        {
            // Only bit 0 of AdapterOptions is tested, so other flags set alongside it do not
            // affect the result.
            return (((UInt32)AdapterOptions & 1) == 1) ? true : false;
        }

        public bool IsInactiveState()
        {
            // Reads through the property, which returns the same backing value. Any other state
            // counts as active.
            return (AdapterState == AdapterStateValues.Disabled
                || AdapterState == AdapterStateValues.NotFoundButInDB
                || AdapterState == AdapterStateValues.Error);
        }

        public bool GetServerIPv4toAdapterOwnIPfromServerList(string ownAdapterIP, NetwAdapterServerTypeValues servertype, out List<string> serverIPList)
        {
            serverIPList = new List<string>();
            bool found = false;
            string[] addrList = null;

            switch (servertype)
            {
                case NetwAdapterServerTypeValues.GatewayIPv4:
                    addrList = this.DefaultIPGatewayIPv4;
                    break;

                case NetwAdapterServerTypeValues.DNSServerIPv4:
                    addrList = this.DNSServerIPv4;
                    break;

                default:
                    break;
            }

            // A null list for the chosen type gives an empty result and false, not an exception.
            if (addrList != null)
            {
                foreach (string addr in addrList)
                {
                    // Both addresses must contain a dot. Without one, LastIndexOf returns -1 and
                    // Substring throws ArgumentOutOfRangeException.
                    int subnetPos = ownAdapterIP.LastIndexOf(@".");
                    string ownNet = ownAdapterIP.Substring(0, subnetPos);

                    int subnetPos2 = addr.LastIndexOf(@".");
                    string packetSourceNet = addr.Substring(0, subnetPos2);

                    if (ownNet.Equals(packetSourceNet))
                    {
                        serverIPList.Add(addr);
                        found = true;
                    }
                }
            }

            return found;
        }


    }

    /// <summary>
    /// Record for one BSSID as seen through one device. The combination is identified by
    /// DevIDBssidMD5Hash_Key, not by Bssid alone, so the same access point seen by two adapters
    /// makes two records.
    /// </summary>
    [Serializable]
    [DataContract]
    public class
    CMIOB_WLanBssid : CMIOB_VisibilityBaseOb, IDBHelper<CMIOB_WLanBssid>
    {
        /// <summary>
        /// Set only by the two-argument constructor. With the parameterless constructor it stays
        /// null until it is assigned or deserialized, and DBEqual would then throw.
        /// </summary>
        [DataMember(Order=1)]
        public string DevIDBssidMD5Hash_Key { get; set; }

        [DataMember(Order=2)]
        public MACAddress Bssid { get; set; }

        [DataMember(Order=3)]
        public string Ssid { get; set; }

        [DataMember(Order=4)]
        public string DeviceID { get; set; }

        [DataMember(Order=5)]
        public string DeviceName { get; set; }

        [DataMember(Order=6)]
        public bool SsidUnknown { get; set; }

        [DataMember(Order=7)]
        public Guid AdapterGuid { get; set; }

        [DataMember(Order=8)]
        public int Rssi { get; set; }

        [DataMember(Order=9)]
        public
        MSystemHlp.WLAN.WL802Dot11EcryptType EncryptType { get; set; }

        [DataMember(Order=10)]
        public InfoWlanSupportedRate[] SupportedRates { get; set; }

        [DataMember(Order=11)]
        public bool Privacy { get; set; }

        [DataMember(Order=12)]
        public MSystemHlp.WLAN.Dot11BssType InfrastructureMode { get; set; }

        [DataMember(Order=13)]
        public string ProfileName { get; set; }

        [DataMember(Order=14)]
        public MSystemHlp.WLAN.WlanMatchType MatchingProfile { get; set; }

        [DataMember(Order=15)]
        public bool IsHotspot { get; set; }

        [DataMember(Order=16)]
        public MSystemHlp.WLAN.WlanHotspotAuthentication HotspotAuth { get; set; }

        [DataMember(Order=17)]
        public string[] HotspotCountryList { get; set; }

        [DataMember(Order=18)]
        public bool IsWPSAvailable { get; set; }

        [DataMember(Order=19)]
        public MSystemHlp.WLAN.WLWpsConfigMethods WpsConfigMethods { get; set; }

        /// <summary>
        /// Merged with MergeIntArray, separately from the string and value-array fields.
        /// </summary>
        [DataMember(Order=20)]
        public int[] ChannelList { get; set; }

        //
        // Summary:
        //     Konstruktor - initializes base data
        public CMIOB_WLanBssid()
            : base()
        {
            InitBase();
        }
        //
        // Summary:
        //     Konstruktor - initializes base data
        public CMIOB_WLanBssid(MACAddress Bssid, string deviceID)
            : base()
        {
            InitBase();
            // The key comes from the constructor arguments before the properties are set, so later
            // edits to Bssid or DeviceID do not update it.
            DevIDBssidMD5Hash_Key = ComputeMD5Hash(Bssid, deviceID);
            this.Bssid = Bssid;
            this.DeviceID = deviceID;
        }

        void InitBase()
        {
            ID = System.Guid.NewGuid();
            Typ = CMIOBObjectType.WlanBssid;
            Description = "CMIOB_WLanBssid";
            // Visibility starts as NotInit until other code assigns it.
            Visibility = MInfraIS2.Info.Visibility.NotInit;
            isSignaled = false;
        }

        /// <summary>
        /// Hashes the text of the BSSID, "::" and the device ID as UTF-8 with MD5. Each of the 16
        /// hash bytes becomes two lowercase hex digits, giving 32 characters. A null deviceID
        /// concatenates as empty text, while a null Bssid throws.
        /// </summary>
        public static string ComputeMD5Hash(MACAddress Bssid, string deviceID)
        {
            StringBuilder sb = new StringBuilder();

            //Create a MD5 of this
            using (System.Security.Cryptography.MD5 md5 =
                System.Security.Cryptography.MD5.Create())
            {
                string concatString = Bssid.ToString() + "::" + deviceID;
                //Convert the input string to a byte array and compute the hash.
                byte[] data = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(concatString));

                for (int i = 0; i < data.Length; i++)
                {
                    sb.Append(data[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Recomputes the key and compares it case-insensitively, so an uppercase stored hash still
        /// matches.
        /// </summary>
        static bool VerifyMd5Hash(MACAddress Bssid, string deviceID, string hash)
        {
            string compareHash = ComputeMD5Hash(Bssid, deviceID);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            return (0 == comparer.Compare(compareHash, hash));
        }

        public override string ToString()
        {
            // SsidUnknown takes precedence, and a null Ssid is also shown as hidden. Bssid must be
            // non-null here.
            return Bssid.ToString() +
                   (SsidUnknown ? "[<hidden>]" : "[" + ((this.Ssid != null) ? this.Ssid.ToString() : "<hidden>") + "]") +
                   "[" + ((this.DeviceID != null) ? this.DeviceID : "<no deviceID>") + "]";
        }

        public override string ToExtString()
        {
            return string.Format("{0} [{1}, {2}, {3}]",
                Bssid,
                Ssid,
                DeviceID,
                ProfileName);
        }

        /// <summary>
        /// Source is also a Bssid with the same key;
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool DBEqual(CMIOB_WLanBssid source)
        {
            // The key match ignores case. It throws if this record's key is null.
            return DevIDBssidMD5Hash_Key.Equals(source.DevIDBssidMD5Hash_Key, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Merge member variables to a unique list. And assign difference changes in bitmask changesBitMask
        /// math two devices with same Key  e.g. Merge Source To Target
        /// </summary>
        /// <returns></returns>
        public int Merge(CMIOB_WLanBssid source)
        {
            // Unlike the adapter merge, there is no key check here. DeviceID itself is merged like
            // any other string, and Bssid and the hash key are left as they are.
            int changesBitMask = 0;
            Ssid = MergeStrings(Ssid, source.Ssid, ref changesBitMask);
            DeviceID = MergeStrings(DeviceID, source.DeviceID, ref changesBitMask);
            DeviceName = MergeStrings(DeviceName, source.DeviceName, ref changesBitMask);
            SsidUnknown = Merge4ToString<bool>(SsidUnknown, source.SsidUnknown, ref changesBitMask);
            AdapterGuid = Merge4ToString<Guid>(AdapterGuid, source.AdapterGuid, ref changesBitMask);
            Rssi = Merge4ToString<int>(Rssi, source.Rssi, ref changesBitMask);
            EncryptType = Merge4ToString<MSystemHlp.WLAN.WL802Dot11EcryptType>(EncryptType, source.EncryptType, ref changesBitMask);
            // Rate arrays go through the generic value-array helper. InfoWlanSupportedRate
            // implements IComparable.
            SupportedRates = MergeValueArray<InfoWlanSupportedRate>(SupportedRates, source.SupportedRates, ref changesBitMask);
            Privacy = Merge4ToString<bool>(Privacy, source.Privacy, ref changesBitMask);
            InfrastructureMode = Merge4ToString<MSystemHlp.WLAN.Dot11BssType>(InfrastructureMode, source.InfrastructureMode, ref changesBitMask);
            ProfileName = MergeStrings(ProfileName, source.ProfileName, ref changesBitMask);
            MatchingProfile = Merge4ToString<MSystemHlp.WLAN.WlanMatchType>(MatchingProfile, source.MatchingProfile, ref changesBitMask);
            IsHotspot = Merge4ToString<bool>(IsHotspot, source.IsHotspot, ref changesBitMask);
            HotspotAuth = Merge4ToString<MSystemHlp.WLAN.WlanHotspotAuthentication>(HotspotAuth, source.HotspotAuth, ref changesBitMask);
            HotspotCountryList = MergeStringArray(HotspotCountryList, source.HotspotCountryList, ref changesBitMask);
            IsWPSAvailable = Merge4ToString<bool>(IsWPSAvailable, source.IsWPSAvailable, ref changesBitMask);
            WpsConfigMethods = Merge4ToString<MSystemHlp.WLAN.WLWpsConfigMethods>(WpsConfigMethods, source.WpsConfigMethods, ref changesBitMask);
            ChannelList = MergeIntArray(ChannelList, source.ChannelList, ref changesBitMask);

            // Base-class fields are merged last with the same mask, as in the adapter merge.
            Merge(source, ref changesBitMask);
            return changesBitMask;
        }

        public override void DBInit()
        {
            base.DBInit();
            // Signal strength is not kept across a reset and starts again at 0 after the base
            // reset.
            Rssi = 0;
        }

        [System.Diagnostics.Conditional("SHOWMERGEREASON")] void ShowMergeReasonInit() { }
        [System.Diagnostics.Conditional("SHOWMERGEREASON")] void ShowMergeReason(Int32 changesBitMask, string strName) { }
        [System.Diagnostics.Conditional("SHOWMERGEREASON")] void SaveMergeReason() { }
    }

    /// <summary>
    /// One data rate from a BSSID's rate set, with a flag for whether it is a basic rate.
    /// </summary>
    [Serializable]
    [DataContract]
    public class InfoWlanSupportedRate : System.IComparable
    {
        [DataMember(Order=1)]
        public int Rate { get; set; }
        [DataMember(Order=2)]
        public
        Boolean IsBasic { get; set; }
        /// <summary>
        /// For example, rate 54 gives "54B" when basic and "54_" otherwise.
        /// </summary>
        public override string ToString()
        {
            // B for Basic
            return Rate.ToString() + ((IsBasic) ? "B" : "_");
        }

        /// <summary>
        /// Ordering compares the ToString text, not the numbers, so "11B" sorts before "2B". A null
        /// or non-rate argument returns 1, which places this instance after it.
        /// </summary>
        public int CompareTo(object obj)
        {
            InfoWlanSupportedRate isr = obj as InfoWlanSupportedRate;
            if (isr == null)
                return 1;
            return this.ToString().CompareTo(isr.ToString());
        }
    }

}
