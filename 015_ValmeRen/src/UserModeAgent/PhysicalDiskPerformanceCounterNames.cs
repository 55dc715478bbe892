namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Builds a counter category to register: its name, whether it has instances, the counter
    /// names, and through Next the category to fall back to.
    /// </summary>
    sealed class PhysicalDiskPerformanceCounterNames : PCCategory
    {
        private PhysicalDiskPerformanceCounterNames(string categoryName, bool multiInstance)
        {
            counterCategory = categoryName;
            blMultiInstance = multiInstance;
        }

        internal static PhysicalDiskPerformanceCounterNames CreateAndInitializeCounterNames(string categoryName, bool multiInstance)
        {
            return new PhysicalDiskPerformanceCounterNames(categoryName, multiInstance);
        }

        internal void AddCounterName(string counterName)
        {
            pcentryList.Add(CounterEntry.Create(counterName));
        }

        internal PhysicalDiskPerformanceCounterNames Next
        {
            get { return (PhysicalDiskPerformanceCounterNames)nestedCategory; }
            set { nestedCategory = value; }
        }
    }
}
