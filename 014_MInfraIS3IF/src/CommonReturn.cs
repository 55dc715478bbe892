/*
 * Lists WCF-serializable results for common service calls; OK is 0 and InvalidCall is 4.
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  [DataContract]
  public enum CommonReturn: Int32
  {
    [EnumMember]
    OK,
    [EnumMember]
    VersionNotSupported,
    [EnumMember]
    VersionToOld,
    [EnumMember]
    VersionToOldNeedsUpdate,
    [EnumMember]
    InvalidCall
  }
}
