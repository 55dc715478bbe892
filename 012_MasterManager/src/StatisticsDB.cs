using System;
using System.Collections.Generic;
using Fendavel.CommonUtils;
using Interfaces;

namespace MasterManager
{
    /// <summary>
    /// Keeps one StatisticsData per consumer type. They are read from the statistics file when the
    /// DB is built and written back in Dispose (the DB lives in the application scope).
    /// </summary>
    public sealed class StatisticsDB : IStatisticsDB, IDisposable
    {
        private const string statisticsFilePath = "statistics.bin";

        private readonly object m_lock = new object();
        private readonly ITrace m_trace;
        private readonly IPersistence m_persistence;
        private readonly Dictionary<StatisticsConsumerType, StatisticsData> m_data;
        private readonly Dictionary<Guid, StatisticsConsumerType> m_consumers = new Dictionary<Guid, StatisticsConsumerType>();
        private bool m_isDisposed;

        public StatisticsDB(ITraceFactory tFactory, IPersistence persistence)
        {
            m_trace = tFactory.GetDebugTracer();
            m_persistence = persistence;

            try
            {
                if (m_persistence.Exists(statisticsFilePath))
                {
                    m_data = m_persistence.DeSerialize<Dictionary<StatisticsConsumerType, StatisticsData>>(statisticsFilePath);
                }
            }
            catch (Exception ex)
            {
                m_trace.TraceException(ex);
            }

            if (m_data == null)
            {
                m_data = new Dictionary<StatisticsConsumerType, StatisticsData>();
            }
        }

        /// <summary>
        /// Only the local DB exists; a consumer of the remote source reads the same data.
        /// </summary>
        public Guid RegisterConsumer(StatisticsConsumerType typ, DBSource source)
        {
            lock (m_lock)
            {
                Guid id = Guid.NewGuid();
                m_consumers.Add(id, typ);
                if (!m_data.ContainsKey(typ))
                {
                    m_data.Add(typ, new StatisticsData());
                }
                m_trace.Writeline("StatisticsDB: consumer {0} ({1}, {2})", id, typ, source);
                return id;
            }
        }

        public void UnregisterConsumer(Guid id)
        {
            lock (m_lock)
            {
                m_consumers.Remove(id);
            }
        }

        /// <summary>
        /// Without reset the caller gets the kept data itself and counts into it. With reset it gets
        /// the data as read, and the kept data counts on from zero.
        /// </summary>
        public IStatisticsData GetCurrentDataSet(Guid id, bool resetCounting4Client)
        {
            lock (m_lock)
            {
                StatisticsData data = m_data[m_consumers[id]];
                if (!resetCounting4Client)
                {
                    return data;
                }

                StatisticsData read = data.Copy();
                data.CopyWReset();
                return read;
            }
        }

        /// <summary>
        /// ReportingIDs holds ReportingIDTypes names or their number; returns the ids set.
        /// </summary>
        public UInt64 SetReportingIDs(String ReportingIDs, UInt32 ReportingNextWriteInterval)
        {
            ulong ids = (ulong)(ReportingIDTypes)Enum.Parse(typeof(ReportingIDTypes), ReportingIDs);
            lock (m_lock)
            {
                foreach (StatisticsData data in m_data.Values)
                {
                    data.ReportingIDs.val = ids;
                    data.ReportingNextWriteInterval = ReportingNextWriteInterval;
                }
            }
            return ids;
        }

        /// <summary>
        /// The only place the statistics are stored; a failed write is traced.
        /// </summary>
        public void Dispose()
        {
            lock (m_lock)
            {
                if (m_isDisposed)
                {
                    return;
                }
                m_isDisposed = true;

                try
                {
                    m_persistence.Serialize(statisticsFilePath, m_data);
                }
                catch (Exception ex)
                {
                    m_trace.TraceException(ex);
                }
            }
        }
    }
}
