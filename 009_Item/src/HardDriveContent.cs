/*
 * Presents a HardDriveItem as subwindow content. Its SN.A(253) and SN.A(98) handlers call the
 * item's Pin and Show methods, and Show receives this view.
 */
using A;
using Interfaces;

namespace Item
{
    public sealed class HardDriveContent : ViewItem
    {
        private HardDriveItem _myItem;

        #region Constructor

        public HardDriveContent(HardDriveItem hardDriveItem, int layer, long ID, ISettings settings)
            : base(layer, hardDriveItem, ID, settings, SubContentType.Subwindow)
        {
            _myItem = hardDriveItem;
            RegisterHandler(SN.A(253), () => _myItem.Pin());
            RegisterHandler(SN.A(98), () => _myItem.Show(this));
        }
        #endregion
    }
}
