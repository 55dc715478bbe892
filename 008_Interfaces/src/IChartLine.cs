/*
 * A chart series that keeps its values, raises property changes on demand, reports LineShown with
 * a data-point count, and is identified by a Guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Interfaces
{
    public interface IChartLine : INotifyPropertyChanged
    {
        List<double> Values { get; set; }
        void AddValue(double value);
        void RaiseINotifyPropertyChanged();
        void RaiseLineShown(int numberOfDataPoints);
        event EventHandler<LineShownEventArgs> LineShown;
        Brush Color { get; }
        Guid ID { get; }
    }
}
