/*
 * Feeds processor and memory readings into chart lines; StopUpdatesFor takes only the line
 * collection, so that collection identifies which updates end.
 */
using Common;
using MInfraIS3IF.Info;
using System;
using System.Collections.ObjectModel;

namespace Interfaces
{
    public interface ICPUAdaptor : IDisposable
    {
        void CPUInfoReceived(MIO_Processor[] cpus);

        void StartUpdatesFor(ObservableCollection<IChartLine> lines, MIO_Processor[] cpus);

        void StopUpdatesFor(ObservableCollection<IChartLine> lines);
        void MemoryInfoReceived(MIO_Memory mIO_Memory);
    }
}
