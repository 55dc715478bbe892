using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Builds and refreshes the map of counter instances, keyed by instance name, in a dictionary
    /// supplied and shared by the caller.
    /// </summary>
    sealed class PerfDataCollector
    {
        public Dictionary<string, PerfData> perfDataDict;

        private Action<string> traceMsg;

        internal PerfDataCollector(Dictionary<string, PerfData> perfDataDict, Action<string> traceMsg)
        {
            this.traceMsg = traceMsg;
            this.perfDataDict = perfDataDict;
        }

        /// <summary>
        /// Falls back to the nested category when this one is not registered on the machine,
        /// recursing until one exists or the chain ends.
        /// </summary>
        internal bool AddPerfData(PCCategory pd)
        {
            bool blResult = false;

            bool blExists = PerformanceCounterCategory.Exists(pd.counterCategory);
            if (blExists)
            {
                blResult = AddCollection(pd);
            }
            else if (pd.nestedCategory != null)
            {
                blResult = AddPerfData(pd.nestedCategory);
            }

            return blResult;
        }

        private bool AddCollection(PCCategory pd)
        {
            bool blResult = false;

            try
            {
                PerformanceCounterCategory pcc = new PerformanceCounterCategory(pd.counterCategory);
                if (pd.blMultiInstance)
                {
                    string[] instanceNames = pcc.GetInstanceNames();
                    // A multi-instance category with no live instances still gets one entry, with
                    // a null instance name.
                    if (instanceNames.Length == 0)
                    {
                        AddInstance(pd);
                        blResult = true;
                    }
                    else
                    {
                        for (int i = 0; i < instanceNames.Length; i++)
                        {
                            AddInstance(pd, instanceNames[i]);
                            blResult = true;
                        }
                    }
                }
                else // PerformanceCounterCategoryType.SingleInstance
                {
                    AddInstance(pd);
                    blResult = true;
                }
            }
            catch (ArgumentException exc)
            {
                traceMsg(string.Format("Counter setup: {0} ------------ EXCEPTION:: {1}", pd.counterCategory, exc.ToString()));
            }
            catch (Exception exc)
            {
                traceMsg(string.Format("Counter setup: {0} ------------ EXCEPTION:: {1}", pd.counterCategory, exc.ToString()));
            }

            return blResult;
        }

        private bool AddInstance(PCCategory pd, string instanceName = null)
        {
            PerfData pdCopy = new PerfData(instanceName);

            foreach (CounterEntry ce in pd.pcentryList)
            {
                pdCopy.AddPerfDataEntry(pd.counterCategory, ce.cc4Agent);
            }

            // Throws on a duplicate key, which is then caught and traced by the caller, so calling
            // AddPerfData twice for the same instances adds nothing the second time. An entry
            // without instance name is keyed by its category.
            perfDataDict.Add(pdCopy.instanceName ?? pd.counterCategory, pdCopy);

            return true;
        }

        /// <summary>
        /// Same category fallback as AddPerfData, but brings an existing dictionary in line with
        /// the current instances.
        /// </summary>
        internal bool CheckDict(PCCategory pd)
        {
            bool blResult = false;

            bool blExists = PerformanceCounterCategory.Exists(pd.counterCategory);
            if (blExists)
                blResult = UpdateCollection(pd);
            else if (pd.nestedCategory != null)
            {
                blResult = CheckDict(pd.nestedCategory);
            }

            return blResult;
        }

        private bool UpdateCollection(PCCategory pd)
        {
            bool blResult = false;

            try
            {
                PerformanceCounterCategory pcc = new PerformanceCounterCategory(pd.counterCategory);
                if (pd.blMultiInstance)
                {
                    string[] instanceNames = pcc.GetInstanceNames();
                    // With no live instances, stale entries are kept rather than cleared.
                    if (instanceNames.Length == 0)
                    {
                        blResult = false;
                    }
                    else
                    {
                        // Stale keys are gathered first because removing from a Dictionary while
                        // enumerating it throws.
                        List<string> rem4Ins = new List<string>();

                        foreach (KeyValuePair<string , PerfData> kvp in perfDataDict)
                        {
                            // Keys are compared case-sensitively against the current instance
                            // names.
                            if (instanceNames.Contains(kvp.Key))
                                continue;

                            rem4Ins.Add(kvp.Key);
                        }

                        foreach (string rem in rem4Ins)
                        {
                            bool blRes = perfDataDict.Remove(rem);
                        }

                        // Only instances that appeared since the last pass are added, so counters
                        // already set up are kept.
                        for (int i = 0; i < instanceNames.Length; i++)
                        {
                            if (perfDataDict.ContainsKey(instanceNames[i]))
                                continue;

                            AddInstance(pd, instanceNames[i]);
                            blResult = true;
                        }
                    }
                }
                else // PerformanceCounterCategoryType.SingleInstance
                {
                    // Single-instance categories have a fixed entry and need no refresh.
                    blResult = false;
                }
            }
            catch (ArgumentException exc)
            {
                traceMsg(string.Format("Counter setup: {0} ------------ EXCEPTION:: {1}", pd.counterCategory, exc.ToString()));
            }
            catch (Exception exc)
            {
                traceMsg(string.Format("Counter setup: {0} ------------ EXCEPTION:: {1}", pd.counterCategory, exc.ToString()));
            }

            return blResult;
        }
    }
}
