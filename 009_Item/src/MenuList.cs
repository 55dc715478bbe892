using A;
using Interfaces;

namespace Item
{
    /// <summary>
    /// List-row view of a MenuItem; unlike the tile it registers only the click handler, so it
    /// offers no context menu.
    /// </summary>
    public sealed class MenuList : ViewItem, Interfaces.IViewItemNotDragable, System.Windows.Input.ICommand
    {
        private MenuItem _myItem;

        #region Constructor

        public MenuList(MenuItem menuItem, int layer, long ID, ISettings settings) : base( layer, menuItem, ID, settings, menuItem.SubContentType)
        {
            _myItem = menuItem;
            // Clicks are forwarded with this row as the source view.
            RegisterHandler(SN.A(98), () => _myItem.PerformClickAction(this));
        } 

        #endregion

        #region Properties

        #region MViewItem

        #region MViewItem Members

        /// <summary>
        ///Gets the caption of the item.
        /// </summary>
        public string Caption { get { return _myItem.Name; } }

        public ImagesEnum Image { get { return _myItem.Image; } }

        #endregion

        #endregion

        #endregion
    }
}
