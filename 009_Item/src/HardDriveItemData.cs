using Interfaces;
using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// Conatins all the informations about the hard drive.
    /// These should be properties to support the view update mechanism.
    /// </summary>
    public sealed class HardDriveItemData : BaseItemData
    {
        /// <summary>
        /// Health Icons is shown or not?
        /// True -> shown
        /// False -> hidden
        /// </summary>
        private MViewType<bool> healthInfo;
        /// <summary>
        /// Gets the health icons is shown or not.
        /// True -> shown
        /// False -> hidden
        /// </summary>
        public MViewType<bool> HealthInfo
        {
            get { return this.healthInfo; }
            set { this.healthInfo = value; }
        }

        /// <summary>
        /// Health Icons' error icons is shown or not?
        /// True -> shown
        /// False -> hidden
        /// </summary>
        private MViewType<bool> healthProblem;
        /// <summary>
        /// Gets or sets the health icons' error icons is shown or not.
        /// True -> shown
        /// False -> hidden
        /// </summary>
        public MViewType<bool> HealthProblem
        {
            get { return this.healthProblem; }
            set { this.healthProblem = value; }
        }

        /// <summary>
        /// Smart star icons.
        /// </summary>
        private MViewType<ImagesEnum> smartState;

        /// <summary>
        /// Gets or sets the smart star icons.
        /// </summary>
        public MViewType<ImagesEnum> SmartState
        {
            get { return this.smartState; }
            set { this.smartState = value; }
        }

        /// <summary>
        /// Smart charts grid star icons visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> smartStateVisibility;
    
        /// <summary>
        /// Gets or sets the smart charts grid star icons visibility.
        /// </summary>
        public MViewType<System.Windows.Visibility> SmartStateVisibility
        {
            get { return this.smartStateVisibility; }
            set { this.smartStateVisibility = value; }
        }

        /// <summary>
        /// Temperature warning gird is shown or not?
        /// </summary>
        private MViewType<System.Windows.Visibility> temperatureWarning;

        /// <summary>
        /// Gets or sets the temperature warning gird is shown or not?
        /// </summary>
        public MViewType<System.Windows.Visibility> TemperatureWarning
        {
            get { return this.temperatureWarning; }
            set { this.temperatureWarning = value; }
        }

        /// <summary>
        /// Temperature above 54 degree warning grid visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> temperatureAbove54Degree;

        /// <summary>
        /// Gets or sets the temperature above 54 degree warning grid visibility.
        /// </summary>
        public MViewType<System.Windows.Visibility> TemperatureAbove54Degree
        {
            get { return this.temperatureAbove54Degree; }
            set { this.temperatureAbove54Degree = value; }
        }

        /// <summary>
        /// Temperature too low warning grid visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> temperatureTooLowWarning;

        /// <summary>
        /// Gets or sets the temperature too low warning grid visibility.
        /// </summary>
        public MViewType<System.Windows.Visibility> TemperatureTooLowWarning
        {
            get { return this.temperatureTooLowWarning; }
            set { this.temperatureTooLowWarning = value; }
        }

        /// <summary>
        /// Temperature is below 15 C warning grid visibility
        /// </summary>
        private MViewType<System.Windows.Visibility> temperatureBelow15Warning;

        /// <summary>
        /// Gets or sets the Temperature is below 15 C warning grid visibility
        /// </summary>
        public MViewType<System.Windows.Visibility> TemperatureBelow15Warning
        {
            get { return this.temperatureBelow15Warning; }
            set { this.temperatureBelow15Warning = value; }
        }

        /// <summary>
        /// Sector warning grid visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> sectorWarning;

        /// <summary>
        /// Gets or sets the sector warning grid visibility.
        /// </summary>
        public MViewType<System.Windows.Visibility> SectorWarning
        {
            get { return this.sectorWarning; }
            set { this.sectorWarning = value; }
        }

        /// <summary>
        /// Temperature grid visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> tempVis;

        /// <summary>
        /// Gets or sets the temperature grid visibility.
        /// </summary>
        public MViewType<System.Windows.Visibility> TempVis
        {
            get { return this.tempVis; }
            set { this.tempVis = value; }
        }

        /// <summary>
        /// Smart starts grid visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> smartStartsVis;
        /// <summary>
        /// Gets or sets the smart starts grid visibility.
        /// </summary>
        public MViewType<System.Windows.Visibility> SmartStartsVis
        {
            get { return this.smartStartsVis; }
            set { this.smartStartsVis = value; }
        }

        /// <summary>
        /// Power on grid visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> powerOnVis;

        /// <summary>
        /// Gets or sets the power on grid visibility.
        /// </summary>
        public MViewType<System.Windows.Visibility> PowerOnVis
        {
            get { return this.powerOnVis; }
            set { this.powerOnVis = value; }
        }

        /// <summary>
        /// Rotates per minute grid visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> rotationsVis;
        /// <summary>
        /// Gets or sets the rotates per minute grid visibility.
        /// </summary>
        public MViewType<System.Windows.Visibility> RotationsVis
        {
            get { return this.rotationsVis; }
            set { this.rotationsVis = value; }
        }

        /// <summary>
        /// Temperature grid red text visible on or not?
        /// </summary>
        private MViewType<bool> temperatureWarningRedText;

        /// <summary>
        /// Gets or sets the text color of the temperature warning grid. 
        /// True -> red
        /// False -> some standard color 
        /// </summary>
        public MViewType<bool> TemperatureWarningRedText
        {
            get { return this.temperatureWarningRedText; }
            set { this.temperatureWarningRedText = value; }
        }

        /// <summary>
        /// Temperature grid blue text visible on or not?
        /// </summary>
        private MViewType<bool> temperatureWarningBlueText;

        /// <summary>
        /// Gets or sets the value indicating whether temperature text is blue.
        /// </summary>
        /// <value>
        /// The temperature warning color of the blue text.
        /// </value>
        public MViewType<bool> TemperatureWarningBlueText
        {
            get { return this.temperatureWarningBlueText; }
            set { this.temperatureWarningBlueText = value; }
        }

        /// <summary>
        /// The in detection icon is visible or not?
        /// </summary>
        private MViewType<System.Windows.Visibility> inDetection;
        /// <summary>
        /// Gets or sets the visibility of the in detection icon.
        /// </summary>
        public MViewType<System.Windows.Visibility> InDetection
        {
            get { return this.inDetection; }
            set { this.inDetection = value; }
        }

        /// <summary>
        /// Value indicating whether the not detected icon visibility.
        /// </summary>
        private MViewType<System.Windows.Visibility> notDetected;

        /// <summary>
        /// Gets or sets the visibility of the not detected icon.
        /// </summary>
        public MViewType<System.Windows.Visibility> NotDetected
        {
            get { return this.notDetected; }
            set { this.notDetected = value; }
        }

        /// <summary>
        /// The status image.
        /// </summary>
        private MViewType<ImagesEnum> statusImage;
        /// <summary>
        /// Gets or sets icons of slide.
        /// </summary>
        /// <value>
        /// The status image.
        /// </value>
        public MViewType<ImagesEnum> StatusImage
        {
            get { return this.statusImage; }
            set { this.statusImage = value; }
        }

        /// <summary>
        /// The drive ID.
        /// </summary>
        private MViewType<string> driveID;

        /// <summary>
        /// Gets or sets the drive ID.
        /// </summary>
        public MViewType<string> DriveID
        {
            get { return this.driveID; }
            set { this.driveID = value; }
        }

        /// <summary>
        /// The drive letter.
        /// </summary>
        private MViewType<string> driveLetter;
        /// <summary>
        /// Gets or sets the drive letter.
        /// </summary>
        public MViewType<string> DriveLetter
        {
            get { return this.driveLetter; }
            set { this.driveLetter = value; }
        }

        /// <summary>
        /// The harddrive guid.
        /// </summary>
        private MViewType<Guid> id;

        /// <summary>
        /// Gets or sets the harddrive GUID.
        /// </summary>
        public MViewType<Guid> ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// The pssibilit SMART is available or not.
        /// </summary>
        private MViewType<bool> isSmartAvailable;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is SMART available.
        /// </summary>
        public MViewType<bool> IsSmartAvailable
        {
            get { return this.isSmartAvailable; }
            set { this.isSmartAvailable = value; }
        }

        /// <summary>
        /// The SMART temperature value.
        /// </summary>
        private MViewType<string> smartTemperature;

        /// <summary>
        /// Gets or sets the SMART temperature value.
        /// </summary>
        public MViewType<string> SmartTemperature
        {
            get { return this.smartTemperature; }
            set { this.smartTemperature = value; }
        }

        /// <summary>
        /// SMART starts value.
        /// </summary>
        private MViewType<string> smartStarts;

        /// <summary>
        /// Gets or sets the SMART starts.
        /// </summary>
        /// <value>
        /// The SMART starts.
        /// </value>
        public MViewType<string> SmartStarts
        {
            get { return this.smartStarts; }
            set { this.smartStarts = value; }
        }

        /// <summary>
        /// SMART power on count.
        /// </summary>
        private MViewType<string> smartPowerOnTimeCount;

        /// <summary>
        /// Gets or sets the smart power on time count.
        /// </summary>
        /// <value>
        /// The smart power on time count.
        /// </value>
        public MViewType<string> SmartPowerOnTimeCount
        {
            get { return this.smartPowerOnTimeCount; }
            set { this.smartPowerOnTimeCount = value; }
        }

        /// <summary>
        /// SMART rotation value.
        /// </summary>
        private MViewType<string> smartRotations;

        /// <summary>
        /// Gets or sets the smart rotations.
        /// </summary>
        /// <value>
        /// The smart rotations.
        /// </value>
        public MViewType<string> SmartRotations
        {
            get { return this.smartRotations; }
            set { this.smartRotations = value; }
        }

        /// <summary>
        /// Harddisck Write rate.
        /// </summary>
        private MViewType<string> writeRate;

        /// <summary>
        /// Gets or sets the write rate.
        /// </summary>
        /// <value>
        /// The write rate.
        /// </value>
        public MViewType<string> WriteRate
        {
            get { return this.writeRate; }
            set { this.writeRate = value; }
        }

        /// <summary>
        /// Harddisk read rate value.
        /// </summary>
        private MViewType<string> readRate;

        /// <summary>
        /// Gets or sets the read rate.
        /// </summary>
        /// <value>
        /// The read rate.
        /// </value>
        public MViewType<string> ReadRate
        {
            get { return this.readRate; }
            set { this.readRate = value; }
        }

        /// <summary>
        /// Harddisck capacity value.
        /// </summary>
        private MViewType<string> capacity;

        /// <summary>
        /// Gets or sets the capacity.
        /// </summary>
        public MViewType<string> Capacity
        {
            get { return this.capacity; }
            set { this.capacity = value; }
        }

        /// <summary>
        /// Hardisck serial number value.
        /// </summary>
        private MViewType<string> serialNumber;

        /// <summary>
        /// Gets or sets the serial number of the hard disk if support is available
        /// </summary>
        public MViewType<string> SerialNumber
        {
            get { return this.serialNumber; }
            set { this.serialNumber = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardDriveItemData" /> class.
        /// </summary>
        public HardDriveItemData()
        {
            // The parameterless constructor only sets the defaults, so the item shows sample
            // values.
            this.InitializeData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardDriveItemData" /> class.
        /// </summary>
        /// <param name="hardDiskInfo">The hard disk info.</param>
        /// <param name="utils">The utils.</param>
        public HardDriveItemData(HardDiskInformationSource.HardDiskInformation hardDiskInfo, IUtilities utils)
        {
            // The defaults must exist first, because the code below writes into the Value of each
            // wrapper.
            this.InitializeData();

            // The branch below depends on this value. In the else case the per-value grids keep
            // the Collapsed defaults from InitializeData.
            this.IsSmartAvailable.Value = hardDiskInfo.SmartAvailable;

            if (this.IsSmartAvailable.Value)
            {
                this.SmartStateVisibility.Value = System.Windows.Visibility.Visible;
                this.SetHealthStates(hardDiskInfo.Health.Reason);
                // Each grid is visible only when its bit is set in WhichSmartValuesAreValid. The
                // text for the same field falls back to "-" through GetSmartValue below.
                this.TempVis.Value = (HardDiskInformationSource.HardDiskInformation.IsSet(
                    HardDiskInformationSource.HardDiskInformation.ValidFields.Temperature,
                    hardDiskInfo.WhichSmartValuesAreValid))
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
                this.SmartStartsVis.Value = (HardDiskInformationSource.HardDiskInformation.IsSet(
                    HardDiskInformationSource.HardDiskInformation.ValidFields.Starts,
                    hardDiskInfo.WhichSmartValuesAreValid))
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
                this.PowerOnVis.Value = (HardDiskInformationSource.HardDiskInformation.IsSet(
                    HardDiskInformationSource.HardDiskInformation.ValidFields.PowerOnTime,
                    hardDiskInfo.WhichSmartValuesAreValid))
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
                this.RotationsVis.Value = (HardDiskInformationSource.HardDiskInformation.IsSet(
                    HardDiskInformationSource.HardDiskInformation.ValidFields.RotationsPerMinute,
                    hardDiskInfo.WhichSmartValuesAreValid))
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
            }
            else
            {
                // Without SMART the health reason is ignored, and None is passed only to reset the
                // warnings and overlays.
                this.SmartStateVisibility.Value = System.Windows.Visibility.Collapsed;
                this.SetHealthStates(MInfraIS3IF.Info.HealthReason.unknown);
            }

            // This must run after SetHealthStates, because that method resets SmartState through
            // SetOverlayAllHidden and would overwrite the icon. Without SMART the health is still
            // read here, so the star follows Health.State either way.
            this.SmartState.Value = this.GetImage(hardDiskInfo.Health);
            // The numeric id is prefixed, for example DriveID 0 gives "Drive0".
            this.DriveID.Value = "Drive" + hardDiskInfo.DriveID.ToString();
            this.ID.Value = hardDiskInfo.ID;
            this.DriveLetter.Value = this.GetDriveLetterString(hardDiskInfo.DriveLetters);
            // The formatted string is built even for an invalid field. GetSmartValue then discards
            // it and returns "-".
            this.SmartStarts.Value =
                this.GetSmartValue(HardDiskInformationSource.HardDiskInformation.ValidFields.Starts,
                hardDiskInfo.WhichSmartValuesAreValid,
                string.Format("{0} startos", hardDiskInfo.NoOfStarts));
            this.SmartTemperature.Value =
                this.GetSmartValue(HardDiskInformationSource.HardDiskInformation.ValidFields.Temperature,
                hardDiskInfo.WhichSmartValuesAreValid,
                string.Format("{0} °C", hardDiskInfo.TemperatureInCelcius));
            this.SmartPowerOnTimeCount.Value =
                this.GetSmartValue(HardDiskInformationSource.HardDiskInformation.ValidFields.PowerOnTime,
                hardDiskInfo.WhichSmartValuesAreValid,
                string.Format("{0} óra", hardDiskInfo.NoOfOperatingHours));
            this.SmartRotations.Value =
                this.GetSmartValue(HardDiskInformationSource.HardDiskInformation.ValidFields.RotationsPerMinute,
                hardDiskInfo.WhichSmartValuesAreValid,
                string.Format("{0} rpm", hardDiskInfo.RevolutionsPerMin));
            this.SerialNumber.Value = this.GetSmartValue(
                HardDiskInformationSource.HardDiskInformation.ValidFields.SerialNumber,
                hardDiskInfo.WhichSmartValuesAreValid,
                hardDiskInfo.SerialNumber);
            // Capacity arrives in MB and is converted to GB by the utilities before formatting.
            this.Capacity.Value = this.GetSmartValue(
                HardDiskInformationSource.HardDiskInformation.ValidFields.Capacity,
                hardDiskInfo.WhichSmartValuesAreValid,
                string.Format(
                    "{0} GB",
                     utils.ConvertDoubleValue(ConversionFactor.MBToGB,
                        hardDiskInfo.Capacity)));
        }

        /// <summary>
        /// Initializes the data variables.
        /// </summary>
        private void InitializeData()
        {
            // These are sample values the view shows until the constructor with hard disk data
            // overwrites them. The parameterless constructor keeps them as they are.
            this.SmartState = new MViewType<ImagesEnum>(ImagesEnum.StatusGood);
            this.SmartStateVisibility = new MViewType<System.Windows.Visibility>(System.Windows.Visibility.Visible);
            this.TemperatureWarning = new MViewType<System.Windows.Visibility>(System.Windows.Visibility.Collapsed);
            this.TemperatureAbove54Degree = new MViewType<Visibility>(Visibility.Collapsed);
            this.TemperatureTooLowWarning = new MViewType<Visibility>(Visibility.Collapsed);
            this.TemperatureBelow15Warning = new MViewType<Visibility>(Visibility.Collapsed);
            this.TempVis = new MViewType<System.Windows.Visibility>(System.Windows.Visibility.Collapsed);
            this.SmartStartsVis = new MViewType<System.Windows.Visibility>(System.Windows.Visibility.Collapsed);
            this.PowerOnVis = new MViewType<System.Windows.Visibility>(System.Windows.Visibility.Collapsed);
            this.RotationsVis = new MViewType<System.Windows.Visibility>(System.Windows.Visibility.Collapsed);
            this.TemperatureWarningRedText = new MViewType<bool>(false);
            this.TemperatureWarningBlueText = new MViewType<bool>(false);
            this.SectorWarning = new MViewType<System.Windows.Visibility>(System.Windows.Visibility.Collapsed);
            this.HealthProblem = new MViewType<bool>(false);
            this.HealthInfo = new MViewType<bool>(false);
            this.InDetection = new MViewType<Visibility>(Visibility.Collapsed);
            this.NotDetected = new MViewType<Visibility>(Visibility.Collapsed);
            this.StatusImage = new MViewType<ImagesEnum>(ImagesEnum.Warning);
            // The base overlay starts hidden, matching the collapsed warning grids.
            base.SetHiddenOverlayHidden();
            this.DriveID = new MViewType<string>("DriveA");
            this.DriveLetter = new MViewType<string>("DriveC");
            this.ID = new MViewType<Guid>(Guid.Empty);
            this.IsSmartAvailable = new MViewType<bool>(true);
            this.SmartTemperature = new MViewType<string>("45°C");
            this.SmartStarts = new MViewType<string>("12 start");
            this.SmartPowerOnTimeCount = new MViewType<string>("12345 h");
            this.SmartRotations = new MViewType<string>("7200 rpm");
            this.WriteRate = new MViewType<string>("12345 MB/s");
            this.ReadRate = new MViewType<string>("99999 mB/s");
            // Capacity and serial number start empty rather than with sample text.
            this.Capacity = new MViewType<string>(string.Empty);
            this.SerialNumber = new MViewType<string>(string.Empty);
        }

        /// <summary>
        /// Gets the SMART value.
        /// </summary>
        /// <param name="field">The field to check.</param>
        /// <param name="validFields">Contains informaiton about which value is valid.</param>
        /// <param name="value">The value returned if the field is valid.</param>
        /// <returns>Returns the SMART value, or "-" if the field is not valid.</returns>
        private string GetSmartValue(
            HardDiskInformationSource.HardDiskInformation.ValidFields field,
            HardDiskInformationSource.HardDiskInformation.ValidFields validFields,
            string value)
        {
            // "-" is the placeholder for any value the drive did not report as valid.
            if (!HardDiskInformationSource.HardDiskInformation.IsSet(field, validFields))
            {
                return "-";
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="health">The health.</param>
        /// <returns>The image belonging to the health state.</returns>
        private ImagesEnum GetImage(MInfraIS3IF.Info.SMARTHealth health)
        {
            // Unknown and any other state fall through to the grey star.
            switch (health.State)
            {
                case MInfraIS3IF.Info.HealthState.critical:
                    return ImagesEnum.SmartStarRed;
                case MInfraIS3IF.Info.HealthState.good:
                    return ImagesEnum.StatusGood;
                case MInfraIS3IF.Info.HealthState.alert:
                    return ImagesEnum.SmartStarYellow;
                case MInfraIS3IF.Info.HealthState.unknown:
                default:
                    return ImagesEnum.SmartStarGrey;
            }
        }

        /// <summary>
        /// Gets the drive letter string.
        /// </summary>
        /// <param name="letters">The letters.</param>
        /// <returns>The drive letters, one per line.</returns>
        private string GetDriveLetterString(List<string> letters)
        {
            // The list is checked for null before it is iterated.
            ParameterTester.TestObjectArgumentsOnNull(letters);
            StringBuilder sb = new StringBuilder();
            foreach (string item in letters)
            {
                // Entries are separated by a newline and a tab, with nothing after the last one.
                // For example, ["C:", "D:"] gives "C:\n\tD:", and an empty list gives an empty
                // string.
                sb.AppendFormat(
                    "{0}{1}",
                    item,
                    ((letters.Last() != item) ? "\n\t" : string.Empty));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Fills the properties with the given container.
        /// </summary>
        /// <param name="dataContainer">The data container.</param>
        /// <returns>
        /// true, if at least one property is refilled.
        /// false, otherwise.
        /// </returns>
        public bool FillFrom(HardDriveItemData dataContainer)
        {
            bool refilled = false;
            // Every Merge runs, and none is skipped after an earlier change, so all properties
            // take the container's values. Each call sets refilled by ref when its value changed,
            // which is what this method returns.
            bool healthInfoMerged = this.HealthInfo.Merge(dataContainer.HealthInfo.Value, ref refilled);
            this.HealthProblem.Merge(dataContainer.HealthProblem.Value, ref refilled);
            bool smartStateMerged = this.SmartState.Merge(dataContainer.SmartState.Value, ref refilled);
            bool smartStateVisibilityMerged = this.SmartStateVisibility.Merge(dataContainer.SmartStateVisibility.Value, ref refilled);

            bool temperatureWarningMerged = this.TemperatureWarning.Merge(dataContainer.TemperatureWarning.Value, ref refilled);
            bool temperatureBelow15Merged = this.TemperatureBelow15Warning.Merge(dataContainer.TemperatureBelow15Warning.Value, ref refilled);
            bool temperatureAbove54Merged = this.TemperatureAbove54Degree.Merge(dataContainer.TemperatureAbove54Degree.Value, ref refilled);
            bool temperatureTooLowMerged = this.TemperatureTooLowWarning.Merge(dataContainer.TemperatureTooLowWarning.Value, ref refilled);

            bool sectorWarningMerged = this.SectorWarning.Merge(dataContainer.SectorWarning.Value, ref refilled);
            bool redTextMerged = this.TemperatureWarningRedText.Merge(dataContainer.TemperatureWarningRedText.Value, ref refilled);
            bool blueTextMerged = this.TemperatureWarningBlueText.Merge(dataContainer.TemperatureWarningBlueText.Value, ref refilled);
            bool statusImageMerged = this.StatusImage.Merge(dataContainer.StatusImage.Value, ref refilled);

            bool inDetectionMerged = this.InDetection.Merge(dataContainer.InDetection.Value, ref refilled);
            bool notDetectedMerged = this.NotDetected.Merge(dataContainer.NotDetected.Value, ref refilled);

            bool driveIdMerged = this.DriveID.Merge(dataContainer.DriveID.Value, ref refilled);
            this.DriveLetter.Merge(dataContainer.DriveLetter.Value, ref refilled);
            
            bool smartAvailableMerged = this.IsSmartAvailable.Merge(dataContainer.IsSmartAvailable.Value, ref refilled);
            bool smartTemperatureMerged = this.SmartTemperature.Merge(dataContainer.SmartTemperature.Value, ref refilled);
            bool smartStartsMerged = this.SmartStarts.Merge(dataContainer.SmartStarts.Value, ref refilled);
            bool powerOnTimeMerged = this.SmartPowerOnTimeCount.Merge(dataContainer.SmartPowerOnTimeCount.Value, ref refilled);
            bool rotationsMerged = this.SmartRotations.Merge(dataContainer.SmartRotations.Value, ref refilled);
            
            this.WriteRate.Merge(dataContainer.WriteRate.Value, ref refilled);

            bool readRateMerged = this.ReadRate.Merge(dataContainer.ReadRate.Value, ref refilled);

            bool tempVisMerged = this.TempVis.Merge(dataContainer.TempVis.Value, ref refilled);
            bool rotationsVisMerged = this.RotationsVis.Merge(dataContainer.RotationsVis.Value, ref refilled);
            bool powerOnVisMerged = this.PowerOnVis.Merge(dataContainer.PowerOnVis.Value, ref refilled);
            this.SmartStartsVis.Merge(dataContainer.SmartStartsVis.Value, ref refilled);
            bool capacityMerged = this.Capacity.Merge(dataContainer.Capacity.Value, ref refilled);
            bool serialNumberMerged = this.SerialNumber.Merge(dataContainer.SerialNumber.Value, ref refilled);
            // The base class merges its own properties into the same refilled flag before the
            // result is returned.
            base.FillFrom(dataContainer, ref refilled);
            return refilled;
        }

        /// <summary>
        /// Sets the state of the detection.
        /// </summary>
        /// <param name="state">The state.</param>
        public void SetDetectionState(ItemDetectionState state)
        {
            // While a drive is being detected or was not found, SMART data is treated as
            // unavailable. Ready leaves IsSmartAvailable unchanged.
            if (state == ItemDetectionState.DetectionInProgress
                || state == ItemDetectionState.NotDetected)
            {
                this.IsSmartAvailable.Value = false;
            }

            this.SetOverlay(state);
        }

        /// <summary>
        /// Sets the overlay.
        /// </summary>
        /// <param name="state">The state.</param>
        protected void SetOverlay(ItemDetectionState state)
        {
            switch (state)
            {
                case ItemDetectionState.DetectionInProgress:
                    this.SetOverlay_InDetection();
                    break;
                case ItemDetectionState.NotDetected:
                    this.SetOverlay_NotDetected();
                    break;
                // Ready leaves the current overlays untouched and does not clear an earlier
                // InDetection or NotDetected overlay.
                case ItemDetectionState.Ready:
                    break;
                // Any state not listed is shown as not detected.
                default:
                    this.SetOverlay_NotDetected();
                    break;
            }
        }

        /// <summary>
        /// Sets the overlay_ all hidden.
        /// </summary>
        private void SetOverlayAllHidden()
        {
            // This clears the health and detection indicators and the temperature text colors. It
            // does not touch the data strings or the per-value grid visibilities.
            this.HealthInfo.Value = false;
            this.HealthProblem.Value = false;
            this.TemperatureWarning.Value = System.Windows.Visibility.Collapsed;
            this.TemperatureAbove54Degree.Value = Visibility.Collapsed;
            this.TemperatureBelow15Warning.Value = Visibility.Collapsed;
            this.TemperatureTooLowWarning.Value = Visibility.Collapsed;
            this.SectorWarning.Value = System.Windows.Visibility.Collapsed;
            this.InDetection.Value = Visibility.Collapsed;
            this.NotDetected.Value = Visibility.Collapsed;
            this.TemperatureWarningBlueText.Value = false;
            this.TemperatureWarningRedText.Value = false;
            this.StatusImage.Value = ImagesEnum.Warning;
            base.SetHiddenOverlayHidden();
            // SmartState goes back to the good icon here, so any caller wanting a health-based
            // star must set it afterwards.
            this.SmartState.Value = ImagesEnum.StatusGood;
        }

        /// <summary>
        /// Sets the overlay_ in detection.
        /// </summary>
        protected void SetOverlay_InDetection()
        {
            // Reset first so only this overlay is visible. StatusImage is then changed from the
            // Warning value the reset left.
            this.SetOverlayAllHidden();
            this.InDetection.Value = System.Windows.Visibility.Visible;
            this.StatusImage.Value = ImagesEnum.Spinner;
            base.SetHiddenOverlayHelp();
        }

        /// <summary>
        /// Sets the overlay_ not detected.
        /// </summary>
        protected void SetOverlay_NotDetected()
        {
            // Same reset first, so the health warnings from the last SMART read are hidden behind
            // the error overlay.
            this.SetOverlayAllHidden();
            this.NotDetected.Value = System.Windows.Visibility.Visible;
            this.StatusImage.Value = ImagesEnum.i92_Fehler;
            base.SetHiddenOverlayError();
        }

        /// <summary>
        /// Determines whether left value is present in at least one of the right values.
        /// </summary>
        /// <param name="left">The left value.</param>
        /// <param name="right">The right values.</param>
        /// <returns>
        /// <c>true</c> if all flags of at least one right value are set in the left value; otherwise, <c>false</c>.
        /// </returns>
        private bool IsOneOf(MInfraIS3IF.Info.HealthReason left, params MInfraIS3IF.Info.HealthReason[] right)
        {
            // With params, a caller passing an explicit null gets a null array rather than an
            // empty one.
            if (right == null)
            {
                return false;
            }

            // Once a match is found, the seed value true is carried through the rest of the items.
            // A right value matches only when all of its flags are set in left. For example, with
            // left = A|B, r = A matches and r = A|C does not.
            return right.Aggregate(false, (f, r) => (f) ? true : (left & r) == r);
        }

        /// <summary>
        /// Sets the states of the hard drive icons and texts according to the given argument.
        /// </summary>
        /// <param name="healthReason">The health reason.</param>
        private void SetHealthStates(MInfraIS3IF.Info.HealthReason healthReason)
        {
            // Clear every warning, flag and overlay first so nothing from an earlier reason stays
            // visible. This reset also puts SmartState back to StatusGood, which is why the
            // constructor sets SmartState only after calling this method.
            this.SetOverlayAllHidden();

            // The blocks below are separate ifs, not else-ifs, so several reasons can apply at
            // once. A later block overrides StatusImage, HealthInfo, HealthProblem and the base
            // overlay, but the warning grids set by earlier blocks stay visible. For example,
            // TemperatureTooLow | SectorsCount gives StatusImage Attention and HealthInfo false,
            // while TemperatureTooLowWarning stays Visible.
            if (this.IsOneOf(healthReason, MInfraIS3IF.Info.HealthReason.TemperatureBelove15Degree))
            {
                this.HealthInfo.Value = true;
                this.HealthProblem.Value = false;
                this.TemperatureBelow15Warning.Value = System.Windows.Visibility.Visible;
                this.StatusImage.Value = ImagesEnum.i07_Infos;
                base.SetHiddenOverlayInfo();
            }
            if (this.IsOneOf(healthReason, MInfraIS3IF.Info.HealthReason.TemperatureBelove25Degree))
            {
                this.HealthInfo.Value = true;
                this.HealthProblem.Value = false;
                this.TemperatureTooLowWarning.Value = System.Windows.Visibility.Visible;
                this.StatusImage.Value = ImagesEnum.i07_Infos;
                base.SetHiddenOverlayInfo();
            }
            if (this.IsOneOf(healthReason, MInfraIS3IF.Info.HealthReason.TemperatureAbove49Degree))
            {
                this.HealthInfo.Value = true;
                this.HealthProblem.Value = false;
                this.TemperatureWarning.Value = System.Windows.Visibility.Visible;
                this.StatusImage.Value = ImagesEnum.i07_Infos;
                base.SetHiddenOverlayInfo();
            }

            // From here on the problem state wins over the info state set above: HealthInfo is
            // turned off and HealthProblem on, and the temperature text turns red.
            if (this.IsOneOf(healthReason, MInfraIS3IF.Info.HealthReason.TemperatureAbove54Degree))
            {
                this.HealthProblem.Value = true;
                this.HealthInfo.Value = false;
                this.TemperatureAbove54Degree.Value = System.Windows.Visibility.Visible;
                this.TemperatureWarningRedText.Value = true;
                this.StatusImage.Value = ImagesEnum.i91_Achtung;
                base.SetHiddenOverlayAttention();
            }

            // Sector problems are checked last, so they set the final Attention image and overlay
            // whenever they are present.
            if (this.IsOneOf(healthReason, MInfraIS3IF.Info.HealthReason.SurfaceWithReallocations))
            {
                this.HealthProblem.Value = true;
                this.HealthInfo.Value = false;
                this.SectorWarning.Value = System.Windows.Visibility.Visible;
                this.StatusImage.Value = ImagesEnum.i91_Achtung;
                base.SetHiddenOverlayAttention();
            }
        }
    }
}
