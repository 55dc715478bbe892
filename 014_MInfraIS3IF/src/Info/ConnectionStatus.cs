/*
 * Gives a connection's state as an unsigned WCF data-contract value, from Unconfigured at 0
 * through Authenticating at 6.
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  [DataContract]
  public enum ConnectionStatus : UInt32
  {
    [EnumMember]
    Unconfigured = 0,
    [EnumMember]
    Connecting,
    [EnumMember]
    Connected,
    [EnumMember]
    PendingDisconnect,
    [EnumMember]
    Disconnecting,
    [EnumMember]
    Disconnected,
    [EnumMember]
    Authenticating
  }
  
}
