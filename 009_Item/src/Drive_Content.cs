namespace Item
{
	using Interfaces;
	using System.Windows;
	using ViewHelper;

	/// <summary>
	/// Defines the <see cref="Drive_Content" />
	/// </summary>
	public sealed class Drive_Content : ViewItem
	{
		/// <summary>
		/// Defines the DriveItem
		/// </summary>
		private DriveItem driveItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="Drive_Content"/> class.
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <param name="DriveItem">The <see cref="DriveItem"/></param>
		/// <param name="ID">The <see cref="long"/></param>
		public Drive_Content(DriveItem DriveItem, int layer, long ID,ISettings settings, IUtilities utils)
			  : base(layer, DriveItem, ID, settings, SubContentType.None)
		{
			driveItem = DriveItem;

			// Handler keys must match the names used by the content view's bindings.
			RegisterHandler(@"PinHardDrive", () => driveItem.Pin());
			RegisterHandler(@"OpenBackupList", () => driveItem.OpenShares(this));
		    // Details start hidden; the availability check below decides whether they become
		    // visible.
		    Data.DetailsAvailable.Value = System.Windows.Visibility.Collapsed;
		    driveItem.CheckDriveAvailability();

        }

		/// <summary>
		/// Gets the Data
		/// </summary>
		public DriveItemData Data { get { return driveItem.Data; } }
    }
}
