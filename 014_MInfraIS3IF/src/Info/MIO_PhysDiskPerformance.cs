using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  /// <summary>
  /// Performance of one physical disk counter instance (e.g. "0 C:" or "_Total"); the member
  /// names follow the counter names.
  /// </summary>
  [System.Serializable]
  [DataContract]
  public sealed class MIO_PhysDiskPerformance
  {
    public MIO_PhysDiskPerformance()
    {
    }

    public static MIO_PhysDiskPerformance Create(string instanceName)
    {
      MIO_PhysDiskPerformance perf = new MIO_PhysDiskPerformance();
      perf.InstanceName = instanceName;
      return perf;
    }

    [DataMember]
    public String InstanceName { get; set; }
    [DataMember]
    public long Bytes_s { get; set; }
    [DataMember]
    public long Bytes_gelesen_s { get; set; }
    [DataMember]
    public long Bytes_geschrieben_s { get; set; }
    [DataMember]
    public long Leerlaufzeit__P_ { get; set; }
    [DataMember]
    public long Teil_E_A__s { get; set; }
  }
}
