using Interfaces;
using Fendavel.CommonUtils;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using ViewHelper;
//Search for '#ListWindowBorderMargin':       This yields to three locations. One for each of the object to be placed on a list window.
namespace View
{
    /// <summary>
    /// Interaction logic for ListWindow.xaml
    /// </summary>
    public sealed partial class ListWindow : BaseWindow, ICommand
    {
        #region members
        //information in the header, e.g. advertising
        public ObservableCollection<IViewItem> Items { get; private set; }
        public ObservableCollection<IViewItem> Header { get; private set; }
        public MViewType<bool> IsScrollerLeft { get; set; }          //defines whether the scroller is a the left side (ToolbarDockingPosition == 0) or the right side
        public MViewType<double> HeaderWidth { get; set; }           //width of the header
        private bool _hasHeader;
        //license hint
        public MViewType<Visibility> LicenseHintVisibility { get; set; }
        public MViewType<string> LicenseHintText { get; set; }
        public MViewType<string> LicenseLinkText { get; set; }
        public MViewType<KeyTime> BorderLicenseHint_OpacityKeyTime { get; set; }
        public MViewType<KeyTime> BorderLicenseHint_VisibilityKeyTime { get; set; }
        //  begin #ListWindowBorderMargin ---------------------------------------------------------------------------------------------------
        public MViewType<Thickness> BorderMargin { get; set; }
        //  end #ListWindowBorderMargin ---------------------------------------------------------------------------------------------------
        //
        private FrameworkElement _advertElement;                    //the element on which the advertising was placed
        //resizing
        private ISettings _settings;                                //
        private double _minWidth = 254.0;                           //min width of the list window, if scaling is turned off
        private Dispatcher _thisDispatcher;
        private int _minVisibleItems;                               //how many items must be visible on th list window, if the window is displayed/enlarged by mouse over.          
        private IViewItem _parentViewItem;                          //the toolbar item over which the mouse must hover for displaying the list window. Parameter 'parentItem' in constructor.
        private bool _shouldHideInsteadOfClose;                     //windows do not like to be closed by performance reasons, it is better just to hide them
        private bool _shouldUseScaleFactor;                         //the desktop is high resolution, the window needs to be scalled
        private ILicenseInformation _licenseInformation;            //GALDALOR License Information
        private ICommandFactory _commandFactory;                    //factory class to create commands
        private IUtilities _utils;                                  //Used to analize the virtual file system
        private IViewItem _advertView;                              //The advert view item. Can be null
        private IAdvertising _adManager;                            //manages adverstising
        Storyboard _licenseHintStoryBoard;                          //license hint (animation)
        ScrollViewer _scrollViewer;
        PropertyDescriptor _scrollerDescriptor;
        #endregion members
        #region construction/deconstruction
        //------------------------------------------------------------------------------------------------------------------construction/deconstruction--------------------------
        /// <summary>Constructor</summary>
        public ListWindow(IItemProvider itemProvider, int layer, IInteraction interaction,
            IToolbarInteraction toolbarInteraction, IViewContext viewContext,
            IViewContext headerContext, ITraceFactory tFactory,
            ISettings settings, TopHeight topAndHeightOfParentViewItem, int minVisibleItems, IViewItem parentViewItem, IAdvertViewItem advert,
            ILicenseInformation license,
            ICommandFactory commandFactory, IUtilities utils, IAdvertising advertising,
            IConnectionInformation connInfo,
            bool shouldHideInsteadOfClose,
            bool shouldUseScaleFactor
            )
            : base(itemProvider, interaction, toolbarInteraction, viewContext, layer, topAndHeightOfParentViewItem, tFactory)
        {
            _licenseInformation = license;
            _adManager = advertising;
            _thisDispatcher = Dispatcher.CurrentDispatcher;
            _parentViewItem = parentViewItem;
            _minVisibleItems = minVisibleItems;
            _settings = settings;
            this._layer = layer;
            _shouldHideInsteadOfClose = shouldHideInsteadOfClose;
            _shouldUseScaleFactor = shouldUseScaleFactor;
            _commandFactory = commandFactory;

            _advertView = advert;
            Header = new ObservableCollection<IViewItem>();
            HeaderWidth = new MViewType<double>(double.NaN);
            Items = new ObservableCollection<IViewItem>();

            IsScrollerLeft = new MViewType<bool>(true);
            LicenseHintVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            LicenseHintText = new MViewType<string>("License Hint");
            LicenseLinkText = new MViewType<string>("Buy Features" );

            BorderLicenseHint_OpacityKeyTime = new MViewType<KeyTime>(KeyTime.FromTimeSpan(new TimeSpan( 0,0,5)));
            BorderLicenseHint_VisibilityKeyTime = new MViewType<KeyTime>(KeyTime.FromTimeSpan(new TimeSpan(0, 0, 5)));
  // begin #ListWindowBorderMargin ---------------------------------------------------------------------------------------------------
            BorderMargin = new MViewType<Thickness>(new Thickness(0));
//  end #ListWindowBorderMargin ---------------------------------------------------------------------------------------------------

            _utils = utils;
            // The handler refills Items whenever the provider reports a change. CloseWindow and
            // OnClosed both detach it, and removing a handler that is not attached has no effect.
            _itemProvider.ItemCollectionChanged += this._itemProvider_ItemCollectionChanged;

            //react to changes in scale factor and toolbar docking position
            _settings.PropertyChanged += this._settings_PropertyChanged;
            // This sets the initial scroller side. Only ToolBarPosition.Left puts the scroller
            // on the left; every other docking position puts it on the right.
            this.IsScrollerLeft_Init(_settings);


            //fill with tool bar items
            FillListBoxFromItemProvider();

            //check the license state
            if (_licenseInformation.AreWeInALicenseValidState() == false)
            {
                // Advertising goes into the header only when all three hold: the licence is not
                // valid, the WAN state is not disconnected, and the header item or some list item
                // asks for advertising.
                if (connInfo.GetWANState() != WANState.DOWN)
                {
                    if (this.ShouldShowAdvertising() == true)
                    {
                        Header.Add(advert);
                        // _hasHeader marks only that the advert was added. A plain header item
                        // added below does not set it, so the advert placement in
                        // loadedDispatcchedMethod runs only for the advert.
                        _hasHeader = true;
                    }
                }
            }

            //add items from header
            IViewItem tempItem = headerContext.GetItem(itemProvider.GetHeaderItem(), layer);
            if (tempItem != null)
            {
                Header.Add(tempItem);
            }

            //position the advert item (if is present)
            if (Header.Count == 1 && advert != null) 
            {
                  advert.DisableBorderMargin();
            }

            //design
            //  begin #ListWindowBorderMargin ---------------------------------------------------------------------------------------------------
            InitializeComponent();
              //  end #ListWindowBorderMargin ---------------------------------------------------------------------------------------------------
            this.Loaded += this.this_Loaded;
            this.SizeChanged += this.this_SizeChanged;
            this.listBox.PreviewMouseLeftButtonDown += this.listBox_PreviewMouseLeftButtonDown;
            this.listBox.PreviewMouseMove += this.listBox_PreviewMouseMove;

            //scale
            if (_shouldUseScaleFactor)
            {
                // Both axes use the same factor, so the window scales uniformly. The transform is
                // a LayoutTransform, so scaled sizes also take part in layout.
                this.scaleTransform.ScaleX = _settings.ScaleFactor;
                this.scaleTransform.ScaleY = _settings.ScaleFactor;
            }

            this.Background_Init(_settings.DebugBackgroundAlpha);
            this.DropShadowEffect_Init();

            ///make unvisible; that avoids animation steps before Window.Loaded
            this.grid.Visibility = System.Windows.Visibility.Hidden;

            //databinding
            this.DataContext = this;

            //style
            this.Style = viewContext.GetWindowStyle();

            // The header and the list share one template selector taken from the view context.
            this.listBox.ItemTemplateSelector = viewContext.GetTemplateSelector();
            headerCtrl.ItemTemplateSelector = viewContext.GetTemplateSelector();


            if (itemProvider.ListIsOrdered)
            {
                //sort
                this.listBox.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }



            //dynamic resizing of the default parent view item on the tool bar when the scroller is visisble/hidden
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ListWindow_IsVisibleChanged);
        }

