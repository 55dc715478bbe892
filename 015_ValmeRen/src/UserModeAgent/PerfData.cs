namespace ValmeRen.UserModeAgent {
    using System.Collections.Generic;
    using System.Diagnostics;
    using System;

    /// <summary>
    /// Performance counters for one counter instance, such as a disk or a processor.
    /// </summary>
    public sealed class PerfData {

        public string instanceName;
        public List<PerfDataEntry> Counters;

        public PerfData(string name) {
            this.instanceName = name;
            this.Counters = new List<PerfDataEntry>();
        }

        public void AddPerfDataEntry(string categoryName, string counterName) {
            PerfDataEntry entr = new PerfDataEntry(this.instanceName);

            // The first sample is taken at once, so the next scan has a previous sample to compute
            // a rate against.
            entr.myCounter = new PerformanceCounter(categoryName, counterName, this.instanceName);
            entr.sample2 = entr.myCounter.NextSample();

            this.Counters.Add(entr);
        }

        public bool TryFindVal(string CounterName, Action<long> foundVal) {
            bool res = false;

            // Entries with no counter are skipped; memory entries, for example, have none.
            PerfDataEntry entr = this.Counters.Find(p => p.myCounter != null ?
                (p.myCounter.CounterName == CounterName) : false);

            if (entr != null) {
                // Two raw samples give one value: for a rate counter this is the change between
                // the samples divided by the time between them.
                float val = CounterSample.Calculate(entr.sample1, entr.sample2);
                // Rounded to the nearest whole number, so 3.6 becomes 4.
                long tmpVal = Convert.ToInt64(val);

                foundVal(tmpVal);
                res = true;
            }

            return res;
        }
    }
}
