/*
 * Runs a performance scanner thread and converts its raw counter samples into MIO_ types that are
 * sent to a client callback. StartScan builds the scanner's start parameters and hands them to the
 * base Start. The scanner then reports through IPerfDataScannerSignals, and each signal is
 * forwarded to a proxy method that converts the data under one shared lock and passes the result
 * to m_Callback. Command changes which counters run, and at what interval, through
 * ChangeStartParams. Any failure while converting or sending, other than a thread abort, is
 * swallowed, so a bad sample costs only that one update.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ServiceModel;
using System.Diagnostics;
using MInfraIS3IF;
using MInfraIS3IF.Info;
using ValmeRen.UserModeAgent.Scan;
using Fendavel.OS;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Klasse für das Koordinieren des PerfDataScanners.
    /// <para>Der PerfDataScanner kann gestartet und gestoppt werden oder seine Anfrageparameter neu gesetzt werden.</para>
    /// <para>Darüber hinaus werden vom Scanner erfasste Performance-Daten an den <see cref="IAgentPerfDataCallback"/>-Interface des Clienten weitergeleitet.</para>
    /// </summary>
    public sealed class PerfDataHost :
        ScanContextBase<PerfDataScanner, PerfDataScannerStartParams, IAgentPerfDataCallback>,
        ValmeRen.UserModeAgent.Scan.IThreadScannerSignals, IPerfDataScannerSignals
    {
        /// <summary>
        /// Base thread name; StartScan appends ShortUUID to it to name the scanner's parameters.
        /// </summary>
        const string _THREAD_NAME = "PerfDatai";

        /// <summary>
        /// Shared by all three proxies, so processor, disk and memory callbacks never run at the
        /// same time from this host.
        /// </summary>
        object m_syncObject = new object();

        /// <summary>
        /// Fetched once in the constructor and used for every update afterwards.
        /// </summary>
        IAgentPerfDataCallback m_Callback;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="PerfDataHost"/>-Klasse.
        /// </summary>
        public PerfDataHost(IAgentBaseMainProtected<IAgentPerfDataCallback> mainAgent)
            : base(mainAgent, _THREAD_NAME)
        {
            base.AllowThreadAbortOnScanner = false;
            // Read here, before any scan starts, so the proxies never have to fetch the callback
            // themselves.
            m_Callback = base.MainAgent.GetCallbackInstance();
            base.MainAgent.SetAbortTimeout(500);
        }

        /// <summary>
        /// Startet den Scannerthread.
        /// </summary>
        /// <param name="prio">Threadpriorität</param>
        /// <param name="UseProcessorCounter">Auslastung der Prozessoren mit einbeziehen?</param>
        /// <param name="UsePhysDiskCounter">Auslastung der Festplatten mit einbeziehen?</param>
        /// <param name="UseMemoryCounter">Speichermetrik mit einbeziehen?</param>
        /// <returns>Returncodes</returns>
        public AgentReturn StartScan(int prio, bool UseProcessorCounter, bool UsePhysDiskCounter, bool UseMemoryCounter)
        {
            // The default intervals are 1 for processor and memory and 5 for disks; Command can
            // later override them.
            var pars = new PerfDataScannerStartParams(_THREAD_NAME + ShortUUID, this);

            pars.UseProcessorCounter = UseProcessorCounter;
            pars.ProcessorIntervalSec = 1;
            pars.UsePhysDiskCounter = UsePhysDiskCounter;
            pars.PhysDiskIntervalSec = 5;
            pars.UseMemoryCounter = UseMemoryCounter;
            pars.MemoryIntervalSec = 1;

            return Start(prio, pars);
        }

        /// <summary>
        /// Sends one processor array per scan. Null input sends an empty array. Skipped entries
        /// are cut off the end, so the array holds no null slots.
        /// </summary>
        internal void PerfDataScannerProcessorListProxy(List<PerfData> A_perfData)
        {
            // The outer try also covers the clock lookup. If a processor number appears twice,
            // Dictionary.Add throws, and no list is sent for that scan.
            try
            {
                lock (m_syncObject)
                {
                    MIO_Processor[] processors = null;
                    if (A_perfData != null)
                    {
                        int i = 0;
                        // Clocks are read once per scan and looked up per processor; if the native
                        // call fails, the dictionary is empty and every Mhz field keeps its
                        // default.
                        var currfreqs = XRS_GetProcessorCurrentAndMaxClocks();
                        // Sized for the worst case; i counts only the slots that are filled.
                        // Example: 5 entries with one null item give i = 4, and the Resize below
                        // trims the array to 4.
                        processors = new MIO_Processor[A_perfData.Count];
                        foreach (var item in A_perfData)
                        {
                            if (item != null && !String.IsNullOrEmpty(item.instanceName))
                            {
                                processors[i] = Perfdata_To_Processor(MIOptimalizationConstants.CounterName_ProcessorTime, item);
                                // The total instance has no clock entry of its own, so only single
                                // processors get their Mhz values.
                                if (!processors[i].IsTotal)
                                {
                                    NativeClient.ProcessorClockInfo cli;
                                    // The key is ProcessorNumber as a string, so this matches only
                                    // when the counter's instance name is that same decimal
                                    // number, such as "0".
                                    if (currfreqs.TryGetValue(processors[i].ProcessorID, out cli) == true)
                                    {
                                        processors[i].CurrentMhz = cli.CurrentMhz;
                                        processors[i].MaxMhz = cli.MaxMhz;
                                    }
                                }
                                i++;
                            }
                        }
                        Array.Resize(ref processors, i);
                    }
                    else
                    {
                        processors = new MIO_Processor[0];
                    }
                    // Sent while the lock is still held, so the client receives processor, disk
                    // and memory updates one after another, never overlapping.
                    m_Callback.ProcessorListReceived(processors);
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception) { }
        }

        MIO_Processor Perfdata_To_Processor(string psz_time, PerfData A_currData)
        {
            var retVal = new MIO_Processor();
            try
            {
                // ProcessorID is set before the counter lookup, so it stays set even if the lookup
                // throws and the exception is swallowed.
                retVal.ProcessorID = A_currData.instanceName;
                A_currData.TryFindVal(psz_time, (iv) =>
                {
                    // The counter arrives as a long and is cast to float; if the delegate is not
                    // called, UsageTimePercent keeps its default.
                    retVal.UsageTimePercent = (float)iv;
                });
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        internal void PerfDataScannerPhysDiskListProxy(List<PerfData> A_perfData)
        {
            try
            {
                lock (m_syncObject)
                {
                    // Built as a list rather than a pre-sized array, so skipped entries leave no
                    // gaps; null input sends an empty array.
                    List<MIO_PhysDiskPerformance> wrk_list = new List<MIO_PhysDiskPerformance>();
                    if (A_perfData != null)
                    {
                        foreach (var item in A_perfData)
                        {
                            if (item != null && !String.IsNullOrEmpty(item.instanceName))
                            {
                                MIO_PhysDiskPerformance wrkBuffer = PerfdataPhysDisk2Physdisk("Festplattenzeit", item);
                                // Create runs outside the helper's try, so this null check covers
                                // Create returning null.
                                if (wrkBuffer == null)
                                    continue;
                                wrk_list.Add(wrkBuffer);
                            }
                        }
                    }
                    m_Callback.PhysDiskPerformanceListReceived(wrk_list.ToArray());
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception) { }
        }

        private MIO_PhysDiskPerformance PerfdataPhysDisk2Physdisk(string psz_time, PerfData A_currData)
        {
            // Created from the instance name before the try, so an exception from Create leaves
            // this helper and is swallowed by the proxy, which then sends nothing for that scan.
            MIO_PhysDiskPerformance retVal =
                MIO_PhysDiskPerformance.Create(A_currData.instanceName);
            try
            {
                // Each counter is looked up separately. A field whose counter is not matched keeps
                // the value Create gave it, and a throw stops the remaining lookups but still
                // returns the partly filled object.
                A_currData.TryFindVal(MIOptimalizationConstants.CounterName_DiskBytesPerSec, delegate(long iv)
                {
                    retVal.Bytes_s = iv;
                });
                A_currData.TryFindVal(MIOptimalizationConstants.CounterName_DiskReadBytesPerSec, delegate(long iv)
                {
                    retVal.Bytes_gelesen_s = iv;
                });
                A_currData.TryFindVal(MIOptimalizationConstants.CounterName_DiskWriteBytesPerSec, delegate(long iv)
                {
                    retVal.Bytes_geschrieben_s = iv;
                });
                A_currData.TryFindVal(("BefZZttt(Dt"), delegate(long iv)
                {
                    retVal.Leerlaufzeit__P_ = iv;
                });
                A_currData.TryFindVal("Teil An", delegate(long iv)
                {
                    retVal.Teil_E_A__s = iv;
                });
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Null input sends a default MIO_Memory, so the client still receives one update per scan.
        /// </summary>
        internal void PerfDataScannerMemoryProxy(PerfData A_perfData)
        {
            try
            {
                lock (m_syncObject)
                {
                    MIO_Memory A_memory = new MIO_Memory();
                    if (A_perfData != null)
                    {
                        // Memory values arrive as counters told apart by instanceName; a name that
                        // appears twice overwrites the earlier value, and a name not listed is
                        // ignored.
                        foreach (var item in A_perfData.Counters)
                        {
                            if (item.instanceName == MIOptimalizationConstants.CounterName_MemoryLoad)
                                A_memory.MemoryLoad = Convert.ToUInt32(item.calculatedValue2);
                            if (item.instanceName == "TotalPhys")
                                A_memory.TotalPhys = Convert.ToUInt64(item.calculatedValue2);
                            if (item.instanceName == "AvailPhys")
                                A_memory.AvailPhys = Convert.ToUInt64(item.calculatedValue2);
                        }
                    }
                    m_Callback.MemoryReceived(A_memory);
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception) { }
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG_OUT is defined where they
        /// are made.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private void WriteDebugLine(string A_msg)
        {
            OutputHelper.WriteLine(
                String.Format("ClientThreadRunner {0} [{2}]:\t{1}", _THREAD_NAME, ShortUUID, A_msg));
        }

        #region IPerfDataScannerSignals Members

        /// <summary>
        /// Entry point called by the scanner; it only forwards to the proxy, which does the locking
        /// and error handling.
        /// </summary>
        void IPerfDataScannerSignals.ProcessorList(List<PerfData> A_perfData)
        {
            PerfDataScannerProcessorListProxy(A_perfData);
        }

        void IPerfDataScannerSignals.PhysDiskList(List<PerfData> A_perfData)
        {
            PerfDataScannerPhysDiskListProxy(A_perfData);
        }

        void IPerfDataScannerSignals.Memory(PerfData A_perfData)
        {
            PerfDataScannerMemoryProxy(A_perfData);
        }
        #endregion

        /// <summary>
        /// Returns an empty dictionary when the native call reports anything other than
        /// ERROR_SUCCESS, so callers need no error handling.
        /// </summary>
        Dictionary<string, NativeClient.ProcessorClockInfo> XRS_GetProcessorCurrentAndMaxClocks()
        {
            var ret = new Dictionary<string, NativeClient.ProcessorClockInfo>();
            NativeClient.ProcessorClockInfo[] cli;
            var workArgs = NativeClient.NC_GetProcessorCurrentMaxClocks(out cli);
            if (workArgs == SystemErrorCodes.ERROR_SUCCESS)
            {
                foreach (var item in cli)
                {
                    ret.Add(item.ProcessorNumber.ToString(), item);
                }
            }
            return ret;
        }

        /// <summary>
        /// Verarbeitet Steuerbefehle für die Messungen des Scanners.
        /// </summary>
        /// <param name="cmd">Commandcode</param>
        /// <param name="param1">Commandparameter 1</param>
        /// <param name="param2">Commandparameter 2</param>
        public void Command(ServiceCmd cmd, string param1, string param2)
        {
            // ServiceCmd values not listed here are ignored, and param1 is used by none of the
            // cases.
            switch (cmd)
            {
                case ServiceCmd.PhysDisk_ForceStart:
                    // A ForceStart both switches its counter on and replaces its interval with
                    // param2. A missing or unreadable param2 gives 1, so a disk restart without
                    // param2 drops the disk interval from 5 to 1.
                    ChangeStartParams((parms) =>
                    {
                        parms.UsePhysDiskCounter = true;
                        parms.PhysDiskIntervalSec = convertInterValToInt(param2);
                    });
                    break;
                case ServiceCmd.Processor_ForceStart:
                    ChangeStartParams((parms) =>
                    {
                        parms.UseProcessorCounter = true;
                        parms.ProcessorIntervalSec = convertInterValToInt(param2);
                    });
                    break;
                case ServiceCmd.Memory_ForceStart:
                    ChangeStartParams((parms) =>
                    {
                        parms.UseMemoryCounter = true;
                        parms.MemoryIntervalSec = convertInterValToInt(param2);
                    });
                    break;
                case ServiceCmd.PhysDisk_ForceStop:
                    // A ForceStop only clears its counter's flag; the interval stays as it was for
                    // a later start.
                    ChangeStartParams(XRS_StartParamsObject_StopPhysDiskPerf);
                    break;
                case ServiceCmd.Memory_ForceStop:
                    ChangeStartParams(XRS_StartParamsObject_StopMemoryPerf);
                    break;
                case ServiceCmd.Processor_ForceStop:
                    ChangeStartParams(XRS_StartParamsObject_StopProcessorPerf);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Example: "10" gives 10, while null, "", "abc" or a number beyond Int32 all give the
        /// default 1, because format and overflow errors are caught.
        /// </summary>
        static int convertInterValToInt(string param_str)
        {
            int ret_val = 1;
            if (String.IsNullOrEmpty(param_str) == false)
            {
                try
                {
                    var numberFormat = new System.Globalization.NumberFormatInfo();
                    numberFormat.NumberDecimalSeparator = ",";
                    numberFormat.NumberGroupSeparator = ".";
                    ret_val = Convert.ToInt32(param_str, numberFormat);
                }
                catch (FormatException) { }
                catch (OverflowException) { }
            }
            return ret_val;
        }
        /// <summary>
        /// Takes the same parameter type as the ForceStart lambdas, so Command can pass it straight
        /// to ChangeStartParams.
        /// </summary>
        static void XRS_StartParamsObject_StopPhysDiskPerf(PerfDataScannerStartParams param1)
        {
            param1.UsePhysDiskCounter = false;
        }
        static void XRS_StartParamsObject_StopProcessorPerf(PerfDataScannerStartParams param1)
        {
            param1.UseProcessorCounter = false;
        }
        static void XRS_StartParamsObject_StopMemoryPerf(PerfDataScannerStartParams param1)
        {
            param1.UseMemoryCounter = false;
        }
    }
}
