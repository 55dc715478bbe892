using System;
using System.Collections.Generic;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Registers the counters of a category (or its fallback) into the scanner's instance
    /// dictionary, and brings that dictionary in line with the instances present on reload.
    /// </summary>
    sealed class RegisterStaticPerfCounter
    {
        private PerfDataCollector m_collector;

        internal RegisterStaticPerfCounter(Dictionary<string, PerfData> perfDataDict, Action<string> onCounterMissing)
        {
            m_collector = new PerfDataCollector(perfDataDict, onCounterMissing);
        }

        internal bool RegisterCounter(PhysicalDiskPerformanceCounterNames counterNames)
        {
            return m_collector.AddPerfData(counterNames);
        }

        internal bool ReloadCounter(PhysicalDiskPerformanceCounterNames counterNames)
        {
            return m_collector.CheckDict(counterNames);
        }
    }
}
