/*
 * Names interface versions for WCF; only V12, with value 12, is defined.
 */
using System.Runtime.Serialization;

namespace MInfraIS3IF
{
  [DataContract]
  public enum IFVersion : int
  {
    [EnumMember]
    undefined = 0,
    [EnumMember]
    V12 = 12
  }
}
