using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Interfaces;
using MInfraIS3IF.Info;

namespace Service
{
    /// <summary>
    /// Feeds the processor charts from the MInfraIS3 data: one line per entry of the processor
    /// list (the total and each processor) and one line for the memory load, all in percent. Every
    /// line collection registered with StartUpdatesFor gets the values received until
    /// StopUpdatesFor.
    /// </summary>
    public sealed class CPUAdaptor : ICPUAdaptor
    {
        private const int MaxValues = 200;
        private const string MemoryLineKey = "Memory";
        private static readonly Brush[] s_colors = { Brushes.DodgerBlue, Brushes.OrangeRed, Brushes.ForestGreen, Brushes.Goldenrod, Brushes.MediumOrchid, Brushes.Teal, Brushes.SlateGray, Brushes.Crimson };

        private readonly object m_lock = new object();
        private readonly Dictionary<ObservableCollection<IChartLine>, Dictionary<string, IChartLine>> m_lines =
            new Dictionary<ObservableCollection<IChartLine>, Dictionary<string, IChartLine>>();

        public void StartUpdatesFor(ObservableCollection<IChartLine> lines, MIO_Processor[] cpus)
        {
            lock (m_lock)
            {
                if (!m_lines.ContainsKey(lines))
                {
                    m_lines.Add(lines, new Dictionary<string, IChartLine>());
                }
                if (cpus != null)
                {
                    foreach (MIO_Processor cpu in cpus)
                    {
                        if (cpu != null && cpu.ProcessorID != null)
                        {
                            GetLine(lines, cpu.ProcessorID);
                        }
                    }
                }
                GetLine(lines, MemoryLineKey);
            }
        }

        public void StopUpdatesFor(ObservableCollection<IChartLine> lines)
        {
            lock (m_lock)
            {
                m_lines.Remove(lines);
            }
        }

        public void CPUInfoReceived(MIO_Processor[] cpus)
        {
            if (cpus == null)
            {
                return;
            }
            lock (m_lock)
            {
                foreach (ObservableCollection<IChartLine> lines in m_lines.Keys)
                {
                    foreach (MIO_Processor cpu in cpus)
                    {
                        if (cpu != null && cpu.ProcessorID != null)
                        {
                            AddValue(GetLine(lines, cpu.ProcessorID), cpu.UsageTimePercent);
                        }
                    }
                }
            }
        }

        public void MemoryInfoReceived(MIO_Memory mIO_Memory)
        {
            if (mIO_Memory == null)
            {
                return;
            }
            lock (m_lock)
            {
                foreach (ObservableCollection<IChartLine> lines in m_lines.Keys)
                {
                    AddValue(GetLine(lines, MemoryLineKey), mIO_Memory.MemoryLoad);
                }
            }
        }

        public void Dispose()
        {
            lock (m_lock)
            {
                m_lines.Clear();
            }
        }

        /// <summary>
        /// The line of this key in the collection; a missing one is added with the next colour.
        /// </summary>
        private IChartLine GetLine(ObservableCollection<IChartLine> lines, string key)
        {
            Dictionary<string, IChartLine> byKey = m_lines[lines];
            IChartLine line;
            if (!byKey.TryGetValue(key, out line))
            {
                line = new ChartLine(System.Guid.NewGuid(), s_colors[byKey.Count % s_colors.Length], MaxValues);
                byKey.Add(key, line);
                lines.Add(line);
            }
            return line;
        }

        private static void AddValue(IChartLine line, double value)
        {
            line.AddValue(value);
            line.RaiseINotifyPropertyChanged();
        }
    }
}
