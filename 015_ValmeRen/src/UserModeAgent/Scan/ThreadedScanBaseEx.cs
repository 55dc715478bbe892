using System;
using System.Threading;

namespace ValmeRen.UserModeAgent.Scan
{
    /// <summary>
    /// A scan that runs on its own thread, started with its parameters.
    /// </summary>
    public interface IThreadedScan<TParams>
    {
        void Scan(TParams parms);
    }

    /// <summary>
    /// Body of a scanner thread: initialize, then one scan step per wait interval until the abort
    /// signal is set or a step returns false; the force-refresh signal runs a step at once.
    /// </summary>
    public abstract class ThreadedScanBaseEx<TSignals, TParams> : IThreadedScan<TParams>
        where TSignals : class, IThreadScannerSignals
        where TParams : ThreadScannerStartParams
    {
        protected TSignals _signaller;

        public abstract bool ExOnIntializeScanning(TParams parms);
        public abstract void ExOnCancelScanning();
        public abstract void ExOnStopScanning();
        public abstract bool ExOnScanStep(TParams parms);
        public abstract int ExOnGetWaitInterval();
        public abstract void ExOnDebugout(string str);

        public void Scan(TParams parms)
        {
            _signaller = (TSignals)parms.Signals;
            try
            {
                if (ExOnIntializeScanning(parms))
                {
                    WaitHandle[] signals = new WaitHandle[] { _signaller.AbortMutex(), _signaller.ForceRefreshMutex() };
                    while (true)
                    {
                        if (WaitHandle.WaitAny(signals, ExOnGetWaitInterval()) == 0)
                        {
                            ExOnCancelScanning();
                            break;
                        }
                        if (!ExOnScanStep(parms))
                        {
                            break;
                        }
                    }
                }
                ExOnStopScanning();
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception e)
            {
                ExOnDebugout(e.ToString());
            }
            finally
            {
                _signaller.WorkFinishedMutex().Set();
            }
        }
    }
}
