namespace AO.Common
{
    /// <summary>
    /// Shared constants of the agents.
    /// </summary>
    public static class Const_
    {
        /// <summary>
        /// Short session id of an agent that has no session.
        /// </summary>
        public const string invalidShortSessionId = "00000000";
    }
}
