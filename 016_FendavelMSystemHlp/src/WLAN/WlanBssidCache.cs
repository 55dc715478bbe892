/*
 * Keeps, per adapter GUID, a time-limited memory of access points keyed by MAC address, in two
 * independent caches for WlanBssidEntry and NdisBssidEntry records, each guarded by its own lock.
 * A caller passes a freshly scanned list to a merge method. The merge first calls the matching get
 * method, which creates the adapter's cache on first use and prunes entries whose dtLastSeen is at
 * least BssidLifetime old. It then writes the scan into the cache and fills the scan with the
 * cached entries it lacks. As a result, an access point missing from one scan still appears until
 * its lifetime runs out.
 */
using System;
using System.Collections.Generic;

using Fendavel.MSystemHlp.Container;

namespace Fendavel.MSystemHlp.WLAN
{
    internal class WlanBssidCache
    {
        /// <summary>
        /// Outer key is the adapter GUID; the inner dictionary maps each BSSID MAC to the last
        /// stored entry and is handed out by reference from WlanGetBssidCache.
        /// </summary>
        private Dictionary<Guid, Dictionary<MACAddress, WlanBssidEntry>> m_wlanBssidCache = new Dictionary<Guid, Dictionary<MACAddress, WlanBssidEntry>>();
        private Dictionary<Guid, Dictionary<MACAddress, NdisBssidEntry>> m_ndisBssidCache = new Dictionary<Guid, Dictionary<MACAddress, NdisBssidEntry>>();
        /// <summary>
        /// Separate locks let the Wlan and Ndis caches be used at the same time; each merge and get
        /// method takes only the lock of its own cache.
        /// </summary>
        private object m_wlanCacheLock = new object();
        private object m_ndisCacheLock = new object();

        /// <summary>
        /// Read on every get call, so a new value takes effect at the next prune; with
        /// TimeSpan.Zero every entry whose dtLastSeen is not in the future is dropped.
        /// </summary>
        private TimeSpan m_bssidLifetime = WlanConstants.BssidCacheDefaultLifetime;

        internal TimeSpan BssidLifetime
        {
            get
            {
                return m_bssidLifetime;
            }
            set
            {
                m_bssidLifetime = value;
            }
        }

        internal void WlanMergeWithBssidCache(Guid guid, ref Dictionary<MACAddress, WlanBssidEntry> bssidList)
        {
            // The nested get call takes the same lock again; Monitor locks are reentrant for the
            // owning thread, so this does not block, and prune, store and fill run as one step.
            lock (m_wlanCacheLock)
            {
                Dictionary<MACAddress, WlanBssidEntry> cachedBssidList = null;
                // Pruning happens before the scan is stored, so entries just written from the
                // current list are not removed in the same call.
                WlanGetBssidCache(guid, out cachedBssidList);
                // 1. store all current Bssids of the NIC in the cache (may update existing entries)
                foreach (MACAddress mac in bssidList.Keys)
                {
                    WlanBssidEntry bssid = bssidList[mac];
                    // Indexer assignment replaces an existing cached entry for the same MAC, so
                    // the cache keeps the newest record.
                    cachedBssidList[mac] = bssid;
                }
                // 2. adding all cached Bssids, which are still within their lifetime but missing in the current list
                foreach (MACAddress mac in cachedBssidList.Keys)
                {
                    if (bssidList.ContainsKey(mac) == false)
                    {
                        WlanBssidEntry bssid = cachedBssidList[mac];
                        // Adding to bssidList while enumerating cachedBssidList is allowed because
                        // they are different dictionaries. Example: scan {A} and pruned cache
                        // {A,B} give the caller {A,B}.
                        bssidList[mac] = bssid;
                    }
                }
            }
        }

        /// <summary>
        /// Same two-step merge as the Wlan version, applied to the Ndis cache under its own lock.
        /// </summary>
        internal void NdisMergeWithBssidCache(Guid guid, ref Dictionary<MACAddress, NdisBssidEntry> bssidList)
        {
            lock (m_ndisCacheLock)
            {
                Dictionary<MACAddress, NdisBssidEntry> cachedBssidList = null;
                NdisGetBssidCache(guid, out cachedBssidList);
                // 1. store all current Bssids of the NIC in the cache (may update existing entries)
                foreach (MACAddress mac in bssidList.Keys)
                {
                    NdisBssidEntry bssid = bssidList[mac];
                    cachedBssidList[mac] = bssid;
                }
                // 2. adding all cached Bssids, which are still within their lifetime but missing in the current list
                foreach (MACAddress mac in cachedBssidList.Keys)
                {
                    if (bssidList.ContainsKey(mac) == false)
                    {
                        NdisBssidEntry bssid = cachedBssidList[mac];
                        bssidList[mac] = bssid;
                    }
                }
            }
        }

        internal void WlanGetBssidCache(Guid guid, out Dictionary<MACAddress, WlanBssidEntry> cachedBssidList)
        {
            lock (m_wlanCacheLock)
            {
                DateTime dtNow = DateTime.Now;
                cachedBssidList = null;
                if (m_wlanBssidCache.TryGetValue(guid, out cachedBssidList) == false || cachedBssidList == null) // create cached list, if entry is missing or empty
                {
                    cachedBssidList = new Dictionary<MACAddress, WlanBssidEntry>();
                    // The new dictionary is stored before returning, so later callers and the
                    // merge write into the same instance.
                    m_wlanBssidCache[guid] = cachedBssidList;
                }
                // remove old entries
                List<MACAddress> memberRemoveList = new List<MACAddress>();
                foreach (MACAddress mac in cachedBssidList.Keys)
                {
                    // Example: with a 60 s lifetime, an entry last seen exactly 60 s ago is
                    // removed because the test is >=, while one seen 59 s ago stays.
                    WlanBssidEntry bssid = cachedBssidList[mac];
                    // check Lifetime
                    if (dtNow.Subtract(bssid.dtLastSeen) >= m_bssidLifetime)
                        memberRemoveList.Add(mac);
                }
                // Removal runs in a second loop because removing keys during the foreach over Keys
                // would throw InvalidOperationException.
                foreach (MACAddress mac in memberRemoveList)
                    cachedBssidList.Remove(mac);
            }
        }

        /// <summary>
        /// Same steps as WlanGetBssidCache for the Ndis cache: creates the adapter's dictionary if
        /// absent, prunes by the shared BssidLifetime and returns the stored instance itself.
        /// </summary>
        internal void NdisGetBssidCache(Guid guid, out Dictionary<MACAddress, NdisBssidEntry> cachedBssidList)
        {
            lock (m_ndisCacheLock)
            {
                DateTime dtNow = DateTime.Now;
                cachedBssidList = null;
                if (m_ndisBssidCache.TryGetValue(guid, out cachedBssidList) == false || cachedBssidList == null) // create cached list, if entry is missing or empty
                {
                    cachedBssidList = new Dictionary<MACAddress, NdisBssidEntry>();
                    m_ndisBssidCache[guid] = cachedBssidList;
                }
                // remove old entries
                List<MACAddress> memberRemoveList = new List<MACAddress>();
                foreach (MACAddress mac in cachedBssidList.Keys)
                {
                    NdisBssidEntry bssid = cachedBssidList[mac];
                    // check Lifetime
                    if (dtNow.Subtract(bssid.dtLastSeen) >= m_bssidLifetime)
                        memberRemoveList.Add(mac);
                }
                foreach (MACAddress mac in memberRemoveList)
                    cachedBssidList.Remove(mac);
            }
        }
    }
}
