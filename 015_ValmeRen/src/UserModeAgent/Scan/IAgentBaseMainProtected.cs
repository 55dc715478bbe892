/*
 * Exposes accessors for agent state, an abort timeout in milliseconds, the last error and a short
 * session ID, generic over the callback contract type.
 */
namespace ValmeRen.UserModeAgent.Scan {
  public interface IAgentBaseMainProtected<IContractCallback> {

    IContractCallback GetCallbackInstance();
    bool SetState(AgentState newState);
    AgentState GetState();
    void SetAbortTimeout(int iMillisec);
    int GetAbortTimeout();
    void SetLastError(int Error);
    string GetShortSessionID();

  }

}
