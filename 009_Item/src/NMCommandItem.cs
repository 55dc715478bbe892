/*
 * NMCommandItem is a MenuItem with no view context, command factory or item provider, so its
 * license check uses the base rule. It owns one NMCommandKachelData, created in the constructor
 * and shared by every view it builds. SetDetectionState writes a status image and an overlay into
 * that shared data, so all NMCommandKachel and NMCommandList views of the item show the change.
 * GetContent throws.
 */
#region DLL_IMPORT

using Interfaces;
using Item;
using System;
using ViewHelper;
using Utilities;
using Fendavel.CommonUtils;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="MenuItem"/> and represents an item inside NMCommand.
    /// </summary>
    public sealed class NMCommandItem : MenuItem
    {
        #region Ctors

        public NMCommandItem(IPinning manager, IInteraction interaction, ClickAction clickAction, Guid ID, String caption, ImagesEnum image, IUtilities utils, ITraceFactory tFactory, ISettings settings, ItemType itemType)
            : base(manager, interaction, null, null, null, clickAction, ID, caption, image, utils, tFactory, settings, SubContentType.None, itemType)
        {
            // Created before any view exists, because the views read Data without null checks.
            Data = new NMCommandKachelData();
        }

        #endregion

        #region Properties
        public NMCommandKachelData _data;
        public NMCommandKachelData Data { get; private set; }
        #endregion

        #region Methods

        public override void SetDetectionState(ItemDetectionState detectState)
        {
            // Connected shows ButtonOk with the help overlay, EventError shows ButtonError with
            // the error overlay, and NotInstalled clears the image to iNone with the overlay
            // hidden. Any other state only hides the overlay and leaves the previous image in
            // place.
            switch (detectState)
            {
                case ItemDetectionState.Connected:
                    Data.DetectionStateImage.Value = ImagesEnum.ButtonOk;
                    Data.SetHiddenOverlayHelp();
                    break;
                case ItemDetectionState.EventError:
                    Data.DetectionStateImage.Value = ImagesEnum.ButtonError;
                    Data.SetHiddenOverlayError();
                    break;
                case ItemDetectionState.NotInstalled:
                    Data.DetectionStateImage.Value = ImagesEnum.iNone;
                    Data.SetHiddenOverlayHidden();
                    break;
                default:
                    Data.SetHiddenOverlayHidden();
                    break;
            }
        }

        public override IViewItem GetKachel(int layer)
        {
            return new NMCommandKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {
            return new NMCommandList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
