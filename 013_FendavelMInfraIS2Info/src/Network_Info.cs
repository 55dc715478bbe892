using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;


namespace Fendavel.MInfraIS2.Info
{
    /// <summary>
    /// Information about an Adapter that last sees a Gateway
    /// as reference from the Gateway_Ref class object
    /// </summary>
    [Serializable]
    [DataContract]
    public class Adapter_Ref : IDBHelper<Adapter_Ref>
    {
        /// <summary>
        /// the lookup id of the adapter
        /// </summary>
        [DataMember(Order = 1)]
        public string DeviceIDAdapterLastSeen_Ref { get; set; }

        /// <summary>
        /// visibility from the adapter to the gateway
        /// </summary>
        [DataMember(Order = 2)]
        public Visibility IPMacVisibilityOnAdapter { get; set; }

        /// <summary>
        /// last time when this gateway has been seen from that adapter
        /// </summary>
        [DataMember(Order = 3)]
        public DateTime LastSeenDateTime { get; set; }

        /// <summary>
        /// mac address of the gateway
        /// </summary>
        [DataMember(Order = 4)]
        public string GatewayMacAddressLastSeen_Ref { get; set; }

        /// <summary>
        /// flag if the run from initial detect has been finished or not
        /// </summary>
        [DataMember(Order = 5)]
        public bool WasInitialDetectProcessed { get; set; }

        /// <summary>
        /// mac address of the adapter
        /// </summary>
        [DataMember(Order = 6)]
        public string MacAddressAdapterLastSeen_Ref { get; set; }

        /// <summary>
        /// ip address of the adapter
        /// </summary>
        [DataMember(Order = 7)]
        public string IPAdapterLastSeen_Ref { get; set; }

        /// <summary>
        /// ip subnet of the adapter
        /// </summary>
        [DataMember(Order = 8)]
        public string SubnetAdapterLastSeen_Ref { get; set; }

        #region Ctor
        /// <summary>
        /// ctor with initialisation
        /// </summary>
        /// <param name="adapterID"></param>
        /// <param name="dateTime"></param>
        /// <param name="visibility"></param>
        /// <param name="gatewayMacAddress"></param>
        /// <param name="wasInitialDetectProcessed"></param>
        /// <param name="macAddressAdapter"></param>
        /// <param name="iPAdapter"></param>
        /// <param name="subnetAdapter"></param>
        public Adapter_Ref(string adapterID, DateTime dateTime, Visibility visibility, string gatewayMacAddress, bool wasInitialDetectProcessed, string macAddressAdapter, string iPAdapter, string subnetAdapter)
        {
            DeviceIDAdapterLastSeen_Ref = adapterID;
            LastSeenDateTime = dateTime;
            IPMacVisibilityOnAdapter = visibility;
            GatewayMacAddressLastSeen_Ref = gatewayMacAddress;
            WasInitialDetectProcessed = wasInitialDetectProcessed;
            MacAddressAdapterLastSeen_Ref = macAddressAdapter;
            IPAdapterLastSeen_Ref = iPAdapter;
            SubnetAdapterLastSeen_Ref = subnetAdapter;
        }

        /// <summary>
        /// ctor
        /// </summary>
        public Adapter_Ref()
        {
            // The default constructor used by serializers leaves every other string null. ToString
            // and the list helpers then print nothing for them, or throw where they call ToString
            // on them.
            DeviceIDAdapterLastSeen_Ref = string.Empty;
        }
        #endregion

        #region private
        #endregion

        #region public
        /// <summary>
        /// short string of this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(DeviceIDAdapterLastSeen_Ref);
            sb.Append(": ");
            sb.Append(IPMacVisibilityOnAdapter.ToString());
            sb.Append("<");
            DateTime date = DateTime.Today;
            // Only a timestamp from today, year included, shows just the time.
            if (date == this.LastSeenDateTime.Date)
            { sb.Append(this.LastSeenDateTime.ToShortTimeString()); }
            else
            { sb.Append(this.LastSeenDateTime.ToShortDateString()); }
            sb.Append("> ");
            sb.Append(GatewayMacAddressLastSeen_Ref);
            sb.Append(this.WasInitialDetectProcessed ? "+" : "-");
            sb.Append(IPAdapterLastSeen_Ref);
            sb.Append("%");
            sb.Append(SubnetAdapterLastSeen_Ref);
            sb.Append("%");
            sb.Append(MacAddressAdapterLastSeen_Ref);

            return sb.ToString();
        }

        /// <summary>
        /// short string of this object
        /// </summary>
        /// <returns></returns>
        public string ToFullString()
        {
            // The § characters frame the text so that it can be found inside longer log lines.
            StringBuilder sb = new StringBuilder("§");

            sb.Append(DeviceIDAdapterLastSeen_Ref);
            sb.Append("-");
            sb.Append(IPMacVisibilityOnAdapter.ToString());
            sb.Append("<");
            DateTime date = DateTime.Today;
            if (date == this.LastSeenDateTime.Date)
            { sb.Append(this.LastSeenDateTime.ToShortTimeString()); }
            else
            { sb.Append(this.LastSeenDateTime.ToShortDateString()); }
            sb.Append("> ");
            sb.Append(GatewayMacAddressLastSeen_Ref);
            sb.Append(" initDetc");
            sb.Append(this.WasInitialDetectProcessed ? "+" : "-");
            sb.Append(IPAdapterLastSeen_Ref);
            sb.Append("%");
            sb.Append(SubnetAdapterLastSeen_Ref);
            sb.Append("%");
            sb.Append(MacAddressAdapterLastSeen_Ref);
            sb.Append("§");

            return sb.ToString();
        }


