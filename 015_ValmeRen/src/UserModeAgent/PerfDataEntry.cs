namespace ValmeRen.UserModeAgent
{
    using System.Diagnostics;
    /// <summary>
    /// One counter with its last two samples, or a precomputed value for entries that have no
    /// counter.
    /// </summary>
    public sealed class PerfDataEntry
    {
        public string instanceName;

        public PerformanceCounter myCounter;

        public float calculatedValue;
        public float calculatedValue2;

        /// <summary>
        /// sample1 is the previous sample and sample2 the latest; each new sample shifts sample2
        /// into sample1.
        /// </summary>
        public CounterSample sample1;
        public CounterSample sample2;
        
        public PerfDataEntry(string name)
        {
            this.instanceName = name;
        }
    }
}
