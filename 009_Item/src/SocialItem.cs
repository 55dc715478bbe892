/*
 * Represents an item of type FacebookHeader that shows a list drawn from a social item provider.
 * Its license and advertising answers come from two optional delegates supplied by the caller,
 * with fallbacks when they are absent. SocialItemData tracks the social browser adaptor's
 * notification state for display, and the tile, header and list views all read Data and call back
 * into this item.
 */
using Interfaces;
using System;
using Item.Header;
using Fendavel.CommonUtils;

namespace Item
{
    public sealed class SocialItem : BaseItem
    {
        readonly Guid _ID;
        protected readonly ICommandFactory _commandFactory;
        readonly IItemProvider _SocialItemProvider;
        readonly IViewContext _listViewContext;
        readonly IConnectionInformation _connInformation;
        /// <summary>
        /// Both delegates may be null; a null forbidden delegate means the item is not forbidden,
        /// and a null advertising delegate defers to the base class.
        /// </summary>
        readonly ShowAdvertisingOnNoLicFeatureAction _fAdActionDelegate = null;
        readonly IsFeatureForbiddenAction _fFeatureForbbidenDelegate = null;

        /// <summary>
        /// Registers as ItemType.FacebookHeader with the base, not as ItemType.Facebook.
        /// </summary>
        public SocialItem(IPinning manager, IInteraction interaction, ICommandFactory commandFactory, Guid ID, ISettings settings, IUtilities utils, ITraceFactory tFactory, IItemProvider socialItemProvider, IViewContext listViewContext, IConnectionInformation connInformation, ISocialBrowserAdaptor facebookAdaptor, IsFeatureForbiddenAction IsFeatureForbidden, ShowAdvertisingOnNoLicFeatureAction ShowAdvertisingOnNoLicFeature)
            : base(manager, interaction, utils, tFactory, settings, ItemType.FacebookHeader)
        {
            _SocialItemProvider = socialItemProvider;
            _listViewContext = listViewContext;
            _commandFactory = commandFactory;
            _ID = ID;
            _tracer = tFactory.GetDebugTracer("SocialItem");
            _fFeatureForbbidenDelegate = IsFeatureForbidden;
            _fAdActionDelegate = ShowAdvertisingOnNoLicFeature;
            _connInformation = connInformation;
            this.Data = new SocialItemData(facebookAdaptor);
            Data.SetHiddenOverlayHidden();

        }

        /// <summary>
        /// Returns false when no delegate was supplied; otherwise the delegate's result is returned
        /// unchanged.
        /// </summary>
        public override bool IsItemLicenseFeatureForbidden()
        {
            bool isForbidden = false;
            if (null != this._fFeatureForbbidenDelegate)
            {
                isForbidden = this._fFeatureForbbidenDelegate();
            }
            return isForbidden;
        }

        public SocialItemData Data { get; private set; }


        /// <summary>
        /// With no delegate, BaseItem's own answer is used.
        /// </summary>
        public override bool ShowAdvertisingOnNoLicFeature()
        {
            if (null != _fAdActionDelegate)
            {
                return _fAdActionDelegate();
            }
            return base.ShowAdvertisingOnNoLicFeature();
        }

        /// <summary>
        /// Opens the plain list, not a hideable window, with the full provider and
        /// NWDShareMinVisibleItemsInList as the minimum visible count.
        /// </summary>
        internal void ShowList(ViewItem sp)
        {
            _interaction.ShowList(sp, this._SocialItemProvider, this._listViewContext, _settings.NWDShareMinVisibleItemsInList);
        }

        public override IViewItem GetKachel(int layer)
        {
            return new SocialKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        /// <summary>
        /// This item has no content view: requesting one throws InvalidOperationException, so
        /// callers must use the tile, header or list.
        /// </summary>
        public override IViewItem GetContent(int layer)
        {
            throw new InvalidOperationException();
        }

        public override IViewItem GetHeader(int layer)
        {
            return new SocialHeader(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {
            return new SocialList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override Guid GetID()
        {
            return _ID;
        }

        public override IItem FillFrom(IItem item)
        {
            throw new NotImplementedException();
        }

        ReducedWanState GetReducedWANState()
        {
            return this._connInformation.GetReducedWANState();
        }

    }
}