        /// <summary>
        /// function to compare the clone without the table internal
        /// properties used in dbaccess.dll
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool DBEqual(Adapter_Ref source)
        {
            if (source == null)
            { return false; }

            // Entries match on ID only, case-sensitively, and two null IDs count as equal. The
            // remaining fields are what Merge then overwrites.
            if (this.DeviceIDAdapterLastSeen_Ref == null && source.DeviceIDAdapterLastSeen_Ref == null)
            { return true; }
            else if (this.DeviceIDAdapterLastSeen_Ref != null && source.DeviceIDAdapterLastSeen_Ref == null)
            { return false; }
            else if (this.DeviceIDAdapterLastSeen_Ref == null && source.DeviceIDAdapterLastSeen_Ref != null)
            { return false; }
            return this.DeviceIDAdapterLastSeen_Ref == source.DeviceIDAdapterLastSeen_Ref;
        }


        /// <summary>
        /// function to merge the source on the target. 
        /// this is used to update the targed during a dbupdate
        /// used in dbaccess.dll
        /// </summary>
        /// <param name="source"></param>
        public int Merge(Adapter_Ref source)
        {
            int ChangesBitMask = 0;

            if (source == null)
            { return 0; }

            // Every field except the ID takes part in the merge. The ID is left alone because it
            // is the key DBEqual matched on.
            this.IPMacVisibilityOnAdapter = CMIOB_BaseOb.Merge4ToString<Visibility>(this.IPMacVisibilityOnAdapter, source.IPMacVisibilityOnAdapter, ref ChangesBitMask);
            this.LastSeenDateTime = CMIOB_BaseOb.Merge4ToString<DateTime>(this.LastSeenDateTime, source.LastSeenDateTime, ref ChangesBitMask);
            this.GatewayMacAddressLastSeen_Ref = CMIOB_BaseOb.MergeStrings(this.GatewayMacAddressLastSeen_Ref, source.GatewayMacAddressLastSeen_Ref, ref ChangesBitMask);
            this.WasInitialDetectProcessed = CMIOB_BaseOb.Merge4ToString<bool>(this.WasInitialDetectProcessed, source.WasInitialDetectProcessed, ref ChangesBitMask);
            this.MacAddressAdapterLastSeen_Ref = CMIOB_BaseOb.MergeStrings(this.MacAddressAdapterLastSeen_Ref, source.MacAddressAdapterLastSeen_Ref, ref ChangesBitMask);
            this.IPAdapterLastSeen_Ref = CMIOB_BaseOb.MergeStrings(this.IPAdapterLastSeen_Ref, source.IPAdapterLastSeen_Ref, ref ChangesBitMask);
            this.SubnetAdapterLastSeen_Ref = CMIOB_BaseOb.MergeStrings(this.SubnetAdapterLastSeen_Ref, source.SubnetAdapterLastSeen_Ref, ref ChangesBitMask);

            return ChangesBitMask;
        }
        #endregion
    }

    /// <summary>
    /// reference list fro all active adapter which sees this gateway as reference 
    /// from the Gateway_Ref class object
    /// </summary>
    [Serializable]
    [DataContract]
    public class Adapter_RefList : System.IComparable
    {
        /// <summary>
        /// Excluded from the data contract, and DataContractSerializer does not run constructors,
        /// so after deserialization this is null until SyncRoot is first read.
        /// </summary>
        object _SyncRoot = null;         // default: no synchr:onistation 

        /// <summary>
        /// list of the adapters which lastet see this gateway
        /// </summary>
        [DataMember(Order = 1)]
        public Adapter_Ref[] adapters { get; set; }

        #region Ctor
        public Adapter_RefList()
        {
            adapters = null;
        }
        #endregion


        /// <summary>
        /// if not exist on first call a SyncRoot is created
        /// used for multithreading/parallel-programming
        /// </summary>
        /// <returns></returns>
        public object SyncRoot
        {
            get
            {
                // This lazy creation is atomic, and the constructor does not call it. Threads that
                // touch SyncRoot first at the same time all lock on the same object.
                if (this._SyncRoot == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref this._SyncRoot, new object(), null);
                }
                return this._SyncRoot;
            }
        }

        #region private
        #endregion

        #region public
        /// <summary>
        /// short string of this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reads adapters once without taking the lock.
            Adapter_Ref[] list = adapters;
            if (list != null)
            { return "#" + list.Length.ToString() + Adapter_RefsToStringShort(list); }
            else
            { return "#0 <>"; }
        }

        /// <summary>
        /// interface function
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        int IComparable.CompareTo(object obj)
        {
            // A null or foreign object sorts before this list. Ordering is by the ToString text,
            // which starts with the count, so it is not numeric: "#10" sorts before "#2".
            Adapter_RefList other = obj as Adapter_RefList;  // as is safe, no exception

            if (other == null)
            { return 1; }
            else
            { return this.ToString().CompareTo(other.ToString()); }
        }

        /// <summary>
        /// convert a Adapter_Ref to a short string 
        /// </summary>
        /// <param name="list">list to convert</param>
        /// <returns>converted string</returns>
        public string Adapter_RefsToStringShort(Adapter_Ref[] list)
        {
            StringBuilder sb = new StringBuilder();
            string s = string.Empty;

            if (list != null)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] == null)
                    { sb.Append("<n/a>"); }
                    else
                    {
                        sb.Append("<");
                        // ToString on a null ID or gateway MAC throws, so every non-null entry
                        // needs both set. Visibility prints as d, e, n or i, and any other value
                        // prints as a colon.
                        sb.Append(list[i].DeviceIDAdapterLastSeen_Ref.ToString());
                        sb.Append(" ");
                        sb.Append(list[i].GatewayMacAddressLastSeen_Ref.ToString());
                        sb.Append(list[i].WasInitialDetectProcessed ? "+" : "-");
                        sb.Append(list[i].IPMacVisibilityOnAdapter == Visibility.Detected ? "d" : (list[i].IPMacVisibilityOnAdapter == Visibility.Error ? "e" : (list[i].IPMacVisibilityOnAdapter == Visibility.NotDetected ? "n" : (list[i].IPMacVisibilityOnAdapter == Visibility.NotInit ? "i" : ":"))));
                        sb.Append(">");
                    }
                }
                s = sb.ToString();
            }
            return s;
        }

        /// <summary>
        /// convert a Adapter_Ref to a short string 
        /// </summary>
        /// <returns>converted string</returns>
        public string Adapter_RefIDsToStringShort()
        {
            StringBuilder sb = new StringBuilder();
            string s = string.Empty;

            lock (this.SyncRoot)
            {
                if (adapters != null)
                {
                    for (int i = 0; i < adapters.Length; i++)
                    {
                        if (adapters[i] == null)
                        { sb.Append("N"); }
                        else
                        {
                            // A non-null entry with a null ID throws here.
                            sb.Append(adapters[i].DeviceIDAdapterLastSeen_Ref.ToString());
                            sb.Append(adapters[i].WasInitialDetectProcessed ? "+" : "-");
                        }
                    }
                }
                s = sb.ToString();
            }
            return s;
        }



        /// <summary>
        /// prepares for a new detection run (e.g. after restart)
        /// </summary>
        public void DBInit()
        {
            bool found;
            int i;
            List<Adapter_Ref> newlist;

            lock (this.SyncRoot)
            {
                if (adapters != null)
                {
                    found = false;
                    for (i = 0; i < adapters.Length; i++)
                    {
                        // Every remaining adapter is reset to NotInit and not processed, so
                        // detection starts over for all of them.
                        adapters[i].WasInitialDetectProcessed = false;
                        adapters[i].IPMacVisibilityOnAdapter = Visibility.NotInit;
                        // Entries whose ID is shorter than 32 characters are dropped after the
                        // reset. found only decides whether the array needs rebuilding at all.
                        // This loop dereferences every entry and its ID, so a null entry or a null
                        // ID throws.
                        if (!found && adapters[i].DeviceIDAdapterLastSeen_Ref.Length < 32)
                        { found = true; }
                    }

                    if (found)
                    {
                        newlist = new List<Adapter_Ref>();
                        foreach (Adapter_Ref act in adapters)
                        {
                            if (act.DeviceIDAdapterLastSeen_Ref.Length >= 32)
                            { newlist.Add(act); }
                        }
                        adapters = newlist.ToArray();
                    }
                }
            }
        }


        /// <summary>
        /// merge two <code>Adapter_RefList</code>
        /// </summary>
        /// <param name="target"></param>
        /// <param name="source"></param>
        /// <param name="ChangesBitMask"></param>
        /// <returns></returns>
        public static Adapter_RefList MergeAdapter_RefList(Fendavel.MInfraIS2.Info.Adapter_RefList target, Fendavel.MInfraIS2.Info.Adapter_RefList source, ref int ChangesBitMask)
        {
            // These results are identical to the list's own Merge: a null source clears, a null
            // target takes the source. The returned reference is what the caller must store. The
            // mask goes up by at most one per call, whatever the number of changed entries.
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
                // The target becomes null here, so the caller's stored list is dropped.
                target = source;
                ChangesBitMask++;
            }
            else if (target.Merge(source))
            {
                ChangesBitMask++;
            }
            return target;
        }

        /// <summary>
        /// merge function for update a adapterlist 
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool Merge(Adapter_RefList source)
        {
            bool hasChanged = false;
            List<Adapter_Ref> newlist;
            int ChangesBitMask = 0;
            bool found;

            lock (this.SyncRoot)
            {
                if (source != null)
                {
                    // If exactly one side has no array, the source side wins outright, including
                    // replacing a stored array with null. If both are null there is nothing to do
                    // and no change is reported.
                    if (source.adapters == null && adapters != null)
                    { adapters = source.adapters; hasChanged = true; }
                    else if (source.adapters != null && adapters == null)
                    { adapters = source.adapters; hasChanged = true; }
                    else if (source.adapters == null && adapters == null)
                    { }
                    else
                    {
                        newlist = new List<Adapter_Ref>();

                        // search all entries from the base list to eliminate multiple entries
                        foreach (Adapter_Ref actualEntry in adapters)
                        {
                            found = false;
                            foreach (Adapter_Ref sourceEntry in source.adapters)
                            {
                                if (actualEntry.DBEqual(sourceEntry))
                                {
                                    // Merge returns a bit mask from the field merges; any non-zero
                                    // value means at least one field of the stored entry was
                                    // overwritten, so the list counts as changed. Only this
                                    // entry's mask is kept, because the variable is reassigned on
                                    // every match.
                                    ChangesBitMask = actualEntry.Merge(sourceEntry);
                                    if (ChangesBitMask != 0)
                                    { hasChanged = true; }
                                    newlist.Add(actualEntry);
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            { hasChanged = true; }
                        }

                        // search all entries from source if there is a new one in source, add this
                        foreach (Adapter_Ref sourceEntry in source.adapters)
                        {
                            found = false;
                            foreach (Adapter_Ref actualEntry in adapters)
                            {
                                if (sourceEntry.DBEqual(actualEntry))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                newlist.Add(sourceEntry);
                                hasChanged = true;
                            }
                        }

                        // finally override base
                        adapters = newlist.ToArray();
                    }
                }
                else if (adapters != null)
                { adapters = null; hasChanged = true; }
            }
            return hasChanged;
        }


        /// <summary>
        /// add a new Adapter_Ref with the individual information
        /// </summary>
        /// <param name="adapterID"></param>
        /// <param name="dateTime"></param>
        /// <param name="visibility"></param>
        /// <param name="gatewayMacAddress"></param>
        /// <param name="wasInitialDetectProcessed"></param>
        /// <param name="macAddressAdapter"></param>
        /// <param name="iPAdapter"></param>
        /// <param name="subnetAdapter"></param>
        public void Add(string adapterID, DateTime dateTime, Visibility visibility, string gatewayMacAddress, bool wasInitialDetectProcessed, string macAddressAdapter, string iPAdapter, string subnetAdapter)
        {
            Adapter_Ref addthis = null;
            List<Adapter_Ref> list;
            bool oldentryfound;

            lock (this.SyncRoot)
            {
                list = new List<Adapter_Ref>();
                oldentryfound = false;

                if (adapters != null)
                {
                    foreach (Adapter_Ref act in adapters)
                    {
                        // Only the first entry with this ID is replaced by a new instance, moved
                        // to the front. Any later duplicates with the same ID are dropped, so the
                        // ID becomes unique.
                        if (act.DeviceIDAdapterLastSeen_Ref == adapterID)
                        {
                            if (!oldentryfound)
                            {
                                oldentryfound = true;
                                addthis = new Adapter_Ref(adapterID, dateTime, visibility, gatewayMacAddress, wasInitialDetectProcessed, macAddressAdapter, iPAdapter, subnetAdapter);
                                list.Insert(0, addthis);
                            }
                        }
                        else
                        { list.Add(act); }
                    }
                }
                // No existing match means the new entry goes at the front of the list. Either way
                // the newest adapter is always first.
                if (addthis == null)
                {
                    addthis = new Adapter_Ref(adapterID, dateTime, visibility, gatewayMacAddress, wasInitialDetectProcessed, macAddressAdapter, iPAdapter, subnetAdapter);
                    list.Insert(0, addthis);
                }

                // The array is rebuilt, not edited, so a caller still holding the old array does
                // not see the new entry.
                this.adapters = list.ToArray();
            }
        }

        /// <summary>
        /// search a Adapter_Ref from adapterID
        /// </summary>
        /// <param name="adapterID"></param>
        /// <returns></returns>
        public Adapter_Ref Find(string adapterID)
        {
            Adapter_Ref found = null;

            lock (this.SyncRoot)
            {
                if (adapters != null)
                {
                    foreach (Adapter_Ref act in adapters)
                    {
                        // The whole array is scanned, but only the first match is returned.
                        if (act.DeviceIDAdapterLastSeen_Ref == adapterID && found == null)
                        { found = act; }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// function to GET a specific previous detection stand ony a specific adapter
        /// </summary>
        /// <param name="adapterID"></param>
        /// <returns>history stand as bool</returns>
        public bool IsDetectedOnAdapter(string adapterID)
        {
            bool detect = false;
            Adapter_Ref found;

            lock (this.SyncRoot)
            {
                // Find takes the same lock again. This works because Monitor locks are re-entrant
                // on the same thread.
                found = this.Find(adapterID);
                if (found != null)
                {
                    detect = Visibility.Detected == found.IPMacVisibilityOnAdapter;
                }
            }
            return detect;
        }

        /// <summary>
        /// update state use to display in fp_network_ipmacTrace transition
        /// </summary>
        /// <param name="adapterID"></param>
        /// <param name="visibility"></param>
        public void UpdateState(string adapterID, Visibility visibility)
        {
            bool found = false;

            lock (this.SyncRoot)
            {
                if (adapters != null)
                {
                    foreach (Adapter_Ref act in adapters)
                    {
                        // Only the first entry with this ID is updated, and an unknown ID is
                        // silently ignored.
                        if (act.DeviceIDAdapterLastSeen_Ref == adapterID && !found)
                        {
                            found = true;
                            act.IPMacVisibilityOnAdapter = visibility;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// function to check if any other adapter detects this gateway without the excludes one
        /// </summary>
        /// <param name="excludeadapterID"></param>
        /// <returns>true if yes else false</returns>
        public bool IsDetectedStillInList(string excludeadapterID)
        {
            bool detect = true;
            bool oneprocessed = false;
            lock (this.SyncRoot)
            {
                if (adapters != null)
                {
                    foreach (Adapter_Ref act in adapters)
                    {
                        // Each non-excluded entry overwrites oneprocessed, and only a processed
                        // Detected entry ends the loop with true. The result is true exactly when
                        // some other adapter has finished its initial detect and sees the gateway.
                        // An empty or null list gives false.
                        if (act.DeviceIDAdapterLastSeen_Ref == excludeadapterID )
                        { continue; }
                        if( !act.WasInitialDetectProcessed )
                        { oneprocessed = false; continue; }

                        if (act.IPMacVisibilityOnAdapter == Visibility.Detected)
                        { oneprocessed = true; break; }
                        oneprocessed = false;
                    }
                }
            }
            if (oneprocessed == false)
            { detect = false; }

            return detect;
        }

        /// <summary>
        /// returns all other adapters except the given one  where this
        /// gateway was still detected as a list
        /// </summary>
        /// <param name="excludeadapterID"></param>
        /// <returns></returns>
        public Adapter_Ref[] GetDetectedOnAdapter(string excludeadapterID)
        {
            List<Adapter_Ref> analysis = new List<Adapter_Ref>();

            lock (this.SyncRoot)
            {
                if (adapters != null)
                {
                    foreach (Adapter_Ref act in adapters)
                    {
                        // This uses the same filter as IsDetectedStillInList, but it collects
                        // every match instead of stopping at the first one.
                        if (act.DeviceIDAdapterLastSeen_Ref == excludeadapterID)
                        { continue; }
                        if (!act.WasInitialDetectProcessed)
                        { continue; }
                        if (act.IPMacVisibilityOnAdapter == Visibility.Detected)
                        { analysis.Add(act); }
                    }
                }
            }

            // The array holds the live Adapter_Ref objects, so changing them outside the lock also
            // changes the list.
            return analysis.ToArray();
        }
        #endregion
    }

    /// <summary>
    /// Classes describes the state of a gateway
    /// This Object could make direct contact with the db table with the same name.
    /// Publishing object for FZ
    /// </summary>
    [Serializable]
    [DataContract]
    public class Network_Ref : IDBHelper<Network_Ref>
    {
        /// <summary>
        /// mac address of the gateway
        /// key field for mysql and mssql
        /// </summary>
        [DataMember(Order = 1)]
        public string GatewayMac { get; set; }

        /// <summary>
        /// visibility from the adapter to the gateway
        /// </summary>
        [DataMember(Order = 2)]
        public Visibility VisibleState { get; set; }

        /// <summary>
        /// last time when this gateway was visibled from the adapter for the first time
        /// </summary>
        [DataMember(Order = 3)]
        public DateTime LastChangeToDetected { get; set; }

        /// <summary>
        /// last time when this gateway was not visibled again
        /// </summary>
        [DataMember(Order = 4)]
        public DateTime LastActiveChangeToNotDetected { get; set; }

        /// <summary>
        /// bitmask with changes
        /// </summary>
        [DataMember(Order = 5)]
        public IPMacChangeFlags Changes { get; set; }

        /// <summary>
        /// last time when this gateway has been seen from that adapter
        /// </summary>
        [DataMember(Order = 6)]
        public DateTime LastSeenDateTime { get; set; }

        /// <summary>
        /// flag if the run from initial detect has been finished or not
        /// </summary>
        [DataMember(Order = 7)]
        public bool WasInitialDetectProcessed { get; set; }

        #region Ctor
        /// <summary>
        /// ctor with initiilsation
        /// </summary>
        /// <param name="gatewayMacAddress"></param>
        /// <param name="visibility"></param>
        /// <param name="dateTime"></param>
        /// <param name="wasInitialDetectProcessed"></param>
        public Network_Ref(string gatewayMacAddress, Visibility visibility, DateTime dateTime, bool wasInitialDetectProcessed)
        {
            GatewayMac = gatewayMacAddress;
            VisibleState = visibility;
            // A new entry records only the transition that matches its starting state. The other
            // time stays at the DateTime default (MinValue), and that default is what the list
            // merge tests against.
            if (VisibleState == Visibility.Detected)
            {
                LastChangeToDetected = dateTime;
                LastActiveChangeToNotDetected = new DateTime();
                Changes = IPMacChangeFlags.LastChangeToDetected;
            }
            else
            {
                LastChangeToDetected = new DateTime();
                LastActiveChangeToNotDetected = dateTime;
                Changes = IPMacChangeFlags.LastActiveChangeToNotDetected;
            }
            this.LastSeenDateTime = dateTime;
            this.WasInitialDetectProcessed = wasInitialDetectProcessed;
        }


        /// <summary>
        /// ctor
        /// </summary>
        public Network_Ref()
        {
            // Only the key is initialised here. Times stay at MinValue and Changes at its default
            // value.
            GatewayMac = string.Empty;
        }
        #endregion

        #region private
        #endregion

        #region public

        /// <summary>
        /// short string of this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            DateTime date;

            sb.Append(GatewayMac);
            sb.Append(": ");
            sb.Append(VisibleState.ToString());
            sb.Append("<");
            DateTime dt = this.LastChangeToDetected;
            // When the state is Detected, the time shown is the last change to NotDetected, and
            // otherwise it is the last change to Detected. So the shown time is the opposite
            // transition from the current state.
            if (VisibleState == Visibility.Detected)
            { dt = this.LastActiveChangeToNotDetected; }
            date = DateTime.Today;
            // Only a timestamp from today, year included, prints as a time only; a never-set
            // MinValue prints as a date.
            if (date == dt.Date)
            { sb.Append(dt.ToShortTimeString()); }
            else
            { sb.Append(dt.ToShortDateString()); }
            sb.Append("> ");
            date = DateTime.Today;
            if (date == this.LastSeenDateTime.Date)
            { sb.Append(this.LastSeenDateTime.ToShortTimeString()); }
            else
            { sb.Append(this.LastSeenDateTime.ToShortDateString()); }
            sb.Append(this.WasInitialDetectProcessed ? "+" : "-");
            return sb.ToString();
        }

        /// <summary>
        /// full details of this object
        /// </summary>
        /// <returns></returns>
        public string ToFullString()
        {
            StringBuilder sb = new StringBuilder("§");
            DateTime date;

            sb.Append(GatewayMac);
            sb.Append("-");
            sb.Append(VisibleState.ToString());
            sb.Append("<");
            DateTime dt = this.LastChangeToDetected;
            if (VisibleState == Visibility.Detected)
            { dt = this.LastActiveChangeToNotDetected; }
            date = DateTime.Today;
            if (date == dt.Date)
            { sb.Append(dt.ToShortTimeString()); }
            else
            { sb.Append(dt.ToShortDateString()); }
            sb.Append("> ");
            date = DateTime.Today;
            if (date == this.LastSeenDateTime.Date)
            { sb.Append(this.LastSeenDateTime.ToShortTimeString()); }
            else
            { sb.Append(this.LastSeenDateTime.ToShortDateString()); }
            sb.Append(" initDetc");
            sb.Append(this.WasInitialDetectProcessed ? "+" : "-");

            return sb.ToString();
        }


        /// <summary>
        /// function to compare the clone without the table internal
        /// properties used in dbaccess.dll
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool DBEqual(Network_Ref source)
        {
            StringComparison compType = StringComparison.OrdinalIgnoreCase;

            if (source == null)
            { return false; }

            // Gateways match on MAC only, ignoring case, and two null MACs count as equal.
            if (this.GatewayMac == null && source.GatewayMac == null)
            { return true; }
            else if (this.GatewayMac != null && source.GatewayMac == null)
            { return false; }
            else if (this.GatewayMac == null && source.GatewayMac != null)
            { return false; }

            return this.GatewayMac.Equals(source.GatewayMac, compType);
        }


        /// <summary>
        /// function to merge the source on the target. 
        /// this is used to update the targed during a dbupdate
        /// used in dbaccess.dll
        /// </summary>
        /// <param name="source"></param>
        public int Merge(Network_Ref source)
        {
            int ChangesBitMask = 0;

            if (source == null)
            { return 0; }

            this.VisibleState = CMIOB_BaseOb.Merge4ToString<Visibility>(this.VisibleState, source.VisibleState, ref ChangesBitMask);
            // Changes is rebuilt on every merge from the two transition times. Each comparison
            // must run before the corresponding Merge4ToString call overwrites the stored value,
            // or the difference would be lost.
            this.Changes = IPMacChangeFlags.none;
            if (LastChangeToDetected != source.LastChangeToDetected)
            {
                Changes |= IPMacChangeFlags.LastChangeToDetected;
            }
            // The timestamps are merged through Merge4ToString, which takes a ref to the shared
            // mask. The returned mask therefore reflects every field that changed, while Changes
            // only records the two transition times.
            this.LastChangeToDetected = CMIOB_BaseOb.Merge4ToString<DateTime>(this.LastChangeToDetected, source.LastChangeToDetected, ref ChangesBitMask);
            if (this.LastActiveChangeToNotDetected != source.LastActiveChangeToNotDetected)
            {
                Changes |= IPMacChangeFlags.LastActiveChangeToNotDetected;
            }
            this.LastActiveChangeToNotDetected = CMIOB_BaseOb.Merge4ToString<DateTime>(this.LastActiveChangeToNotDetected, source.LastActiveChangeToNotDetected, ref ChangesBitMask);
            this.LastSeenDateTime = CMIOB_BaseOb.Merge4ToString<DateTime>(this.LastSeenDateTime, source.LastSeenDateTime, ref ChangesBitMask);
            this.WasInitialDetectProcessed = CMIOB_BaseOb.Merge4ToString<bool>(this.WasInitialDetectProcessed, source.WasInitialDetectProcessed, ref ChangesBitMask);

            return ChangesBitMask;
        }



        /// <summary>
        /// function to change state 2 NotVisibled (setting the time spot also)
        /// </summary>
        /// <param name="timestamp"></param>
        public void ChangeVisibleState2NotDetect(DateTime timestamp)
        {
            Visibility act = this.VisibleState;
            // Only Detected moves to NotDetected. Error and NotInit are left alone and the time is
            // not stamped.
            if (act == Visibility.Detected)
            {
                this.VisibleState = Visibility.NotDetected;
                this.LastActiveChangeToNotDetected = timestamp;
            }
        }

        /// <summary>
        /// function to change state 2 Visibled (setting the time spot also)
        /// </summary>
        /// <param name="timestamp"></param>
        public void ChangeVisibleState2Detected(DateTime timestamp)
        {
            Visibility act = this.VisibleState;
            // Any non-Detected state, including Error and NotInit, moves to Detected, and the time
            // is stamped on that transition only.
            if (act != Visibility.Detected)
            {
                this.VisibleState = Visibility.Detected;
                this.LastChangeToDetected = timestamp;
            }
        }
        #endregion
    }

    /// <summary>
    /// Classes describes all state of a gateway from the adapter
    /// based on Network_Ref
    /// Publishing object for FZ
    /// </summary>
    [Serializable]
    [DataContract]
    public class Network_RefList
    {
        object m_SyncRoot = null;			// default: no synchr:onistation 


        /// <summary>
        /// list for all gateways
        /// </summary>
        [DataMember(Order = 1)]
        public List<KeyValuePair<string, Network_Ref>> networks { get; set; }


        /// <summary>
        /// if not exist on first call a SyncRoot is created
        /// used for multithreading/parallel-programming
        /// </summary>
        /// <returns></returns>
        public object SyncRoot
        {
            get
            {
                // This lazy creation is atomic, so threads that touch SyncRoot first at the same
                // time, for example on a deserialized list, all lock on the same object.
                if (this.m_SyncRoot == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref this.m_SyncRoot, new object(), null);
                }
                return this.m_SyncRoot;
            }
        }

        public Network_RefList()
        {
            // The SyncRoot getter creates the lock object lazily; the first access happens here.
            lock (this.SyncRoot)
            {
                networks = null;
            }
        }


        /// <summary>
        /// function for short output string 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string ret;
            lock (this.SyncRoot)
            {

                if (networks != null)
                { ret = "#" + networks.Count.ToString() + Network_RefsToStringShort(networks); }
                else
                { ret = "#0 <>"; }
            }
            return ret;
        }

        /// <summary>
        /// function for function for short output string from the list
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        public string Network_RefsToStringShort(List<KeyValuePair<string, Network_Ref>> dict)
        {
            StringBuilder sb = new StringBuilder();
            string s = string.Empty;

            lock (this.SyncRoot)
            {
                if (dict != null)
                {
                    foreach (KeyValuePair<string, Network_Ref> kvp in dict)
                    {
                        // Entries with a null or empty key print as <n/a> without reading their
                        // value. Any other entry needs a non-null value and a non-null GatewayMac.
                        if (string.IsNullOrEmpty(kvp.Key))
                        { sb.Append("<n/a>"); }
                        else
                        {
                            Network_Ref value = kvp.Value;
                            sb.Append("<");
                            sb.Append(value.GatewayMac.ToString());
                            sb.Append(" ");
                            sb.Append(value.LastSeenDateTime.ToString());
                            sb.Append(value.WasInitialDetectProcessed ? "+" : "-");
                            // Only Detected prints as d, and every other state, including Error
                            // and NotInit, prints as n.
                            sb.Append(value.VisibleState == Visibility.Detected ? "d" : "n");
                            sb.Append(">");
                        }
                    }
                    s = sb.ToString();
                }
            }
            return s;
        }

        /// <summary>
        /// function for function for almost short output string from the list
        /// </summary>
        /// <returns></returns>
        public string Network_RefIDsToStringShort()
        {
            StringBuilder sb = new StringBuilder();
            string s = string.Empty;

            lock (this.SyncRoot)
            {
                if (networks != null)
                {
                    foreach (KeyValuePair<string, Network_Ref> kvp in networks)
                    {
                        if (string.IsNullOrEmpty(kvp.Key))
                        { sb.Append("N"); }
                        else
                        {
                            Network_Ref value = kvp.Value;
                            sb.Append(value.GatewayMac.ToString());
                            sb.Append(value.WasInitialDetectProcessed ? "+" : "-");
                        }
                    }
                    s = sb.ToString();
                }
            }
            return s;
        }



        /// <summary>
        /// prepares for a new detectionrun (ee.g. after restart)
        /// </summary>
        public void DBInit()
        {
            lock (this.SyncRoot)
            {
                if (networks != null)
                {
                    foreach (KeyValuePair<string, Fendavel.MInfraIS2.Info.Network_Ref> kvp in networks)
                    {
                        // Only the init flag is reset here. Visibility and timestamps are kept,
                        // unlike the adapter list, which also sets NotInit.
                        kvp.Value.WasInitialDetectProcessed = false;
                    }
                }
            }
        }

        /// <summary>
        /// merge two lists
        /// </summary>
        /// <param name="target"></param>
        /// <param name="source"></param>
        /// <param name="ChangesBitMask"></param>
        /// <returns></returns>
        public static Network_RefList MergeNetwork_RefList(Fendavel.MInfraIS2.Info.Network_RefList target, Fendavel.MInfraIS2.Info.Network_RefList source, ref int ChangesBitMask)
        {
            // This mirrors MergeAdapter_RefList: a null source clears, a null target takes the
            // source instance, and the mask goes up by one per changed list.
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
            else if (target.Merge(source))
            {
                ChangesBitMask++;
            }
            return target;
        }


        /// <summary>
        /// merge function for update a gatewaylist 
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool Merge(Network_RefList source)
        {
            bool hasChanged = false;
            int ChangesBitMask = 0;
            List<KeyValuePair<string, Network_Ref>> newdict;
            bool NewEntry;

            lock (this.SyncRoot)
            {
                // A null source list clears the stored list and reports a change, in the same way
                // as the adapter list.
                if (source != null)
                {
                    if (source.networks == null && networks != null)
                    { networks = source.networks; hasChanged = true; }
                    else if (source.networks != null && networks == null)
                    { networks = source.networks; hasChanged = true; }
                    else if (source.networks == null && networks == null)
                    { }
                    else
                    {
                        newdict = new List<KeyValuePair<string, Network_Ref>>();

                        // search all entries from the base list to eliminate multiple entries
                        foreach (KeyValuePair<string, Network_Ref> originalKvp in networks)
                        {
                            NewEntry = false;
                            foreach (KeyValuePair<string, Network_Ref> sourceKvp in source.networks)
                            {
                                // Keys are compared with ordinal, case-sensitive Equals here.
                                // Network_Ref.DBEqual ignores case, so two MACs that differ only
                                // in case are treated as different gateways by this merge.
                                if (originalKvp.Key.Equals(sourceKvp.Key))
                                {
                                    ChangesBitMask = originalKvp.Value.Merge(sourceKvp.Value);
                                    if (ChangesBitMask != 0)
                                    { hasChanged = true; }
                                    newdict.Add(new KeyValuePair<string, Network_Ref>(originalKvp.Key, originalKvp.Value));
                                    NewEntry = true;
                                    break;
                                }
                            }
                            if (!NewEntry)
                            { hasChanged = true; }
                        }

                        // search all entries from source if there is a new one in source, add this
                        foreach (KeyValuePair<string, Network_Ref> sourceKvp in source.networks)
                        {
                            // Despite the name, NewEntry becomes true when the key already exists
                            // in the stored list. Only pairs where it stays false are added as new
                            // gateways.
                            NewEntry = false;
                            foreach (KeyValuePair<string, Network_Ref> originalKvp in networks)
                            {
                                if (sourceKvp.Key.Equals(originalKvp.Key))
                                {
                                    NewEntry = true; break;
                                }
                            }
                            if (!NewEntry)
                            {
                                // A gateway seen for the first time gets its change flags rebuilt
                                // from its timestamps. Each flag is set only when its time differs
                                // from DateTime.MinValue, the default that the Network_Ref
                                // constructor leaves in the time it does not set.
                                sourceKvp.Value.Changes = IPMacChangeFlags.none;
                                if (System.DateTime.MinValue != sourceKvp.Value.LastChangeToDetected)
                                {
                                    sourceKvp.Value.Changes |= IPMacChangeFlags.LastChangeToDetected;
                                }
                                if (System.DateTime.MinValue != sourceKvp.Value.LastActiveChangeToNotDetected)
                                {
                                    sourceKvp.Value.Changes |= IPMacChangeFlags.LastActiveChangeToNotDetected;
                                }
                                newdict.Add(new KeyValuePair<string, Network_Ref>(sourceKvp.Key, sourceKvp.Value));
                                hasChanged = true;
                            }
                        }

                        // finally override base
                        networks = newdict;
                    }
                }
                else if (networks != null)
                { networks = null; hasChanged = true; }
            }
            return hasChanged;
        }


        private bool ContainsKey(string key)
        {
            // This throws if networks is null, and key.Equals throws if any stored key is null.
            // Callers must check the list first.
            return networks.Exists(k => k.Key.Equals(key));
        }

        private bool TryGetValue(string key, out Network_Ref entry)
        {
            try
            {
                // List.Find returns a default KeyValuePair when nothing matches. A default pair
                // has a null Key, so a null Key is how a miss is detected; a stored pair with a
                // null key would therefore also read as not found.
                var result = networks.Find(k => k.Key.Equals(key));

                if (result.Key != null)
                {
                    entry = result.Value;
                    return true;
                }
                entry = null;
                return false;
            }
            catch (ArgumentNullException)
            {
                entry = null;
                return false;
            }
        }

        /// <summary>
        /// add a new gateway/update a gateway for an adapter
        /// </summary>
        /// <param name="gatewayMacAddress"></param>
        /// <param name="visibility"></param>
        /// <param name="dateTime"></param>
        /// <param name="wasInitialDetectProcessed"></param>
        internal void Add(string gatewayMacAddress, Visibility visibility, DateTime dateTime, bool wasInitialDetectProcessed)
        {
            if (string.IsNullOrEmpty(gatewayMacAddress))
            { return; }

            Network_Ref oldEntry;
            Network_Ref newEntry;
            Visibility oldVisibility;
            lock (this.SyncRoot)
            {
                if (this.networks == null)
                {
                    this.networks = new List<KeyValuePair<string, Network_Ref>>();
                }

                // networks was just created if it was null, so this test always passes at this
                // point.
                if (networks != null)
                {
                    if (this.TryGetValue(gatewayMacAddress, out oldEntry))
                    {
                        oldVisibility = oldEntry.VisibleState;
                        // A non-Detected report moves an entry only from Detected to NotDetected.
                        // An entry that is already NotDetected, Error or NotInit keeps its state
                        // and its change time, and the incoming visibility value is not stored.
                        if (visibility != Visibility.Detected)
                        {
                            if (oldVisibility == Visibility.Detected)
                            {
                                oldEntry.VisibleState = Visibility.NotDetected;
                                oldEntry.LastActiveChangeToNotDetected = dateTime;
                            }
                        }
                        else if (oldVisibility != Visibility.Detected)
                        {
                            oldEntry.VisibleState = Visibility.Detected;
                            oldEntry.LastChangeToDetected = dateTime;
                        }
                        oldEntry.WasInitialDetectProcessed = wasInitialDetectProcessed;
                        oldEntry.LastSeenDateTime = dateTime;
                    }
                    else
                    {
                        newEntry = new Network_Ref(gatewayMacAddress, visibility, dateTime, wasInitialDetectProcessed);
                        networks.Add(new KeyValuePair<string, Network_Ref>(gatewayMacAddress, newEntry));
                    }
                }
            }
        }


        /// <summary>
        /// search a Network_Ref from gatewayMacAddress
        /// </summary>
        /// <param name="gatewayMacAddress"></param>
        /// <returns></returns>
        internal Network_Ref Find(string gatewayMacAddress)
        {
            if (string.IsNullOrEmpty(gatewayMacAddress))
            { return null; }

            Network_Ref entry = null;

            lock (this.SyncRoot)
            {
                if (networks != null)
                {
                    if (!string.IsNullOrEmpty(gatewayMacAddress))
                    {
                        if (!this.TryGetValue(gatewayMacAddress, out entry))
                        { entry = null; }
                    }
                }
            }
            return entry;
        }

        /// <summary>
        /// to process all entries without further list operation
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, Network_Ref>>.Enumerator GetEnumerator()
        {
            List<KeyValuePair<string, Network_Ref>>.Enumerator ret;

            lock (this.SyncRoot)
            {
                // A null list is replaced with an empty one here, so enumerating also creates the
                // list.
                if (networks == null)
                {
                    networks = new List<KeyValuePair<string, Network_Ref>>();
                }
                // The lock covers only the creation of the enumerator, not the iteration. A
                // concurrent Add or Merge changes or replaces the list, and the enumerator then
                // throws on its next MoveNext.
                ret = networks.GetEnumerator();
            }
            return ret;
        }
    }
}
