using System;
using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  /// <summary>
  /// Tells the service which performance data it measures itself; what it leaves out is
  /// measured by the client's local agent.
  /// </summary>
  [System.Serializable]
  [DataContract]
  public sealed class StartScanParams
  {
    public StartScanParams()
    {
    }

    [DataMember(Order = 1)]
    public bool UsePhysDiskPerfInService { get; set; }
    [DataMember(Order = 2)]
    public bool UseProcessorPerfInService { get; set; }
  }
}
