/*
 * The tile of a Xing item: RemovePin unpins the item, DoAction opens its hideable list window, and
 * Context exposes the item's context menu for binding.
 */
using System.Windows.Controls;
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    ///Control kachel
    /// </summary>
    public sealed class XingKachel : ViewItem
    {
        XingItem _mainItem;

        public XingKachel(XingItem mainItem, int layer, long ID, ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.Subwindow)
        {
            _mainItem = mainItem;
            RegisterHandler("RemovePin", () => { Remove(); });
            RegisterHandler("DoAction", () => { DoShowFB(); });
        }

        public XingItemData Data
        {
            get { return _mainItem.Data; }
        }

        public BaseItemData BaseItemData
        {
            get { return this._mainItem.Data; }
        }

        public MViewType<ContextMenu> Context
        {
            get { return this._mainItem.ContextMenu; }
        }
        /// <summary>
        /// The tile unpins, whereas the list row and the content view pin on the same RemovePin
        /// command.
        /// </summary>
        private void Remove()
        {
            _mainItem.UnPin();
        }

        /// <summary>
        /// Passes this tile as the anchor for the list window.
        /// </summary>
        private void DoShowFB()
        {
            _mainItem.ShowListHeaderItem(this);
        }

    }
}
