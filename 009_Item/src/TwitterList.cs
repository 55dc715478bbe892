/*
 * TwitterList is the list-layer view of a TwitterItem, shown as a subwindow. On PinItem it passes
 * itself to ShowAssistant so the window opens from this list entry, and on UnpinItem it calls Pin
 * on the item. Data and BaseItemData both return the item's shared TwitterItemData.
 */
#region DLL_IMPORT

using Interfaces;
using ViewHelper;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="ViewItem"/> and represents the list view of
    /// twitter item.
    /// </summary>
    public sealed class TwitterList : ViewItem
    {
        #region Members
        TwitterItem _twitterItem;
        #endregion

        #region Ctors

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="mainItem">TwitterItem.</param>
        public TwitterList(TwitterItem mainItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.Subwindow)
        {
            _twitterItem = mainItem;

            // Unlike TwitterKachel, which calls UnPin for this key, this handler calls Pin.
            RegisterHandler("UnpinItem", () => this._twitterItem.Pin());
            RegisterHandler("PinItem", () => this._twitterItem.ShowAssistant(this));
        }

        #endregion

        #region Properties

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
        #endregion
    }
}
