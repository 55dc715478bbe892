namespace View.Controls
{
    using Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// The chart of a LineChartCtrlBinding (its DataContext): each line as a polyline over the
    /// height (values are percent of the axis, as LineChartNormalizer gives them), the newest value
    /// at the right edge and all values of the line spread over the width, so every value the
    /// normalizer keeps is shown; the scale texts, the description and the licence hint.
    /// The lines change on the threads that feed them, so every change redraws on the dispatcher.
    /// </summary>
    public sealed partial class LineChartCtrl : UserControl
    {
        private LineChartCtrlBinding _binding;
        private readonly List<IChartLine> _lines = new List<IChartLine>();
        private bool _redrawPending;

        public LineChartCtrl()
        {
            InitializeComponent();
            Loaded += (s, e) => Attach(DataContext as LineChartCtrlBinding);
            Unloaded += (s, e) => Attach(null);
            DataContextChanged += (s, e) => { if (IsLoaded) Attach(e.NewValue as LineChartCtrlBinding); };
            PART_Lines.SizeChanged += (s, e) => Redraw();
        }

        /// <summary>
        /// Follows the lines of one binding; null lets go of them (an unloaded view keeps no line).
        /// </summary>
        private void Attach(LineChartCtrlBinding binding)
        {
            if (_binding != null)
                _binding.Lines.CollectionChanged -= Lines_CollectionChanged;
            _binding = binding;
            if (_binding != null)
                _binding.Lines.CollectionChanged += Lines_CollectionChanged;
            Lines_CollectionChanged(null, null);
        }

        private void Lines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (_lines)
            {
                _lines.ForEach(l => l.PropertyChanged -= Line_PropertyChanged);
                _lines.Clear();
                if (_binding != null)
                    _lines.AddRange(_binding.Lines.ToList());
                _lines.ForEach(l => l.PropertyChanged += Line_PropertyChanged);
            }
            Line_PropertyChanged(null, null);
        }

        private void Line_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            lock (_lines)
            {
                if (_redrawPending)
                    return;
                _redrawPending = true;
            }
            Dispatcher.BeginInvoke(new Action(Redraw));
        }

        private void Redraw()
        {
            List<IChartLine> lines;
            lock (_lines)
            {
                _redrawPending = false;
                lines = new List<IChartLine>(_lines);
            }

            PART_Lines.Children.Clear();
            double width = PART_Lines.ActualWidth;
            double height = PART_Lines.ActualHeight;

            List<double[]> values = new List<double[]>();
            foreach (IChartLine line in lines)
            {
                try
                {
                    values.Add(line.Values.ToArray());
                }
                catch (ArgumentException)
                {
                    // The feeding thread changed the list while it was copied; its next change
                    // redraws.
                    values.Add(new double[0]);
                }
            }
            int count = values.Count == 0 ? 0 : values.Max(v => v.Length);
            if (count < 2 || width <= 0 || height <= 0)
                return;

            double step = width / (count - 1);
            for (int l = 0; l < lines.Count; l++)
            {
                double[] v = values[l];
                PointCollection points = new PointCollection(v.Length);
                for (int i = 0; i < v.Length; i++)
                    points.Add(new Point(width - (v.Length - 1 - i) * step, height - height * v[i] / 100));

                // A brush made on another thread (and not frozen) cannot be drawn here.
                Brush color = lines[l].Color;
                PART_Lines.Children.Add(new Polyline
                {
                    Points = points,
                    Stroke = color != null && color.CheckAccess() ? color : Foreground,
                    StrokeThickness = 1
                });
            }
        }
    }
}
