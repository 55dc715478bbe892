using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using A;
using Fendavel.CommonUtils;
using Interfaces;
using Ninject;
using View;

namespace Interaction
{
    /// <summary>
    /// Shows the toolbar and the list windows that open from its tiles, one layer per window
    /// (toolbar 0, its lists 1, their lists 2 ...), places them beside each other, keeps the hidden
    /// pre-built windows, runs commands and collapses the toolbar when auto hide is on. One instance
    /// serves as IInteraction and IToolbarInteraction.
    /// </summary>
    public sealed class Interaction : IInteraction, IToolbarInteraction
    {
        /// <summary>
        /// Width of the strip a collapsed toolbar keeps.
        /// </summary>
        private const double MINIMIZED_TOOLBAR_WIDTH = 6.0;

        /// <summary>
        /// Time the mouse must stay outside all windows before the toolbar collapses.
        /// </summary>
        private static readonly TimeSpan s_autoHideDelay = TimeSpan.FromSeconds(1);

        private readonly IKernel m_kernel;
        private readonly ITraceFactory m_traceFactory;
        private readonly ITrace m_trace;
        private readonly ISettings m_settings;
        private readonly IUtilities m_utilities;
        private readonly IScreenHelper m_screenHelper;

        private ToolbarWindow m_toolbarWindow;
        private bool m_isToolbarCollapsed;
        private DispatcherTimer m_autoHideTimer;

        /// <summary>
        /// Open list windows, ordered by layer.
        /// </summary>
        private readonly List<ListWindow> m_openWindows = new List<ListWindow>();

        /// <summary>
        /// Pre-built windows that hide instead of closing, one per item provider.
        /// </summary>
        private readonly Dictionary<IItemProvider, ListWindow> m_hiddenWindows = new Dictionary<IItemProvider, ListWindow>();
        private bool m_isReInitOfHiddenWindowsAllowed;

        /// <summary>
        /// Gives each list window its advert header entry.
        /// </summary>
        private global::Item.AdvertisementItem m_advertisementItem;

        /// <summary>
        /// The kernel gives the services the windows need when they are built; they depend on
        /// this instance themselves, so they cannot be constructor arguments.
        /// </summary>
        public Interaction(IKernel kernel, ITraceFactory traceFactory, ISettings settings, IUtilities utilities, IScreenHelper screenHelper)
        {
            m_kernel = kernel;
            m_traceFactory = traceFactory;
            m_trace = traceFactory.GetDebugTracer();
            m_settings = settings;
            m_utilities = utilities;
            m_screenHelper = screenHelper;
            m_settings.PropertyChanged += Settings_PropertyChanged;
        }

        public bool IsActivated { get; private set; }

        public double PrimaryScreenWidth
        {
            get { return SystemParameters.PrimaryScreenWidth; }
        }

        public double PrimaryScreenHeight
        {
            get { return SystemParameters.PrimaryScreenHeight; }
        }

        #region commands

        public void Execute(CommandDelegate command)
        {
            command();
        }

        public void ExecuteAndClose(CommandDelegate command)
        {
            Execute(command);
            CloseAllButToolbar();
        }

        /// <summary>
        /// Closes the windows below the view item's window after the command.
        /// </summary>
        public void ExecuteAndClose(CommandDelegate command, IViewItem viewItem)
        {
            Execute(command);
            CloseDownToThis(viewItem);
        }

        public void CloseExecuteAndShutdown(CommandDelegate commandDelegate)
        {
            CloseAllButToolbar();
            Execute(commandDelegate);
            Application.Current.Shutdown();
        }

        public void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, "CoCPit", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public ContextMenu GetContextMenuForItem(IItem item, ContextMenu menu)
        {
            ToolbarContextMenuPopulator populator = new ToolbarContextMenuPopulator(m_settings, this, this, m_kernel.Get<IPinning>(), m_kernel.Get<ILicenseInformation>());
            return populator.Populate(menu, item);
        }

        #endregion

        #region toolbar

        public void ShowToolbar(IItemProvider _toolbarItemProvider, IPinningOrder reorder, IToolbarViewContext iToolbarViewContext)
        {
            if (m_toolbarWindow != null)
            {
                m_toolbarWindow.Show();
                return;
            }
            m_toolbarWindow = new ToolbarWindow(_toolbarItemProvider, reorder, 0, this, this, iToolbarViewContext,
                m_traceFactory, m_settings, m_kernel.Get<IPinning>(), m_utilities);
            m_toolbarWindow.ExpandToolbar += (sender, args) => ExpandToolbar();
            m_toolbarWindow.Closed += (sender, args) => m_toolbarWindow = null;
            m_toolbarWindow.Show();
        }

