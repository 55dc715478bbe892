/*
 * Codes for the most recent connection error, as unsigned WCF data-contract values numbered
 * explicitly from 0 to 26. ERROR_UNKNOWN is 0, the default of an unset field, while ERROR_NONE is
 * 1, so an uninitialized value never reads as success.
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  [DataContract]
  public enum LastConnectionError: UInt32
  {
    [EnumMember]
    ERROR_UNKNOWN = 0, 
    [EnumMember]
    ERROR_NONE = 1, 
    [EnumMember]
    ERROR_COMMAND_ABORTED = 2, 
    [EnumMember]
    ERROR_NOT_ENABLED_FOR_INTERNET = 3, 
    [EnumMember]
    ERROR_ISP_DISCONNECT = 4, 
    [EnumMember]
    ERROR_USER_DISCONNECT = 5, 
    [EnumMember]
    ERROR_IDLE_DISCONNECT = 6, 
    [EnumMember]
    ERROR_FORCED_DISCONNECT = 7, 
    [EnumMember]
    ERROR_NO_CARRIER = 8, 
    [EnumMember]
    ERROR_IP_CONFIGURATION = 9, 
    [EnumMember]
    ERROR_ISP_TIME_OUT = 10, 
    [EnumMember]
    ERROR_BAD_PHONE_NUMBER = 11, 
    [EnumMember]
    ERROR_SERVER_OUT_OF_RESOURCES = 12, 
    [EnumMember]
    ERROR_RESTRICTED_LOGON_HOURS = 13, 
    [EnumMember]
    ERROR_ACCOUNT_DISABLED = 14, 
    [EnumMember]
    ERROR_ACCOUNT_EXPIRED = 15, 
    [EnumMember]
    ERROR_PASSWORD_EXPIRED = 16, 
    [EnumMember]
    ERROR_AUTHENTICATION_FAILURE = 17, 
    [EnumMember]
    ERROR_NO_DIALTONE = 18, 
    [EnumMember]
    ERROR_NO_ANSWER = 19, 
    [EnumMember]
    ERROR_LINE_BUSY = 20, 
    [EnumMember]
    ERROR_UNSUPPORTED_BITSPERSECOND = 21, 
    [EnumMember]
    ERROR_TOO_MANY_LINE_ERRORS = 22,
    [EnumMember]
    ERROR_ROUTER_RESTART = 23,
    [EnumMember]
    ERROR_RECONNECT_INPROGRESS = 24,
    [EnumMember]
    ERROR_COOLDOWN_NOT_PASSED = 25,
    /// <summary>
    /// Highest value, 26; a new member would take 27 or above so that existing codes keep their
    /// meaning.
    /// </summary>
    [EnumMember]
    ERROR_INTERNET_BLACKLIST = 26
  }
}
