/*
 * Declares reporting identifier bits as a uint flags enum. None is 0 and every other member is one
 * bit, from 1 << 0 to 1 << 25, so values combine with | and are tested with &. For example,
 * CoCPitFirstStart | NMCommandsClicked is 1 | 32 = 33.
 */
using System;

namespace Interfaces
{
    /// <summary>
    /// Sync with NMReportingIDTypes
    /// </summary>
    [Flags]
    [Serializable]
    public enum ReportingIDTypes : uint
    {
        /// <summary>
        /// Enum.HasFlag(None) returns true for any value, so test for None with == instead.
        /// </summary>
        None = 0,
        CoCPitFirstStart = 1 << 0,
        UsageDaysSinceReportStartTime = 1 << 1,
        UsageCalenderWeek = 1 << 2,//KalenderWoche
        LicenseEvalRemainingDays = 1 << 3,
        LicenseEvalRemainingDaysOnActivate = 1 << 4,
        NMCommandsClicked = 1 << 5,
        NWDeviceTypes = 1 << 6,
        NWDRouterTypes = 1 << 7,
        NWDeviceSeenSameTime = 1 << 8,
        AutostartedSinceReportStartTime = 1 << 9,
        SettingsFlags = 1 << 10,
        PinnedItemTypes = 1 << 11,
        AppName = 1 << 12,//w
        OS = 1 << 13,//w
        CLRVersion = 1 << 14,//w
        ScreenResolution = 1 << 15,//w
        SystemMemory = 1 << 16,//w
        UserID = 1 << 17,
        WindowsIdentity = 1 << 18,//w
        Deinstall = 1 << 19,//w
        Exceptions = 1 << 20,
        blockAll = 1 << 21,
        LicenseBildRemainingDays = 1 << 22,
        LicenseBildRemainingDaysOnActivate = 1 << 23,
        LicenseFeatures = 1 << 24,
        LicenseEditions = 1 << 25
    }
}