        public void ExpandToolbar()
        {
            StopAutoHideTimer();
            if (m_toolbarWindow == null)
            {
                return;
            }
            if (m_isToolbarCollapsed)
            {
                m_isToolbarCollapsed = false;
                m_toolbarWindow.DeActivateHide();
            }
            m_toolbarWindow.Show();
        }

        private void CollapseToolbar()
        {
            if (m_toolbarWindow == null || m_isToolbarCollapsed || !m_settings.AutoHideToolbar)
            {
                return;
            }
            CloseAllButToolbar();
            m_isToolbarCollapsed = true;
            m_toolbarWindow.ActivateHide(MINIMIZED_TOOLBAR_WIDTH);
        }

        public void CloseAllButToolbar()
        {
            foreach (ListWindow window in m_openWindows.ToList())
            {
                CloseListWindow(window);
            }
        }

        /// <summary>
        /// Places the toolbar at the docking edge of the primary screen, centred vertically, and
        /// its list windows beside it.
        /// </summary>
        public void PositionToolbarWindow()
        {
            // The screen's DPI is read through the window handle, which exists from SourceInitialized on.
            if (m_toolbarWindow == null || new WindowInteropHelper(m_toolbarWindow).Handle == IntPtr.Zero)
            {
                return;
            }
            double x = 0;
            double y = 0;
            double dpiX = m_toolbarWindow.GetDpiX();
            double dpiY = m_toolbarWindow.GetDpiY();
            if (m_settings.ToolbarDockingPosition == ToolBarPosition.Right)
            {
                m_screenHelper.GetToolbarPositionRightDIP(dpiX, dpiY, m_toolbarWindow.ActualWidth, m_toolbarWindow.ActualHeight, ref x, ref y);
            }
            else
            {
                m_screenHelper.GetToolbarPositionLeftDIP(dpiX, dpiY, m_toolbarWindow.ActualWidth, m_toolbarWindow.ActualHeight, ref x, ref y);
            }
            m_toolbarWindow.Left = x;
            m_toolbarWindow.Top = y;
            AlignWindows();
        }

        public void SignalMouseLeave()
        {
            if (!m_settings.AutoHideToolbar || m_toolbarWindow == null)
            {
                return;
            }
            StopAutoHideTimer();
            m_autoHideTimer = new DispatcherTimer(s_autoHideDelay, DispatcherPriority.Normal, AutoHideTimer_Tick, m_toolbarWindow.Dispatcher);
        }

        public void SignalMouseEnter()
        {
            StopAutoHideTimer();
        }

        public void SignalActivation()
        {
            IsActivated = true;
        }

        /// <summary>
        /// Another program took the focus: the list windows close.
        /// </summary>
        public void SignalDeactivation()
        {
            IsActivated = false;
            CloseAllButToolbar();
        }

        private void AutoHideTimer_Tick(object sender, EventArgs e)
        {
            StopAutoHideTimer();
            CollapseToolbar();
        }

