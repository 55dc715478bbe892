namespace Item
{
    using Interfaces;
	using System.Windows;
	using ViewHelper;

	/// <summary>
	/// Defines the <see cref="Drive_List" />
	/// </summary>
	public sealed class Drive_List : ViewItem
	{
		/// <summary>
        /// Defines the driveItem
		/// </summary>
		private DriveItem driveItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="Drive_List"/> class.
        /// </summary>
        /// <param name="layer">The <see cref="int"/></param>
        /// <param name="DriveItem">The <see cref="DriveItem"/></param>
        /// <param name="ID">The <see cref="long"/></param>
        public Drive_List(DriveItem DriveItem, int layer, long ID, ISettings settings)
            : base(layer, DriveItem, ID, settings , SubContentType.Subwindow)
        {
            driveItem = DriveItem;

            RegisterHandler(@"PinHardDrive", () => driveItem.Pin());
            RegisterHandler(@"GetDriveDetails", () => driveItem.ShowList(this));
            RegisterHandler(@"OpenBackupList", () => driveItem.OpenShares(this));

            // Hide details until the availability check on the next line updates the drive state.
            Data.DetailsAvailable.Value = System.Windows.Visibility.Collapsed;
            driveItem.CheckDriveAvailability();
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
        /// Gets the sort discription.
        /// </summary>
        public override string SortDiscription
        {
            // Sorts list entries by the displayed text, for example "(C:)".
            get { return Data.DriveLetterDisplayed.Value; }
        }
    }
}
