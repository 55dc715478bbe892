/*
 * Shows a hard drive as a tile. The tile takes its data, chart binding and context menu from the
 * shared HardDriveItem. Building the tile wires the show, context-menu and unpin handlers and
 * starts updates under SN.A(203). Dispose stops updates under that same key, so the StartUpdate
 * call here and the StopUpdate call there must stay matched.
 */
using System.Windows.Input;
using A;
using Interfaces;
using ViewHelper;
using View.Controls;

namespace Item
{
    public sealed class HardDriveKachel : ViewItem, System.Windows.Input.ICommand
    {
        private HardDriveItem _myItem;

		#region Constructor
		
		public HardDriveKachel(HardDriveItem hardDriveItem, int layer, long ID, Interfaces.ISettings settings)
        : base(layer, hardDriveItem, ID, settings, SubContentType.Subwindow)
		{
            _myItem = hardDriveItem;
            // The SN.A(98) handler opens the subwindow and passes this tile in. The list and
            // content views call Show instead.
            RegisterHandler(SN.A(98), () => _myItem.Show_Subwindow(this) );
            RegisterHandler(SN.A(216), () => _myItem.PrepareContextMenu());
            // Only the tile registers an UnPin handler. The list and content views register Pin.
            RegisterHandler(SN.A(439), () => _myItem.UnPin());
            // The SN.A(203) key differs from the header's and the list's keys, so each kind of
            // view can start and stop its own update on the same item.
            _myItem.StartUpdate(SN.A(203));
		}
		
		#endregion End Constructor
	
		#region Properties        

		#region IInfoViewItem Members

		public LineChartCtrlBinding LineChartBinding
        {
            get
            {
                return _myItem.LineChartBindingKachel;
            }
        }

        public HardDriveItemData Data
        {
            get
            {
                return _myItem.Data;
            }
        }

        /// <summary>
        /// This returns the same Data object as the Data property, but typed as BaseItemData for
        /// consumers that only know the base type.
        /// </summary>
        public BaseItemData BaseItemData
        {
            get
            {
                return _myItem.Data;
            }
        }

		/// <summary>
		/// StopUpdate uses the same SN.A(203) key as the constructor, which releases this tile's
		/// update before base disposal.
		/// </summary>
		public override void Dispose()
		{
            _myItem.StopUpdate(SN.A(203));
            base.Dispose();
		}

        #endregion

        #region MViewItem Members
        public MViewType<System.Windows.Controls.ContextMenu> Context
        {
            get
            {
                // The menu is read from the item on every access, so whatever PrepareContextMenu
                // built there is what gets shown.
                return _myItem.ContextMenu;                                
            }
        }

        #endregion
		#endregion
    }
}