        private void StopAutoHideTimer()
        {
            if (m_autoHideTimer != null)
            {
                m_autoHideTimer.Stop();
                m_autoHideTimer = null;
            }
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ISettings.ToolbarDockingPosition))
            {
                m_utilities.DoOnGuiDispatcher(PositionToolbarWindow);
            }
            else if (e.PropertyName == nameof(ISettings.AutoHideToolbar) && !m_settings.AutoHideToolbar)
            {
                m_utilities.DoOnGuiDispatcher(ExpandToolbar);
            }
        }

        #endregion

        #region list windows

        public void ShowList(IViewItem parentViewItem, IItemProvider listItemProvider, IViewContext viewContext, int minVisibleItems)
        {
            ShowList(parentViewItem, listItemProvider, viewContext, m_kernel.Get<IViewContext>("headerViewContext"), minVisibleItems, true);
        }

        public void ShowList(IViewItem parentViewItem, IItemProvider listItemProvider, IViewContext viewContext, IViewContext headerViewContext, int minVisibleItems)
        {
            ShowList(parentViewItem, listItemProvider, viewContext, headerViewContext, minVisibleItems, true);
        }

        public void ShowList(IViewItem parentViewItem, IItemProvider listItemProvider, IViewContext viewContext, int minVisibleItems, bool shouldUseScaleFactor)
        {
            ShowList(parentViewItem, listItemProvider, viewContext, m_kernel.Get<IViewContext>("headerViewContext"), minVisibleItems, shouldUseScaleFactor);
        }

        /// <summary>
        /// Opens the list one layer below the view item's window, after closing the windows that
        /// were open at that layer and below.
        /// </summary>
        public void ShowList(IViewItem parentViewItem, IItemProvider listItemProvider, IViewContext viewContext, IViewContext headerViewContext, int minVisibleItems, bool shouldUseScaleFactor)
        {
            CloseDownToThis(parentViewItem);
            ListWindow window = CreateListWindow(listItemProvider, parentViewItem.GetLayer() + 1, viewContext, headerViewContext,
                GetVerticalPosition(parentViewItem), minVisibleItems, parentViewItem, false, shouldUseScaleFactor);
            OpenListWindow(window);
        }

        /// <summary>
        /// Shows the pre-built window that lists the provider's items at the view item's next
        /// layer (the tiles hand a new narrowed provider on every click), building it when there
        /// is none.
        /// </summary>
        public void ShowListHideableWindow(IViewItem parentViewItem, IItemProvider itemProvider, IViewContext viewContext, IViewContext headerViewContext, int minVisibleItems)
        {
            CloseDownToThis(parentViewItem);
            ListWindow window = m_hiddenWindows.Values.FirstOrDefault(w => w.GetLayer() == parentViewItem.GetLayer() + 1
                && w.GetItemProvider().GetItems().SequenceEqual(itemProvider.GetItems()));
            if (window == null)
            {
                window = CreateListWindow(itemProvider, parentViewItem.GetLayer() + 1, viewContext, headerViewContext,
                    GetVerticalPosition(parentViewItem), minVisibleItems, parentViewItem, true, true);
                m_hiddenWindows.Add(itemProvider, window);
            }
            window.SetParentViewItem(parentViewItem);
            OpenListWindow(window);
        }

        public void CloseDownToThis(IWindow window)
        {
            CloseWindowsBelowLayer(window.GetLayer());
        }

        public void CloseDownToThis(IViewItem iViewItem)
        {
            CloseWindowsBelowLayer(iViewItem.GetLayer());
        }

        /// <summary>
        /// Top: the parent view item's top, moved up so that minVisibleItems (with header and
        /// margin) fit on the screen; height: the room from there to the bottom of the screen.
        /// </summary>
        public void AlignMe(IWindow iWindow, int minVisibleItems, out double newTop, out double newHeight)
        {
            double screenHeight = PrimaryScreenHeight;
            double scaleFactor = iWindow.GetScalingFactor();
            TopHeight parent = iWindow.TopAndHeightOfParentViewItem;
            newTop = parent == null ? iWindow.GetTop() : parent.TopOfWindow + parent.BorderAndTopToWindow;
            double minHeight = iWindow.GetHeaderHeight(scaleFactor)
                + iWindow.GetHeightForNumberOfItems(minVisibleItems, scaleFactor)
                + iWindow.GetMarginAroundContent();
            if (newTop + minHeight > screenHeight)
            {
                newTop = Math.Max(0, screenHeight - minHeight);
            }
            newHeight = screenHeight - newTop;
        }

        /// <summary>
        /// Lines the list windows up beside the toolbar, away from its docking edge, in layer order.
        /// </summary>
        public void AlignWindows()
        {
            if (m_toolbarWindow == null)
            {
                return;
            }
            bool isDockedRight = m_settings.ToolbarDockingPosition == ToolBarPosition.Right;
            double edge = isDockedRight ? m_toolbarWindow.Left : m_toolbarWindow.Left + m_toolbarWindow.ActualWidth;
            foreach (ListWindow window in m_openWindows)
            {
                if (isDockedRight)
                {
                    edge -= window.GetWidth();
                    window.UpdatePosition(edge);
                }
                else
                {
                    window.UpdatePosition(edge);
                    edge += window.GetWidth();
                }
            }
        }

        public void AlignChildWindow(IWindow parentWindow)
        {
            AlignWindows();
        }

        /// <summary>
        /// Where the view item stands in the window of its layer; null when no such window shows it.
        /// </summary>
        public TopHeight GetVerticalPosition(IViewItem viewItem)
        {
            int layer = viewItem.GetLayer();
            if (layer == 0)
            {
                return m_toolbarWindow == null ? null : m_toolbarWindow.GetVerticalPos(viewItem, m_settings.ScaleFactor);
            }
            ListWindow window = m_openWindows.FirstOrDefault(w => w.GetLayer() == layer);
            return window == null ? null : window.GetVerticalPos(viewItem, window.GetScalingFactor());
        }

        /// <summary>
        /// Visible when a shown window holds a view item of the item; null otherwise.
        /// </summary>
        public Visibility? GetVisibleState(IItem viewItem)
        {
            if (m_toolbarWindow != null && m_toolbarWindow.IsVisible && m_toolbarWindow.Items.Any(v => v.GetItem() == viewItem))
            {
                return Visibility.Visible;
            }
            if (m_openWindows.Any(w => w.IsVisible && w.Items.Any(v => v.GetItem() == viewItem)))
            {
                return Visibility.Visible;
            }
            return null;
        }

        #endregion

        #region hidden windows

        /// <summary>
        /// Ends the hidden windows for real; they are built again only after
        /// AllowReInitHiddenInstanceHolderWindows.
        /// </summary>
        public void CloseHiddenInstanceHolderWindows()
        {
            m_isReInitOfHiddenWindowsAllowed = false;
            foreach (ListWindow window in m_hiddenWindows.Values.ToList())
            {
                m_openWindows.Remove(window);
                window.DisableHideInsteadOfClose4RealClosing();
                window.CloseWindow();
            }
            m_hiddenWindows.Clear();
        }

        public void AllowReInitHiddenInstanceHolderWindows()
        {
            m_isReInitOfHiddenWindowsAllowed = true;
        }

        /// <summary>
        /// Builds the provider's hidden window anew (a list of the toolbar's tiles), shown once and
        /// hidden, so that its content is ready when a tile asks for it.
        /// </summary>
        public void InitializeHiddenWindows(IItemProvider itemProvider, IViewContext viewContext, IViewContext headerViewContext, int minVisibleItems)
        {
            if (!m_isReInitOfHiddenWindowsAllowed || itemProvider == null)
            {
                return;
            }
            ListWindow oldWindow;
            if (m_hiddenWindows.TryGetValue(itemProvider, out oldWindow))
            {
                m_hiddenWindows.Remove(itemProvider);
                m_openWindows.Remove(oldWindow);
                oldWindow.DisableHideInsteadOfClose4RealClosing();
                oldWindow.CloseWindow();
            }
            ListWindow window = CreateListWindow(itemProvider, 1, viewContext, headerViewContext, null, minVisibleItems, null, true, true);
            m_hiddenWindows.Add(itemProvider, window);
            window.ShowHidden();
        }

        #endregion

        #region helpers

        private ListWindow CreateListWindow(IItemProvider itemProvider, int layer, IViewContext viewContext, IViewContext headerViewContext,
            TopHeight topAndHeightOfParentViewItem, int minVisibleItems, IViewItem parentViewItem, bool shouldHideInsteadOfClose, bool shouldUseScaleFactor)
        {
            if (m_advertisementItem == null)
            {
                m_advertisementItem = m_kernel.Get<global::Item.AdvertisementItem>();
            }
            return new ListWindow(itemProvider, layer, this, this, viewContext, headerViewContext, m_traceFactory, m_settings,
                topAndHeightOfParentViewItem, minVisibleItems, parentViewItem, m_advertisementItem.GetAdvertisementHeader(layer),
                m_kernel.Get<ILicenseInformation>(), m_kernel.Get<ICommandFactory>(), m_utilities, m_kernel.TryGet<IAdvertising>(),
                m_kernel.Get<IConnectionInformation>(), shouldHideInsteadOfClose, shouldUseScaleFactor);
        }

        private void OpenListWindow(ListWindow window)
        {
            if (!m_openWindows.Contains(window))
            {
                m_openWindows.Add(window);
                m_openWindows.Sort((first, second) => first.GetLayer().CompareTo(second.GetLayer()));
            }
            if (m_toolbarWindow != null && window.Owner == null)
            {
                window.Owner = m_toolbarWindow;
            }
            window.Show();
            AlignWindows();
        }

        private void CloseWindowsBelowLayer(int layer)
        {
            foreach (ListWindow window in m_openWindows.Where(w => w.GetLayer() > layer).ToList())
            {
                CloseListWindow(window);
            }
        }

        /// <summary>
        /// A pre-built window only hides (ListWindow.CloseWindow decides).
        /// </summary>
        private void CloseListWindow(ListWindow window)
        {
            m_openWindows.Remove(window);
            window.CloseWindow();
        }

        #endregion
    }
}
