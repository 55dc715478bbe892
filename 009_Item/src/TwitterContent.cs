/*
 * TwitterContent is the content-layer view of a TwitterItem. Data and BaseItemData both return the
 * item's single TwitterItemData, and its UnpinItem handler calls Pin on the item.
 */
#region DLL_IMPORT

using Interfaces;
using ViewHelper;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="ViewItem"/> and represents an item inside Twitter.
    /// </summary>
    public sealed class TwitterContent : ViewItem
    {
        TwitterItem _twitterItem;

        #region Ctors
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="mainItem">TwitterItem.</param>
        public TwitterContent(TwitterItem mainItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.None)
        {
            _twitterItem = mainItem;
            RegisterHandler("UnpinItem", () => this._twitterItem.Pin());
            // Building this view triggers CefSharp initialization through the item. A
            // FileNotFoundException is traced there and swallowed, but any other exception
            // propagates out of this constructor.
            _twitterItem.InitializeCefSharp();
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
