/*
 * Declares scanner thread signals (a priority plus abort, force-refresh and work-finished
 * AutoResetEvents) and the enums for agent results and lifecycle states.
 */
using System.Threading;

namespace ValmeRen.UserModeAgent.Scan {
  public interface IThreadScannerSignals {

    int GetPrio();
    AutoResetEvent AbortMutex();
    AutoResetEvent ForceRefreshMutex();
    AutoResetEvent WorkFinishedMutex();

  }

  public enum AgentReturn {
    OK,
    NotPossible
  }

  public enum AgentState {
    NotInit,
    Idle,
    TaskRunning,
    TaskPaused,
    Aborting
  }

}
