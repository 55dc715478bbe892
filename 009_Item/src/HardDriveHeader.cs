/*
 * Shows a hard drive as a header with its data and line chart, all read live from the shared
 * HardDriveItem. Building the header starts updates on the item under the key SN.A(85). Dispose
 * stops them under the same key, so every header that is created must be disposed.
 */
using System.Windows;
using A;
using Interfaces;
using View.Controls;

namespace Item
{
    public sealed class HardDriveHeader : Item.Header.HeaderViewItem, System.Windows.Input.ICommand
    {
        private HardDriveItem _myItem;
  
        #region Constructor

        public HardDriveHeader(HardDriveItem hardDriveItem, int layer, long ID, ISettings settings)
            : base(hardDriveItem, layer, ID, settings, SubContentType.Subwindow)
        {
            _myItem = hardDriveItem;
            // This call is paired with the StopUpdate in Dispose. The matching key SN.A(85) is
            // what lets the item end the update this header started.
            _myItem.StartUpdate(SN.A(85));
        }
        #endregion

        #region Properties

        #region MViewItem

        #region MSingleHeaderViewItem Members


        public HardDriveItemData Data
        {
            get
            {
                return _myItem.Data;
            }
        }

        /// <summary>
        /// This uses the item's header-specific chart binding, which is kept apart from the tile
        /// and list bindings.
        /// </summary>
        public View.Controls.LineChartCtrlBinding LineChartBinding { get { return _myItem.LineChartBindingHeader; } }

        
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Updates are stopped before base disposal so that the item's StartUpdate/StopUpdate pair
        /// stays balanced.
        /// </summary>
        public override void Dispose()
        {
            _myItem.StopUpdate(SN.A(85));
            base.Dispose();
        }

        /// <summary>
        /// Headers sort by the drive ID string. This reads Data, so it needs the item's Data and
        /// DriveID to be non-null.
        /// </summary>
        public override string SortDiscription { get { return Data.DriveID.Value; } }
    }
}
