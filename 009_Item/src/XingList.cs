/*
 * A list row of a Xing item: RemovePin pins the item and DoAction opens the item's hideable list
 * window anchored at this row.
 */
using Interfaces;
using ViewHelper;

namespace Item
{
    public sealed class XingList : ViewItem
    {
        XingItem _mainItem;

        public XingList(XingItem mainItem, int layer, long ID, ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.Subwindow)
        {
            _mainItem = mainItem;


            RegisterHandler("RemovePin", () => { Remove(); });

            // The method group is registered directly, so the handler is DoContentItem itself.
            RegisterHandler("DoAction", DoContentItem);
        }

        public XingItemData Data
        {
            get { return _mainItem.Data; }
        }

        public BaseItemData BaseItemData
        {
            get { return this._mainItem.Data; }
        }

        private void Remove()
        {
            _mainItem.Pin();
        }

        /// <summary>
        /// Passes this row as the anchor view.
        /// </summary>
        private void DoContentItem()
        {
            _mainItem.ShowListHeaderItem(this);
        }
    }
}
