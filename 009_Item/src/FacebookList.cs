/*
 * List entry view of the social browser item. Its Pin and Show actions forward to the owning item,
 * with Show passing this entry along. Both data properties return the item's single data object.
 */
using ViewHelper;
using Interfaces;

namespace Item
{
    public sealed class FacebookList : ViewItem
    {
        #region FacebookList

        public FacebookList(FacebookItem mainItem, int layer, long ID, ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.Subwindow)
        {
            _mainItem = mainItem;
            RegisterHandler("Pin", () => Pin());
            RegisterHandler("Show", () => Show());
        }

        #endregion FacebookList
        #region Properties

        private FacebookItem _mainItem;
        public FacebookItemData Data
        {
            get { return _mainItem.Data; }
        }

        public BaseItemData BaseItemData
        {
            get { return _mainItem.Data; }
        }

        #endregion Properties

        #region Action
        private void Pin()
        {
            _mainItem.Pin();
        }

        private void Show()
        {
            _mainItem.ShowListHeaderItem(this);
        }

        #endregion Action
    }
}
