/*
 * TwitterKachel is the kachel-layer view of a TwitterItem, opened as a subwindow. Its PinItem
 * handler opens the item's assistant window from this view, and UnpinItem unpins the item. Data,
 * BaseItemData and Context read through to the item, so every view of the item shows the same
 * data.
 */
using Interfaces;
using ViewHelper;

namespace Item
{
    public sealed class TwitterKachel : ViewItem
    {
        #region Properties

        TwitterItem _twitterItem;

        public TwitterKachel(TwitterItem twitterItem, int layer, long ID, ISettings settings)
            : base(layer, twitterItem, ID, settings, SubContentType.Subwindow)
        {
            _twitterItem = twitterItem;
            RegisterHandler("UnpinItem", () => UnPinItem());
            // The handler keys map PinItem to ShowAssistant and UnpinItem to UnPin on the item.
            RegisterHandler("PinItem", () => ShowAssistant());
        }

        public TwitterItemData Data
        {
            get
            {
                return _twitterItem.Data;
            }
        }

        public BaseItemData BaseItemData
        {
            get
            {
                return _twitterItem.Data;
            }
        }

        /// <summary>
        /// Gets the content that is bounded to the kachel view item in XAML.
        /// </summary>
        public MViewType<System.Windows.Controls.ContextMenu> Context
        {
            get
            {
                return _twitterItem.ContextMenu;
            }
        }

        #endregion Properties

        #region Methods

        private void UnPinItem()
        {
            _twitterItem.UnPin();
        }

        private void ShowAssistant()
        {
            _twitterItem.ShowAssistant(this);
        }

        #endregion Methods
    }
}
