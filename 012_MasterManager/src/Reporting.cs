using System;
using System.Collections.Generic;
using Fendavel.CommonUtils;
using Interfaces;

namespace MasterManager
{
    /// <summary>
    /// Keeps the unhandled exceptions and the statistics reports in files of the program's
    /// persistence, where they wait to be sent; no report server is known to the program.
    /// </summary>
    public sealed class Reporting : IReporting
    {
        private const string exceptionsFilePath = "exceptions.bin";
        private const string reportsFilePath = "reports.bin";

        private readonly object m_lock = new object();
        private readonly ITrace m_trace;
        private readonly IPersistence m_persistence;

        public Reporting(ITraceFactory tFactory, IPersistence persistence)
        {
            m_trace = tFactory.GetDebugTracer();
            m_persistence = persistence;
        }

        public bool SendReport(StatisticsDataSet set)
        {
            return Append(reportsFilePath, set);
        }

        public bool SaveUnhandledException(Exception ex)
        {
            return Append(exceptionsFilePath, string.Format("{0:u} {1}", DateTime.Now, ex));
        }

        private bool Append<T>(string fileName, T entry)
        {
            lock (m_lock)
            {
                try
                {
                    List<T> entries = m_persistence.Exists(fileName) ? m_persistence.DeSerialize<List<T>>(fileName) : new List<T>();
                    entries.Add(entry);
                    m_persistence.Serialize(fileName, entries);
                    return true;
                }
                catch (Exception e)
                {
                    m_trace.TraceException(e);
                    return false;
                }
            }
        }
    }
}
