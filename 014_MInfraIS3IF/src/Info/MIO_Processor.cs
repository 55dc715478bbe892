/*
 * Carries one processor's usage and clock figures as a WCF data contract; IsTotal is not
 * serialized but recomputed from ProcessorID, true only for the exact, case-sensitive ID "_Total".
 */
using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF.Info
{
  [System.Serializable]
  [DataContract]
  public sealed class MIO_Processor
  {
    public MIO_Processor()
    {
    }

    [DataMember]
    public String ProcessorID { get; set; }
    [DataMember]
    public float UsageTimePercent { get; set; }
    [DataMember]
    public uint CurrentMhz { get; set; }
    [DataMember]
    public uint MaxMhz { get; set; }

    public bool IsTotal
    {
      get
      {
        if (this.ProcessorID == "_Total") return true;
        return false;
      }
    }

  }
}
