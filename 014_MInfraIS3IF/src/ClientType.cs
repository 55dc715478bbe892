using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  /// <summary>
  /// Defines the following known clients
  /// </summary>
  [DataContract]
  public enum ClientType : Int32
  {
    /// <summary>
    /// TAHM(Task Host Manager):
    /// The infra host process interfacing to the infra service.
    /// </summary>
    [EnumMember]
    TAHM = 0,
    /// <summary>
    /// The MI5 info view application. (Old Processor/Mem/Disk/Conn/InterfaceList)
    /// </summary>
    [EnumMember]
    InfoView,
    /// <summary>
    /// The MI5 info client application..
    /// </summary>
    [EnumMember]
    ClientInfoConsumer,
    /// <summary>
    /// Spare members reserve numbers so new clients can be added without renumbering.
    /// </summary>
    [EnumMember]
    SpareClient1,
    [EnumMember]
    SpareClient2,
    [EnumMember]
    SpareClient3,
    [EnumMember]
    SpareClient4,
    [EnumMember]
    SpareClient5,
    [EnumMember]
    SpareClient6,
  }
}
