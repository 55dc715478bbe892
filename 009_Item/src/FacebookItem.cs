/*
 * Models a Facebook-type item. The constructor sets up a license-dependent state helper, builds
 * FacebookItemData around the social browser adaptor, the CEF adapter and the constructing
 * thread's dispatcher, and gives the browser adaptor a reference back to this item. The license
 * queries read the helper's current FeatureStateNLicFeat and ask the license information whether
 * its feature flags are held or under escalation. Each view request builds a new tile, content or
 * list view, and ShowListHeaderItem opens the hideable list window before it makes the browser
 * visible.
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
    public sealed class FacebookItem : BaseItem
    {
        readonly ICommandFactory _commandFactory;
        readonly IViewContext _contentViewContext;
        readonly IViewContext _headerViewContext;
        readonly Dispatcher _mainTrd;
        readonly IControlStateDependActions<FeatureStateNLicFeat> _stateDependend;
        readonly ILicenseInformation _licenseStateMachine;
        readonly Guid _ID;
        readonly IItemProvider _facebookItemProvider;
        readonly ICefSharpAdapter _cefsharpAdaptor;

        public FacebookItem(IPinning manager, IInteraction interaction,
            IViewContext contentViewContext, IViewContext headerViewContext,
            ICommandFactory commandFactory, IUtilities utilities, ITraceFactory tFactory,
            ISettings settings, IConnectionInformationStateMachine connInformationStateMachine,
            IControlStateDependendActionsFactory stateDependendFactory, ILicenseInformation licenseStateMachine,
            IItemProvider facebookItemProvider, ISocialBrowserAdaptor facebookAdaptor, ICefSharpAdapter cefsharpAdaptor, Guid id)
            : base(manager, interaction, utilities, tFactory, settings, ItemType.Facebook)
        {
            _commandFactory = commandFactory;
            _contentViewContext = contentViewContext;
            _headerViewContext = headerViewContext;
            _tracer = tFactory.GetDebugTracer("FacebookItem");

            // Dispatcher.CurrentDispatcher belongs to the thread running this constructor (WPF
            // creates one if that thread has none), so Data is handed the dispatcher of whichever
            // thread builds the item.
            _mainTrd = Dispatcher.CurrentDispatcher;

            // The helper starts from an undetected item, LicState.NotActivated and the combined
            // WiFiDirect, Facebook and NWDShare flags, and every license check below tests that
            // whole combination at once.
            _stateDependend = stateDependendFactory.Create(
                new FeatureStateNLicFeat
                {
                    ItemDetected = false,
                    LicenseState = LicState.NotActivated,
                    LicenseFeatures = LicenseFeatures.WiFiDirect | LicenseFeatures.Facebook | LicenseFeatures.NWDShare,

                });
            _licenseStateMachine = licenseStateMachine;

            _facebookItemProvider = facebookItemProvider;
            _cefsharpAdaptor = cefsharpAdaptor;
            _ID = id;

            // Data has to exist before SetHiddenOverlayHidden is called on it, so the item always
            // starts with its overlay hidden.
            Data = new FacebookItemData(facebookAdaptor, cefsharpAdaptor, _mainTrd);
            facebookAdaptor.SetContentViewItem(this);
            Data.SetHiddenOverlayHidden();

            IConnectionInformation connInformation = connInformationStateMachine.GetConnectionInformation();

            // Hands the helper Do and Remove under the name DoAction, together with ApproveFeature
            // as the predicate that judges a FeatureStateNLicFeat.
            _stateDependend.DoWhenValidOrNot("DoAction",
                          Do, Remove, ApproveFeature);
        }

        public FacebookItemData Data { get; set; }

        /// <summary>
        /// Forbidden whenever the license lacks the feature combination held in the helper's
        /// current state; the helper's state, not the constructor argument, is what gets read.
        /// </summary>
        public override bool IsItemLicenseFeatureForbidden()
        {
            FeatureStateNLicFeat state = this._stateDependend.GetState();
            bool isForbidden = !this._licenseStateMachine.HasFeature(state.LicenseFeatures);
            return isForbidden;
        }

        /// <summary>
        /// escalationSeconds is set to 0 first so the out value is defined even on the early
        /// return; the item counts as blocked only for a positive count, e.g. 45 gives true and 0
        /// gives false.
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
        /// Always reports true, so this item is treated as hidden before initialization.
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
        /// The window gets the provider's NarrowToWithoutHeader result for this item, both view
        /// contexts and the default minimum visible count; the browser is made visible only after
        /// the window call returns.
        /// </summary>
        internal void ShowListHeaderItem(IViewItem listsp)
        {

            _interaction.ShowListHideableWindow(
                listsp, _facebookItemProvider.NarrowToWithoutHeader(this), _contentViewContext,
                _headerViewContext, _settings.DefaultMinVisibleItemsInList);

            Data.FacebookAdaptor.Value.SetBrowserVisible();

        }

        /// <summary>
        /// Each call builds a new view with a fresh value from GetNextUniqueValue, so repeated
        /// calls give distinct view instances.
        /// </summary>
        public override IViewItem GetKachel(int layer)
        {
            return new FacebookKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new FacebookContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {

            return new FacebookList(this, layer, _utils.GetNextUniqueValue(), _settings);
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
            return "ItemType.Facebook";
        }

        public override bool ShowAdvertisingOnNoLicFeature()
        {
            return false;
        }

        /// <summary>
        /// Only a FileNotFoundException from CefInitialize is caught and traced; any other
        /// exception reaches the caller.
        /// </summary>
        internal void OpenCefBrowser()
        {
            try
            {
                _cefsharpAdaptor.CefInitialize();
            }
            catch (FileNotFoundException e)
            {
                _tracer.TraceException(e);
            }
        }

        /// <summary>
        /// Approves only when the license state counts as default-activated and the license holds
        /// the state's features; in any other license state the result is false without checking
        /// features.
        /// </summary>
        bool ApproveFeature(FeatureStateNLicFeat e)
        {
            if (_licenseStateMachine.IsDefaultActivatedState(e.LicenseState))
                return _licenseStateMachine.HasFeature(e.LicenseFeatures);
            return false;
        }
    }
}
