/*
 * NMSpecialCommandItem is a MenuItem with no view context, command factory or item provider, so
 * its license check falls to the base rule. It builds NMSpecialCommandList views for the list
 * layer and keeps MenuItem's GetKachel, which returns a MenuKachel. GetContent throws, and clicks
 * go to the delegate given at construction.
 */
#region DLL_IMPORT

using System;
using Interfaces;
using Utilities;

using ViewHelper;

using Item;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="MenuItem"/> and represents an item inside NMSpecialCommand.
    /// </summary>
    public sealed class NMSpecialCommandItem : MenuItem
    {
        #region Ctors

        public NMSpecialCommandItem(IPinning manager, IInteraction interaction, ClickAction clickAction, Guid ID, String caption, ImagesEnum image, IUtilities utils, Fendavel.CommonUtils.ITraceFactory tFactory, ISettings settings, ItemType itemType)
            : base(manager, interaction, null, null, null, clickAction, ID, caption, image, utils, tFactory, settings, SubContentType.None, itemType)
        {
        }

        #endregion

        #region Methods

        public override IViewItem GetList(int layer)
        {
            return new NMSpecialCommandList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
