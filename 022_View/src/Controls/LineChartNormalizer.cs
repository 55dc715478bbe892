/*
 * Shows a set of chart lines as percentages of an axis maximum that is derived from the largest
 * raw value by the calcMax function. Raw values are stored per line index in entries_, each with
 * its normalized value. When a new value changes the maximum, every stored value is rescaled and
 * each line's Values is rebuilt before the new point is appended, and the axis label is refreshed.
 * When a line reports being shown, stored entries are trimmed to its data-point count and the
 * maximum is recomputed from what is left.
 */
namespace View.Controls {
  using Interfaces;
  using Fendavel.CommonUtils;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows.Media;

  public sealed class LineChartNormalizer : IDisposable {
    private ITrace tr_;
    private DoWithLambdaCatch try_;
    private LineChartCtrlBinding lbinding_;
    private Func<double, string> formatter_;
    private Dictionary<int, List<BwItem>> entries_;
    private ObservableCollection<IChartLine> lines_;
    private CalcAxisMax axis_;

    public LineChartNormalizer(ITraceFactory tFactory, LineChartCtrlBinding binding, List<List<double>> initialValues, Func<double, double> calcMax, Func<double, string> AxisDescriptor) {
      object[] arguments = {
        binding,
        initialValues,
        calcMax,
        AxisDescriptor
      };

      ParameterTester.TestObjectArgumentsOnNull(arguments);
      // Line l takes its starting values from initialValues[l], so both collections must have the
      // same count.
      if (binding.Lines.Count != initialValues.Count)
        throw new ArgumentException("lineCtrlBinding.Lines.Length != values.Count");

      lines_ = binding.Lines;
      tr_    = tFactory.GetDebugTracer();
      try_   = LambdaCatchCreator.CreateTraceCatcher(tr_);
      axis_  = new CalcAxisMax(calcMax);

      lbinding_  = binding;
      formatter_ = AxisDescriptor;

      // The lists must exist before the initial values are added, because AddIValue indexes into
      // them.
      entries_ = new Dictionary<int, List<BwItem>>();
      for (int i = 0; i < lines_.Count; i ++) {
        var l = new List<BwItem>();
        entries_.Add(i, l);
      }

      for(int l = 0; l < lines_.Count; l ++) {
        foreach(var v in initialValues[l]) {
          AddIValue(l, v);
        }

        lines_[l].LineShown += new EventHandler<LineShownEventArgs>(OnLineShown);
      }

      Normalize();
    }

    ~LineChartNormalizer() {
      Dispose();
    }

    /// <summary>
    /// Trimming can drop the item that held the maximum, so the maximum is rebuilt from scratch and
    /// everything is rescaled.
    /// </summary>
    void OnLineShown(object sender, LineShownEventArgs e) {
      for (int l = 0; l < lines_.Count; l ++) {
        ResizeLists(l, e.NoDataPoints);
      }

      RecalcMax();
      Normalize();
    }

    void RecalcMax() {
      // Starting from 0 means that if every stored value is negative, the maximum stays 0.
      axis_.MaxValue = 0;
      for (int l = 0; l < lines_.Count; l ++) {
        entries_[l].ForEach(UpdateMaxFromItem);
      }
    }

    public void Reset() {
      for(int l = 0; l < lines_.Count; l ++) {
        entries_[l].Clear();
        lines_[l].Values.Clear();
        lines_[l].RaiseINotifyPropertyChanged();
      }
    }

    /// <summary>
    /// One value per line is required, in the same order as the lines.
    /// </summary>
    public void AddEntry(params double[] bandwidths) {
      if (bandwidths == null || bandwidths.Count() != lines_.Count)
        throw new ArgumentException("wrong number of bandwidths given");

      for (int i = 0; i < lines_.Count; i ++) {
        AddIValue(i, bandwidths[i]);
      }
    }

    void AddIValue(int lIdx, double bandwidth) {
      // The maximum is updated and existing points are rescaled first, so the new item's
      // percentage uses the new scale.
      Action f = new Action(() => {
          if (UpdateMaxValue(bandwidth))
            Normalize();

          BwItem item = new BwItem(ToProzentValue(bandwidth), bandwidth);

          AddToEntryList(lIdx, item);
          UpdateLine(lIdx, item);

          lines_[lIdx].RaiseINotifyPropertyChanged();
          // This keeps entries_ no longer than the line's Values, so the raw and displayed lists
          // stay aligned.
          ReduceValueList(lIdx);
        });
      
      try_(f);
    }

    void ReduceValueList(int lIdx) {
      ResizeLists(lIdx, lines_[lIdx].Values.Count);
    }

    void ResizeLists(int lIdx, int maxSize) {
      if (maxSize >= entries_[lIdx].Count)
        return;

      // The oldest items are dropped from the front. For example, 205 entries with maxSize 200
      // remove the first 5.
      entries_[lIdx].RemoveRange(0, entries_[lIdx].Count - maxSize);
    }

    void AddToEntryList(int lIdx, BwItem item) {
      Action f = new Action(() => {
          entries_[lIdx].Add(item);
        });
      
      try_(f);
    }

