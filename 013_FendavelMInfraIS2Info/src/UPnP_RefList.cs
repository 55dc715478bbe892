/*
 * Keeps a keyed list of UPnP device references and merges newer lists into it. Entries are
 * KeyValuePairs in a List rather than a dictionary, so every lookup scans the list. Add and Find
 * look entries up by UDN with ordinal, case-sensitive key comparison. MergeUPnP_RefList chooses
 * between adopting, clearing and merging, and the private Merge pairs entries by key. Every
 * instance method that reads or writes upnpdevices does so under SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;



namespace Fendavel.MInfraIS2.Info 
{
    [Serializable]
    [DataContract]
    public class UPnP_RefList : IComparable
    {
        #region Properties
        /// <summary>
        /// Add stores each entry under its value's UPnP_UDNRef as key.
        /// </summary>
        [DataMember(Order = 1)]
        public List<KeyValuePair<string, UPnP_Ref>> upnpdevices { get; set; }
        #endregion

        #region IDBHelper<AdapterList> Member

        private object _SyncRoot;
        /// <summary>
        /// CompareExchange installs only one object even if several threads get here first, so all
        /// of them lock the same instance.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                if (_SyncRoot == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref _SyncRoot, new object(), null);
                }
                return _SyncRoot;
            }
        }
        #endregion

        #region Constructor
        public UPnP_RefList()
        {
            // Locking in the constructor makes SyncRoot exist before the object is used elsewhere.
            lock (SyncRoot)
            {
                upnpdevices = null;
            }
        }
        #endregion
        #region Me
        /// <summary>
        /// The count is followed directly by the short form, with no separator. Example: one entry
        /// with UDN "u1", device text "T", name "N" and Detected visibility gives "#1&lt;u1
        /// TNd&gt;". UPnP_RefsToStringShort re-enters the same lock on this thread, which Monitor
        /// allows.
        /// </summary>
        public override string ToString()
        {
            lock (SyncRoot)
            {
                if (this.upnpdevices  != null)
                {
                    return "#" + this.upnpdevices.Count.ToString() + UPnP_RefsToStringShort(this);
                }
                else
                {
                    return "#0 <>";
                }
            }
        }
        /// <summary>
        /// Orders by ToString text, so lists whose short forms match compare equal even when other
        /// fields differ; anything that is not an UPnP_RefList gives 1.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            UPnP_RefList upnp = obj as UPnP_RefList;
            if (upnp == null)
                return 1;
            return this.ToString().CompareTo(upnp.ToString());
        }

        /// <summary>
        /// Each entry is written as "&lt;", the UDN, a space, then device type and friendly name
        /// run together, then one visibility letter and "&gt;". The letters are d for detected, e
        /// for error, n for not detected, i for not initialised, and ":" for anything else. Null
        /// values print "&lt;n/a&gt;"; a null list or null device list gives an empty string.
        /// </summary>
        public static string UPnP_RefsToStringShort(UPnP_RefList list)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string s = String.Empty;

            if (list != null)
            {
                lock (list.SyncRoot)
                {
                    if (list.upnpdevices != null)
                    {
                        foreach (KeyValuePair<string, UPnP_Ref> kvp in list.upnpdevices)
                        {
                            if (kvp.Value == null)
                            {
                                sb.Append("<n/a>");
                            }
                            else
                            {
                                sb.Append("<"); 
                                sb.Append(kvp.Value.UPnP_UDNRef); 
                                sb.Append(" ");
                                sb.Append(kvp.Value.Device.ToString()); 
                                sb.Append(kvp.Value.FriendlyName);
                                sb.Append(kvp.Value.VisibilityOnUPnP == Visibility.Detected ? "d" :
                                    kvp.Value.VisibilityOnUPnP == Visibility.Error ? "e" :
                                    kvp.Value.VisibilityOnUPnP == Visibility.NotDetected ? "n" :
                                    kvp.Value.VisibilityOnUPnP == Visibility.NotInit ? "i" : ":");
                                sb.Append(">"); 
                            }
                        }
                        s = sb.ToString();
                    }
                }
            }
            return s;
        }
        /// <summary>
        /// Resets the visibility of every stored reference to NotInit; keys and all other fields
        /// are kept.
        /// </summary>
        public void DBInit()
        {
            lock (SyncRoot)
            {
                if (upnpdevices != null)
                {
                    foreach (KeyValuePair<string, UPnP_Ref> kvp in upnpdevices)
                    {
                        kvp.Value.VisibilityOnUPnP = Visibility.NotInit;
                    }
                }
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Same three-way rule as the other list merges. A null target adopts the source by
        /// reference, a null source clears the result to null, and otherwise the target merges in
        /// place. ChangesBitMask grows by at most one.
        /// </summary>
        public static UPnP_RefList MergeUPnP_RefList(UPnP_RefList target, UPnP_RefList source, ref int ChangesBitMask)
        {
            if (target == null)
            {
                if (source != null)
                {
                    target = source;
                    ChangesBitMask++;
                }
            }
            else
            {
                if (source == null)
                {
                    target = source;
                    ChangesBitMask++;
                }
                else
                {
                    if (target.Merge(source)) ChangesBitMask++;
                }
            }
            return target;
        }

        /// <summary>
        /// Holds only this list's lock. Entries are paired by ordinal key equality: pairs found in
        /// both lists are merged into the own value and kept, own pairs without a partner are
        /// dropped, and source pairs not found are appended. Example: own keys A,B and source keys
        /// A,C give A (merged) then C, and true is returned because the matched count 1 differs
        /// from the original 2.
        /// </summary>
        private bool Merge(UPnP_RefList source)
        {
            bool ret = false;

            //ob jeder Eintrag im source in der eigenen Liste vorhanden ist oder nicht.
            lock (SyncRoot)
            {
                if ((source.upnpdevices == null) && (this.upnpdevices != null))
                {
                    upnpdevices = source.upnpdevices;
                    ret = true;
                }
                else if ((source.upnpdevices != null) && (this.upnpdevices == null))
                {
                    upnpdevices = source.upnpdevices;
                    ret = true;
                }
                else if ((source.upnpdevices != null) || (this.upnpdevices != null))
                {
                    List<KeyValuePair<string, UPnP_Ref>> newAdr = new List<KeyValuePair<string, UPnP_Ref>>();
                    {
                        foreach (KeyValuePair<string, UPnP_Ref> data1 in upnpdevices)
                        {
                            foreach (KeyValuePair<string, UPnP_Ref> data2 in source.upnpdevices)
                            {
                                if (data1.Key == data2.Key)
                                {

                                    if (data1.Value.Merge(data2.Value) != 0) ret = true;
                                    newAdr.Add(data1);
                                    break;//found the match
                                }
                            }
                        }
                        // Any own entry without a partner in source shows up here as a smaller
                        // count and counts as a change.
                        if (newAdr.Count != upnpdevices.Count) ret = true;
                        //now look for the records in source that have not been traversed yet
                        foreach (KeyValuePair<string, UPnP_Ref> data2 in source.upnpdevices)
                        {
                            bool found = false;
                            foreach (KeyValuePair<string, UPnP_Ref> data1 in upnpdevices)
                            {
                                if (data1.Key == data2.Key)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                newAdr.Add(new KeyValuePair<string, UPnP_Ref>(data2.Key, data2.Value));
                                ret = true;
                            }
                        }
                        upnpdevices = newAdr;
                     }
                }
            }

            return ret;
        }
        /// <summary>
        /// The caller must hold the lock and ensure upnpdevices is non-null. List.Find returns a
        /// default pair with a null Key when nothing matches, which is how a miss is recognised.
        /// Keys are compared with string.Equals, ordinal and case-sensitive.
        /// </summary>
        private bool TryGetValue(string key, out UPnP_Ref entry)
        {
            KeyValuePair<string, UPnP_Ref> kvp;
            try
            {
                kvp = upnpdevices.Find(f => f.Key.Equals(key));
                if (kvp.Key != null)
                {
                    entry = kvp.Value;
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
        /// Returns the stored reference for the UDN, or null when it is absent or no list exists
        /// yet.
        /// </summary>
        public UPnP_Ref Find(string UDN)
        {
            UPnP_Ref item=null;
            lock (SyncRoot)
            {
                if (upnpdevices != null)
                {
                    bool found = TryGetValue(UDN, out item);
                    if (!found) item = null;
                }
            }
            return item;
        }
        

        /// <summary>
        /// Creates the list on first use. If the entry's UDN is already a key, the entry is merged
        /// into the stored reference and the passed object itself is not kept. Otherwise the entry
        /// is appended with its UDN as key. entry must not be null.
        /// </summary>
        public void Add(UPnP_Ref entry)
        {
            UPnP_Ref ip;
            lock (SyncRoot)
            {
                if (upnpdevices == null) { upnpdevices = new List<KeyValuePair<string, UPnP_Ref>>(); }
                ip = null;
                if (TryGetValue(entry.UPnP_UDNRef, out ip))
                {
                    ip.Merge(entry);
                }
                else
                {
                    upnpdevices.Add(new KeyValuePair<string, UPnP_Ref>(entry.UPnP_UDNRef, entry));
                }
            }
        }
        #endregion  

    } // class UPnP_RefList
}
