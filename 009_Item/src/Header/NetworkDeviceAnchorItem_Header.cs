namespace Item.Header
{
	using Interfaces;
	using Item;
	using System.Windows.Input;
	using ViewHelper;

	/// <summary>
	/// Header view of the network device anchor item
	/// </summary>
	public sealed class NetworkDeviceAnchorItem_Header : HeaderViewItem, IViewItemNotDragable, ICommand
	{
		private NetworkDeviceAnchorItem networkDeviceAnchorItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkDeviceAnchorItem_Header" /> class.
		/// </summary>
		public NetworkDeviceAnchorItem_Header(NetworkDeviceAnchorItem NetworkDeviceAnchorItem, int layer, long ID, ISettings settings)
			: base(NetworkDeviceAnchorItem, layer, ID, settings, SubContentType.None)
		{
			networkDeviceAnchorItem = NetworkDeviceAnchorItem;

			// The handler is bound by name; the view must use exactly this key.
			RegisterHandler(@"NavigateToNetworkDiscovery",
							() => networkDeviceAnchorItem.ButtonActionStart(this));
			// Re-checks installation each time a header is created so the view shows the current
			// state rather than the one from item construction.
			networkDeviceAnchorItem.CheckNMInstallation();
		}

		/// <summary>
		/// Gets the Data
		/// </summary>
		public NetworkDeviceAnchorItem Data { get { return networkDeviceAnchorItem; } }

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
