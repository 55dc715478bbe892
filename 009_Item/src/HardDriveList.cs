/*
 * Shows a hard drive as a list row. It registers the Pin and Show handlers and holds an update on
 * the shared HardDriveItem for as long as it lives. The update is started under SN.A(9209) in the
 * constructor and stopped under the same key in Dispose.
 */
using System.Windows.Input;
using A;
using Interfaces;

namespace Item
{
    public sealed class HardDriveList : ViewItem, ICommand
    {
        private HardDriveItem _myItem;

        #region Constructor

        public HardDriveList(HardDriveItem hardDriveItem, int layer, long ID, ISettings settings)
            : base(layer, hardDriveItem, ID, settings, SubContentType.Subwindow)
        {
            _myItem = hardDriveItem;
            RegisterHandler(SN.A(253), () => _myItem.Pin());
            RegisterHandler(SN.A(98), () => _myItem.Show(this));
            // The SN.A(9209) key is specific to this list row and must match the StopUpdate call
            // in Dispose.
            _myItem.StartUpdate(SN.A(9209));
        }
        #endregion
	
		#region Properties

        #region IMViewItem Members

        /// <summary>
        /// Rows sort by drive ID, the same way as the header. This reads through Data, which comes
        /// from the item.
        /// </summary>
        public override string SortDiscription { get { return Data.DriveID.Value; } }

        #endregion

        #endregion End Properties

        #region IInfoViewItem Members

        public HardDriveItemData Data
        {
            get { return _myItem.Data; }
        }

        /// <summary>
        /// Stops this row's update before base disposal, so the item is left with no update held
        /// under SN.A(9209).
        /// </summary>
        public override void Dispose()
		{
            _myItem.StopUpdate(SN.A(9209));
            base.Dispose();
		}

        /// <summary>
        /// The list has its own chart binding, separate from the header and tile bindings.
        /// </summary>
        public View.Controls.LineChartCtrlBinding LineChartBinding { get { return _myItem.LineChartBindingList; } }
        #endregion
    }
}
