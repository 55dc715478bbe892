using System;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Pairs a counter name used by the agent with an optional definition entry; instances come
    /// only from the Create factories.
    /// </summary>
    sealed class CounterEntry
    {
        internal readonly string cc4Agent;
        public PCDefinitions.PCEntry pce;

        private CounterEntry(String cc4Agent)
        {
            this.cc4Agent = cc4Agent;
        }

        private CounterEntry(String cc4Agent, PCDefinitions.PCEntry pce)
        {
            this.cc4Agent = cc4Agent;
            this.pce = pce;
        }

        internal static CounterEntry Create(String cc4Agent)
        {
            return new CounterEntry(cc4Agent);
        }

        internal static CounterEntry Create(String cc4Agent, PCDefinitions.PCEntry pce)
        {
            return new CounterEntry(cc4Agent, pce);
        }
    }
}
