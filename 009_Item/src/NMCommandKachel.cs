#region DLL_IMPORT

using System;
using Interfaces;
using ViewHelper;
using Item;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="ViewItem"/> and represents an item inside NMCommand.
    /// </summary>
    public sealed class NMCommandKachel : ViewItem, System.Windows.Input.ICommand
    {
        #region Members

        private NMCommandItem _commandItem;

        #endregion

        #region Ctors

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="commandItem">NMCommandItem.</param>
        public NMCommandKachel(NMCommandItem commandItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, commandItem, ID, settings, commandItem.SubContentType)
        {
            _commandItem = commandItem;

            // Button actions are routed to the command item. An unpin click unpins, and a context
            // click asks the item to prepare its context menu.
            RegisterHandler(DIS.ButtonActionTypes.CLICK_UNPIN, () => this._commandItem.UnPin());
            RegisterHandler(DIS.ButtonActionTypes.CLICK_CONTEXT, () => this._commandItem.PrepareContextMenu());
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
                return _commandItem.Image;
            }
        }

        /// <summary>
        /// BaseItemData and Data return one object: the first serves bindings that need only the
        /// base overlay state, the second serves the detection image.
        /// </summary>
        public BaseItemData BaseItemData
        {
            get
            {
                return _commandItem.Data;
            }
        }

        /// <summary>
        /// Gets the content that is bounded to the kachel view item in XAML.
        /// </summary>
        public NMCommandKachelData Data
        {
            get
            {
                return _commandItem.Data;
            }
        }

        /// <summary>
        /// Gets the content that is bounded to the kachel view item in XAML.
        /// </summary>
        public MViewType<System.Windows.Controls.ContextMenu> Context
        {
            get
            {
                // The context menu holder belongs to the item, so every view of the item shares
                // it.
                return _commandItem.ContextMenu;
            }
        }
        #endregion
    }
}
