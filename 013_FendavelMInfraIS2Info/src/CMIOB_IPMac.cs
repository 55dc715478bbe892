/*
 * Holds what is known about one network node, keyed by its MAC address and an optional unit ID,
 * and merges a freshly scanned copy into a stored one. Identity is MacHash, an MD5 hex digest of
 * the two addresses, which DBEqual compares. Merge passes each mergeable field through shared
 * helpers that add to one change counter and folds in the nested info objects and reference lists.
 * It then derives Changes from the per-gateway Network_RefList and calls base.Merge last. DBInit
 * repairs objects loaded from storage, and the two ChangeLastVisibleState2 methods record
 * visibility per gateway, lifting only real transitions into the node-level time stamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;
using Fendavel.MSystemHlp.Container;

namespace Fendavel.MInfraIS2.Info
{
    [Serializable]
    [DataContract]
    public class CMIOB_IPMac : CMIOB_VisibilityBaseOb, IDBHelper<CMIOB_IPMac>
    {
        /// <summary>
        /// Identity key used by DBEqual; set only by the two-address constructor through
        /// ComputeMD5Hash, so the parameterless constructor leaves it null until deserialization or
        /// a caller fills it.
        /// </summary>
        [DataMember(Order = 1)]
        public String MacHash { get; set; }
        [DataMember(Order = 2)]
        public MACAddress MacAddress { get; set; }
        [DataMember(Order = 3)]
        public String IPAddress { get; set; }
        [DataMember(Order = 4)]
        public String IPAddressSubnetMask { get; set; }

        // optional unique network unit device id (net bios, udn,...
        [DataMember(Order = 5)]
        public MACAddress MACAddressNBUnitID { get; set; }
        [DataMember(Order = 6)]
        public Int64 RTT { get; set; }
        #region IPMacType, Gateway, ...
        [DataMember(Order = 7)]
        public IPMacType NodeTyp { get; set; }
        [DataMember(Order = 8)]
        public String DeviceIDAdapterLastSeen_Ref { get; set; }
        [DataMember(Order = 9)]
        public String MacAddressAdapterLastSeen_Ref { get; set; }
        [DataMember(Order = 10)]
        public String IPAdapterLastSeen_Ref { get; set; }
        [DataMember(Order = 11)]
        public String DefaultIPGatewayIPv4 { get; set; }
        #endregion

        [DataMember(Order = 12)]
        public NBShareList NBShareList { get; set; }
        [DataMember(Order = 13)]
        public NBShareList NBPrinter { get; set; }
        [DataMember(Order = 14)]
        public NBServerType NBServerType { get; set; }
        [DataMember(Order = 15)]
        public bool IsUnix { get; set; }
        [DataMember(Order = 16)]
        public String OperationSystem { get; set; }
        [DataMember(Order = 17)]
        public int MajorVersion { get; set; }
        [DataMember(Order = 18)]
        public int MinorVersion { get; set; }
        [DataMember(Order = 19)]
        public String NBName { get; set; }
        [DataMember(Order = 20)]
        public String NBWorkGroupOrDomain { get; set; }
        [DataMember(Order = 21)]
        public String NetBiosComment { get; set; }
        [DataMember(Order = 22)]
        public String SystemType { get; set; }
        [DataMember(Order = 23)]
        public String CompType { get; set; }
        [DataMember(Order = 24)]
        public String DNSName { get; set; }
        [DataMember(Order = 25)]
        public HttpInfo HttpInfo { get; set; }
        [DataMember(Order = 26)]
        public HomePlugInfo HomePlugInfo { get; set; }
        /// <summary>
        /// Stamped with local time by the Visibility setter whenever Detected is assigned, and also
        /// carried over from the source in Merge.
        /// </summary>
        [DataMember(Order = 27)]
        public DateTime LastSeenDateTime { get; set; }

        [DataMember(Order = 28)]
        public Adapter_RefList Adapter_RefList { get; set; }
        [DataMember(Order = 29)]
        public IPMacUpdateInfo UpdateInfo { get; set; }
        [DataMember(Order = 30)]
        public UPnP_RefList UPnP_RefList { get; set; }
        // higher level states 
        [DataMember(Order = 31)]
        public DateTime LastChangeToDetected { get; set; }
        [DataMember(Order = 32)]
        public DateTime LastActiveChangeToNotDetected { get; set; }
        /// <summary>
        /// Not merged from the source: Merge recomputes it from Network_RefList after that list has
        /// been merged.
        /// </summary>
        [DataMember(Order = 33)]
        public IPMacChangeFlags Changes { get; set; }
        [DataMember(Order = 34)]
        public Visibility LastVisibleState { get; set; }
        /// <summary>
        /// Keyed by gateway MAC string, with MACAddress.Null's text standing for "no gateway"; each
        /// entry keeps its own visibility and change time stamps.
        /// </summary>
        [DataMember(Order = 35)]
        public Network_RefList Network_RefList { get; set; }

        /// <summary>
        /// The parameters shadow the properties of the same name, so the assignments need this.,
        /// while MacHash is computed from the parameters before they are stored.
        /// </summary>
        public CMIOB_IPMac(MACAddress MacAddress, MACAddress MACAddressNBUnitID ) : 
            base()
        {
            InitBase();
            MacHash = CMIOB_IPMac.ComputeMD5Hash(MacAddress, MACAddressNBUnitID);
            this.MacAddress = MacAddress;
            this.MACAddressNBUnitID = MACAddressNBUnitID;
        }

        public CMIOB_IPMac()
        {
            InitBase();
        }

        /// <summary>
        /// Shared by both constructors: each call draws a new Guid and allocates every list and
        /// info holder that Merge and DBInit dereference without a null check, apart from HttpInfo
        /// and HomePlugInfo, which stay null until merged.
        /// </summary>
        private void InitBase()
        {
            ID = Guid.NewGuid();
            Typ = CMIOBObjectType.IPMac;
            Description = "CMIOB_IPMac";
            isSignaled = false;
            NBShareList = new NBShareList();
            NBPrinter = new NBShareList();
            Adapter_RefList = new Adapter_RefList();
            UpdateInfo = new IPMacUpdateInfo();
            UPnP_RefList = new UPnP_RefList();
            Network_RefList = new Network_RefList();
        }

        public override string ToString()
        {
            // Produces "mac[ip UnitID:unit]NodeTyp visibility", with "<mac>" or "<ip>" for a
            // missing address and an empty unit part when there is no unit ID; the visibility
            // comes from the base field _Visibility.
            return (this.MacAddress != null ? this.MacAddress.ToString() : "<mac>") + "[" + (this.IPAddress != null ? this.IPAddress.ToString() : "<ip>") + " UnitID:" +
                (this.MACAddressNBUnitID != null ? this.MACAddressNBUnitID.ToString() : String.Empty) + "]" + 
                this.NodeTyp.ToString() + " " + _Visibility.ToString();
         }

        public override String ToExtString()
        {
            return ToString();
        }

        /// <summary>
        /// Recomputes the digest from the given addresses and compares it with the stored MacHash,
        /// ignoring case.
        /// </summary>
        public bool VerifyMd5Hash4(MACAddress MacAddress, MACAddress MACAddressNBUnitID)
        {
            return CMIOB_IPMac.VerifyMd5Hash(MacAddress, MACAddressNBUnitID, MacHash);
        }

        /// <summary>
        /// Builds "mac::unit" as the hash input, but with a null unit ID the MAC is repeated, so
        /// hashing (m, Null) gives the same digest as hashing (m, m).
        /// </summary>
        public static String ComputeMD5Hash(MACAddress MacAddress, MACAddress MACAddressNBUnitID)
        {
            string mInput = MacAddress.ToString() + "::" + (MACAddressNBUnitID).ToString();
            if (MACAddressNBUnitID.IsNull())
            {
                mInput = MacAddress.ToString() + "::" + (MacAddress).ToString();
            }
            return ComputeMD5Hash(mInput);
        }

        private static bool VerifyMd5Hash(MACAddress MacAddress, MACAddress MACAddressNBUnitID, string hash)
        {
            String nvhash = ComputeMD5Hash(MacAddress, MACAddressNBUnitID);
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (0 == comparer.Compare(nvhash, hash)) 
                return true;
            return false;
        }

        /// <summary>
        /// The input is upper-cased with the invariant culture before UTF-8 encoding, so inputs
        /// that differ only in letter case give the same digest; the result is always 32 lowercase
        /// hex characters, two per byte of the 16-byte MD5 value.
        /// </summary>
        public static String ComputeMD5Hash(String Input)
        {
            StringBuilder sBuilder = new StringBuilder();
            // Create a new instance of the MD5 object.
            byte[] data;
            using (MD5 md5Hasher = MD5.Create())
            {
                String str = Input.ToUpper(CultureInfo.InvariantCulture);
                // Convert the input string to a byte array and compute the hash.
                data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(str));
            }
            // Loop through each byte of the hashed data and format it as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Concatenates the parts with no separator, so {"ab","c"} and {"a","bc"} produce the same
        /// digest; upper-casing here repeats what the single-string overload does anyway.
        /// </summary>
        public static String ComputeMD5Hash(String[] InputArray)
        {
            StringBuilder sBuilder = new StringBuilder();
            foreach (String strBase in InputArray)
            {
                sBuilder.Append(strBase.ToUpper(CultureInfo.InvariantCulture));
            }
            return ComputeMD5Hash(sBuilder.ToString());
        }

        public override Visibility Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                // Every assignment of Detected refreshes the time stamp, even when the node was
                // already Detected; other values leave it unchanged.
                if (value.Equals(Info.Visibility.Detected))
                {
                    LastSeenDateTime = DateTime.Now;
                }
                base.Visibility = value;
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison of the stored digests, unlike VerifyMd5Hash4, which
        /// ignores case.
        /// </summary>
        public bool DBEqual(CMIOB_IPMac source)
        {
            return this.MacHash.ToString().Equals(source.MacHash.ToString());
        }

        /// <summary>
        /// The return value is a count, not a set of bits: each helper adds to the same ref
        /// counter, so zero means nothing changed. MacHash and MacAddress are not merged, because
        /// they define the node.
        /// </summary>
        public int Merge(CMIOB_IPMac source)
        {
            int ChangesBitMask = 0;

            IPAddress = MergeStrings(IPAddress, source.IPAddress, ref ChangesBitMask);
            IPAddressSubnetMask = MergeStrings(IPAddressSubnetMask, source.IPAddressSubnetMask, ref ChangesBitMask);
            // The unit ID is not merged; when only the source has one, a diagnostic line is
            // written and the stored value is kept.
            if( MACAddressNBUnitID.IsNull()
                &&!source.MACAddressNBUnitID.IsNull() )
                Fendavel.MSystemHlp.OutputHelper.WriteLine(" TODO:CMIOB_IPMac.MACAddressNBUnitID possible override here: " + MACAddressNBUnitID.ToString());
            RTT = Merge4ToString(RTT, source.RTT, ref ChangesBitMask);
            NodeTyp = Merge4ToString(NodeTyp, source.NodeTyp, ref ChangesBitMask);
            DeviceIDAdapterLastSeen_Ref = MergeStrings(DeviceIDAdapterLastSeen_Ref, source.DeviceIDAdapterLastSeen_Ref, ref ChangesBitMask);
            MacAddressAdapterLastSeen_Ref = MergeStrings(MacAddressAdapterLastSeen_Ref, source.MacAddressAdapterLastSeen_Ref, ref ChangesBitMask);
            IPAdapterLastSeen_Ref = MergeStrings(IPAdapterLastSeen_Ref, source.IPAdapterLastSeen_Ref, ref ChangesBitMask);
            DefaultIPGatewayIPv4 = MergeStrings(DefaultIPGatewayIPv4, source.DefaultIPGatewayIPv4, ref ChangesBitMask);
            // The share and printer lists go through their own list mergers and the results
            // replace the current references.
            NBShareList = NBShareList.MergeNBShareList(NBShareList, source.NBShareList, ref ChangesBitMask);
            NBPrinter = NBShareList.MergeNBPrinter(NBPrinter, source.NBPrinter, ref ChangesBitMask);
            NBServerType = Merge4ToString(NBServerType, source.NBServerType, ref ChangesBitMask);
            IsUnix = Merge4ToString(IsUnix, source.IsUnix, ref ChangesBitMask);
            OperationSystem = MergeStrings(OperationSystem, source.OperationSystem, ref ChangesBitMask);
            MajorVersion = Merge4ToString(MajorVersion, source.MajorVersion, ref ChangesBitMask);
            MinorVersion = Merge4ToString(MinorVersion, source.MinorVersion, ref ChangesBitMask);
            NBName = MergeStrings(NBName, source.NBName, ref ChangesBitMask);
            NBWorkGroupOrDomain = MergeStrings(NBWorkGroupOrDomain, source.NBWorkGroupOrDomain, ref ChangesBitMask);
            NetBiosComment = MergeStrings(NetBiosComment, source.NetBiosComment, ref ChangesBitMask);
            SystemType = MergeStrings(SystemType, source.SystemType, ref ChangesBitMask);
            CompType = MergeStrings(CompType, source.CompType, ref ChangesBitMask);
            DNSName = MergeStrings(DNSName, source.DNSName, ref ChangesBitMask);
            HttpInfo = MergeHttpInfo(HttpInfo, source.HttpInfo, ref ChangesBitMask);
            HomePlugInfo = MergeHomePlugInfo(HomePlugInfo, source.HomePlugInfo, ref ChangesBitMask);
            LastSeenDateTime = Merge4ToString(LastSeenDateTime, source.LastSeenDateTime, ref ChangesBitMask);
            
            Adapter_RefList = Adapter_RefList.MergeAdapter_RefList(this.Adapter_RefList, source.Adapter_RefList, ref ChangesBitMask);
            UpdateInfo = MergeUpdateInfo(UpdateInfo, source.UpdateInfo, ref ChangesBitMask);
            UPnP_RefList = Fendavel.MInfraIS2.Info.UPnP_RefList.MergeUPnP_RefList(this.UPnP_RefList, source.UPnP_RefList, ref ChangesBitMask);
            LastChangeToDetected = Merge4ToString(LastChangeToDetected, source.LastChangeToDetected, ref ChangesBitMask);
            LastActiveChangeToNotDetected = Merge4ToString(LastActiveChangeToNotDetected, source.LastActiveChangeToNotDetected, ref ChangesBitMask);
            LastVisibleState = Merge4ToString(LastVisibleState, source.LastVisibleState, ref ChangesBitMask);
            Network_RefList = Fendavel.MInfraIS2.Info.Network_RefList.MergeNetwork_RefList(this.Network_RefList, source.Network_RefList, ref ChangesBitMask);
            // Must run after the Network_RefList merge above, so that the flags reflect the merged
            // per-gateway entries.
            Changes = GetCurrentNetworkListEntryChanges();

            // base merge : Derived classes should call base.Merge
            base.Merge(source, ref ChangesBitMask);

            return ChangesBitMask;
        }

        /// <summary>
        /// Only entries that passed initial detection and are currently Detected count. When one
        /// such entry carries the LastChangeToDetected flag, its whole Changes value is returned.
        /// When several gateways see the node, a flag is reported only if all of them flagged the
        /// change. Example: 3 detected networks, 1 flagged, gives 1 &lt; 3, so the result is none;
        /// with 3 of 3 flagged, the Changes of the last flagged entry in enumeration order is
        /// returned.
        /// </summary>
        private IPMacChangeFlags GetCurrentNetworkListEntryChanges()
        {
            IPMacChangeFlags ipmac_change= IPMacChangeFlags.none;
            int detectNetworkCount= 0;
            int anyChangedToDetect = 0;
            // Locks the list's SyncRoot so the count and the chosen flags come from one consistent
            // view of the list.
            lock (this.Network_RefList.SyncRoot)
            {
                foreach (KeyValuePair<String, Network_Ref> object_ref in Network_RefList)
                {
                    if (object_ref.Value.WasInitialDetectProcessed)
                    {
                        Network_Ref change_ref = object_ref.Value;
                        if (change_ref.VisibleState == Info.Visibility.Detected)
                        {
                            detectNetworkCount++;
                            if ((change_ref.Changes & IPMacChangeFlags.LastChangeToDetected) == IPMacChangeFlags.LastChangeToDetected)
                            {
                                anyChangedToDetect++;
                                ipmac_change = change_ref.Changes;
                            }
                        }
                    }
                }
                if( 1 < detectNetworkCount)
                {
                    if ( ( anyChangedToDetect < detectNetworkCount )
                        && ipmac_change != IPMacChangeFlags.none)
                    {
                        ipmac_change = IPMacChangeFlags.none; // only count show after all interface detects device
                    }
                }
            }
            return ipmac_change;
        }

        /// <summary>
        /// Calls to this method compile away unless NETWORKLIST_DEBUGOUT is defined.
        /// </summary>
        [Conditional("NETWORKLIST_DEBUGOUT")]
        private void Debugout(String str)
        {
            Fendavel.MSystemHlp.OutputHelper.WriteLine(@"lNetworkRef(# :" + str);
        }

        /// <summary>
        /// DataContract deserialization does not run constructors, so lists absent from stored data
        /// can be null here; this method fills them before the nested DBInit calls.
        /// </summary>
        public override void DBInit()
        {
            // init after load
            if( this.Network_RefList == null )
            {
                // A missing network list is seeded from the adapter list, one entry per adapter,
                // keyed by the adapter's last-seen gateway MAC with its visibility and time stamp.
                this.Network_RefList = new Network_RefList();
                //patch if old
                try
                {
                    if ( this.Adapter_RefList != null 
                        && this.Adapter_RefList.adapters != null
                        && (1 <= this.Adapter_RefList.adapters.Length))
                    {
                        foreach (Adapter_Ref Adapter_Ref in this.Adapter_RefList.adapters)
                        {
                            this.Network_RefList.Add(Adapter_Ref.GatewayMacAddressLastSeen_Ref, Adapter_Ref.IPMacVisibilityOnAdapter, Adapter_Ref.LastSeenDateTime, false);
                        }
                    }

                }
                catch (Exception)
                {
                }
            }
            this.Network_RefList.DBInit();
            // With no adapter entries, one entry is built from the node's flat last-seen adapter
            // fields, so Adapter_RefList always holds at least one adapter after this point.
            if (this.Adapter_RefList.adapters == null
                || this.Adapter_RefList.adapters.Length==0)
            {
                this.Adapter_RefList.Add(DeviceIDAdapterLastSeen_Ref, LastSeenDateTime, Visibility, string.Empty, false, MacAddressAdapterLastSeen_Ref, IPAdapterLastSeen_Ref, IPAddressSubnetMask);
            }
            Adapter_RefList.DBInit();
            UpdateInfo.DBInit();
            NBShareList.DBInit();
            NBPrinter.DBInit();
            if (this.UPnP_RefList == null)
            {
                this.UPnP_RefList = new UPnP_RefList();
            }
            this.UPnP_RefList.DBInit();
            // The base class is initialised last, after every list and holder here is in place.
            base.DBInit();
        }

        /// <summary>
        /// Three cases: a null target takes the source instance itself (the two then share one
        /// object) and counts one change; a null source replaces the target with null and counts
        /// one change; otherwise the nested Merge adds its own count. Two nulls leave the counter
        /// unchanged.
        /// </summary>
        private IPMacUpdateInfo MergeUpdateInfo(IPMacUpdateInfo target, IPMacUpdateInfo source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }
            else if (source == null)
            {
                target = source;
                ChangesBitMask++;
            }
            else
            {
                target.Merge(source, ref ChangesBitMask);
            }
            return target;
        }

        /// <summary>
        /// Same three-case null handling as MergeUpdateInfo, with merge_HttpInfo doing the
        /// field-level merge.
        /// </summary>
        private HttpInfo MergeHttpInfo(HttpInfo target, HttpInfo source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }
            else if (source == null)
            {
                target = source;
                ChangesBitMask++;
            }
            else
            {
                target.merge_HttpInfo(source, ref ChangesBitMask);
            }
            return target;
        }

        /// <summary>
        /// Same three-case null handling as MergeUpdateInfo, delegating to HomePlugInfo.Merge when
        /// both sides exist.
        /// </summary>
        private HomePlugInfo MergeHomePlugInfo(HomePlugInfo target, HomePlugInfo source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }
            else if (source == null)
            {
                target = source;
                ChangesBitMask++;
            }
            else
            {
                target.Merge(source, ref ChangesBitMask);
            }
            return target;
        }

        /// <summary>
        /// These three hooks and their calls compile away unless SHOWMERGEREASON is defined.
        /// </summary>
        [Conditional("SHOWMERGEREASON")]
        private void ShowMergeReasonInit()
        {
        }

        [Conditional("SHOWMERGEREASON")]
        private void ShowMergeReason(int changesBitMask, string strName)
        {
        }

        [Conditional("SHOWMERGEREASON")]
        private void SaveMergeReason()
        {
        }
        #region network ref handling
        /// <summary>
        /// Returns true when the gateway already had an entry or addEntry created one. The
        /// node-level time stamps move only on a real Detected to NotDetected transition of an
        /// existing entry.
        /// </summary>
        public bool ChangeLastVisibleState2NotDetect(DateTime timestamp, String gatewayMacAddress, bool addEntry)
        {
            bool hasGatewayEntry = false;
            // An empty or null gateway maps to MACAddress.Null's text, so nodes seen without a
            // gateway share one entry.
            if (String.IsNullOrEmpty(gatewayMacAddress))
                gatewayMacAddress = MACAddress.Null.ToString();
            Network_Ref gatewayRef = Network_RefList.Find(gatewayMacAddress);
            if (gatewayRef != null)
            {
                // The previous state is captured before Add rewrites the entry, because the
                // transition test depends on it.
                Visibility prevVisible = gatewayRef.VisibleState;
                Network_RefList.Add(gatewayMacAddress, Info.Visibility.NotDetected, timestamp, true);
                if (Visibility.Detected == prevVisible)
                {
                    // only changed shall update time states
                    LastVisibleState = Info.Visibility.NotDetected;
                    LastActiveChangeToNotDetected = timestamp;
                    // This is read from the entry after Add, so it reflects the entry's state
                    // after the update.
                    LastChangeToDetected = gatewayRef.LastChangeToDetected;
                }
                hasGatewayEntry = true;
            }
            else if (addEntry)
            {
                hasGatewayEntry = true;
                Visibility actVisibility = Visibility.NotInit;
                // A new entry starts as NotDetected, and true is returned.
                Network_RefList.Add(gatewayMacAddress, Info.Visibility.NotDetected, timestamp, true);
                if (Visibility.Detected == actVisibility)
                {
                    // only changed shall update time states
                    LastVisibleState = Info.Visibility.NotDetected;
                    LastActiveChangeToNotDetected = timestamp;
                    gatewayRef = Network_RefList.Find(gatewayMacAddress);
                    if(gatewayRef != null)
                        LastChangeToDetected = gatewayRef.LastChangeToDetected;
                    else
                        LastChangeToDetected = DateTime.MinValue;
                }
            }
            return hasGatewayEntry;
        }

        /// <summary>
        /// The mirror of ChangeLastVisibleState2NotDetect, without a return value: any change from
        /// a non-Detected state to Detected sets LastVisibleState and stamps LastChangeToDetected
        /// with the given time.
        /// </summary>
        public void ChangeLastVisibleState2Detected(DateTime timestamp, String gatewayMacAddress, bool addEntry)
        {
            if (String.IsNullOrEmpty(gatewayMacAddress))
                gatewayMacAddress = MACAddress.Null.ToString();
            Network_Ref gatewayRef = Network_RefList.Find(gatewayMacAddress);
            if (gatewayRef != null)
            {
                Visibility prevVisible = gatewayRef.VisibleState;
                Network_RefList.Add(gatewayMacAddress, Info.Visibility.Detected, timestamp, true);
                if (Visibility.Detected != prevVisible)
                {
                    // only changed shall update time states
                    LastVisibleState = Info.Visibility.Detected;
                    LastChangeToDetected = timestamp;
                    LastActiveChangeToNotDetected = gatewayRef.LastActiveChangeToNotDetected;
                }
            }
            else if (addEntry)
            {
                Visibility actVisibility = Visibility.NotInit;
                // A new entry counts as a transition from NotInit, so the node time stamps are
                // updated. LastActiveChangeToNotDetected is copied from the fresh entry, or set to
                // MinValue when Find does not return it.
                Network_RefList.Add(gatewayMacAddress, Info.Visibility.Detected, timestamp, true);
                if (Visibility.Detected != actVisibility)
                {
                    // only changed shall update time states
                    LastVisibleState = Info.Visibility.Detected;
                    LastChangeToDetected = timestamp;
                    gatewayRef = Network_RefList.Find(gatewayMacAddress);
                    if (gatewayRef != null)
                        LastActiveChangeToNotDetected = gatewayRef.LastActiveChangeToNotDetected;
                    else
                        LastActiveChangeToNotDetected = DateTime.MinValue;
                }
            }
        }

        #endregion
    }

}
