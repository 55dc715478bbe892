using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  // Object mask for the
  // -GetStateMask (the common mask for all items that are supplied with the service callback) and
  // -Callback objects (requested with the client via SelectMask service calls).
  // While masking bit 0 represents the KeepAlive bit and each following bit represents a system:
  [DataContract, Flags]
  public enum MIObjectMask : Int32
  {
    /// <summary>
    /// Flags: bit 0 is keep-alive, each further bit one system; values combine by OR, e.g.
    /// RequestAlive | ServiceState = 3.
    /// </summary>
    [EnumMember]
    None = 0x0,
    [EnumMember]
    RequestAlive    = 0x1,
    [EnumMember]
    ServiceState    = 0x2,
    /// <summary>
    /// All covers only the low 16 bits; a new system bit must stay below 0x10000 to be included.
    /// </summary>
    [EnumMember]
    All       = 0xFFFF,
  }
}
