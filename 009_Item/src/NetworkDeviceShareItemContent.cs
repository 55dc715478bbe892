/*
 * Content view of a network share that offers ExecuteExplorer and ExecuteMount. Both actions
 * forward to the owning item and pass this view along. Data returns the item itself, not its share
 * data.
 */
using System.Windows.Input;
using ViewHelper;
using Interfaces;
namespace Item
{
    public sealed class NetworkDeviceShareItemContent : ViewItem, ICommand
    {
        #region Members
        #endregion Members

        #region NetworkDeviceShareItemContent

        public NetworkDeviceShareItemContent(NetworkDeviceShareItem networkDeviceShareItem, int layer, long ID, ISettings settings)
            : base(layer, networkDeviceShareItem, ID, settings, SubContentType.Subwindow)
        {
            _mainItem = networkDeviceShareItem;
            RegisterHandler("ExecuteExplorer", () => ExecuteExplorer());
            RegisterHandler("ExecuteMount", () => ExecuteMount());
        }

        #endregion NetworkDeviceShareItemContent

        #region Properties

        private NetworkDeviceShareItem _mainItem;
        public NetworkDeviceShareItem Data
        {
            get { return _mainItem; }
        }
        #endregion Properties

        /// <summary>
        /// The item reference is cleared after the base dispose, so the view no longer holds the
        /// item; actions must not run after Dispose.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _mainItem = null;
        }
        #region Actions


        private void ExecuteExplorer()
        {
            _mainItem.ExecuteExplorer(this);
        }

        private void ExecuteMount()
        {
            _mainItem.ExecuteMount(this);
        }
        #endregion Actions
    }
}
