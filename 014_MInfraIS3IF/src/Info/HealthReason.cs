/*
 * Bit flags giving reasons for a health state; several may be set at once, e.g. TemperatureIsGood
 * with SurfaceIsGood gives 0x101, and unknown (0) means no bit is set.
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  [DataContract, Flags]
  public enum HealthReason : UInt32
  {
    [EnumMember]
    unknown = 0,
    [EnumMember]
    TemperatureIsGood = 0x1,
    [EnumMember]
    NoTemperatureInSSD = 0x2,
    [EnumMember]
    TemperatureAbove54Degree = 0x4,
    [EnumMember]
    TemperatureAbove49Degree = 0x8,
    [EnumMember]
    TemperatureBelove15Degree = 0x10,
    [EnumMember]
    TemperatureBelove25Degree = 0x20,
    [EnumMember]
    UnknownSMARTAttribute = 0x40,
    [EnumMember]
    SMARTAttributeNotFound = 0x80,
    [EnumMember]
    SurfaceIsGood = 0x100,
    [EnumMember]
    SurfaceWithReallocations = 0x200
  }
}
