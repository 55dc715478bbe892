/*
 * Describes a fixed menu entry that can only be shown as a tile or a list row; each of those
 * requests builds a fresh view object bound to this item. Asking it for a content view or to fill
 * itself from another item throws NotSupportedException. The base receives null in its third,
 * fourth and fifth constructor positions, so the view context and command factory given here are
 * not passed on.
 */
using System;
using Interfaces;
using Fendavel.CommonUtils;


namespace Item
{
    public sealed class FixedMenuItem : MenuItem
    {
        #region Constructor

        public FixedMenuItem(IPinning manager, Interfaces.IInteraction interaction, IViewContext listViewContext, ICommandFactory commandFactory, ClickAction clickAction, Guid ID, string caption, ImagesEnum image, IUtilities utils, ITraceFactory tFactory, ISettings settings, SubContentType subContentType, ItemType itemType)
            : base(manager, interaction, null, null, null, clickAction, ID, caption, image, utils, tFactory, settings, subContentType, itemType)
        {
        }
        #endregion Constructor

        #region Methods        

        /// <summary>
        /// Each call creates a separate tile, and each tile gets its own ID from
        /// _utils.GetNextUniqueValue().
        /// </summary>
        public override IViewItem GetKachel(int layer)
        {
            return new FixedMenuItemKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        /// <summary>
        /// Callers must not request a content view for this item type, because this override always
        /// throws.
        /// </summary>
        public override IViewItem GetContent(int layer)
        {
            throw new NotSupportedException();
        }

        public override IViewItem GetList(int layer)
        {
            // Works like GetKachel, but builds a list-row view with its own fresh ID.
            return new FixedMenuItemList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IItem FillFrom(IItem item)
        {
            throw new NotSupportedException();
        }

        #endregion Methods
    }
}
