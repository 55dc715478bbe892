/*
 * An item that can only be shown as an advertisement header. Its general view getters and FillFrom
 * throw NotSupportedException, so callers must use GetAdvertisementHeader. The item's identity is
 * a Guid fixed when the instance is created. ToolbarDummyViewItem is a plain view item with no
 * sub-content that adds nothing to its base.
 */
using System;
using Interfaces;
using Fendavel.CommonUtils;

namespace Item
{
    /// <summary>
    /// The base constructor takes the item before the layer, so the constructor's first two
    /// arguments are swapped when passed on. DisableBorderMargin exposes the base
    /// ClearBorderMargins through IAdvertViewItem.
    /// </summary>
    public sealed class AdvertisementItem_Header : Item.Header.HeaderViewItem, IAdvertViewItem
    {
        #region constructor

        public AdvertisementItem_Header(int layer, BaseItem item, long ID, ISettings settings)
            : base(item, layer, ID, settings, SubContentType.None)
        {
        }

        #endregion

        public void DisableBorderMargin()
        {
            ClearBorderMargins();
        }
    }

    public sealed class AdvertisementItem : BaseItem
    {
        #region fields

        /// <summary>
        /// Generated once per instance, so two advertisement items never share an ID, even with
        /// equal content.
        /// </summary>
        Guid _myID = Guid.NewGuid();

        #endregion

        #region public methods

        public AdvertisementItem(IPinning manager, IInteraction interaction, IUtilities utils, ITraceFactory tFactory, ISettings settings)
            : base(manager, interaction, utils, tFactory, settings, ItemType.Advertisement)
        {
            _tracer = _tFactory.GetDebugTracer("ERROR: AdvertisementItem: ");
        }

        public override IViewItem GetKachel(int layer)
        {
            throw new NotSupportedException();
        }

        public override IViewItem GetList(int layer)
        {
            throw new NotSupportedException();
        }

        public override IViewItem GetHeader(int layer)
        {
            throw new NotSupportedException();
        }

        public override IItem FillFrom(IItem item)
        {
            throw new NotSupportedException();
        }

        public override IViewItem GetContent(int layer)
        {
            throw new NotSupportedException();
        }

        public override Guid GetID()
        {
            return _myID;
        }

        /// <summary>
        /// Each call builds a new header with a fresh ID from GetNextUniqueValue. Headers are not
        /// cached.
        /// </summary>
        public IAdvertViewItem GetAdvertisementHeader(int layer)
        {
            return new AdvertisementItem_Header(layer, this, _utils.GetNextUniqueValue(), _settings);
        }

        #endregion
    }

    public sealed class ToolbarDummyViewItem : ViewItem
    {
        #region public methods

        public ToolbarDummyViewItem(int layer, BaseItem item, long ID, ISettings settings)
            : base(layer, item, ID, settings, SubContentType.None)
        {
        }

        #endregion
    }
}
