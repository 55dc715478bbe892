using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  /// <summary>
  /// Physical memory of the machine: load in percent, sizes in bytes.
  /// </summary>
  [System.Serializable]
  [DataContract]
  public sealed class MIO_Memory
  {
    public MIO_Memory()
    {
    }

    [DataMember]
    public uint MemoryLoad { get; set; }
    [DataMember]
    public ulong TotalPhys { get; set; }
    [DataMember]
    public ulong AvailPhys { get; set; }
  }
}
