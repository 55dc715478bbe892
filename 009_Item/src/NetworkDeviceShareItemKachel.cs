/*
 * Tile view of a network share. Its Show action opens the share's list through the item's Pin, and
 * its ContextMenu action asks the item to prepare the menu. Data returns the item, while
 * BaseItemData returns the item's share data.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Interfaces;
using ViewHelper;
namespace Item
{
    public sealed class NetworkDeviceShareItemKachel : ViewItem,ICommand
    {
        #region Members
        #endregion Members

        #region NetworkDeviceShareItemKachel

        public NetworkDeviceShareItemKachel(NetworkDeviceShareItem networkDeviceShareItem, int layer, long ID, ISettings settings)
            : base(layer, networkDeviceShareItem, ID, settings, SubContentType.Subwindow)
        {
            _mainItem = networkDeviceShareItem;
            // The Show action is wired to Pin, which passes this tile to the item's
            // Pin(IViewItem).
            RegisterHandler("Show", () => Pin());
            RegisterHandler("ContextMenu", () => PopUpContext());
        }

        #endregion NetworkDeviceShareItemKachel

        #region Properties

        private NetworkDeviceShareItem _mainItem;
        public NetworkDeviceShareItem Data
        {
            get { return _mainItem; }
        }

        public BaseItemData BaseItemData
        {
            get { return _mainItem.Data; }
        }

        public MViewType<ContextMenu> Context
        { get { return _mainItem.ContextMenu; } }

        #endregion Properties

        /// <summary>
        /// Clears the item reference after the base dispose, so the tile no longer holds the item.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _mainItem = null;
        }

        #region Action
        private void Pin()
        {
            _mainItem.Pin(this);
        }

        private void PopUpContext()
        {
            _mainItem.PrepareContextMenu();
        }

        #endregion Action
    }
}
