using System.Collections.Generic;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// A performance counter category with the counters to read in it; nestedCategory is tried
    /// when this category does not exist on the machine.
    /// </summary>
    class PCCategory
    {
        internal string counterCategory;
        internal bool blMultiInstance;
        internal List<CounterEntry> pcentryList = new List<CounterEntry>();
        internal PCCategory nestedCategory;
    }

    /// <summary>
    /// Counter definitions a CounterEntry may refer to.
    /// </summary>
    static class PCDefinitions
    {
        public sealed class PCEntry
        {
        }
    }
}
