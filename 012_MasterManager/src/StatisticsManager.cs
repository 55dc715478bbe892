using System;
using System.Globalization;
using Fendavel.CommonUtils;
using Interfaces;

namespace MasterManager
{
    /// <summary>
    /// Collects the usage statistics into the history data of IStatisticsDB: each start marks the
    /// day, the calendar week, an autostart and the settings flags; the connection-manager command
    /// clicks are counted.
    /// </summary>
    public sealed class StatisticsManager : IStatisticsManager
    {
        private readonly ITrace m_trace;
        private readonly ISettings m_settings;
        private readonly IStatisticsData m_data;

        public StatisticsManager(ITraceFactory tFactory, IStatisticsDB statisticsDB, ISettings settings)
        {
            m_trace = tFactory.GetDebugTracer();
            m_settings = settings;
            Guid id = statisticsDB.RegisterConsumer(StatisticsConsumerType.History, DBSource.local);
            m_data = statisticsDB.GetCurrentDataSet(id, false);
        }

        public void Start()
        {
            DateTime now = DateTime.Now;
            m_trace.Writeline("StatisticsManager::Start {0}", now);

            m_data.Starting = now;
            if (m_data.CoCPitFirstStart == default(DateTime))
            {
                m_data.CoCPitFirstStart = now;
            }

            SetDay(m_data.UsageDaysSinceReportStartTime, now);
            if (m_settings.WasProgrammAutostarted)
            {
                SetDay(m_data.AutostartedSinceReportStartTime, now);
            }

            int week = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(now, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            CalendarWeekVector weeks = m_data.UsageCalenderWeek;
            if (weeks.Year != now.Year)
            {
                if (m_data.UsageCalenderWeekOtherYear.Year != now.Year)
                {
                    m_data.UsageCalenderWeekOtherYear = new CalendarWeekVector(now.Year);
                }
                weeks = m_data.UsageCalenderWeekOtherYear;
            }
            weeks._cw |= 1UL << (week - 1);

            SettingsFlags flags = 0;
            if (m_settings.ShowOnlyDetectedNWDinNWDList)
                flags |= SettingsFlags.ShowOnlyDetectedNWDinNWDList;
            if (m_settings.ShowPinnedItemsWhenDetectedOnly)
                flags |= SettingsFlags.ShowPinnedItemsWhenDetectedOnly;
            if (m_settings.AutoHideToolbar)
                flags |= SettingsFlags.AutoHideToolbar;
            if (m_settings.ToolbarDockingPosition == ToolBarPosition.Left)
                flags |= SettingsFlags.ToolbarDockingPosition_Left;
            if (m_settings.IsMouseOverDisabled)
                flags |= SettingsFlags.IsMouseOverDisabled;
            if (m_settings.IsAutoStartEnabled)
                flags |= SettingsFlags.IsAutoStartEnabled;
            m_data.SettingsFlagVector.val = (ulong)flags;
        }

        public void AddNMCommandsClicked(Boolean withNMSTSLogin)
        {
            m_data.NMCommandsClicked++;
            if (withNMSTSLogin)
            {
                m_data.NMSTSLoginCommandsClicked++;
            }
        }

        /// <summary>
        /// Bit n of the day vector is the n-th day after its base day; days outside it are not kept.
        /// </summary>
        private static void SetDay(DayVector days, DateTime day)
        {
            int index = (day.Date - days._baseTime.Date).Days;
            if (index >= 0 && index < days._days.Length * 64)
            {
                days._days[index / 64] |= 1UL << (index % 64);
            }
        }
    }
}
