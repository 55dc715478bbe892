/*
 * Code-behind of the toolbar window, which shows the provider's toolbar items in a list box and
 * lets the user pin and reorder them by drag and drop. The constructor wires up the settings,
 * window and list box events, fills Items once, and after that refreshes Items on the GUI
 * dispatcher whenever the provider reports a change. A left-button press arms dragging, and mouse
 * moves while armed hand over to the base class drag handling. A drop pins the dragged item if
 * needed and moves it to the item under the drop point.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Interfaces;
using Fendavel.CommonUtils;
using Ninject;
using View.Controls;

namespace View {
    /// <summary>
    /// Interaktionslogik für ToolbarWindow.xaml
    /// </summary>
    public sealed partial class ToolbarWindow : BaseWindow {

        #region Fields

        /// <summary>
        /// Created in SourceInitialized; while it is null the native window does not exist yet, and
        /// the size handler relies on that.
        /// </summary>
        protected WindowInteropHelper _windowInteropHelper;
        private IPinningOrder mPinningReorder;
        private IPinning mPinning;
        private readonly IToolbarViewContext mToolbarViewContext;
        private readonly ISettings mSettings;
        private readonly IUtilities mUtilities;
        #endregion

        #region Toolbar specific 
        /// <summary>
        /// Tile currently showing its drop indicator; set on drag enter and cleared on drop or drag
        /// leave.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private KachelCtrl mDraggedOverTarget;


        /// <summary>
        /// True from a left-button press on the list box until the button is released or the mouse
        /// leaves the list; mouse moves start drag handling only while it is set.
        /// </summary>
        private bool _IsDragInitialized;

        #endregion

        #region Constructors

        /// <summary>
        /// Order matters here: Items exists before InitializeComponent and the DataContext
        /// assignment, so bindings find the collection, and named template parts are touched only
        /// after InitializeComponent has created them.
        /// </summary>
        public ToolbarWindow(
          [Named("toolbar")] IItemProvider itemProvider,
          IPinningOrder pinningReorder,
          int layer,
          IInteraction interaction,
          IToolbarInteraction toolbarInteraction,
          IToolbarViewContext toolbarViewContext,
          ITraceFactory tFactory,
          ISettings settings,
          IPinning pinning,
          IUtilities utils)
            : base(itemProvider, interaction, toolbarInteraction, toolbarViewContext, layer, null, tFactory) {
            mPinningReorder = pinningReorder;
            mPinning = pinning;
            _toolbarInteraction = toolbarInteraction;
            mToolbarViewContext = toolbarViewContext;
            mSettings = settings;
            mUtilities = utils;
            this.Items = new SortableObservableCollection<IViewItem>();

            this.InitializeComponent();
            this.DataContext = this;

            if (settings.IsDebugModeEnabled) {
                rectGrip.Visibility = Visibility.Visible;
            }
            this.scaleFactor.ScaleX = mSettings.ScaleFactor;
            this.scaleFactor.ScaleY = mSettings.ScaleFactor;
            this.setDebugBackgroundColor(mSettings.DebugBackgroundAlpha);
            setColor();

            mSettings.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_settings_PropertyChanged);

            this.SourceInitialized += new System.EventHandler(this.ToolbarWindow_SourceInitialized);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(this.ToolbarWindow_SizeChanged);

            listBox.DragEnter += new DragEventHandler(listBox_DragEnter);
            listBox.Drop += new DragEventHandler(this.listBox_Drop);
            listBox.DragLeave += new DragEventHandler(this.listBox_DragLeave);
            listBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.listBox_PreviewMouseLeftButtonDown);
            listBox.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.listBox_PreviewMouseLeftButtonUp);
            listBox.MouseLeave += new MouseEventHandler(this.listBox_MouseLeave);
            listBox.PreviewMouseMove += new MouseEventHandler(this.listBox_PreviewMouseMove);
            listBox.MouseEnter += new MouseEventHandler(this.listBox_MouseEnter);

            this.Style = toolbarViewContext.GetWindowStyle();
            listBox.ItemTemplateSelector = toolbarViewContext.GetTemplateSelector();

            // Fills Items once synchronously before subscribing, so the list is populated even if
            // the provider never reports a change.
            HandleItemCollectionChanged();

            _itemProvider.ItemCollectionChanged += Update;
        }
        #endregion

        public SortableObservableCollection<IViewItem> Items { get; private set; }

        /// <summary>
        /// Occurs if the toolbar shall be expanded.
        /// </summary>
        public event EventHandler ExpandToolbar;

        /// <summary>
        /// Raises the ExpandToolbar event.
        /// </summary>
        private void OnExpandToolbar() {
            if (ExpandToolbar != null) {
                ExpandToolbar(this, null);
            }
        }

        /// <summary>
        /// Reacts only to the scale, debug alpha and drop shadow settings; any other property name
        /// is ignored.
        /// </summary>
        private void _settings_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(ISettings.ScaleFactor)) {
                this.scaleFactor.ScaleX = mSettings.ScaleFactor;
                this.scaleFactor.ScaleY = mSettings.ScaleFactor;

            } else if (e.PropertyName == nameof(ISettings.DebugBackgroundAlpha)) {
                this.setDebugBackgroundColor(mSettings.DebugBackgroundAlpha);
            } else if (e.PropertyName == nameof(ISettings.DropShadowEffectColor) || e.PropertyName == nameof(ISettings.DropShadowEffectColorOpacity) || e.PropertyName == nameof(ISettings.DropShadowEffectColorRadius)) {
                setColor();
            }
        }

        /// <summary>
        /// The RGB values are fixed and only the alpha comes from settings, so an alpha of 0 makes
        /// the debug background fully transparent.
        /// </summary>
        private void setDebugBackgroundColor(byte alpha) {
            var bgBrush = new SolidColorBrush(new Color {
                R = 201,
                G = 125,
                B = 19,
                A = alpha
            });
            windowToBeDragged.Background = bgBrush;
        }

        private void setColor() {
            this.dropShadowEffect.Color = mSettings.DropShadowEffectColor;
            this.dropShadowEffect.Opacity = mSettings.DropShadowEffectColorOpacity;
            this.dropShadowEffect.BlurRadius = mSettings.DropShadowEffectColorRadius;
        }

        #region Toolbar specific

        /// <summary>
        /// Repositions only after SourceInitialized has created the interop helper; exceptions are
        /// traced and swallowed, so a failed reposition does not escape the resize event.
        /// </summary>
        private void ToolbarWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
            try {
                if (_windowInteropHelper != null) {
                    _toolbarInteraction.PositionToolbarWindow();
                }
            } catch (Exception exc) {
                _tracer.Writeline("[TooldbarWindow: Window_SizeChanged] Exception !", exc);
            }
        }

        private void ToolbarWindow_SourceInitialized(object sender, EventArgs e) {
            _windowInteropHelper = new WindowInteropHelper(this);
            _toolbarInteraction.PositionToolbarWindow();
        }

        /// <summary>
        /// Takes the item under the drop point as the target and hides the drop indicator first, so
        /// the indicator is cleared even for data in other formats. Only data in the toolbar drag
        /// format is acted on: an unpinned item is pinned first, and in both cases it is moved to
        /// the position of the target item.
        /// </summary>
        private void listBox_Drop(object sender, DragEventArgs e) {
            this._tracer.Writeline(e.Data.GetFormats().Aggregate("", (str, st) => str = str + @" " + st + @" "));
            IItem targetIndex = null;
            FrameworkElement element = null;
            Point location = e.GetPosition(listBox);

            this.GetIndex(location, out targetIndex, out element);
            this.labelIndicatorOff();

            if (e.Data.GetDataPresent(TOOLBARDRAGFORMAT)) {
                _tracer.Writeline("OnDrop @ index {0}", targetIndex);
                IViewItem sourceItemViewItem = e.Data.GetData(TOOLBARDRAGFORMAT) as IViewItem;

                if (mPinning.IsPinned(sourceItemViewItem.GetItem())) {
                    _tracer.Writeline("Item already pinned.");
                    mPinningReorder.ReorderPinnedItem(sourceItemViewItem.GetItem(), targetIndex);
                } else {
                    mPinning.Pin(sourceItemViewItem.GetItem());
                    mPinningReorder.ReorderPinnedItem(
                      sourceItemViewItem.GetItem(),
                      targetIndex);
                }
            }
        }

        /// <summary>
        /// Maps a list box container back to its view item and then to the underlying item; any
        /// failure, such as a container that belongs to no item, is traced and yields null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private IItem getItemBasedOnFrameworkElement(FrameworkElement fe) {
            IItem result = null;
            try {
                result = ((IViewItem)listBox.ItemContainerGenerator.ItemFromContainer(fe)).GetItem();
            } catch (Exception exc) {
                _tracer.AssertAndWriteLine("Exception ignored.");
                _tracer.TraceException(exc);
            }
            return result;
        }


        /// <summary>
        /// Find the respective index for a tool bar.
        /// </summary>
        /// <param name="location">Drop point within the window.</param>
        /// <param name="itemIndex">Item at current position of drag item.</param>
        /// <param name="element">Element that data item is in.</param>
        private void GetIndex(Point location, out IItem itemIndex, out FrameworkElement element) {
            itemIndex = null;
            element = null;
            foreach (object item in listBox.Items) {
                element = listBox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;

                Point point = element.TransformToAncestor(listBox).Transform(new Point(0, 0));

                _tracer.Writeline(" ==> {0} vs {1}", location.Y, point.Y);

                // Bounds are inclusive, so a point on the border between two items goes to the
                // upper one: a container at top 40 with height 40 is selected for every Y from 40
                // to 80.
                if (location.Y >= point.Y && location.Y <= point.Y + element.ActualHeight) {
                    itemIndex = getItemBasedOnFrameworkElement(element);
                    break;
                }
            }
            // If nothing matched, element still holds the last container walked, so a point below
            // all items targets the last item; with an empty list element is null and the lookup
            // yields null.
            if (itemIndex == null) {
                // No way to identify container. We have a problem.
                itemIndex = getItemBasedOnFrameworkElement(element);
            }
        }

        #region Drag and Drop

        private void labelIndicatorOff() {
            if (mDraggedOverTarget != null) {
                mDraggedOverTarget.DropIndicatorVisibility = Visibility.Collapsed;
            }
            mDraggedOverTarget = null;
        }



        private void listBox_DragLeave(object sender, DragEventArgs e) {
            labelIndicatorOff();
        }

        /// <summary>
        /// Sets the Move effect when the data lacks the toolbar format or the sender is the event
        /// source, then finds the tile under the cursor and shows its drop indicator. The tile is
        /// chosen only here, on entering the list.
        /// </summary>
        void listBox_DragEnter(object sender, DragEventArgs e) {
            _tracer.Writeline("Enter at {0}", e.GetPosition(listBox));
            if (!e.Data.GetDataPresent(TOOLBARDRAGFORMAT) ||
                    sender == e.Source) {
                e.Effects = DragDropEffects.Move;
            }

            IItem target = null;
            FrameworkElement element = null;
            Point location = e.GetPosition(listBox);
            this.GetIndex(location, out target, out element);

            // If no tile is found inside the container, the indicator call below does nothing.
            mDraggedOverTarget = this.FindChild<KachelCtrl>(element);

            labelIndicatorOn();
        }

        private void labelIndicatorOn() {
            if ((mDraggedOverTarget != null)) {
                mDraggedOverTarget.DropIndicatorVisibility = Visibility.Visible;
            }
        }

        private void listBox_PreviewMouseMove(object sender, MouseEventArgs e) {
            if (!_IsDragInitialized) {
                return;
            }

            HandleListBoxPreviewMouseMove(sender, e);
        }
        /// <summary>
        /// Records the press position relative to the window and arms dragging for the mouse moves
        /// that follow.
        /// </summary>
        private void listBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            startPoint = e.GetPosition(null);
            _IsDragInitialized = true;
        }

        private void listBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            _IsDragInitialized = false;
        }

        #endregion

        /// <summary>
        /// Leaving the list disarms dragging, so coming back with the button still held needs a new
        /// press before a drag can start.
        /// </summary>
        private void listBox_MouseLeave(object sender, MouseEventArgs e) {
            _IsDragInitialized = false;
        }

        #endregion

        #region IToolbarViewContext

        /// <summary>
        /// Handler for the provider's ItemCollectionChanged; it runs the refresh through the GUI
        /// dispatcher because Items is bound to the list box.
        /// </summary>
        private void Update(object sender, EventArgs args) {
            mUtilities.DoOnGuiDispatcher(new Action(HandleItemCollectionChanged));
        }

        /// <summary>
        /// Merges the provider's current items into Items, then sorts them by provider order; the
        /// non-short-circuit | makes Sort run even when the merge has already reported a change. If
        /// merging throws, the flag stays false and no notification is sent.
        /// </summary>
        private void HandleItemCollectionChanged() {
            _tracer.Writeline("Handle item collection changed");
            bool itemChanged = false;
            try {
                itemChanged = this.MergeViewItems(itemChanged, Items, _itemProvider.GetItems());

                // Sort in either case : tools can have been pinned outside the toolbar.
                itemChanged = itemChanged | Items.Sort(itemOrderOf);

            } catch (Exception exc) {
                _tracer.TraceException(exc);
            }
            _tracer.Writeline("item changed : " + itemChanged);
            if (!itemChanged) {
                return;
            }
            Items.FireCollectionChanged();
        }

        /// <summary>
        /// Sort key: the item's position as reported by the provider.
        /// </summary>
        private int itemOrderOf(IViewItem viewItem) {
            return _itemProvider.GetOrder(viewItem.GetItem());
        }


        public override TopHeight GetVerticalPos(IViewItem viewItem, double scaleFactor) {
            return GetVerticalPos(viewItem, listBox, scaleFactor);
        }

        /// <summary>
        /// Gets the margin around content: top + bottom.
        /// </summary>
        /// <returns>Margin around content in pixel.</returns>
        public override double GetMarginAroundContent() {
            return windowGrid.Margin.Top + windowGrid.Margin.Bottom;
        }
        #endregion

        #region IWindowPosition
        /// <summary>
        /// Reads the DPI from a GDI+ Graphics for the window handle; valid only after
        /// SourceInitialized has set the interop helper.
        /// </summary>
        public float GetDpiX() {
            System.Drawing.Graphics m_Graphics = System.Drawing.Graphics.FromHwnd(
              _windowInteropHelper.Handle);
            return m_Graphics.DpiX;
        }

        public float GetDpiY() {
            System.Drawing.Graphics m_Graphics = System.Drawing.Graphics.FromHwnd(
              _windowInteropHelper.Handle);
            return m_Graphics.DpiY;
        }

        #endregion


        /// <summary>
        /// Restores the normal template selector and sets Width to NaN, so the panel sizes to its
        /// content again.
        /// </summary>
        public void DeActivateHide() {
            this.listBox.ItemTemplateSelector = mToolbarViewContext.GetTemplateSelector();
            this.windowToBeDragged.Width = double.NaN;
        }

        /// <summary>
        /// Switches the items to the hidden templates and fixes the panel at the given minimized
        /// width; DeActivateHide undoes both.
        /// </summary>
        public void ActivateHide(double _minimizedToolbarWidth) {
            this.listBox.ItemTemplateSelector = mToolbarViewContext.GetHiddenTemplateSelector();
            this.windowToBeDragged.Width = _minimizedToolbarWidth;

        }

        void listBox_MouseEnter(object sender, MouseEventArgs e) {
            this.OnExpandToolbar();
        }

        /// <summary>
        /// Handler for the grip: closes the other windows, lets the user drag this one, then
        /// repositions the toolbar. DragMove returns only after the mouse button is released, so
        /// positioning uses the final location.
        /// </summary>
        private void rectGrip_MouseDown(object sender, MouseButtonEventArgs e) {
            _toolbarInteraction.CloseAllButToolbar();
            this.DragMove();
            _toolbarInteraction.PositionToolbarWindow();
        }



    }
}
