/*
 * Pairs a health state with its reason flags; Create sets only State, leaving Reason at unknown
 * (0), and ToString prints both, e.g. "State: good Reason: unknown".
 */
using System;

namespace MInfraIS3IF.Info
{
  [System.Serializable]
  public sealed class SMARTHealth
  {
    public SMARTHealth()
    {
    }
    public static SMARTHealth Create(HealthState state)
    {
      SMARTHealth smartHealth = new SMARTHealth();
      smartHealth.State = state;
      return smartHealth;
    }

    public HealthState State { get; set; }
    public HealthReason Reason { get; set; }

    public override string ToString()
    {
      return String.Format("State: {0} Reason: {1}",State,Reason);
    }
  }
}
