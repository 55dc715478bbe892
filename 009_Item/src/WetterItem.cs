/*
 * A weather content item is shown here in a browser, with license checks and a periodic refresh.
 * The constructor stores its collaborators and creates a state-dependent action helper seeded with
 * a default license state. It also builds WetterItemData with its overlay hidden and registers the
 * valid and not-valid actions behind a license predicate. License queries read the helper's
 * current state and ask the license machine about its features. ShowSocialContent opens a hideable
 * list window, makes the browser visible and starts a ten-minute timer that fires browser refresh
 * events. Dispose disposes that timer once.
 */
namespace Item
{
    using System;
    using Interfaces;
    using Fendavel.CommonUtils;
    using System.Threading;
    using System.Windows.Threading;
    using System.IO;

    #region ContactItem

    public sealed  class WetterItem : BaseItem
    {
        #region private members

        private readonly ICommandFactory _cf;
        private readonly IViewContext _contentViewContext;
        /// <summary>
        /// The Dispatcher of the thread that runs the constructor.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private readonly IControlStateDependActions<FeatureStateNLicFeat> _viewStateDependantItemState;
        private readonly ILicenseInformation licenseStateMachine;
        private readonly Guid _id;
        private readonly IItemProvider _sIP;
        private readonly ICefSharpAdapter _cefsharpAdaptor;
        private readonly IViewContext _headerViewContext;
        /// <summary>
        /// Created only by StartBackgroundRefreshTimer, so it stays null until the content is first
        /// shown.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Makes Dispose run its body at most once; volatile makes a write from one thread visible
        /// to reads on others.
        /// </summary>
        private volatile bool disposed = false;

        private WetterItemData _data;

        #endregion private members

        #region Constructor

        public WetterItem(
            IPinning manager,
            IInteraction interaction,
            IViewContext contentViewContext,
            IViewContext headerViewContext,
            ICommandFactory commandFactory,
            IUtilities utilities,
            ITraceFactory tFactory,
            ISettings settings,
            IConnectionInformationStateMachine connInformationStateMachine,
            IControlStateDependendActionsFactory stateDependendFactory,
            ILicenseInformation licenseStateMachine,
            IItemProvider socialItemProvider,
            ISocialBrowserAdaptor WetterAdaptor,
            ICefSharpAdapter cefsharpAdaptor,
            Guid id)
            : base(manager, interaction,  utilities, tFactory, settings, ItemType.Wetter)
        {

            _cf = commandFactory;
            _contentViewContext = contentViewContext;
            _headerViewContext = headerViewContext;
            _tracer = tFactory.GetDebugTracer("WetterItem ctor");
            dispatcher = Dispatcher.CurrentDispatcher;
            // Starting state: item not detected, trial license, and four license features combined
            // as flags.
            this._viewStateDependantItemState =
                stateDependendFactory.Create<FeatureStateNLicFeat>(
                    new FeatureStateNLicFeat
                    {
                        ItemDetected = false,
                        LicenseState = LicState.ActTrial,
                        LicenseFeatures = LicenseFeatures.WebBrowser |
                          LicenseFeatures.Contact |
                          LicenseFeatures.Desktop |
                          LicenseFeatures.MoreBasics
                    });

            this.licenseStateMachine = licenseStateMachine;

            _sIP = socialItemProvider;
            _cefsharpAdaptor = cefsharpAdaptor;
            _id = id;


            this.Data = new WetterItemData(WetterAdaptor, cefsharpAdaptor);
            this.Data.SetHiddenOverlayHidden();

            IConnectionInformation connInformation = connInformationStateMachine.GetConnectionInformation();

            // The predicate decides which of the two actions runs, based on the helper's current
            // state.
            _viewStateDependantItemState.DoWhenValidOrNot("WetterItem ctor", DoWhenValid, DoWhenNotValid,
                                                          s =>
                                                          HasLicenseStateSocialFeature(s));
        }

        public WetterItemData Data
        {
            get { return _data; }
            set { _data = value; }
        }
        #endregion ContactItem

        #region  IItem Members

