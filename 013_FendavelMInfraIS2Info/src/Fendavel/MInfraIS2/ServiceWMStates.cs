/*
 * Defines the data-contract types that carry service-wide scan state and scan start parameters.
 * ServiceState is a single database record whose Merge overwrites every field from the source,
 * including ScanningState, which nests the scan mode settings. StartScanParams bundles per-scan
 * inputs such as user, proxy, hotspot SSID maps and the scanning mode. ServiceScanModeParams
 * converts between its two values and the comma-separated text "mode,count" through ToString and
 * Parse.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;

using Fendavel.MSystemHlp;
using Fendavel.MSystemHlp.Web;
using Fendavel.MInfraIS2.Info;


namespace Fendavel.MInfraIS2
{
    // Global service state (not per client)
    [DataContract]
    public class ServiceState : CMIOB_BaseOb, IDBHelper<ServiceState>
    {
        [DataMember(Order = 1)]
        public bool ScanActive { get; set; }
        [DataMember(Order = 2)]
        public DateTime ScanningSince { get; set; }
        [DataMember(Order = 3)]
        public TimeSpan LastScanDuration { get; set; }
        [DataMember(Order = 4)]
        public bool AutoScan { get; set; }
        [DataMember(Order = 5)]
        public int ClientCount { get; set; }
        [DataMember(Order = 6)]
        public InternetProxySettings UserProxySettings { get; set; }
        [DataMember(Order = 7)]
        public Dictionary<string, List<string>> HotspotSsidsWhispr { get; set; }
        [DataMember(Order = 8)]
        public Dictionary<string, List<string>> HotspotSsidsManual { get; set; }
        [DataMember(Order = 9)]
        public string OnlineCheckURI { get; set; }
        [DataMember(Order = 10)]
        public int OnlineCheckInterval { get; set; }
        [DataMember(Order = 11)]
        public ServiceScanState ScanningState { get; set; }
        
        public ServiceState()
        {
            // An empty ScanningState is created up front, and the ScanModeParams inside it stay
            // null until they are assigned.
            ScanningState = new ServiceScanState();
        }
        public bool DBEqual(ServiceState source)
        {
            // Any source returns true, so the one stored instance is treated as the match for
            // every incoming record.
            return true; // DB object is singleton
        }
        public int Merge(ServiceState source)
        {
            // Every value is copied without comparison, including nulls. The proxy settings,
            // hotspot maps and ScanningState then refer to the same objects as the source.
            ScanActive = source.ScanActive;
            ScanningSince = source.ScanningSince;
            LastScanDuration = source.LastScanDuration;
            AutoScan = source.AutoScan;
            ClientCount = source.ClientCount;
            UserProxySettings = source.UserProxySettings;
            HotspotSsidsWhispr = source.HotspotSsidsWhispr;
            HotspotSsidsManual = source.HotspotSsidsManual;
            OnlineCheckURI = source.OnlineCheckURI;
            OnlineCheckInterval = source.OnlineCheckInterval;
            // Master us preferred (always set)
            LastModifiedDateTime = source.LastModifiedDateTime;
            ScanningState = source.ScanningState;
            // The result is fixed at 3 whatever actually changed, so callers always see both bits
            // set.
            return (1 | 2);
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // For example, an inactive scan with a 90-second last run, auto scan on and 2 clients
            // prints "Scan off, lastDuration: 00:01:30 auto on, c#2". A " <mode>" suffix follows
            // only when scan mode parameters exist.
            if (ScanActive)
            {
                sb.Append("Scan active since: ");
                sb.Append(ScanningSince.ToShortTimeString());
            }
            else
            {
                sb.Append("Scan off, lastDuration: ");
                sb.Append(LastScanDuration.ToString());
            }
            sb.Append(AutoScan ? " auto on, c#" : " no auto, c#");
            sb.Append(ClientCount.ToString());
            if ((null != ScanningState) && (null != ScanningState.ScanModeParams))
            {
                sb.AppendFormat(" <{0}>", ScanningState.ScanModeParams.ScanMode.ToString());
            }

            return (sb.ToString());
        }
    }

    [DataContract]
    public class StartScanParams
    {
        [DataMember(Order=1)]
        public string UserName { get; set; }
        [DataMember(Order=2)]
        public InternetProxySettings UserProxySettings { get; set; }
        [DataMember(Order=3)]
        public string RasUserPhonebook { get; set; }
        [DataMember(Order = 4)]
        public Dictionary<string, List<string>> HotspotSsidsWhispr { get; set; }
        [DataMember(Order = 5)]
        public Dictionary<string, List<string>> HotspotSsidsManual { get; set; }
        [DataMember(Order = 6)]
        public string OnlineCheckURI { get; set; }
        [DataMember(Order = 7)]
        public int OnlineCheckInterval { get; set; }
        [DataMember(Order = 8)]
        public string ClientDataRootPath { get; set; }
        [DataMember(Order = 9)]
        public ServiceScanModeParams ScanningMode { get; set; }

        public override string ToString()
        {
            // The proxy settings are reduced to a single flag test: a Flags value with bit 2 set
            // yields " proxy", other values yield a bare space, and a null object yields " #no
            // proxy data#".
            StringBuilder sb = new StringBuilder("ssp:");

            // Please do not dump proxy data, encoded into binary attachment, may destroy escape chars in console
            sb.AppendFormat("{0}{1}<{2}>{3}<{4}>{5}", UserName,
                (null != UserProxySettings) ? ((((int)UserProxySettings.Flags & 2) == 2) ? " proxy" : " ") : " #no proxy data#",
                OnlineCheckURI, OnlineCheckInterval.ToString(), ClientDataRootPath,
                (null != ScanningMode) ? ScanningMode.ToString() : " #no scan mode params#");

            return (sb.ToString());
        }
    }
    [DataContract]
    public class ServiceScanState
    {
        [DataMember(Order = 1)]
        public ServiceScanModeParams ScanModeParams;
        [DataMember(Order = 2)]
        public bool MasterSetNotInSync;

        /// <summary>
        /// A null ScanModeParams prints "&lt;n/a&gt;", followed by the sync summary derived from
        /// MasterSetNotInSync.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (null != ScanModeParams)
                sb.Append(ScanModeParams.ToString());
            else
                sb.Append("<n/a>");

            sb.Append(MasterSetNotInSync ? " one not in sync" : " all in sync");
            return (sb.ToString());
        }
    }
    [Serializable]
    [DataContract]
    public class ServiceScanModeParams
    {
        [DataMember(Order=1)]
        public ScanningModus ScanMode;
        [DataMember(Order=2)]
        public int OnDemandRepeatCount;

        public override string ToString()
        {
            // The output is the text form that Parse reads back, with the mode name, a comma and
            // the repeat count.
            return (string.Format("{0},{1}", ScanMode.ToString(), OnDemandRepeatCount.ToString()));
        }
        /// <summary>
        /// Parse reverses ToString: the first part is parsed as a ScanningModus name and the second
        /// as the repeat count. Any further parts are ignored, and a missing count leaves
        /// OnDemandRepeatCount at 0.
        /// </summary>
        public static ServiceScanModeParams Parse(string str)
        {
            ServiceScanModeParams smp = null;
            string[] parts = str.Split(new char[]{','});
            smp = new ServiceScanModeParams();
            // Split always returns at least one element, so this check always passes. An input
            // with no mode name therefore reaches Enum.Parse, which throws.
            if (1 <= parts.Length)
                smp.ScanMode = (ScanningModus)Enum.Parse(typeof(ScanningModus), parts[0]);
            if (2 <= parts.Length)
                smp.OnDemandRepeatCount = int.Parse (parts[1]);

            return (smp);
        }
    }
}
