/*
 * Holds three replaceable lookup tables that map hotspot SSIDs to lists of country codes, one per
 * status-response style, and classifies an SSID against them. The setters swap in whole tables
 * under a shared lock and ignore null or empty input. IsHotspotSsid reads the tables under the
 * same lock and picks the authentication style by a fixed precedence. Defining DEBUG_OUT here
 * keeps the calls to the conditional Debugout method in place for this file.
 */
#define DEBUG_OUT

using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Win32;
using System.Xml.Serialization;
using System.Net.NetworkInformation;


namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// The initial tables use the default string comparer, so SSID matching is exact and
    /// case-sensitive until a table with another comparer is assigned.
    /// </summary>
    public static class WlanHotspotSsids
    {
        // list of hotspots which use FON technology with WHISPR public status response
        private static Dictionary<string, List<string>> m_hotspotSsidsFONWhispr = new Dictionary<string, List<string>>()
            {{ "Telekom_FON", new List<string>(new string[] {"DE"}) }
            };

        // list of hotspots which use WHISPR public status response
        private static Dictionary<string, List<string>> m_hotspotSsidsWhispr = new Dictionary<string, List<string>>()
            {{ "Telekom", new List<string>(new string[] {"DE"}) },
             { "Telekom_ICE", new List<string>(new string[] {"DE"}) },
             { "tmobile", new List<string>(new string[] {"DE"}) },
             { "Telekom_BMW", new List<string>(new string[] {"DE"}) },
             { "Telekom_LH_Lounges", new List<string>(new string[] {"DE"}) }
            };

        // list of hotspots which use MANUAL public status response
        private static Dictionary<string, List<string>> m_hotspotSsidsManual = new Dictionary<string, List<string>>()
            {{ "Telekom", new List<string>(new string[] {"DE"}) },
             { "Telekom_ICE", new List<string>(new string[] {"DE"}) },
             { "tmobile", new List<string>(new string[] {"DE"}) },
             { "Telekom_BMW", new List<string>(new string[] {"DE"}) },
             { "Telekom_LH_Lounges", new List<string>(new string[] {"DE"}) }
            };

        /// <summary>
        /// One lock covers all three tables, so IsHotspotSsid sees a consistent set while a setter
        /// replaces one of them.
        /// </summary>
        private static object m_hotspotSsidsLock = new object();

        /// <summary>
        /// Write-only. The dictionary is stored by reference, not copied, so later changes the
        /// caller makes to it show up in lookups without taking the lock. A null or empty value
        /// leaves the current table in place and is only logged.
        /// </summary>
        public static Dictionary<string, List<string>> HotspotSsidsFONWhispr
        {
            set
            {
                if (value != null && value.Count > 0)
                {
                    lock (m_hotspotSsidsLock)
                    {
                        m_hotspotSsidsFONWhispr = value;
                    }
                }
                else
                {
                    Debugout("HotspotSsidsFONWhispr: error, assigned list is null or empty, ssid list will remain unchanged!");
                }
            }
        }

        /// <summary>
        /// Same replace-or-log rule as HotspotSsidsFONWhispr, for the table checked first in
        /// IsHotspotSsid.
        /// </summary>
        public static Dictionary<string, List<string>> HotspotSsidsWhispr
        {
            set
            {
                if (value != null && value.Count > 0)
                {
                    lock (m_hotspotSsidsLock)
                    {
                        m_hotspotSsidsWhispr = value;
                    }
                }
                else
                {
                    Debugout("HotspotSsidsWhispr: error, assigned list is null or empty, ssid list will remain unchanged!");
                }
            }
        }

        /// <summary>
        /// Same replace-or-log rule, for the table whose presence alongside the Whispr table makes
        /// a match Ambiguous.
        /// </summary>
        public static Dictionary<string, List<string>> HotspotSsidsManual
        {
            set
            {
                if (value != null && value.Count > 0)
                {
                    lock (m_hotspotSsidsLock)
                    {
                        m_hotspotSsidsManual = value;
                    }
                }
                else
                {
                    Debugout("HotspotSsidsManual: error, assigned list is null or empty, ssid list will remain unchanged!");
                }
            }
        }
    
        // test wheter an Ssid is a known hotspot ssid & return the supported hotspot protocol
        static public bool IsHotspotSsid(string ssid, out WlanHotspotAuthentication auth, out List<string> countryCodes)
        {
            bool ret = false;
            // Outputs are set before the empty check, so an empty SSID or an SSID found in no
            // table returns false with None and null codes.
            auth = WlanHotspotAuthentication.None;
            countryCodes = null;
            if (string.IsNullOrEmpty(ssid)) return false;
            try
            {
                lock (m_hotspotSsidsLock)
                {
                    // Precedence: presence in both Whispr and Manual gives Ambiguous, then Whispr
                    // alone, then Manual alone, and the FON table only when none of those hold. An
                    // SSID in both the FON and Whispr tables therefore reports the Whispr codes.
                    if (m_hotspotSsidsWhispr.ContainsKey(ssid) && m_hotspotSsidsManual.ContainsKey(ssid))
                    {
                        ret = true;
                        auth = WlanHotspotAuthentication.Ambiguous;
                        List<string> countryCodesWhispr = m_hotspotSsidsWhispr[ssid];
                        List<string> countryCodesManual = m_hotspotSsidsManual[ssid];
                        // If one side maps to null, the other list is returned as is, and that
                        // list may itself be null.
                        if (countryCodesWhispr == null) countryCodes = countryCodesManual;
                        else if (countryCodesManual == null) countryCodes = countryCodesWhispr;
                        else // merge
                        {
                            // The merge builds a new list: the Whispr codes in order, then the
                            // Manual codes not yet present. Example: {DE} and {DE,AT} give
                            // {DE,AT}; in the default tables both sides are {DE}, so the result is
                            // {DE}.
                            countryCodes = new List<string>(countryCodesWhispr);
                            foreach (string str in countryCodesManual)
                                if (countryCodes.Contains(str) == false) countryCodes.Add(str);
                        }
                    }
                    else if (m_hotspotSsidsWhispr.ContainsKey(ssid))
                    {
                        ret = true;
                        auth = WlanHotspotAuthentication.WhisprV1;
                        // Unlike the merged case, this returns the table's own list instance, so a
                        // caller that modifies it changes the table.
                        countryCodes = m_hotspotSsidsWhispr[ssid];
                    }
                    else if (m_hotspotSsidsManual.ContainsKey(ssid))
                    {
                        ret = true;
                        auth = WlanHotspotAuthentication.Manual;
                        countryCodes = m_hotspotSsidsManual[ssid];
                    }
                    else if (m_hotspotSsidsFONWhispr.ContainsKey(ssid))
                    {
                        ret = true;
                        // A FON match reports the same WhisprV1 style as the plain Whispr table;
                        // only the table it came from differs.
                        auth = WlanHotspotAuthentication.WhisprV1;
                        countryCodes = m_hotspotSsidsFONWhispr[ssid];
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the method then returns whatever ret
                // held at that point.
                Debugout("IsHotspotSsid; Exception :" + ex.Message.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls are kept only where DEBUG_OUT is defined, as
        /// it is at the top of this file; elsewhere the call and its argument expression are
        /// dropped.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        static private void Debugout(string str)
        {
            OutputHelper.WriteLine("wl:WlanHotspotSsids: " + str);
        }
    }
}
