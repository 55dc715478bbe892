using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  /// <summary>
  /// State of an internet gateway device (UPnP router), identified by its UDN.
  /// </summary>
  [System.Serializable]
  [DataContract]
  public sealed class MIO_UPnPRtr
  {
    public MIO_UPnPRtr()
    {
    }

    [DataMember]
    public String UDN { get; set; }
    [DataMember]
    public bool Visibility { get; set; }
    [DataMember]
    public String ExternalIPAddress { get; set; }
    [DataMember]
    public ConnectionStatus ConnectionStatus { get; set; }
    /// <summary>
    /// Seconds since the connection came up.
    /// </summary>
    [DataMember]
    public long Uptime { get; set; }
    [DataMember]
    public ulong ByteReceiveRate { get; set; }
    [DataMember]
    public ulong ByteSendRate { get; set; }
    [DataMember]
    public LastConnectionError LastConnectionError { get; set; }
    [DataMember]
    public WANAccessType WANAccessType { get; set; }
    [DataMember]
    public PhysicalLinkStatus PhysicalLinkStatus { get; set; }
  }
}
