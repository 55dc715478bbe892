/*
 * Sends a statistics set and stores an unhandled exception, each reporting success as a bool.
 */
using System;

namespace Interfaces
{
    public interface IReporting
    {
        bool SendReport(StatisticsDataSet set);
        bool SaveUnhandledException(Exception ex);
    }
}
