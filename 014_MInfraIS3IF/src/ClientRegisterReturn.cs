/*
 * Lists the results a registration call can return as WCF data-contract values; OK is 0 and the
 * rest count upward in declaration order.
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  [DataContract]
  public enum ClientRegisterReturn : Int32
  {
    [EnumMember]
    OK,
    [EnumMember]
    DuplicateInstance,
    [EnumMember]
    DuplicateInstanceOtherUser,
    [EnumMember]
    AlreadyRegistered,
    [EnumMember]
    InvalidGuid,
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
