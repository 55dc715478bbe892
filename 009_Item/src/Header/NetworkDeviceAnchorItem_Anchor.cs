namespace Item.Header
{
	using Interfaces;
	using Item;
	using System.Windows.Input;
	using ViewHelper;

	/// <summary>
	/// List view of the network device anchor item
	/// </summary>
	public sealed class NetworkDeviceAnchorItem_Anchor : ViewItem, ICommand
	{
		#region private
		/// <summary>
		/// Defines the networkDeviceAnchorItem
		/// </summary>
		private NetworkDeviceAnchorItem networkDeviceAnchorItem;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkDeviceAnchorItem_Anchor"/> class.
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <param name="NetworkDeviceAnchorItem">The <see cref="NetworkDeviceAnchorItem"/></param>
		/// <param name="ID">The <see cref="long"/></param>
		public NetworkDeviceAnchorItem_Anchor(NetworkDeviceAnchorItem NetworkDeviceAnchorItem, int layer, long ID, ISettings settings)
			  : base(layer, NetworkDeviceAnchorItem, ID, settings, SubContentType.Subwindow)
		{
			networkDeviceAnchorItem = NetworkDeviceAnchorItem;

			// Handler keys are matched by name from the view; renaming breaks the binding.
			RegisterHandler(@"ShowSyncedItemList",
							() => networkDeviceAnchorItem.OpenNetworkList(this));
			// Accepting the license pins the item.
			RegisterHandler(@"AcceptLicense",
							  () => networkDeviceAnchorItem.Pin());

			// Refreshes the installation state whenever this list view is built, since the
			// component may have been installed or updated meanwhile.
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
