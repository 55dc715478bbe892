using System;
using System.Collections.Generic;
using MInfraIS3IF.Info;

namespace HardDiskInformationSource
{
    /// <summary>
    /// What the hard drive items show of one disk (or of all disks together). Saved with the pinned
    /// disks, so it must stay serializable.
    /// </summary>
    [Serializable]
    public sealed class HardDiskInformation
    {
        /// <summary>
        /// Which of the reported values are valid; one bit per value.
        /// </summary>
        [Flags]
        public enum ValidFields
        {
            None = 0x0,
            Temperature = 0x1,
            Starts = 0x2,
            PowerOnTime = 0x4,
            RotationsPerMinute = 0x8,
            SerialNumber = 0x10,
            Capacity = 0x20
        }

        public HardDiskInformation()
        {
            DriveLetters = new List<string>();
            Health = new SMARTHealth();
            SerialNumber = string.Empty;
        }

        public static bool IsSet(ValidFields field, ValidFields validFields)
        {
            return (validFields & field) == field;
        }

        public Guid ID { get; set; }
        public int DriveID { get; set; }
        public List<string> DriveLetters { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// Capacity in MB.
        /// </summary>
        public double Capacity { get; set; }
        public bool SmartAvailable { get; set; }
        public SMARTHealth Health { get; set; }
        public uint TemperatureInCelcius { get; set; }
        public uint NoOfStarts { get; set; }
        public uint NoOfOperatingHours { get; set; }
        public uint RevolutionsPerMin { get; set; }
        public ValidFields WhichSmartValuesAreValid { get; set; }
    }
}
