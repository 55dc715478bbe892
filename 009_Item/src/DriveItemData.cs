namespace Item
{
	using Interfaces;
	using System;
	using System.Windows;
	using ViewHelper;

	/// <summary>
	/// Container for drive item data
	/// </summary>
	[Serializable]
	public sealed class DriveItemData
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DriveItemData"/> class.
		/// </summary>
		private DriveItemData()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DriveItemData"/> class.
		/// </summary>
		/// <param name="utils">Utilities</param>
		/// <param name="itemID">Item ID</param>
		/// <param name="assocHardDrive">Associated hard drive ID</param>
		/// <param name="instanceName">Drive instance name</param>
		/// <param name="driveLetterForExplorer">Drive letter for windows explorer</param>
		/// <param name="capacity">Capacity</param>
		/// <param name="free">Free space</param>
		/// <param name="used">Used space</param>
		/// <param name="state">Detection state</param>
		public DriveItemData(IUtilities utils, Guid itemID, Guid assocHardDrive, string instanceName, string driveLetterForExplorer, long capacity, long free, long used, ItemDetectionState state)
		{
			// All view properties must exist before the assignments below write their Value.
			this.Init();

            DriveInstanceName.Value = instanceName;
			ID.Value = itemID;
		    DriveID.Value = assocHardDrive;
			// Wraps the letter for display: "C" becomes "(C:)". DriveLetterForExplorer keeps the
			// bare letter.
			DriveLetterDisplayed.Value = @"(" + driveLetterForExplorer + @":)";
			DriveLetterForExplorer.Value = driveLetterForExplorer;
			// Sizes are given in bytes and stored as formatted GB strings, so they cannot be used
			// for arithmetic afterwards.
			Capacity.Value = ConvertToGigaByte(capacity, utils);
			Used.Value = ConvertToGigaByte(used, utils);
			Free.Value = ConvertToGigaByte(free, utils);
			// Must come last: it resets the visibility flags and status image for the given state.
			this.SetDetectionState(state);
		}

        /// <summary>
        /// Gets or sets the local drive instance name.
        /// </summary>
        public MViewType<string> DriveInstanceName { get; set; }

        /// <summary>
        /// Gets or sets the item ID
        /// </summary>
        public MViewType<Guid> ID { get; set; }

        /// <summary>
        /// Gets or sets the drive ID
        /// </summary>
        public MViewType<Guid> DriveID { get; set; }

        /// <summary>
        /// Gets or sets the drive letter displayed
        /// </summary>
        public MViewType<string> DriveLetterDisplayed { get; set; }

		/// <summary>
		/// Gets or sets the drive letter for windows explorer
		/// </summary>
		public MViewType<string> DriveLetterForExplorer { get; set; }

		/// <summary>
		/// Gets or sets the capacity
		/// </summary>
		public MViewType<string> Capacity { get; set; }

		/// <summary>
		/// Gets or sets the used space.
		/// </summary>
		public MViewType<string> Used { get; set; }

		/// <summary>
		/// Gets or sets the free space.
		/// </summary>
		public MViewType<string> Free { get; set; }

		/// <summary>
		/// Gets or sets the status image.
		/// </summary>
		public MViewType<ImagesEnum> StatusImage { get; set; }

		/// <summary>
		/// Sets the details available.
		/// </summary>
		public MViewType<Visibility> DetailsAvailable { get; set; }

		/// <summary>
		/// Sets the in detection.
		/// </summary>
		public MViewType<Visibility> InDetection { get; set; }

		/// <summary>
		/// Gets or sets the hardware not available.
		/// </summary>
		public MViewType<Visibility> NotDetected { get; set; }

        /// <summary>
        /// Gets or sets the state of the view element link text.
        /// </summary>
        public MViewType<bool> LinkEnabled { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [detection succeeded].
		/// </summary>
		public MViewType<ItemDetectionState> DetectionState { get; set; }

		/// <summary>
		/// Do initialization
		/// </summary>
		private void Init()
		{
			// GUI
			DetailsAvailable = new MViewType<Visibility>(Visibility.Collapsed);
			// All indicators start collapsed; SetDetectionState decides which one to show.
			InDetection = new MViewType<Visibility>(Visibility.Collapsed);
			NotDetected = new MViewType<Visibility>(Visibility.Collapsed);
            LinkEnabled = new MViewType<bool>(false);
			DriveLetterForExplorer = new MViewType<string>(null);

			// "---" is shown until a real name and letter are set.
			DriveInstanceName = new MViewType<string>(@"---");
			DriveLetterDisplayed = new MViewType<string>(@"---");
			ID = new MViewType<Guid>(Guid.Empty);
			DriveID = new MViewType<Guid>(Guid.Empty);
			Capacity = new MViewType<string>(string.Empty);
			Used = new MViewType<string>(string.Empty);
			Free = new MViewType<string>(string.Empty);
			StatusImage = new MViewType<ImagesEnum>(ImagesEnum.iNone);
			// Defaults to access denied, so data built with the private constructor shows no
			// details.
			DetectionState = new MViewType<ItemDetectionState>(ItemDetectionState.UserInterfaceAccessDenied);
		}

		/// <summary>
		/// Convert to GB
		/// </summary>
		/// <param name="value">Byte value</param>
		/// <returns>GB value as string</returns>
		private string ConvertToGigaByte(long value, IUtilities utils)
		{
			// "{0:F}" uses the current culture with two decimals, so a value of 1.5 GB becomes
			// "1.50" or "1,50".
			return string.Format("{0:F}", utils.ConvertDoubleValue(ConversionFactor.ByteToGB, value));
		}

		/// <summary>
		/// Set no user interface access state
		/// </summary>
		private void SetNoUserInterfaceAccessState()
		{
			DetailsAvailable.Value = Visibility.Collapsed;
			StatusImage.Value = ImagesEnum.NoUserInterfaceAccess;
			// Access denied is shown through the same NotDetected indicator as missing hardware.
			NotDetected.Value = Visibility.Visible;
		}

		/// <summary>
		/// Set In Detection State
		/// </summary>
		private void SetInDetectionState()
		{
			DetailsAvailable.Value = Visibility.Collapsed;
			StatusImage.Value = ImagesEnum.Pending;
			InDetection.Value = Visibility.Visible;
		}

		/// <summary>
		/// Set Drive Available State
		/// </summary>
		private void SetDriveAvailableState()
		{
			DetailsAvailable.Value = Visibility.Visible;
			// A detected drive shows no status image, only the details.
			StatusImage.Value = ImagesEnum.iNone;
		}

		/// <summary>
		/// Reset all UI states
		/// </summary>
		private void PurgeUIStates()
		{
			DetailsAvailable.Value = Visibility.Collapsed;
			InDetection.Value = Visibility.Collapsed;
			NotDetected.Value = Visibility.Collapsed;
			StatusImage.Value = ImagesEnum.iNone;
		}

		/// <summary>
		/// Fills from.
		/// </summary>
		/// <param name="dataContainer">The data container.</param>
		/// <returns></returns>
		public bool FillFrom(DriveItemData dataContainer)
		{
			// Stays false unless at least one Merge reports a change; the caller uses it to decide
			// whether to refresh.
			bool updated = false;

            // ID and DriveID are not merged, so this instance keeps its own identity and only
            // display values are copied.
            DriveInstanceName.Merge(dataContainer.DriveInstanceName.Value,ref updated);
			DriveLetterForExplorer.Merge(dataContainer.DriveLetterForExplorer.Value, ref updated);
			DriveLetterDisplayed.Merge(dataContainer.DriveLetterDisplayed.Value, ref updated);
			Capacity.Merge(dataContainer.Capacity.Value, ref updated);
			Used.Merge(dataContainer.Used.Value, ref updated);
			Free.Merge(dataContainer.Free.Value, ref updated);

			// Visibility flags are merged as values rather than recomputed from the detection
			// state, so both containers must already be consistent.
			DetectionState.Merge(dataContainer.DetectionState.Value, ref updated);
			StatusImage.Merge(dataContainer.StatusImage.Value, ref updated);
			InDetection.Merge(dataContainer.InDetection.Value, ref updated);
			NotDetected.Merge(dataContainer.NotDetected.Value, ref updated);
			DetailsAvailable.Merge(dataContainer.DetailsAvailable.Value, ref updated);

			return updated;
		}

		/// <summary>
		/// Sets the state of the detection.
		/// </summary>
		/// <param name="state">The state.</param>
		public void SetDetectionState(ItemDetectionState state)
		{
			this.DetectionState.Value = state;
			// Reset every indicator before applying the new state so flags from a previous state
			// never stay visible.
			this.PurgeUIStates();

			switch (state)
			{
				case ItemDetectionState.UserInterfaceAccessDenied:
					{
						this.SetNoUserInterfaceAccessState();
						break;
					}
				case ItemDetectionState.Pending:
					{
						this.SetInDetectionState();
						break;
					}
				case ItemDetectionState.DriveAvailable:
					{
						this.SetDriveAvailableState();
						break;
					}
				// Other states leave every indicator collapsed and no status image.
				default:
					{
						break;
					}
			}
		}
	}
}
