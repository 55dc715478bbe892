/*
 * Models a Xing-type item, built like the Facebook item but with the XING license flag. The
 * constructor sets up a license-dependent state helper and XingItemData, which wraps the Xing
 * browser adaptor and the CEF adapter. The license queries read the helper's current
 * FeatureStateNLicFeat and ask the license information about its flags. The views call back into
 * ShowListHeaderItem and PrepareFacebookBrowser, and XingContent calls the latter on construction.
 */
using Fendavel.CommonUtils;
using System;
using System.IO;
using System.Windows.Threading;
using Interfaces;
using Item.Header;
using Ninject;
using ViewHelper;

namespace Item
{
    public sealed class XingItem : BaseItem
    {
        readonly ICommandFactory _commandFactory;
        readonly IViewContext _contentViewContext;
        readonly IViewContext _headerViewContext;
        readonly Dispatcher _mainTrd;
        readonly IControlStateDependActions<FeatureStateNLicFeat> _stateDependend;
        readonly ILicenseInformation _licenseStateMachine;
        readonly Guid _ID;
        readonly IItemProvider _XingItemProvider;
        readonly ICefSharpAdapter _cefsharpAdaptor;

        public XingItem(IPinning manager, IInteraction interaction,
            IViewContext contentViewContext, IViewContext headerViewContext,
            ICommandFactory commandFactory, IUtilities utilities, ITraceFactory tFactory,
            ISettings settings, IConnectionInformationStateMachine connInformationStateMachine,
            IControlStateDependendActionsFactory stateDependendFactory, ILicenseInformation licenseStateMachine,
            IItemProvider socialItemProvider, ISocialBrowserAdaptor XingAdaptor, ICefSharpAdapter cefsharpAdaptor, Guid id)
            : base(manager, interaction, utilities, tFactory, settings, ItemType.Xing)
        {
            _commandFactory = commandFactory;
            _contentViewContext = contentViewContext;
            _headerViewContext = headerViewContext;
            _tracer = tFactory.GetDebugTracer("XingItem");

            // Captures the dispatcher of the constructing thread; unlike the Facebook item, it is
            // kept only in this field and not passed to the data object.
            _mainTrd = Dispatcher.CurrentDispatcher;

            // The initial state is an undetected item, LicState.NotActivated and the combined
            // WiFiDirect, XING and NWDShare flags; the license checks test that whole combination
            // together.
            _stateDependend = stateDependendFactory.Create(
                new FeatureStateNLicFeat
                {
                    ItemDetected = false,
                    LicenseState = LicState.NotActivated,
                    LicenseFeatures = LicenseFeatures.WiFiDirect | LicenseFeatures.XING | LicenseFeatures.NWDShare,

                });
            _licenseStateMachine = licenseStateMachine;

            _XingItemProvider = socialItemProvider;
            _cefsharpAdaptor = cefsharpAdaptor;
            _ID = id;

            // XingItemData subscribes to XingAdaptor's StateChanged at once, so the adaptor passed
            // here must not be null.
            Data = new XingItemData(XingAdaptor, cefsharpAdaptor);
            Data.SetHiddenOverlayHidden();

            IConnectionInformation connInformation = connInformationStateMachine.GetConnectionInformation();

            // Hands the helper Do and Remove under the name DoAction, with ApproveFeature as the
            // predicate over a FeatureStateNLicFeat.
            _stateDependend.DoWhenValidOrNot("DoAction",
                          Do, Remove, ApproveFeature);
        }

        public XingItemData Data { get; set; }

        /// <summary>
        /// Forbidden whenever the license lacks the feature combination stored in the helper's
        /// current state.
        /// </summary>
        public override bool IsItemLicenseFeatureForbidden()
        {
            FeatureStateNLicFeat state = this._stateDependend.GetState();
            bool isForbidden = !this._licenseStateMachine.HasFeature(state.LicenseFeatures);
            return isForbidden;
        }

        /// <summary>
        /// The out value is zeroed first so it is defined on the early return; blocked only when
        /// the escalation count is positive, e.g. 10 gives true and 0 gives false.
        /// </summary>
        public override bool IsItemLicenseFeatureBlocked(out int escalationSeconds)
        {
            escalationSeconds = 0;
            if (null == this._stateDependend)
                return false;
            FeatureStateNLicFeat state = this._stateDependend.GetState();
            escalationSeconds = this._licenseStateMachine.EscalationSecondsFromFeature(state.LicenseFeatures);
            return escalationSeconds > 0;
        }



        /// <summary>
        /// Always true, so the item counts as hidden before initialization.
        /// </summary>
        public override bool IsItemHiddenPreInitializing()
        {
            return true;
        }

        void Remove()
        {
        }

        void Do()
        {
        }

        /// <summary>
        /// Shows the hideable list window for the provider narrowed by this item, then makes the
        /// Xing browser visible; that order means the browser changes only after the window call
        /// returns.
        /// </summary>
        internal void ShowListHeaderItem(IViewItem listsp)
        {

            _interaction.ShowListHideableWindow(
                listsp, _XingItemProvider.NarrowToWithoutHeader(this), _contentViewContext,
                _headerViewContext, _settings.DefaultMinVisibleItemsInList);

            Data.XingAdaptor.Value.SetBrowserVisible();

        }

        /// <summary>
        /// Each view call creates a new instance with a fresh GetNextUniqueValue result.
        /// </summary>
        public override IViewItem GetKachel(int layer)
        {
            return new XingKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new XingContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {

            return new XingList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override Guid GetID()
        {
            return _ID;
        }

        public override IItem FillFrom(IItem item)
        {
            throw new NotImplementedException();
        }

        public override string ToString()
        {
            return "ItemType.Xing";
        }

        public override bool ShowAdvertisingOnNoLicFeature()
        {
            return false;
        }

        /// <summary>
        /// Only a FileNotFoundException from CefInitialize is caught and traced; other exceptions
        /// propagate to the caller, such as the XingContent constructor.
        /// </summary>
        internal void PrepareFacebookBrowser()
        {
            try
            {
                _cefsharpAdaptor.CefInitialize();
            }
            catch (FileNotFoundException e)
            {
                this._tracer.TraceException(e);
            }
        }

        /// <summary>
        /// True only for a default-activated license state that also holds the state's features;
        /// any other state yields false without a feature check.
        /// </summary>
        bool ApproveFeature(FeatureStateNLicFeat e)
        {
            if (_licenseStateMachine.IsDefaultActivatedState(e.LicenseState))
                return _licenseStateMachine.HasFeature(e.LicenseFeatures);
            return false;
        }
    }
}
