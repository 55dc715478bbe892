/*
 * Names a WAN access type as an unsigned WCF value; Other is 0 and Ethernet is 4.
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  [DataContract]
  public enum WANAccessType : UInt32
  {
    [EnumMember]
    Other = 0,
    [EnumMember]
    DSL,
    [EnumMember]
    POTS,
    [EnumMember]
    Cable,
    [EnumMember]
    Ethernet
  }
}
