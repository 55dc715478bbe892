using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  /// <summary>
  /// One physical disk with its SMART data. SMART values the disk does not report stay null.
  /// </summary>
  [System.Serializable]
  [DataContract]
  public sealed class MIO_PhysDisk
  {
    public MIO_PhysDisk()
    {
    }

    /// <summary>
    /// Performance counter instance name of the disk, as in MIO_PhysDiskPerformance.
    /// </summary>
    [DataMember]
    public String InstanceName { get; set; }
    [DataMember]
    public int DriveID { get; set; }
    [DataMember]
    public String[] DriveLetters { get; set; }
    [DataMember]
    public String SerialNumber { get; set; }
    /// <summary>
    /// Capacity in MB; 0 when unknown.
    /// </summary>
    [DataMember]
    public double Capacity { get; set; }
    [DataMember]
    public bool SmartAvailable { get; set; }
    [DataMember]
    public SMARTHealth Health { get; set; }
    [DataMember]
    public uint? TemperatureInCelcius { get; set; }
    [DataMember]
    public uint? NoOfStarts { get; set; }
    [DataMember]
    public uint? NoOfOperatingHours { get; set; }
    [DataMember]
    public uint? RevolutionsPerMin { get; set; }
  }
}
