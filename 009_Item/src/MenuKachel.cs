using A;
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// Tile view of a MenuItem; clicks and context-menu preparation are forwarded to the
    /// wrapped item, which also supplies the image and context menu.
    /// </summary>
    public sealed class MenuKachel : ViewItem, IViewItemNotDragable, System.Windows.Input.ICommand
    {
        private MenuItem _myItem;

        #region Constructor

        public MenuKachel(MenuItem menuItem, int layer, long ID, ISettings settings) : base( layer, menuItem, ID, settings, menuItem.SubContentType)
        {
            _myItem = menuItem;
            // The handler runs the item's click action with this tile as the source view.
            RegisterHandler(SN.A(98), () => _myItem.PerformClickAction(this));
            RegisterHandler(SN.A(216), () => _myItem.PrepareContextMenu());
        }

        #endregion Constructor

        #region MViewItem Members

        public ImagesEnum Image { get { return _myItem.Image; } }

        public MViewType<System.Windows.Controls.ContextMenu> Context
        {
            get
            {
                return _myItem.ContextMenu;
            }
        }

        #endregion MViewItem Members

    }
}
