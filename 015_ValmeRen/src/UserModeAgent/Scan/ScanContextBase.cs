using System;
using System.Threading;

namespace ValmeRen.UserModeAgent.Scan
{
    /// <summary>
    /// Runs one scanner of type TScanner on its own thread for an agent: Start, Abort and changes
    /// of the start parameters, and the signals the scanner waits on. The agent's state follows the
    /// thread (Idle, TaskRunning, Aborting).
    /// </summary>
    public abstract class ScanContextBase<TScanner, TParams, TCallback> : IThreadScannerSignals
        where TScanner : IThreadedScan<TParams>, new()
        where TParams : ThreadScannerStartParams
    {
        private readonly object m_lock = new object();
        private readonly string m_threadName;
        private readonly AutoResetEvent m_abort = new AutoResetEvent(false);
        private readonly AutoResetEvent m_forceRefresh = new AutoResetEvent(false);
        private readonly AutoResetEvent m_workFinished = new AutoResetEvent(false);
        private Thread m_thread;
        private TParams m_params;
        private int m_prio;

        protected ScanContextBase(IAgentBaseMainProtected<TCallback> mainAgent, string threadName)
        {
            MainAgent = mainAgent;
            m_threadName = threadName;
            ShortUUID = Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Whether Abort may abort a scanner thread that did not end within the abort timeout.
        /// </summary>
        protected bool AllowThreadAbortOnScanner { get; set; }

        protected IAgentBaseMainProtected<TCallback> MainAgent { get; private set; }

        protected string ShortUUID { get; private set; }

        public void Init()
        {
            MainAgent.SetState(AgentState.Idle);
        }

        /// <summary>
        /// Starts the scanner thread; NotPossible while one is running.
        /// </summary>
        protected AgentReturn Start(int prio, TParams parms)
        {
            lock (m_lock)
            {
                if (m_thread != null)
                {
                    return AgentReturn.NotPossible;
                }
                m_prio = prio;
                m_params = parms;
                m_abort.Reset();
                m_workFinished.Reset();
                TScanner scanner = new TScanner();
                m_thread = new Thread(() => scanner.Scan(parms));
                m_thread.Name = m_threadName + ShortUUID;
                m_thread.IsBackground = true;
                MainAgent.SetState(AgentState.TaskRunning);
                m_thread.Start();
                return AgentReturn.OK;
            }
        }

        /// <summary>
        /// Signals the scanner to end and waits for it up to the agent's abort timeout.
        /// </summary>
        public AgentReturn Abort()
        {
            lock (m_lock)
            {
                if (m_thread == null)
                {
                    return AgentReturn.NotPossible;
                }
                MainAgent.SetState(AgentState.Aborting);
                m_abort.Set();
                if (!m_thread.Join(MainAgent.GetAbortTimeout()) && AllowThreadAbortOnScanner)
                {
                    m_thread.Abort();
                }
                m_thread = null;
                MainAgent.SetState(AgentState.Idle);
                return AgentReturn.OK;
            }
        }

        /// <summary>
        /// Changes the start parameters; a running scan is restarted with them, so counters
        /// switched on are registered.
        /// </summary>
        protected void ChangeStartParams(Action<TParams> change)
        {
            lock (m_lock)
            {
                if (m_params == null)
                {
                    return;
                }
                change(m_params);
                if (m_thread != null)
                {
                    Abort();
                    Start(m_prio, m_params);
                }
            }
        }

        #region IThreadScannerSignals Members

        public int GetPrio()
        {
            return m_prio;
        }

        public AutoResetEvent AbortMutex()
        {
            return m_abort;
        }

        public AutoResetEvent ForceRefreshMutex()
        {
            return m_forceRefresh;
        }

        public AutoResetEvent WorkFinishedMutex()
        {
            return m_workFinished;
        }

        #endregion
    }
}
