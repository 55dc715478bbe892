/*
 * A plain data holder for a line chart control's bindings. It carries a collection of IChartLine
 * objects plus MViewType wrappers for a description text, upper and lower y-scale bounds given as
 * strings, and a flag for a license hint.
 */
using Interfaces;
using System.Collections.ObjectModel;
using ViewHelper;


namespace View.Controls
{
    /// <summary>
    /// Description: Data structure of binding for control
    /// </summary>
    public sealed class LineChartCtrlBinding
    {
        #region Private Fields

        /// <summary>
        /// The class raises no property-change notification. After binding, change the contents of
        /// these objects rather than replacing the instances.
        /// </summary>
        private ObservableCollection<IChartLine> _lines;
        private MViewType<string> _description = null;
        private MViewType<string> _scaleMax = null;
        private MViewType<string> _scaleMin = null;
        private MViewType<bool> _showLicenseHint = null;

        #endregion

        #region Public Constructors
        /// <summary>
        /// Every property starts with a non-null instance, so bindings can reach into them right
        /// away. Only ShowLicenseHint gets an explicit initial value, false.
        /// </summary>
        public LineChartCtrlBinding()
        {
            Lines = new ObservableCollection<IChartLine>();
            Description = new MViewType<string>();
            ScaleMax = new MViewType<string>();
            ScaleMin = new MViewType<string>();
            ShowLicenseHint = new MViewType<bool>(false);
        }
        #endregion

        #region CLR Properties
        /// <summary>
        /// Lines to be displayed
        /// </summary>
        public ObservableCollection<IChartLine> Lines
        {
            get { return _lines; }
            set { _lines = value; }
        }

        /// <summary>
        /// View description like y label or x label
        /// </summary>
        public MViewType<string> Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// view scale max y
        /// </summary>
        public MViewType<string> ScaleMax
        {
            get { return _scaleMax; }
            set { _scaleMax = value; }
        }

        /// <summary>
        /// view scale min y
        /// </summary>
        public MViewType<string> ScaleMin
        {
            get { return _scaleMin; }
            set { _scaleMin = value; }
        }

        /// <summary>
        /// A wrapped bool that starts false in the constructor.
        /// </summary>
        public MViewType<bool> ShowLicenseHint
        {
            get { return _showLicenseHint; }
            set { _showLicenseHint = value; }
        }
        #endregion
    }
}
