/*
 * A list-style header view that forwards four named commands to its owning
 * ConnectionOverviewHeader, passing itself so the owner knows which view acted. Construction calls
 * StartOverviewHeader and Dispose calls StopOverviewHeader before base disposal, so each instance
 * brackets one start/stop pair on the owner.
 */
namespace Item.Header
{
	public sealed class ConnectionOverviewHeader_List :
		HeaderViewItem,
		Interfaces.IViewItemNotDragable,
		System.Windows.Input.ICommand
	{
        private ConnectionOverviewHeader _connectionOverviewHeader;

		public ConnectionOverviewHeader_List(ConnectionOverviewHeader connectionOverviewHeader, int layer, long ID, Interfaces.ISettings settings)
			: base(connectionOverviewHeader, layer, ID, settings, SubContentType.None)
        {
            _connectionOverviewHeader = connectionOverviewHeader;
            RegisterHandler("CanClose_Execute", delegate { _connectionOverviewHeader.CloseHeader(this); });
            RegisterHandler("ToggleAutomaticSwitch_Execute", delegate { _connectionOverviewHeader.ToggleAutomaticSwitch(this); });
            RegisterHandler("ReScan_Execute", delegate { _connectionOverviewHeader.ReScan(this); });
            RegisterHandler("CollapseConnect_Execute", delegate { _connectionOverviewHeader.CollapseConnect_Execute(this); });
            _connectionOverviewHeader.StartOverviewHeader();
        }

        /// <summary>
        /// Read through from the owner on every access and not stored here, so it always reflects
        /// the owner's current data.
        /// </summary>
        public ConnectionOverviewData Data
        {
            get { return _connectionOverviewHeader.Data; }
        }

        public override void Dispose()
        {
            _connectionOverviewHeader.StopOverviewHeader();

			base.Dispose();
        }
    }
}
