using System;
using Interfaces;

namespace MasterManager
{
    /// <summary>
    /// The statistics of one consumer as IStatisticsDB keeps and stores them.
    /// </summary>
    [Serializable]
    public sealed class StatisticsData : IStatisticsData
    {
        public StatisticsData()
        {
            Starting = DateTime.Now;
            UsageDaysSinceReportStartTime = new DayVector();
            AutostartedSinceReportStartTime = new DayVector();
            UsageCalenderWeek = new CalendarWeekVector(DateTime.Now.Year);
            UsageCalenderWeekOtherYear = new CalendarWeekVector();
            LicenseEvalRemainingDays = new Bit64Vector();
            LicenseBildRemainingDays = new Bit384Vector();
            LicenseFeatures = new Bit64Vector();
            LicenseEditions = new Bit64Vector();
            IPMacDeviceTypes = new Bit64Vector();
            RouterDeviceTypes = new Bit128Vector();
            SettingsFlagVector = new Bit64Vector();
            PinnedItems = new Bit64Vector();
            ReportingIDs = new Bit64Vector();
        }

        /// <summary>
        /// The copy shares the vectors; the click counters of this data start again at zero.
        /// </summary>
        public StatisticsDataSet CopyWReset()
        {
            StatisticsDataSet copy = new StatisticsDataSet(this);
            NMCommandsClicked = 0;
            NMSTSLoginCommandsClicked = 0;
            return copy;
        }

        /// <summary>
        /// A copy sharing the vectors, taken before the counters are reset.
        /// </summary>
        internal StatisticsData Copy()
        {
            return (StatisticsData)MemberwiseClone();
        }

        public DateTime Starting { get; set; }
        public DateTime CoCPitFirstStart { get; set; }
        public DayVector UsageDaysSinceReportStartTime { get; set; }
        public CalendarWeekVector UsageCalenderWeek { get; set; }
        public CalendarWeekVector UsageCalenderWeekOtherYear { get; set; }
        public Bit64Vector LicenseEvalRemainingDays { get; set; }
        public int LicenseEvalRemainingDaysOnActivate { get; set; }
        public Bit384Vector LicenseBildRemainingDays { get; set; }
        public int LicenseBildRemainingDaysOnActivate { get; set; }
        public Bit64Vector LicenseFeatures { get; set; }
        public Bit64Vector LicenseEditions { get; set; }
        public uint NMCommandsClicked { get; set; }
        public uint NMSTSLoginCommandsClicked { get; set; }
        public Bit64Vector IPMacDeviceTypes { get; set; }
        public Bit128Vector RouterDeviceTypes { get; set; }
        public uint NWDeviceSeenSameTime { get; set; }
        public DayVector AutostartedSinceReportStartTime { get; set; }
        public Bit64Vector SettingsFlagVector { get; set; }
        public Bit64Vector PinnedItems { get; set; }
        public Bit64Vector ReportingIDs { get; set; }
        public uint ReportingNextWriteInterval { get; set; }
        public DateTime LastReported { get; set; }
    }
}
