/*
 * Gives a physical link's state: Unavailable (0), Up (1), Down (2) or Initializing (3).
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  [DataContract]
  public enum PhysicalLinkStatus: UInt32
  {
    [EnumMember]
    Unavailable = 0,
    [EnumMember]
    Up,
    [EnumMember]
    Down,
    [EnumMember]
    Initializing
  }
}
