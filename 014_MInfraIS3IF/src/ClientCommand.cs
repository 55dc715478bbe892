using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  /// <summary>
  /// Only value 0 exists; other values cannot be sent as members.
  /// </summary>
  [DataContract]
  public enum ClientCommand: Int32
  {
    /// <summary>
    /// The method sends a display request to a registered InfoView client.
    /// </summary>
    [EnumMember]
    ShowInstance = 0,
  }
}