    void UpdateLine(int lIdx, BwItem item) {
      Action f = new Action(() => {
          lines_[lIdx].AddValue(item.NormValue);
          lines_[lIdx].RaiseINotifyPropertyChanged();
        });
      
      try_(f);
    }

    double ToProzentValue(double val) {
      try {
        // Negative values pass through unscaled. For example, 50 with ResultMaxValue 200 gives 25,
        // and a zero result maximum yields 0 through the Infinity and NaN check.
        if (val < 0)
          return val;
        else {
          var x = (val / axis_.ResultMaxValue) * 100;
          return double.IsInfinity(x) || double.IsNaN(x) ? 0 : x;
        }
      } catch(Exception e) {
        tr_.Writeline("Error Normalizing: {0} : {1} : {2}", e.GetType().Name, val, axis_.ResultMaxValue);
        return 0;
      }
    }
    
    /// <summary>
    /// returns true if <code>MaxValue</code> changed.
    /// </summary>
    bool UpdateMaxValue(double val) {
      // A value above the current maximum always raises it. Otherwise, if a stored item still
      // equals the maximum, nothing changes. If none does, the maximum becomes the larger of val
      // and the largest stored value, and the method reports a change.
      if (val > axis_.MaxValue) {
        axis_.MaxValue = val;
        return true;
      }
      
      double max = 0.0;
      for(int l = 0; l < lines_.Count; l ++) {
        foreach (var i in entries_[l]) {
          if (i.AbsoluteValue == axis_.MaxValue)
            return false;
          if (i.AbsoluteValue > max)
            max = i.AbsoluteValue;
        }
      }

      if (max < val) {
        axis_.MaxValue = val;
      } else {
        axis_.MaxValue = max;
      }

      return true;
    }

    void Normalize() {
      for(int l = 0; l < lines_.Count; l ++) {
        foreach (var i in entries_[l]) {
          i.NormValue = ToProzentValue(i.AbsoluteValue);
        }

        lines_[l].Values.Clear();
        foreach (var i in entries_[l]) {
          lines_[l].Values.Add(i.NormValue);
        }
      }

      // The axis label shows the rounded result maximum, not the raw maximum.
      lbinding_.ScaleMax.Value = formatter_(axis_.ResultMaxValue);
    }

    public static double CalcMax(double val) {
      // x is the power of ten above val, and the loop returns the first tenth-step of x that
      // exceeds val. For example, 347 gives x = 1000 and returns 400, while 1000 gives x = 10000
      // and returns 2000. For 0, x is 0 and 0 is returned.
      double x = Math.Pow(10, Math.Floor(Math.Log10(val)) + 1);
      double step = 0.1;
      for (int i = 1; i < 1 / step; i ++) 
        if (x * step * i > val) 
          return x * step * i;
      return x;
    }

    public static Func<string, LineChartNormalizer> CreateNormalizerForLines(LineChartCtrlBinding binding,
      List<Color> lineColors, Func<List<List<double>>> initPred, ITraceFactory tFactory, IUtilities utils)
    {
      // For each color, the returned function replaces any line whose ID was generated from the
      // description and that color's index. initPred must then supply one list for every line in
      // binding.Lines, not only for the new lines.
      int cnt = lineColors.Count;
      return (string desc) => {
        var guids = new List<Guid>(cnt);
        var colors = lineColors;
        for (int i = 0; i < cnt; i ++) {
          Guid guid = utils.GenerateGuid(string.Format("{0}_Line_{1}", desc, i));
          guids.Add(guid);

          var l = binding.Lines.FirstOrDefault(x => x.ID == guid);
          if (l != null) {
            bool removed = binding.Lines.Remove(l);
          }
          var line = new ChartLine(guid, new SolidColorBrush(colors[i]), 200);
          binding.Lines.Add(line);
          line.RaiseINotifyPropertyChanged();
        }

        return new LineChartNormalizer(tFactory, binding, initPred(), CalcMax, 
            utils.GetUnitWithSizeIndicatorConverter("bit/s", "0.#")); 
      };
    }

    public void Dispose() {
      // lines_ is null only when the constructor stopped before assigning it, which the finalizer
      // can reach.
      if (lines_ == null)
        return;

      foreach(var e in lines_) e.LineShown -= new EventHandler<LineShownEventArgs>(OnLineShown);
    }

    /// <summary>
    /// Used by RecalcMax to keep the largest absolute value.
    /// </summary>
    void UpdateMaxFromItem(BwItem obj) {
      axis_.MaxValue = Math.Max(obj.AbsoluteValue, axis_.MaxValue);
    }

    /// <summary>
    /// Setting MaxValue immediately recomputes ResultMaxValue through the calcer, so the two values
    /// always match. ResultMaxValue is 0 until MaxValue is first set.
    /// </summary>
    private sealed class CalcAxisMax {
      private readonly Func<double, double> calcer_;
      private double val_;
      private double result_;

      public CalcAxisMax(Func<double, double> calcer) {
        calcer_ = calcer;
      }

      public double MaxValue {
        get {
          return val_;
        }
        set {
          val_ = value;
          result_ = calcer_(val_);
        }
      }

      public double ResultMaxValue {
        get {
          return result_;
        }
      }
    }
  }
}
