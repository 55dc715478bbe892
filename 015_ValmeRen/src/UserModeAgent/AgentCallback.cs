namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// The callback the agent's perf-data host reports to: it keeps the latest data like any
    /// collector and hands it on to the agent's user callback.
    /// </summary>
    internal sealed class AgentCallback : MIOCallbackCollector, IAgentPerfDataCallback
    {
        public AgentCallback(IUserModeAgentCallback cbk, IMInfraIS3Holder holder)
            : base(cbk, holder)
        {
        }
    }
}
