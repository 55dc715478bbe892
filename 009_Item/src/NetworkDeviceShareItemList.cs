/*
 * List entry view of a network share with Pin, Show, ExecuteExplorer and ExecuteMount actions, all
 * forwarded to the owning item. Show and the explorer and mount actions pass this entry along,
 * while Pin calls the item's parameterless Pin.
 */
using System.Windows.Input;
using ViewHelper;
using Interfaces;
namespace Item
{
    public sealed class NetworkDeviceShareItemList : ViewItem,ICommand
    {
        #region Members

        #endregion Members

        #region NetworkDeviceShareItemList

        public NetworkDeviceShareItemList(NetworkDeviceShareItem networkDeviceShareItem,int layer, long ID, ISettings settings)
            : base(layer, networkDeviceShareItem, ID, settings, SubContentType.Subwindow)
        {
            _mainItem = networkDeviceShareItem;
            RegisterHandler("Pin", () => Pin());
            RegisterHandler("Show", () => Show());
            RegisterHandler("ExecuteExplorer", () => ExecuteExplorer());
            RegisterHandler("ExecuteMount", () => ExecuteMount());
        }

        #endregion NetworkDeviceShareItemList

        #region Properties

        private NetworkDeviceShareItem _mainItem;
        public NetworkDeviceShareItem Data 
        {
            get { return _mainItem; }
        }

        /// <summary>
        /// Entries sort by the share name in the item's Name wrapper, which is set once when the
        /// item is built.
        /// </summary>
        public override string SortDiscription
        {
            get { return Data.Name.Value; }
        }
        #endregion Properties

        public override void Dispose()
        {
            base.Dispose();
            _mainItem = null;
        }

        #region Action

        private void Pin()
        {
            _mainItem.Pin();
        }

        /// <summary>
        /// Show opens the list through Pin(IViewItem) with this entry, the same path the tile's
        /// Show takes.
        /// </summary>
        private void Show()
        {
            _mainItem.Pin(this);
        }

        private void ExecuteExplorer()
        {
            _mainItem.ExecuteExplorer(this);
        }

        private void ExecuteMount()
        {
            _mainItem.ExecuteMount(this);
        }
        #endregion Action
    }
}
