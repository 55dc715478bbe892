/*
 * A serializable snapshot of usage, license, device and settings statistics. It is copied from an
 * IStatisticsData one property at a time. The vector properties are class instances assigned by
 * reference, so the snapshot and its source share the same vector objects: setting a bit through
 * one shows in the other. The helper properties read those vectors' raw words and cast them to
 * flag enums.
 */
using System;
using System.Text;

namespace Interfaces
{
    [Serializable]
    public sealed class StatisticsDataSet
    {
        #region ctor
        /// <summary>
        /// Leaves every vector null and every number zero. The helper properties dereference the
        /// vectors, so they need them to be set first.
        /// </summary>
        public StatisticsDataSet() { }
        public StatisticsDataSet(IStatisticsData stats)
        {
            // Plain assignment: DateTime, int and uint values are copied, while the vector objects
            // are shared with stats.
            Starting = stats.Starting;
            CoCPitFirstStart = stats.CoCPitFirstStart;
            UsageDaysSinceReportStartTime = stats.UsageDaysSinceReportStartTime;
            UsageCalenderWeek = stats.UsageCalenderWeek;
            UsageCalenderWeekOtherYear = stats.UsageCalenderWeekOtherYear;

            LicenseEvalRemainingDays = stats.LicenseEvalRemainingDays;
            LicenseEvalRemainingDaysOnActivate = stats.LicenseEvalRemainingDaysOnActivate;
            LicenseBildRemainingDays = stats.LicenseBildRemainingDays;
            LicenseBildRemainingDaysOnActivate = stats.LicenseBildRemainingDaysOnActivate;
            this.LicenseFeatures = stats.LicenseFeatures;
            LicenseEditions = stats.LicenseEditions;

            NMCommandsClicked = stats.NMCommandsClicked;
            NMSTSLoginCommandsClicked = stats.NMSTSLoginCommandsClicked;
            
            IPMacDeviceTypes = stats.IPMacDeviceTypes;
            RouterDeviceTypes = stats.RouterDeviceTypes;
            NWDeviceSeenSameTime = stats.NWDeviceSeenSameTime;
            AutostartedSinceReportStartTime = stats.AutostartedSinceReportStartTime;
            SettingsFlagVector = stats.SettingsFlagVector;
            PinnedItems = stats.PinnedItems;
            ReportingIDs = stats.ReportingIDs;

            LastReported = stats.LastReported;
        }
        #endregion




        #region props
        public DateTime Starting { get; set; }




        public DateTime CoCPitFirstStart { get; set; }
        public DayVector UsageDaysSinceReportStartTime { get; set; }
        public CalendarWeekVector UsageCalenderWeek { get; set; }
        public CalendarWeekVector UsageCalenderWeekOtherYear { get; set; }




        /// <summary>
        /// License data combines 64-bit and 384-bit vectors with two plain int counts.
        /// </summary>
        public Bit64Vector LicenseEvalRemainingDays { get; set; }
        public int LicenseEvalRemainingDaysOnActivate { get; set; }
        public Bit384Vector LicenseBildRemainingDays { get; set; }
        public int LicenseBildRemainingDaysOnActivate { get; set; }
        public Bit64Vector LicenseFeatures { get; set; }
        public Bit64Vector LicenseEditions { get; set; }




        public uint NMCommandsClicked { get; set; }
        public uint NMSTSLoginCommandsClicked { get; set; }




        public Bit64Vector IPMacDeviceTypes { get; set; }
        /// <summary>
        /// The only 128-bit vector; its two halves are read as two separate enums below.
        /// </summary>
        public Bit128Vector RouterDeviceTypes { get; set; }
        public uint NWDeviceSeenSameTime { get; set; }




        public DayVector AutostartedSinceReportStartTime { get; set; }
        public Bit64Vector SettingsFlagVector { get; set; }
        public Bit64Vector PinnedItems { get; set; }
        public Bit64Vector ReportingIDs { get; set; }




        public DateTime LastReported { get; set; }
        #endregion




        #region helpers
        /// <summary>
        /// Convert.ToUInt64 on a ulong returns the same value, so this is a direct bit
        /// reinterpretation. Bits with no named member stay in the enum value.
        /// </summary>
        public NWDeviceType NWDeviceTypes { get { return (NWDeviceType)Convert.ToUInt64(IPMacDeviceTypes.val); } }
        /// <summary>
        /// The low 64 router bits map to NWDRouterType and the high 64 to NWDRouterType_high.
        /// </summary>
        public NWDRouterType NWDRouterTypes { get { return (NWDRouterType)(RouterDeviceTypes.val); } }
        public NWDRouterType_high NWDRouterTypes_high { get { return (NWDRouterType_high)(RouterDeviceTypes.valhigh); } }

        public SettingsFlags SettingsFlags { get { return (SettingsFlags)SettingsFlagVector.val; } }
        public PinnedItemType PinnedItemTypes { get { return (PinnedItemType)PinnedItems.val; } }
        /// <summary>
        /// Masks off the upper 32 bits before the uint cast, so only bits 0–31 count. For example,
        /// val 0x100000005 gives 5.
        /// </summary>
        public ReportingIDTypes ReportingIDTypes { get { return (ReportingIDTypes)(uint)(ReportingIDs.val & 0x00000000ffffffff); } }
        #endregion



        public override string ToString()
        {
            var sb = new StringBuilder();
            
            sb.AppendFormat("Starting[{0}]{1}{1}" +
                            "COC_Discovery_ActivationStart[{0}]{1}" +
                            "UsageDaysSinceReportStartTime[{0}]{1}" +
                            "UsageCalenderWeek[{0}]{1}UsageCalenderWeekOtherYear[{0}]{1}{1}",
                CoCPitFirstStart, UsageDaysSinceReportStartTime, UsageCalenderWeek, UsageCalenderWeekOtherYear);
            
            sb.AppendFormat("LicenseEvalRemainingDays[{0}]{1}" +
                            "LicenseEvalRemainingDaysOnActivate[{0}]{1}" +
                            "NMCommandsClicked[{0}]-{1}" +
                            "NMSTSLoginCommandsClicked[{0}]-{1}{1}"
                           , LicenseEvalRemainingDays, LicenseEvalRemainingDaysOnActivate, NMCommandsClicked, NMSTSLoginCommandsClicked);
            
            sb.AppendFormat("NWDeviceTypes[{0}]{1}" +
                            "NWDRouterTypes_high[{0}]{1}" +
                            "NWDRouterTypes[{0}]{1}{1}",
                NWDeviceTypes, NWDRouterTypes_high, NWDRouterTypes);
            
            sb.AppendFormat("NWDeviceSeenSameTime[{0}]{1}" +
                            "AutostartedSinceReportStartTime[{0}]{1}" +
                            "SettingsFlagVector[{0}]{1}{1}",
                NWDeviceSeenSameTime, AutostartedSinceReportStartTime, SettingsFlagVector);

            sb.AppendFormat("PinnedItemTypes[{0}]{1}{1}",PinnedItemTypes);
            sb.AppendFormat("ReportingIDTypes[{0}]{1}{1}", ReportingIDTypes);

            sb.AppendFormat("LastReported[{0}]{1}", LastReported);

            return sb.ToString();
        }
    }
}
