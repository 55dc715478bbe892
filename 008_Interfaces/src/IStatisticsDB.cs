/*
 * Consumers register by type and source to get a Guid, then fetch their current data set with it,
 * optionally resetting their counting.
 */
using System;

namespace Interfaces
{
    public interface IStatisticsDB
    {
        Guid RegisterConsumer(StatisticsConsumerType typ, DBSource source);
        void UnregisterConsumer(Guid id);

        IStatisticsData GetCurrentDataSet(Guid id, bool resetCounting4Client);

        UInt64 SetReportingIDs(String ReportingIDs, UInt32 ReportingNextWriteInterval);
    }
}
