/*
 * Tile view of the social browser item. Its UnPin and Show actions forward to the owning item, and
 * Show passes this tile along. It reads its data and context menu straight from that item, so
 * every tile of the item shows the same data.
 */
using ViewHelper;
using Interfaces;
using System.Windows.Controls;

namespace Item
{
    public sealed class FacebookKachel : ViewItem
    {
        public FacebookKachel(FacebookItem mainItem, int layer, long ID, ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.Subwindow)
        {
            _mainItem = mainItem;
            RegisterHandler("UnPin", () => UnPinAction());
            RegisterHandler("Show", () => ShowListAction());
        }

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

        public MViewType<ContextMenu> Context 
        { get { return _mainItem.ContextMenu; } }

        #endregion Properties

        #region Action

        private void UnPinAction()
        {
            _mainItem.UnPin();
        }

        private void ShowListAction()
        {
            _mainItem.ShowListHeaderItem(this);
        }


        #endregion Action
    }
}
