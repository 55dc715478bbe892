namespace Item.Header
{
	using Interfaces;
	using Item;
	using System.Windows.Controls;
	using System.Windows.Input;
	using ViewHelper;

	/// <summary>
	/// Defines the <see cref="NetworkDeviceAnchorItem_Kachel" />
	/// </summary>
	public sealed class NetworkDeviceAnchorItem_Kachel : ViewItem, ICommand
	{
		#region private
		#endregion

		/// <summary>
		/// Defines the networkDeviceAnchorItem
		/// </summary>
		private NetworkDeviceAnchorItem networkDeviceAnchorItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkDeviceAnchorItem_Kachel" /> class.
		/// </summary>
		/// <param name="layer">The <see cref="int" /></param>
		/// <param name="NetworkDeviceAnchorItem">The <see cref="NetworkDeviceAnchorItem" /></param>
		/// <param name="ID">The <see cref="long" /></param>
		public NetworkDeviceAnchorItem_Kachel(NetworkDeviceAnchorItem NetworkDeviceAnchorItem, int layer, long ID, ISettings settings)
			: base(layer, NetworkDeviceAnchorItem, ID, settings , SubContentType.Subwindow)
		{
			networkDeviceAnchorItem = NetworkDeviceAnchorItem;

			// These keys differ from the list view's and must match the tile's bindings exactly.
			RegisterHandler(@"ShowSyncedItemListFromKachel",
							() => networkDeviceAnchorItem.OpenNetworkList(this));

			// Shows the license acceptance by pinning the item, as the list view does.
			RegisterHandler(@"ShowAcceptLicense",
							() => networkDeviceAnchorItem.Pin());

			RegisterHandler(@"PrepareContextMenu",
							() => networkDeviceAnchorItem.PrepareContextMenu());
			// Re-checks installation so the tile's attention overlay reflects the current state.
			networkDeviceAnchorItem.CheckNMInstallation();
		}

		/// <summary>
		/// Gets the Data
		/// </summary>
		public NetworkDeviceAnchorItem Data { get { return networkDeviceAnchorItem; } }

		/// <summary>
		/// Gets the BaseItemData
		/// </summary>
		public BaseItemData BaseItemData => networkDeviceAnchorItem.Data;

		/// <summary>
		/// Gets Context
		/// </summary>
		public MViewType<ContextMenu> Context => networkDeviceAnchorItem.ContextMenu;

		/// <summary>
		/// The Dispose
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
