/*
 * TwitterItem is a BaseItem of type Twitter whose TwitterKachel, TwitterContent and TwitterList
 * views share one TwitterItemData built in the constructor. License answers come from a
 * feature-state object holding the Twitter feature, checked against the license state machine: the
 * item is forbidden when the feature is missing and blocked when escalation seconds are above
 * zero. ShowAssistant opens a hideable list window over the provider's items without the header,
 * then makes the browser visible. CefSharp is initialized when a TwitterContent is built, not in
 * this constructor.
 */
#region DLL_IMPORT

using System;
using System.Windows.Threading;
using Interfaces;
using Utilities;


using ViewHelper;

using Item;
using Fendavel.CommonUtils;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="BaseItem"/> and represents the Twitter item.
    /// </summary>
    public sealed class TwitterItem : BaseItem
    {
        #region Members

        private ICommandFactory _commandFactory;
        private IViewContext _contentViewContext;
        private Dispatcher _uiDispatcher;
        private IControlStateDependActions<FeatureStateNLicFeat> _featureBasedState;
        private ILicenseInformation _licenseStateMachine;

        private Guid _id;

        private IItemProvider _itemProvider;
        private ICefSharpAdapter _cefSharpAdapter;

        private IViewContext _headerViewContext;

        #endregion

        #region Ctors

        public TwitterItem(IPinning manager, IInteraction interaction, IViewContext contentViewContext, IViewContext headerViewContext,
            ICommandFactory commandFactory, IUtilities utilities, ITraceFactory tFactory, ISettings settings, IConnectionInformationStateMachine connInformationStateMachine, IControlStateDependendActionsFactory stateDependendFactory, ILicenseInformation licenseStateMachine,IItemProvider socialItemProvider, ISocialBrowserAdaptor twitterAdaptor, ICefSharpAdapter cefsharpAdaptor, Guid id)
            : base(manager, interaction, utilities, tFactory, settings, ItemType.Twitter)
        {
            _commandFactory = commandFactory;
            _contentViewContext = contentViewContext;
            _headerViewContext = headerViewContext;
            _tracer = tFactory.GetDebugTracer("Twitter");
            // Dispatcher.CurrentDispatcher returns the dispatcher of the constructing thread,
            // creating one if that thread has none.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
            // The initial state is not detected and not licensed, with Twitter as the feature, and
            // both license methods below read LicenseFeatures from this state.
            _featureBasedState = stateDependendFactory.Create<FeatureStateNLicFeat>(new FeatureStateNLicFeat() { ItemDetected = false, LicenseState = LicState.NotLicensed, LicenseFeatures = LicenseFeatures.Twitter });
            _licenseStateMachine = licenseStateMachine;
            _itemProvider = socialItemProvider;
            _cefSharpAdapter = cefsharpAdaptor;

            _id = id;

            Data = new TwitterItemData(twitterAdaptor, cefsharpAdaptor);
            // The overlay starts hidden until the browser adaptor raises its first state change.
            Data.SetHiddenOverlayHidden();

            IConnectionInformation connInfo = connInformationStateMachine.GetConnectionInformation();
            // Registers MainConditionIsValid under the key ConnInfo as the check that decides
            // whether OnItemValid or OnItemNotValid runs.
            _featureBasedState.DoWhenValidOrNot("ConnInfo", OnItemValid, OnItemNotValid, MainConditionIsValid);
        }
        #endregion

        #region Properties
        private TwitterItemData _data;
        public TwitterItemData Data { get { return _data; } set { _data = value; } }
        #endregion

        #region Methods

        /// <summary>
        /// This method shows if a feature is permitted via license.
        /// </summary>
        /// <returns>r True, if feature is forbidden .</returns>
        public override bool IsItemLicenseFeatureForbidden()
        {
            FeatureStateNLicFeat state = _featureBasedState.GetState();
            // Only the feature flag is checked here; unlike MainConditionIsValid, the license
            // state is ignored.
            bool isForbidden = !_licenseStateMachine.HasFeature(state.LicenseFeatures);

            return isForbidden;
        }

        public override bool IsItemLicenseFeatureBlocked(out int escalationSeconds)
        {
            // Zero is set first so the out value is defined on the early return.
            escalationSeconds = 0;

            if (_featureBasedState == null)
                return false;

            FeatureStateNLicFeat state = _featureBasedState.GetState();
            int escalationSec = _licenseStateMachine.EscalationSecondsFromFeature(state.LicenseFeatures);
            escalationSeconds = escalationSec;

            // For example, 30 escalation seconds returns true with 30 as the out value, while 0 or
            // a negative value returns false.
            return escalationSec > 0;
        }

        public override bool IsItemHiddenPreInitializing()
        {
            // Returns true unconditionally, whatever the license or detection state.
            return true;

        }
        private void OnItemValid()
        {
        }

        private void OnItemNotValid()
        {
        }

        internal void ShowAssistant(IViewItem listItem)
        {
             // NarrowToWithoutHeader(this) supplies the provider's items without the header, and
             // the window receives the settings' default minimum of visible items.
             _interaction.ShowListHideableWindow(listItem, _itemProvider.NarrowToWithoutHeader(this), _contentViewContext, _headerViewContext, _settings.DefaultMinVisibleItemsInList);
            
            // Runs after the window is shown; TwitterAdaptor is the wrapper created in the
            // TwitterItemData constructor.
            Data.TwitterAdaptor.Value.SetBrowserVisible();

        }

        public override IViewItem GetKachel(int layer)
        {
            // Each call builds a new view with a fresh unique value from the utilities.
            return new TwitterKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new TwitterContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {
            return new TwitterList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override Guid GetID()
        {
            return _id;
        }

        public override IItem FillFrom(IItem item)
        {
            throw new NotSupportedException();
        }

        public override String ToString()
        {
            return "Twitter";
        }

        public override bool ShowAdvertisingOnNoLicFeature()
        {
            return false;
        }

        private bool MainConditionIsValid(FeatureStateNLicFeat state)
        {
            // Valid only when the license state is a default-activated state and the license has
            // the feature; any other license state is invalid whatever its features.
            if (_licenseStateMachine.IsDefaultActivatedState(state.LicenseState))
            {
                return _licenseStateMachine.HasFeature(state.LicenseFeatures);
            }
            return false;
        }

        #endregion

        internal void InitializeCefSharp()
        {
            try 
            { 
                // Only FileNotFoundException is caught and traced; any other exception reaches the
                // caller, which is the TwitterContent constructor.
                _cefSharpAdapter.CefInitialize();
            }
            catch(System.IO.FileNotFoundException ex)
            {
                _tracer.TraceException(ex);
            }
        }

        public override void Dispose()
        {
             base.Dispose();
        }
    }
}
