/*
 * A statistics record of usage days and weeks, license evaluation, feature and edition data, click
 * counts, device types, settings flags, pinned items and reporting data. Most of these are packed
 * into fixed-width bit, day or week vectors. CopyWReset returns a StatisticsDataSet.
 */
using System;

namespace Interfaces
{
    public interface IStatisticsData
    {
        StatisticsDataSet CopyWReset();

        System.DateTime Starting { get; set; }
        System.DateTime CoCPitFirstStart { get; set; }
        DayVector UsageDaysSinceReportStartTime { get; set; }
        CalendarWeekVector UsageCalenderWeek { get; set; }
        /// <summary>
        /// A second calendar-week vector sits beside UsageCalenderWeek, for weeks that fall in
        /// another year.
        /// </summary>
        CalendarWeekVector UsageCalenderWeekOtherYear { get; set; }
        Bit64Vector LicenseEvalRemainingDays { get; set; }
        int LicenseEvalRemainingDaysOnActivate { get; set; }
        Bit384Vector LicenseBildRemainingDays { get; set; }
        int LicenseBildRemainingDaysOnActivate { get; set; }
        Bit64Vector LicenseFeatures { get; set; }
        Bit64Vector LicenseEditions { get; set; }
        UInt32 NMCommandsClicked { get; set; }
        UInt32 NMSTSLoginCommandsClicked { get; set; }
        Bit64Vector IPMacDeviceTypes { get; set; }
        Bit128Vector RouterDeviceTypes { get; set; }
        UInt32 NWDeviceSeenSameTime { get; set; }
        DayVector AutostartedSinceReportStartTime { get; set; }
        Bit64Vector SettingsFlagVector { get; set; }
        Bit64Vector PinnedItems { get; set; }
        Bit64Vector ReportingIDs { get; set; }
        UInt32 ReportingNextWriteInterval { get; set; }
        DateTime LastReported { get; set; }
    }
}
