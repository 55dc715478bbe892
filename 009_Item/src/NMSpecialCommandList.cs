#region DLL_IMPORT

using System;
using Interfaces;
using Item;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="ViewItem"/> and represents the list view of
    /// command item. Also implents <see cref="System.Windows.Input.ICommand"/>.
    /// </summary>
    public sealed class NMSpecialCommandList : ViewItem, IViewItemNotDragable, System.Windows.Input.ICommand
    {
        #region Members

        private NMSpecialCommandItem _commandItem;

        #endregion

        #region Ctors

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="commandItem">NMCommandItem.</param>
        public NMSpecialCommandList(NMSpecialCommandItem commandItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, commandItem, ID, settings, commandItem.SubContentType)
        {
            // This list entry is not draggable because the class implements IViewItemNotDragable.
            _commandItem = commandItem;

            // Only pinning is handled, and it runs the item's click action with this list entry.
            // No unpin handler is registered.
            RegisterHandler("PinItem", () => this._commandItem.PerformClickAction(this));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the content that is bounded to the kachel view item in XAML.
        /// </summary>
        public String KachelContent
        {
            // KachelContent and Image read the command item on every get instead of keeping a
            // copy.
            get
            {
                return _commandItem.Name;
            }
        }

        /// <summary>
        /// Gets the image that is bounded to the kachel view item in XAML.
        /// </summary>
        public ImagesEnum Image
        {
            get
            {
                return _commandItem.Image;
            }
        }
        #endregion
    }
}
