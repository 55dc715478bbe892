using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  /// <summary>
  /// Is the ServiceState of the ClientInfoService.
  /// </summary>
  [System.Serializable]
  [DataContract]
  public sealed class MIO_ServiceState
  {
    public MIO_ServiceState()
    {
    }

    #region Prop

    /// <summary>
    /// Explicit Order keeps the wire layout fixed; new members need higher Order values.
    /// </summary>
    [DataMember(Order = 1)]
    public bool ScanActive { get; set; }
    [DataMember(Order = 2)]
    public DateTime ScanningSince { get; set; }
    [DataMember(Order = 3)]
    public TimeSpan LastScanDuration { get; set; }
    [DataMember(Order = 4)]
    public int ClientCount { get; set; }

    /// <summary>
    /// Always reports equal, whatever the argument, including null.
    /// </summary>
    public bool DBEqual(MIO_ServiceState source)
    {
      return true;
    }

    /// <summary>
    /// Copies every field, so a null source throws. Returns the bits of the changed objects, here
    /// always RequestAlive | ServiceState = 3.
    /// </summary>
    public Int32 Merge(MIO_ServiceState source)
    {
      // no complex merge logic needed, since client always requesting all items of the interface as a request
      this.ScanActive = source.ScanActive;
      this.ScanningSince = source.ScanningSince;
      this.LastScanDuration = source.LastScanDuration;
      this.ClientCount = source.ClientCount;
      return (Int32)(MIObjectMask.RequestAlive | MIObjectMask.ServiceState);
    }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      // Active scans show the start time, idle ones the last duration.
      if (this.ScanActive)
      {
        sb.Append("since ");
        sb.Append(this.ScanningSince.ToShortTimeString());
      }
      else
      {
        sb.Append("was ");
        sb.Append(this.LastScanDuration.ToString());
      }
      // The count follows the text after a separator, e.g. "was 00:00:05, clients 3" for 5 s and 3
      // clients.
      sb.Append(", clients ");
      sb.Append(this.ClientCount.ToString());
      return sb.ToString();
    }
    #endregion

  }
}
