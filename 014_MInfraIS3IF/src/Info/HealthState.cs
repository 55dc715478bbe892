/*
 * Rates health as unknown (0), good (1), alert (2) or critical (3).
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  [DataContract]
  public enum HealthState : UInt32
  {
    [EnumMember]
    unknown = 0,
    [EnumMember]
    good,
    [EnumMember]
    alert,
    [EnumMember]
    critical
  }
}
