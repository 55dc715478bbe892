using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  [DataContract]
  // common command interface for multiple services,param encodings are examples:
  // -force stop       01000 00000000 00000000
  // -force star       10000 00000000 00000000
  // -task user limit  00100 00000000 00000010
  public enum ServiceCmd : int
  {
    /// <summary>
    /// unknown = 0 so an unset command does nothing by name.
    /// </summary>
    [EnumMember]
    unknown=0,
    [EnumMember]
    PhysDisk_ForceStop,
    [EnumMember]
    PhysDisk_ForceStart,
    [EnumMember]
    Processor_ForceStop,
    [EnumMember]
    Processor_ForceStart,
    [EnumMember]
    UPnPRtr_ForceStop,
    [EnumMember]
    UPnPRtr_ForceStart,
    [EnumMember]
    Memory_ForceStop,
    [EnumMember]
    Memory_ForceStart,
    /// <summary>
    /// Appended last so earlier commands keep their numbers.
    /// </summary>
    [EnumMember]
    PhysDisk_ForceReScan
  }

}
