using System;
using System.Threading;
using Fendavel.CommonUtils;

namespace MasterManager
{
    /// <summary>
    /// Single-instance check over a named mutex. The first instance owns the mutex and waits on a
    /// named event; a later instance finds the mutex taken, sets the event (the first instance then
    /// runs its otherInstanceStarted action) and runs its own info action.
    /// </summary>
    public sealed class EnsureOneInstance : IDisposable
    {
        private readonly ITrace m_trace;
        private readonly Mutex m_mutex;
        private readonly EventWaitHandle m_signal;
        private readonly RegisteredWaitHandle m_waitHandle;
        private readonly bool m_otherInstanceExists;
        private bool m_isDisposed;

        public EnsureOneInstance(ITrace trace, string name, Action otherInstanceStarted, Action info)
        {
            m_trace = trace;

            bool createdNew;
            m_mutex = new Mutex(true, name, out createdNew);
            m_otherInstanceExists = !createdNew;
            m_signal = new EventWaitHandle(false, EventResetMode.AutoReset, name + "_SecondInstance");

            if (m_otherInstanceExists)
            {
                m_trace.Writeline("EnsureOneInstance: {0} already runs, signalling it", name);
                m_signal.Set();
                if (info != null)
                {
                    info();
                }
            }
            else
            {
                m_waitHandle = ThreadPool.RegisterWaitForSingleObject(m_signal, (state, timedOut) =>
                {
                    m_trace.Writeline("EnsureOneInstance: a second instance of {0} started", name);
                    otherInstanceStarted();
                }, null, Timeout.Infinite, false);
            }
        }

        public bool OtherInstanceExists
        {
            get
            {
                return m_otherInstanceExists;
            }
        }

        /// <summary>
        /// Releases the mutex on the thread that built the checker (the GUI thread in App).
        /// </summary>
        public void Dispose()
        {
            if (m_isDisposed)
            {
                return;
            }
            m_isDisposed = true;

            if (m_waitHandle != null)
            {
                m_waitHandle.Unregister(null);
                m_mutex.ReleaseMutex();
            }
            m_signal.Close();
            m_mutex.Close();
        }
    }
}
