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
    public sealed class NMCommandList : ViewItem, System.Windows.Input.ICommand
    {
        #region Members

        private NMCommandItem _commandItem;

        #endregion

        #region Ctors

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="commandItem">NMCommandItem.</param>
        public NMCommandList(NMCommandItem commandItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, commandItem, ID, settings, commandItem.SubContentType)
        {
            _commandItem = commandItem;

            RegisterHandler("UnpinItem", () => this._commandItem.Pin());
            // Pinning runs the click action supplied to the item and passes this list entry.
            RegisterHandler("PinItem", () => this._commandItem.PerformClickAction(this));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the content that is bounded to the kachel view item in XAML.
        /// </summary>
        public String KachelContent
        {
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
                // Reads the item's image on every get, so this view holds no copy of its own.
                return _commandItem.Image;
            }
        }

        /// <summary>
        /// Gets the content that is bounded to the kachel view item in XAML.
        /// </summary>
        public NMCommandKachelData Data
        {
            // Returns the same data instance the kachel binds, so a detection state set on the
            // item appears in both views.
            get
            {
                return _commandItem.Data;
            }
        }

        #endregion
    }
}