        //-------------------------------------------------------------------------------------------------------------------IsVisibleChanged
        void ListWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _tracer.Writeline("IsVisible Changed -> {0}", e.NewValue); 
            // On every show the hint is rebuilt. On every hide it is stopped and reset, so each
            // show starts its own timed hint.
            if ((bool)e.NewValue == true)
            {
                // A hidden and reused window may belong to a parent item that has moved, so top
                // and height are taken again before it appears.
                if (_shouldHideInsteadOfClose == true)
                {
                    //use always the most up to date values
                    this.AlignTopAndHeight();
                }
                    
                this.License_Update_licenseHint();
            }
            else
            {
                License_RemoveAndClear_licenseHint();
            } 
        }

        private void _settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ToolbarDockingPosition")
            {
                this.IsScrollerLeft_Init(_settings);
                return;
            }
            if (e.PropertyName == "DebugBackgroundAlpha")
            {
                this.Background_Init(_settings.DebugBackgroundAlpha);
                return;
            }
            if (e.PropertyName == "ScaleFactor")
            {
                if (this._shouldUseScaleFactor)
                {
                    this.scaleTransform.ScaleX = _settings.ScaleFactor;
                    this.scaleTransform.ScaleY = _settings.ScaleFactor;
                }
                return;
            }
            // Any of the three shadow settings triggers a reread of all three values.
            if (e.PropertyName == "DropShadowEffectColor" ||
                e.PropertyName == "DropShadowEffectColorRadius" ||
            e.PropertyName == "DropShadowEffectColorOpacity")
            {
                DropShadowEffect_Init();
                return;
            }

        }
        private void DropShadowEffect_Init()
        {
            dropshadowEffect.Color = _settings.DropShadowEffectColor;
            dropshadowEffect.Opacity = _settings.DropShadowEffectColorOpacity;
            dropshadowEffect.BlurRadius = _settings.DropShadowEffectColorRadius;
        }

        /// <summary>
        /// The alpha comes from the settings, so the fixed colour is only seen when
        /// DebugBackgroundAlpha is above zero. An alpha of zero makes the background fully
        /// transparent.
        /// </summary>
        private void Background_Init(byte DebugBackgroundAlpha)
        {
            SolidColorBrush background = new SolidColorBrush(
            new Color()
            {
                //gold
                R = 201,
                G = 125,
                B = 19,
                A = DebugBackgroundAlpha
            });
            grid_backGround.Background = background;
        }

        private void IsScrollerLeft_Init(ISettings settings)
        {
            if (settings.ToolbarDockingPosition == ToolBarPosition.Left)
            { 
                IsScrollerLeft.Value = true;
            }
            else
            {
                IsScrollerLeft.Value = false;
            }
        }

        #endregion construction/deconstruction

        //-------------------------------------------------------------------------------------------------------------------this_Loaded
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            this.ListBoxScrollViewerVisi_Init();


            //to get all properties of he  style of the ItemsControl set. For example for the binding of width.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(loadedDispatcchedMethod), DispatcherPriority.Loaded);
        }

        void loadedDispatcchedMethod()
        {
            // Without a parent view item, no alignment or advert placement happens and the grid
            // stays hidden.
            if (_parentViewItem != null)
            {
                //resize the window
                this.AlignTopAndHeight();
                this.UpdateLayoutOfListWindow();

                if (_hasHeader)
                {
                    //size defined by the advert is needed for viewbox/scale factor calculations. Size is not known after initialisation of advert
                    this.AddAdvertising("PART_Header",
                                    this.headerCtrl.ItemContainerGenerator.ContainerFromItem(_advertView),
                                        _toolbarInteraction);
                    if (_advertElement != null)
                    {
                        // The measured height of the advert becomes the top margin of the list,
                        // which pushes the list below the advert. For example, an advert 90 high
                        // gives Thickness(0, 90, 0, 0).
                        double borderMargin = _advertElement.ActualHeight;
                        this.BorderMargin.Value = new Thickness(0, borderMargin, 0, 0);
                    }
                }
                grid.Visibility = System.Windows.Visibility.Visible;
            }
        }

        //-------------------------------------------------place the advert------------------------------------------------------------
        private void AddAdvertising(string advertName, 
            //for WPF effects like blur and magnification button
            object targetContainer, 
            //for the call back by the adverstiment 
            IToolbarInteraction toolbarInteraction)
        {
            // The container is null when the generator has not created one for the advert, for
            // example before the header is realised. In that case nothing is placed.
            if (targetContainer == null)
                return;

            FrameworkElement targetElement = targetContainer as FrameworkElement;
            // The loop walks down through FindChild until it reaches an element named advertName
            // or runs out. If it runs out, no advertising is placed and _advertElement stays null.
            while (targetElement != null && targetElement.Name != advertName)
            {
                targetElement = this.FindChild<FrameworkElement>(targetElement);
            }

            if (targetElement != null)
            {
                _adManager.PlaceAdvertisingOn(targetElement, this.WEBBrowserUrlChanged, toolbarInteraction);
                _advertElement = targetElement;
            }
        }

        //---Page navigation in callback from interactions ---------------------------------------------------------------------------------------
        //The navigation is nessecary to enable the cefSharp limit of 60 fps.
        private void WEBBrowserUrlChanged(Uri newUri)
        {
            // Navigation from the advert page is handed to the default browser as a command
            // instead of staying inside the embedded page.
            _interaction.Execute(_commandFactory.OpenDefaultBrowser( newUri.ToString()));
        }

        //-------------------------------------------------scan items for blocked license features--------------------------------------------
        /// <summary>Scans the items for blocked license features</summary>
        /// <param name="itemProvider">driveviewer itemProvider; ProviderBase</param>
        private bool IsAnyItemLicenseFeatureBlocked(IItemProvider itemProvider, ref int escalationSeconds)
        {
            //(0) use the most escalated item
            bool isAnyItemLicenseFeatureBlocked = true;
            foreach (IViewItem viewItem in this.Header)
            {
                int escSeconds = 0;
                IItem item = viewItem.GetItem();
                bool isItemLicenseFeatureBlocked = item.IsItemLicenseFeatureBlocked(out escSeconds);
                // One unblocked entry ends the scan and returns false. Any escalation values
                // collected before that entry are left in escalationSeconds.
                if (isItemLicenseFeatureBlocked == false)
                {
                    isAnyItemLicenseFeatureBlocked = false;
                    break;
                }
                else
                { 
                    escalationSeconds = Math.Max(escSeconds, escalationSeconds);
                }
            }

            // The item list is searched only when every header entry was blocked.
            if (isAnyItemLicenseFeatureBlocked == true)
            {
                //(1) search the whole item list
                //(2) use the most escalated item
                foreach (IItem item in itemProvider.GetItems())
                { 
                    int escSeconds = 0;
                    bool isItemLicenseFeatureBlocked = item.IsItemLicenseFeatureBlocked(out escSeconds);
                    if (isItemLicenseFeatureBlocked == false)
                    {
                        isAnyItemLicenseFeatureBlocked = false;
                        break;
                    }
                    else
                    { 
                        escalationSeconds = Math.Max(escSeconds, escalationSeconds);
                    }
                }
            }
            return isAnyItemLicenseFeatureBlocked;
        }

        public bool IsItemLicenseFeatureForbidden() 
        {
            // This returns true only when every item is forbidden. With no items it also returns
            // true.
            bool isItemLicenseFeatureForbidden = true;
            foreach (IItem item in _itemProvider.GetItems())
            {
                bool forbidden = item.IsItemLicenseFeatureForbidden();
                if (forbidden == false)
                {
                    isItemLicenseFeatureForbidden = false;
                    break;
                }
            }
            return isItemLicenseFeatureForbidden;
        }

        /// <summary>Checks whether the header item or any list item wants advertising when a license feature is missing</summary>
        private bool ShouldShowAdvertising()
        {
            bool showAdvertising = false;
            IItem headerItem = _itemProvider.GetHeaderItem();
            if (headerItem != null && headerItem.ShowAdvertisingOnNoLicFeature())
            {
                showAdvertising = true;
            }

            if (!showAdvertising)
            {
                foreach (IViewItem viewItem in this.Items)
                {
                    IItem item = viewItem.GetItem();
                    if (item != null && item.ShowAdvertisingOnNoLicFeature())
                    {
                        showAdvertising = true;
                        break;
                    }
                }
            }
            return showAdvertising;
        }

        /// <summary>Scans the items for an override of the block message</summary>
        /// <param name="itemProvider">driveviewer itemProvider; ProviderBase</param>
        private bool HasAnyItemOverride4InvalidLicenseState(IItemProvider itemProvider, 
            //must be visible, otherwise there is not a escalation item
            ref bool isVisible, ref int escalationSeconds)
        {
            // The first entry with an override wins, header before list. Its seconds and
            // visibility replace the caller's values instead of being combined, unlike the maximum
            // taken in IsAnyItemLicenseFeatureBlocked.
            bool hasOverride = false;
            foreach (IViewItem viewItem in this.Header)
            {
                int escSeconds = 0;
                bool isVis = false;
                IItem item = viewItem.GetItem();
                if (item.HasItemOverride4InvalidLicenseState(out isVis, out escSeconds))
                {
                    escalationSeconds = escSeconds;
                    isVisible = isVis;
                    hasOverride = true;
                    break;
                }
            }

            if (!hasOverride)
            {
                foreach (IItem item in itemProvider.GetItems())
                {
                    int escSeconds = 0;
                    bool isVis = false;
                    if (item.HasItemOverride4InvalidLicenseState(out isVis, out escSeconds))
                    {
                        escalationSeconds = escSeconds;
                        isVisible = isVis;
                        hasOverride = true;
                        break;
                    }
                }
            }
            return hasOverride;
        }

        //-------------------------------------------------update license hint--------------------------------------------------------
        private void License_Update_licenseHint()
        {
            if (_licenseInformation.AreWeInALicenseValidState() == true)
            {
                // Starting at 5 makes 5 seconds the lower bound, because the scan only raises the
                // value through Math.Max.
                int escSeconds = 5;
                //analyse item for restriction
                if (this.IsAnyItemLicenseFeatureBlocked(_itemProvider, ref escSeconds))
                {
                    // The same seconds value is shown in the text and used as the key time for
                    // both the fade and the collapse, so the hint disappears when the stated time
                    // runs out.
                    LicenseHintText.Value = String.Format(Strings.GALDALORControlLibSetupControl001, escSeconds);
                    this.BorderLicenseHint_OpacityKeyTime.Value = KeyTime.FromTimeSpan(new TimeSpan(0, 0, escSeconds));
                    this.BorderLicenseHint_VisibilityKeyTime.Value = KeyTime.FromTimeSpan(new TimeSpan(0, 0, escSeconds));
                }
                else
                {
                    // With a valid licence and at least one unblocked item, no hint is shown.
                    return;
                }
            }
            else
            {
                //Wrong license
                //analyse item for block cause (wrong license)
                bool isVisible = true;
                int escSeconds = 0;  
                // An override that reports itself visible suppresses the hint entirely. An
                // override that is not visible still shows the hint, using the override's seconds,
                // which stay 0 if the item does not set them.
                if (HasAnyItemOverride4InvalidLicenseState(_itemProvider, ref isVisible, ref escSeconds))
                {
                    if (isVisible == true)
                    {
                        return;
                    }
                }
                else
                {
                    // Without any override, the licence decides the display time.
                    escSeconds = _licenseInformation.EscalationSecondsForInvalidLicense(); 
                }

                LicenseHintText.Value = String.Format(Strings.GALDALORControlLibSetupControl002, escSeconds);
                this.BorderLicenseHint_OpacityKeyTime.Value = KeyTime.FromTimeSpan(new TimeSpan(0, 0, escSeconds));
                this.BorderLicenseHint_VisibilityKeyTime.Value = KeyTime.FromTimeSpan(new TimeSpan(0, 0, escSeconds));
            }

            //open the site
            if (this._licenseInformation.HasFeature(LicenseFeatures.galdalor_communicationManager) ||
                this._licenseInformation.HasFeature(LicenseFeatures.galdalor_stream2Ram))
            { 
                // LicenseLinkText changes only with one of these two features. Otherwise it keeps
                // its last value, which starts as "Buy Features".
                this.LicenseLinkText.Value = Strings.GALDALORControlLibSetupControl004;
            }

            //start violin  - try to find storyboard till it is defined
            if (this._licenseHintStoryBoard == null)
            {
                // The key times are written into the storyboard's frames only when it is fetched.
                // License_RemoveAndClear_licenseHint sets the field to null on hide, so the next
                // show fetches it again and picks up the new times.
                this._licenseHintStoryBoard = this.FindResource("LicenseHintStoryboard") as Storyboard;
                foreach (Timeline child in this._licenseHintStoryBoard.Children)
                {
                    if (child is DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames)
                    {
                        foreach (DoubleKeyFrame doubleKeyFrame in doubleAnimationUsingKeyFrames.KeyFrames)
                        {
                            doubleKeyFrame.KeyTime = this.BorderLicenseHint_OpacityKeyTime.Value;
                        }
                    }
                    if (child is ObjectAnimationUsingKeyFrames objectAnimationUsingKeyFrames)
                    {
                        foreach (ObjectKeyFrame objectKeyFrame in objectAnimationUsingKeyFrames.KeyFrames)
                        {
                            objectKeyFrame.KeyTime = this.BorderLicenseHint_VisibilityKeyTime.Value;
                        }
                    }
                }
            }

            //once is visible and stays visible till the window is cleared
            this.LicenseHintVisibility.Value = Visibility.Visible;
            if (this._licenseHintStoryBoard == null)
            { 
                this.LicenseHintVisibility.Value = Visibility.Collapsed;
                return; 
            }
            this._licenseHintStoryBoard.Begin();
        }

        private void License_RemoveAndClear_licenseHint()
        {
            if (_licenseHintStoryBoard != null)
            {
                // The storyboard is stopped before the field is cleared, so a hint that is still
                // running does not collapse the border later on.
                _licenseHintStoryBoard.Stop();
            }
            _licenseHintStoryBoard = null;
            this.LicenseHintVisibility.Value = Visibility.Collapsed;
            this.LicenseHintText.Value = "License Blocked";
            // These restore the 5 second defaults that the constructor and the XAML also use.
            this.BorderLicenseHint_OpacityKeyTime.Value = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 5));
            this.BorderLicenseHint_VisibilityKeyTime.Value = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 5));
        }
        //-------------------------------------------------sizing of List Window in X direction--------------------------------------

        /// <summary>The width TargetColumnWidth is only applied to the list box.</summary>
        private void ListBoxScrollViewerVisi_Init()
        {
            // This relies on the ItemsControl template in the XAML, where the first visual child
            // is a Border (a Decorator) wrapping the ScrollViewer. If the template changes, this
            // cast and the Child access break.
            Decorator decorator = VisualTreeHelper.GetChild(listBox, 0) as Decorator;
            _scrollViewer = decorator.Child as ScrollViewer;

            this._scrollerDescriptor = DependencyPropertyDescriptor.FromProperty(
                System.Windows.Controls.ScrollViewer.ComputedVerticalScrollBarVisibilityProperty,
                typeof(System.Windows.Controls.ScrollViewer)
                );
            if (this._scrollerDescriptor == null)
            {
                return;
            }
            // The window listens for the computed vertical scrollbar visibility, because showing
            // or hiding the scrollbar changes the width the list needs.
            // ListBoxScrollViewerVisi_Dispose removes this listener again in OnClosed.
            this._scrollerDescriptor.AddValueChanged(this._scrollViewer, ListBoxScrollViewerVisi_Changed);
        }

        /// <summary>Disposes the scroller descriptor</summary>
        private void ListBoxScrollViewerVisi_Dispose()
        {
            if (this._scrollerDescriptor == null)
            {
                return;
            }
            this._scrollerDescriptor.RemoveValueChanged(this._scrollViewer, ListBoxScrollViewerVisi_Changed);
            this._scrollViewer = null;
            this._scrollerDescriptor = null;
        }


        /// <summary>
        /// //measure the size of the list window
        /// </summary>
        private void ListBoxScrollViewerVisi_Changed(object sender, EventArgs e)
        {
            // Resizing is deferred so the layout pass that toggled the scrollbar can finish before
            // widths are read.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(ListBoxScrollViewerVisi_ChangedTest));
        }

        /// <summary>Updates the width of the list window after the scroller visibility changed</summary>
        private void ListBoxScrollViewerVisi_ChangedTest()
        {
            if (_parentViewItem == null)
                return;
            this.UpdateLayoutOfListWindow();
        }
        //-------------------------------------------------------------------------------------------------------------------UpdateLayoutOfListWindow
        private void UpdateLayoutOfListWindow()
        {
            // The header takes the list's desired width so that both rows line up. An empty list
            // measures 0 wide, and then the 254 minimum is used.
            Size headerSize = this.listBox.DesiredSize;
            if ( headerSize.Width == 0 ) 
                this.headerCtrl.Width = this._minWidth;
            else
                this.headerCtrl.Width = this.listBox.DesiredSize.Width;
        }

        //-------------------------------------------------------------------------------------------------------------------this_SizeChanged
        /// <summary>
        /// //resize the window, if text changes
        /// </summary>
        private void this_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A width change can affect neighbouring windows, so all windows are realigned. A
            // height change only moves this window.
            if (e.WidthChanged)
                _interaction.AlignWindows();
            if (e.HeightChanged)
                this.AlignTopAndHeight();
        }

        //-------------------------------------------------------------------------------------------------------------------AlignMe
        /// <summary>
        /// //Make the rectangle for the calculat of the height; One could use the actual size of the element, but these values will manifest the height of the last actual window for the next position of the lower window; And then this lower window occults the upper window
        /// </summary>
        public override void AlignTopAndHeight()
        {
            if (_parentViewItem == null)
                return;

            // The parent's vertical position is read again before AlignMe, because AlignMe
            // computes top and maximum height from it.
            TopAndHeightOfParentViewItem = _interaction.GetVerticalPosition(_parentViewItem);
            double top; 
            double maxHeight;
            try
            {
                _interaction.AlignMe(this, _minVisibleItems, out top, out maxHeight);
            }
            catch (Exception ex)
            {
                // On failure, Top and MaxHeight keep their previous values.
                _tracer.TraceException(ex);
                return;
            }
            // Values are assigned only when they differ. Each assignment can trigger layout and
            // SizeChanged, and SizeChanged calls back into this method.
            if (top != this.Top) 
                this.Top = top;

            if (this.MaxHeight != maxHeight)
                this.MaxHeight = maxHeight;
        }

        /// <summary>List of windows needs the size of the list window to allign itself
        /// </summary>
        /// <param name="viewItem">parent item (item over which the mouse hovers)</param>
        public override TopHeight GetVerticalPos(IViewItem viewItem, double scaleFactor)
        {
            // The list is tried first and the header second. A null result from both is reported
            // through the tracer but still returned.
            TopHeight topHeight = GetVerticalPos(viewItem, this.listBox, scaleFactor);
            if (topHeight == null)
                topHeight = GetVerticalPos(viewItem, this.headerCtrl, scaleFactor);
            if (topHeight == null)
                _tracer.AssertAndWriteLine("GetVerticalPos is never null");
            return topHeight;
        }

        //-------------------------------------------------------------------------- unscaled size (ContextMenus) -------------------------------------------
        /// <summary>Unscaled (ContextMenues) size of all children</summary>
        /// <param name="desiredHeight">Desired height based on the parent</param>
        /// <returns>Unscaled (ContextMenues) size of all children</returns>
        public override double GetOptimalSize(double desiredHeight, double scaleFactor)
        {
            FrameworkElement frameWorkElement = null;
            double height = 0;
            for (int index = 0; index < this.listBox.Items.Count; index++)
            {
                //get the actual height of all children
                frameWorkElement = this.listBox.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
                // A missing container, for example one not yet generated, stops the scan. The last
                // fitting height is returned, or desiredHeight if none fitted.
                if (frameWorkElement == null)
                    return GetHeight(desiredHeight, height); ;

                //the Posion is scale free
                //IMPORTANT: ActualHeight is not scale factor free!
                Point point = frameWorkElement.TransformToAncestor(this).
                    Transform(new Point(0, 0));
                // point.Y is the item's top inside the window, so testHeight is the item's bottom
                // edge. For example, with desiredHeight 100 and bottoms at 40, 80 and 120, the
                // result is 80. If the first bottom is already over 100, the result is 100.
                double testHeight = point.Y + frameWorkElement.ActualHeight * scaleFactor;
                if (testHeight > desiredHeight)
                    return GetHeight(desiredHeight, height);

                height = testHeight;
            }
            // An empty list returns 0. A list whose items all fit returns the bottom of the last
            // item.
            return height;  //or empty list
        }


        //-------------------------------------------------------------------------- scaled size (ContextMenus) -------------------------------------------
        /// <summary>Unscaled size of defined number of items size of all children</summary>
        /// <param name="noItems">Optimal number of items</param>
        /// <returns>Scaled size of defined number of items size of all children</returns>
        public override double GetHeightForNumberOfItems(int noItems, double scaleFactor)
        {
            FrameworkElement frameWorkElement = null;
            double height = 0;
            for (int index = 0; index < this.listBox.Items.Count; index++)
            { 
                // Only the first noItems containers are summed. For example, heights of 20 with
                // scaleFactor 1.5 and noItems 3 give 90.
                if (index >= noItems)
                    return height;

                //the Posion is scale free
                //IMPORTANT: ActualHeight is not scale factor free!
                frameWorkElement = this.listBox.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
                try
                {
                    height = height + frameWorkElement.ActualHeight * scaleFactor;
                }
                catch (Exception ex)
                { 
                    // A missing container throws here. The exception is traced and that item adds
                    // nothing to the height.
                    _tracer.TraceException(ex);
                }
            }
            return height;
        }

        /// <summary>Auxilliary</summary >
        private double GetHeight(double height, double testHeight)
        {
            // A height of 0 means no item fitted, so the caller's height is used instead.
            if (testHeight > 0)
                return testHeight;
            return height;
        }

        /// <summary>VertPos of the header</summary >
        public override double GetHeaderHeight(double scaleFactor)
        {
            return this.headerCtrl.ActualHeight * scaleFactor;
        }

        /// <summary>VertPos of the margin around content</summary >
        public override double GetMarginAroundContent()
        {
            return this.grid.Margin.Bottom;
        }

        /// <summary>VertPos of the list control</summary >
        public override double GetContentHeight(double scaleFactor)
        {
            return this.listBox.ActualHeight * scaleFactor;
        }

        /// <summary>
        /// scaling the child
        /// </summary>
        public override double GetScalingFactor()
        {
            return scaleTransform.ScaleX;
        }

        //second: ---------------------Drag - and - Drop: begin

        #region Drag and Drop
        //---------------------------------Drag - and - Drop: STA state expected
        private void listBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            this.HandleListBoxPreviewMouseMove(sender, e);
        }

        private void listBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the window root (null).
            // HandleListBoxPreviewMouseMove compares the mouse movement against this start point.
            startPoint = e.GetPosition(null);
        }
        #endregion Drag and Drop
        //second: ---------------------Drag - and - Drop: end

        #region CloseWindow
        //-------------------------------------------------------------------------------------------------------------------CloseWindow
        public void DisableHideInsteadOfClose4RealClosing()
        {
            _shouldHideInsteadOfClose = false;
        }
        //Windows does not close often by performance reasons. In that cases is is much better
        //for the performance to hide the windows instead. This method overwrites the empty 
        //method of the base class and delegates the the method to hide the window.
        public override void CloseWindow()
        {
            //hide
            if (_shouldHideInsteadOfClose == true)
            {
                // In hide mode the window keeps its items, handlers and advert. Clearing Owner
                // detaches it from the owning window while it is hidden.
                this.Hide();
                this.Owner = null;
                return;
            }

            // Clearing the parent turns AlignTopAndHeight and the deferred layout handlers into
            // no-ops while the window shuts down.
            _parentViewItem = null;
            //better performance
            this.listBox.PreviewMouseLeftButtonDown -= this.listBox_PreviewMouseLeftButtonDown;
            this.listBox.PreviewMouseMove -= this.listBox_PreviewMouseMove;



            //close
            this._itemProvider.ItemCollectionChanged -= this._itemProvider_ItemCollectionChanged;
            foreach (IViewItem viewItem in this.Items)
            { 
                viewItem.Dispose();
            }
            this.Items.Clear();
            foreach (IViewItem viewItem in this.Header)
            {
                viewItem.Dispose();
            }
            this.Header.Clear();

            //closing is to be accelerated
            try
            {
                // Close can throw InvalidOperationException, for example when it is called while
                // the window is already closing. The exception is traced and not rethrown.
                this.Close();
            }
            catch (InvalidOperationException ex)
            {
                _tracer.Writeline("Exception from this.Close():" + ex);
            }
        }


        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this._settings.PropertyChanged -= this._settings_PropertyChanged;

            this._itemProvider.ItemCollectionChanged -= this._itemProvider_ItemCollectionChanged;
            // CanDoCleanUp runs after this window's subscription to the provider has been removed.
            _itemProvider.CanDoCleanUp();
            this.ListBoxScrollViewerVisi_Dispose();
            this.Owner = null;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e == null)
                return;
            // Only vertical scrolling closes the windows below this one. Horizontal scrolling is
            // disabled in the template.
            if (e.VerticalChange == 0.0)
                return;
            //close all windows under this window
            this._interaction.CloseDownToThis(this);
        }
        #endregion
        #region ItemProvider events and handler
        //---------------------covering functions: events and handler
        private void _itemProvider_ItemCollectionChanged(object sender, EventArgs e)
        {
            this.FillListBoxFromItemProvider();
        }

        /// <summary>items of the m_ItemProvider</summary>
        public void FillListBoxFromItemProvider()
        {
            //fill with tool bar items
            try
            {
                bool isSameSourceItem = false;
                // The existing Items collection is merged with the provider's items rather than
                // replaced. Any exception is traced and Items is left as the merge left it.
                bool result = MergeViewItems(isSameSourceItem, this.Items, _itemProvider.GetItems());
            }
            catch (Exception ex)
            {
                _tracer.TraceException(ex);
            }
        }
        #endregion ItemProvider events and handler

        #region ICommand
        //---------------------ICommand: Members
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            string str = parameter as string;
            if (str != null)
            {
                // Only the matching menu string triggers a command. Any other parameter, or a
                // parameter that is not a string, does nothing.
                if (str == View.Strings.ContextMenuItems013)
                    _interaction.ExecuteAndClose(_commandFactory.OpenCocpitWebshopInfo());
            }
        }
        #endregion ICommand

        #region IWindow

        /// <summary>
        /// Shows the window when it is hidden. Otherwise nothing happens because Show is only way to get visible.
        /// Resume the advertising page, double click close and move mouse back into window.
        /// </summary>
        public void ShowHidden()
        {
            //Windows coses. It opens new and it closes. Every time the advertising restarts new.
            //After that the clode ribbon disables all js events
            //hide event is much better for performance because the new and destroy advertisings is skipped.
            Show();
            CloseWindow();
            // The grid is forced visible because the constructor hides it, and only
            // loadedDispatcchedMethod makes it visible otherwise.
            this.grid.Visibility = System.Windows.Visibility.Visible;
        }

        //-------------------------------------------------SetParentViewItem--------------------------------------
        public void SetParentViewItem(IViewItem viewItem)
        {
            this._parentViewItem = viewItem;
        }

        //-------------------------------------------------GetItemProvider-------------------------------
        public IItemProvider GetItemProvider()
        {
            return _itemProvider;
        }

        #endregion IWindow
    }
}
