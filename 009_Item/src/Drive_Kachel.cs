namespace Item
{
    using System.Windows.Controls;
    using Interfaces;
	using ViewHelper;

	/// <summary>
	/// Defines the <see cref="Drive_Kachel" />
	/// </summary>
	public sealed class Drive_Kachel : ViewItem
	{
		/// <summary>
		/// Defines the DriveItem
		/// </summary>
		private DriveItem driveItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="Drive_Kachel"/> class.
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <param name="DriveItem">The <see cref="DriveItem"/></param>
		/// <param name="ID">The <see cref="long"/></param>
		public Drive_Kachel(DriveItem DriveItem, int layer, long ID, ISettings settings)
			  : base(layer, DriveItem, ID, settings,SubContentType.Subwindow)
		{
			driveItem = DriveItem;

			// The tile has no availability check of its own; it reads whatever the shared
			// DriveItemData holds.
			RegisterHandler(@"ShowOverviewFromKachel",
							() => driveItem.ShowList(this));

		    RegisterHandler(@"PrepareContextMenu",
		                    () => driveItem.PrepareContextMenu());

            // Removing the tile unpins the drive.
            RegisterHandler(@"RemoveHardDrive",
                            () => driveItem.UnPin());
        }

        /// <summary>
        /// Gets the Data
        /// </summary>
        public DriveItemData Data { get { return driveItem.Data; } }

		/// <summary>
		/// The Dispose
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Gets Context
		/// </summary>
		public MViewType<ContextMenu> Context => driveItem.ContextMenu;
	}
}