        public override bool IsItemLicenseFeatureForbidden()
        {
            FeatureStateNLicFeat state = _viewStateDependantItemState.GetState();
            // Forbidden means the license machine lacks the feature set combined in the current
            // state.
            bool forbidden = !licenseStateMachine.HasFeature(state.LicenseFeatures);
            return forbidden;
        }
        public override bool IsItemLicenseFeatureBlocked(out int escalationSeconds)
        {
            escalationSeconds = 0;
            // Without a state helper the item counts as not blocked, with zero escalation seconds.
            if (null == _viewStateDependantItemState)
                return false;
            FeatureStateNLicFeat state = _viewStateDependantItemState.GetState();
            int escTimeout = licenseStateMachine.EscalationSecondsFromFeature(state.LicenseFeatures);
            escalationSeconds =  escTimeout;
            // Any positive timeout means blocked. For example, 30 gives true with
            // escalationSeconds 30, while 0 gives false.
            bool blocked = escTimeout > 0;
            return blocked;

        }

        public override bool IsItemHiddenPreInitializing()
        {
            // Returns true unconditionally.
            return true;
        }
        #endregion  IItem Members

        #region METHODS
        private void DoWhenNotValid()
        {
            return;
        }

        private void DoWhenValid()
        {
        }

        internal void ShowSocialContent(IViewItem viewItem)
        {
            // The provider is narrowed to this item without a header, and both the content and
            // header contexts are passed along with the default minimum visible count.
            _interaction.ShowListHideableWindow(viewItem, _sIP.NarrowToWithoutHeader(this), _contentViewContext, _headerViewContext, _settings.DefaultMinVisibleItemsInList);
            this.Data.WetterAdaptor.Value.SetBrowserVisible();
            // The refresh timer starts only after the browser has been made visible.
            StartBackgroundRefreshTimer();
        }


        private void StartBackgroundRefreshTimer()
        {
            // The first callback comes ten minutes after the start, then repeats every ten
            // minutes.
            TimeSpan tenMinutes = new TimeSpan(0, 10, 0);
            timer=new Timer(refreshCallback,null,tenMinutes,tenMinutes);
        }
        private void RefreshTimerDispose()
        {
            if(null!= timer)
                timer.Dispose();
        }

        private void refreshCallback(object state)
        {
            // System.Threading.Timer invokes this on a thread-pool thread, not the dispatcher
            // thread.
            this.Data.WetterAdaptor.Value.FireRefreshBrowserEvent();
        }
        #endregion methodes

        #region IItem implementation




        /// <summary>
        /// Return the View for this item.
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public override IViewItem GetKachel(int layer)
        {
            // Each call creates a new tile view with the next unique value from the utilities.
            return new WetterKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        /// <summary>
        /// Return the Content for this item.
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public override IViewItem GetContent(int layer)
        {
            return new WetterContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        /// <summary>
        /// Return the List for this item.
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public override IViewItem GetList(int layer)
        {
            return new WetterList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        /// <summary>
        /// Returns the unique ID of this item.
        /// </summary>
        /// <returns></returns>
        public override Guid GetID()
        {
            return _id;
        }

        public override IItem  FillFrom(IItem item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method gets the textual description of the given IItem.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "[Weather Forecast]orwardContact";
        }

        public override bool ShowAdvertisingOnNoLicFeature()
        {
            // Never shows advertising for this item.
            return false;
        }

        #endregion

        internal void CefInitialize()
        {
            try
            {
                // Only a missing file is traced and swallowed; any other exception type propagates
                // to the caller.
                _cefsharpAdaptor.CefInitialize();
            }
            catch (FileNotFoundException e)
            {
                _tracer.TraceException(e);
            }
        }
        #region IDisposable Member
        public override void Dispose()
        {

            // A repeated call returns at once, so the timer is disposed only once.
            if (disposed)
                return;
            RefreshTimerDispose();
            GC.SuppressFinalize(this);
            disposed = true;
        }
        #endregion
        /// <summary>
        /// True only when the license state counts as the default activated state and the license
        /// machine has the requested features; every other state yields false.
        /// </summary>
        private bool HasLicenseStateSocialFeature(FeatureStateNLicFeat Data)
        {

            //is default activated state
            if (licenseStateMachine.IsDefaultActivatedState(Data.LicenseState))
                return licenseStateMachine.HasFeature(Data.LicenseFeatures);

            // all other states cant be true
            return false;

        }
    }

    #endregion ContactItem
}
