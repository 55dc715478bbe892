using System;
using System.Threading;
using System.Diagnostics;

using System.ComponentModel;
using Fendavel.CommonUtils;
using Interfaces;
using LogicNP.CryptoLicensing;

using System.Windows.Threading;
using Stateless;

namespace LicenseManager
{
    using System.Windows;
    using System.Windows.Controls;


    using ViewHelper;

    /// <summary>
    /// This class wraps the license manager.
    /// For inprocess license managers we do not need this wrapper.
    /// But for etliveedit we have to do cross process marshalling.
    /// This class will do the marshalling job so the engine can just create this.
    /// and create the out of proc license module without worrying about different object models.
    /// </summary>
    public sealed class LiveEditLicenseWrapper : ILiveEditLicenseWrapper, IDisposable
    {
        /// <summary>
        /// Trace factory for creating debug traces for this component.
        /// </summary>
        private ITraceFactory _traceFactory;

        /// <summary>
        /// Debug trace.
        /// </summary>
        private ITrace _debugTrace;

        /// <summary>
        /// UI dispatcher for doing the UI interactions
        /// </summary>
        private Dispatcher _uiDispatcher;

        /// <summary>
        /// GUI of license manager.
        /// </summary>
        private LiveEditLicenseWrapperWindow _window;

        /// <summary>
        /// Lock object.
        /// </summary>
        private object _lockObj = new object();

        /// <summary>
        /// Holds the settings. Will be fetched by properties from UI.
        /// </summary>
        private ILicenseManagerSettings _settings;

        /// <summary>
        /// LicenseStateMachine from LicenseMonitor.
        /// </summary>
        private Interfaces.ILicenseInformationStateMachine _stateMachine;

        /// <summary>
        /// count of document states needed for debug gui.
        /// </summary>
        static private int _docCount = 0;

        /// <summary>
        /// Count of manager states needed for debug gui.
        /// </summary>
        static private int _managerCount = 0;

        /// <summary>
        /// Maximum usage day
        /// </summary>
        int _maximumUsageDays = 30;

        /// <summary>
        /// Current usage day.
        /// </summary>
        int _currentUsageDay = 12;

        /// <summary>
        /// true if maximum usage days should be handled for Demo.
        /// </summary>
        bool _hasMaxUsageDays = true;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="tFactory">Trace Factory.</param>
        public LiveEditLicenseWrapper(ITraceFactory tFactory)
        {
            this._traceFactory = tFactory;
            this._debugTrace = tFactory.GetDebugTracer();

            this.StartMgmtGui();
        }

        /// <summary>
        /// Sets the demo state if able to get it.
        /// </summary>
        /// <returns>true if demo state has sucessfully been set.</returns>
        private bool SetDemoState(LicState state)
        {
            return Read(
                "SetDemoState",
                false,
                delegate
                    {
                        // The counter is shared by state and progress events, so entries from both
                        // are numbered in one sequence. Because it is static, the count carries
                        // over across instances. It is incremented on the UI thread under the
                        // lock.
                        _docCount++;
                        if (_window != null)
                        {
                            // Inserting at index 0 keeps the newest entry at the top. Format "000"
                            // pads the count to three digits, for example 7 becomes "007". From
                            // 1000 on, all digits are shown.
                            _window._eventHistory.Insert(0, string.Format("{0} - Event: {1}", _docCount.ToString("000"), state));
                            if (state == LicState.LicensedTransfered)
                            {
                                _window.WindowDemoDont1Use();
                            }
                            else if (state == LicState.Demo)
                            {
                                _window.WindowDemoDont2Use();
                            }
                        }
                    });
        }

        #region ILicenseManagerWrapper Members
        /// <summary>
        /// Sets the statemachine reference.
        /// </summary>
        /// <param name="stateMachine"></param>
        /// <param name="settings"></param>
        void ILiveEditLicenseWrapper.SetLicStateMachine(ILicenseInformationStateMachine stateMachine, ILicenseManagerSettings settings)
        {
            this._settings = settings;
            // The subscription is made before the initial push below, so a change raised in
            // between is still forwarded. The handler is never removed, so the settings object
            // keeps a reference to this wrapper.
            this._settings.PropertyChanged += UpdateSettings;

            // initial
            this.DoOnGui<ILicenseManagerSettings>(SetSettings, this._settings);

            //StateMachine holding the licence state
            this._stateMachine = stateMachine;

            // Events from the state machine may arrive on any thread. The handlers marshal them to
            // the UI thread through Read.
            this._stateMachine.StateChanged += this.OnLicenseStateChanged;
            this._stateMachine.ProgressChanged += this.OnLicenseStateMachineProgressChanged;
        }

        /// <summary>
        /// Event handler
        /// </summary>
        /// <param name="data"></param>
        private void OnLicenseStateChanged(object sender, GenericEventArgs<LicState> data)
        {
            _debugTrace.Writeline("EtLiveEdit::LicenseManager::LiveEditLicenseWrapper::OnStateMachineChanged {0}", data.Value);

            bool hasResetGui = SetDemoState(data.Value);
        }

        /// <summary>
        /// Event handler for the licensing progress.
        /// </summary>
        /// <param name="data"></param>
        private void OnLicenseStateMachineProgressChanged(object sender, GenericEventArgs<LicensingProcessing> data)
        {
            _debugTrace.Writeline("EtLiveEdit::LicenseManager::LiveEditLicenseWrapper::OnLicenseStateMachineProgressChanged {0}", data.Value);

            bool hasResetGui = Read(
                "OnLicenseStateMachineProgressChanged",
                false,
                delegate
                    {
                        _docCount++;
                        if (_window != null)
                        {
                            _window._eventHistory.Insert(0, string.Format("{0} - Progress: {1}", _docCount.ToString("000"), data.Value));
                        }
                    });
        }

        /// <summary>
        /// Event handler
        /// </summary>
        /// <param name="propertyName"></param>
        private void UpdateSettings(object sender, PropertyChangedEventArgs e)
        {
            // Only the listed property names are forwarded. Any other name is ignored, and a null
            // or empty name, which usually means all properties changed, updates nothing here.
            switch (e.PropertyName)
            {
                case "EvaluationBuyHintThreshold":
                    this.DoOnGui(SetEvaluationBuyHintThreshold, this._settings.EvaluationBuyHintThreshold);
                    break;

                case "EvaluationKeepAliveInterval":
                    this.DoOnGui(SetEvaluationKeepAlive, this._settings.EvaluationKeepAliveInterval);
                    break;

                case "ValidationKeepAliveInterval":
                    this.DoOnGui(SetValidationKeepAlive, this._settings.ValidationKeepAliveInterval);
                    break;

                case "RecheckServerDate":
                    this.DoOnGui(SetServerDate, this._settings.RecheckServerDate);
                    break;

                case "RecheckServerDays":
                    this.DoOnGui(SetServerDays, this._settings.RecheckServerDays);
                    break;

                case "RecheckLocalDate":
                    this.DoOnGui(SetLocalDate, this._settings.RecheckLocalDate);
                    break;

                case "RecheckLocalDays":
                    this.DoOnGui(SetLocalDays, this._settings.RecheckLocalDays);
                    break;
            }
        }

        /// <summary>
        /// Initialization
        /// </summary>
        /// <returns></returns>
        bool ILiveEditLicenseWrapper.Init()
        {
            // Blocks the calling thread until the window is created on the UI thread, so the
            // caller never sees Init return before the window exists. The return value is always
            // true.
            this._uiDispatcher.Invoke((Action)InitImpl);

            return true;
        }

        /// <summary>
        /// Shows the given manager state.
        /// </summary>
        /// <param name="state"></param>
        void ILiveEditLicenseWrapper.ReactOnState(string state)
        {
            bool result = SetManagerState(state);
        }

        /// <summary>
        /// Sets the GUI state
        /// </summary>
        /// <param name="state"></param>
        private bool SetManagerState(string state)
        {
            return Read(
                "SetManagerState",
                false,
                delegate
                    {
                        // This counter is separate from _docCount, so manager entries have their
                        // own numbering.
                        _managerCount++;
                        if (_window != null)
                        {
                            _window._managerHistory.Insert(
                                0,
                                string.Format("{0} - State: {1}", _managerCount.ToString("000"), state));
                        }
                    });
        }


        /// <summary>
        /// Thread for starting another ui thread.
        /// </summary>
        private void StartMgmtGui()
        {
            // The constructor waits on this event so that _uiDispatcher is assigned before any
            // method can call Invoke on it. Without the wait, an early call could find the
            // dispatcher still null.
            AutoResetEvent waitHandler = new AutoResetEvent(false);
            var guiThread = new Thread(() =>
                {
                    try
                    {
                        // CurrentDispatcher creates the dispatcher for this new thread. It must be
                        // captured here, on the GUI thread, and not on the thread that calls the
                        // constructor.
                        this._uiDispatcher = Dispatcher.CurrentDispatcher;
                        bool sig = waitHandler.Set();
                        // Dispatcher.Run blocks and pumps messages for the rest of the thread's
                        // life. The event is set before it because Run does not return while the
                        // window is in use.
                        Dispatcher.Run();
                    }
                    catch (Exception ex)
                    {
                        Exception realEx = ex.InnerException;
                    }

                });

            // WPF windows need a single-threaded apartment thread. The apartment state must be set
            // before Start.
            guiThread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive, so the host can exit even if
            // Dispose is never called.
            guiThread.IsBackground = true;
            guiThread.Start();
            waitHandler.WaitOne();
        }

        /// <summary>
        /// Runs the given action on the UI thread while holding the lock.
        /// </summary>
        /// <typeparam name="TData">Type of the returned value.</typeparam>
        /// <param name="name">Name of the operation.</param>
        /// <param name="list">Value returned after the action has run.</param>
        /// <param name="ReadIt">Action to run on the UI thread.</param>
        /// <returns>The given value.</returns>
        public TData Read<TData>(string name, TData list, Action ReadIt)
        {
            // An empty name is rejected as well as a null one. Both cases throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            TData data;
            // The lock serializes every Read call. Invoke is synchronous, so the lock is held
            // until the UI thread has run the delegate. If the UI thread itself calls Read while
            // another thread holds the lock and is waiting in Invoke, the two threads deadlock.
            lock (this._lockObj)
            {
                // The returned value is only the passed-in value echoed back. Nothing the delegate
                // does can change it, so callers always get their own argument, for example false.
                data = list;
                this._uiDispatcher.Invoke(ReadIt);
            }

            return data;
        }

        #endregion

        #region Property
        /// <summary>
        /// Maximum Days the application can be used.
        /// </summary>
        int ILiveEditLicenseWrapper.MaxUsageDays
        {
            get { return this._maximumUsageDays; }
        }

        /// <summary>
        /// Current usage days left before saving functionality get locked
        /// </summary>
        int ILiveEditLicenseWrapper.CurrentUsageDays
        {
            get { return this._currentUsageDay; }
        }

        /// <summary>
        /// true if maximum usage days should be handled.
        /// </summary>
        bool ILiveEditLicenseWrapper.HasMaxUsageDays
        {
            get
            {
                return this._hasMaxUsageDays;
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Closes the window on the UI thread.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Invoke blocks until the window is closed on the UI thread. The dispatcher itself is
            // not shut down, so the background thread keeps running.
            this._uiDispatcher.Invoke((Action)CloseImpl);
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Helper method, encapsulate given action into a dispatcher wrapper.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="Param0"></param>
        private void DoOnGui<T0>(Action<T0> action, T0 Param0)
        {
            this._uiDispatcher.Invoke((Action)delegate
                {
                    // The action is skipped if the window does not exist yet. Settings changes
                    // that arrive before Init are therefore dropped, not queued.
                    if (this._window != null)
                    {
                        action(Param0);
                    }
                });
        }

        /// <summary>
        /// Sets all GUI settings.
        /// </summary>
        /// <param name="settings"></param>
        private void SetSettings(ILicenseManagerSettings settings)
        {
            this._window.EvaluationBuyHintThreshold.Value = settings.EvaluationBuyHintThreshold;
            this._window.EvaluationKeepAliveInterval.Value = settings.EvaluationKeepAliveInterval;
            this._window.ValidationKeepAliveInterval.Value = settings.ValidationKeepAliveInterval;

            this._window.RecheckServerDate.Value = settings.RecheckServerDate;
            this._window.RecheckServerDays.Value = settings.RecheckServerDays;
            // The number of whole days since the recheck date. For example, today minus a date
            // three and a half days earlier gives 3.5, which floors to 3. A future date gives a
            // negative value, such as -1.5 floored to -2.
            this._window.ServerDaysGone.Value = Math.Floor((DateTime.Today - settings.RecheckServerDate).TotalDays);

            this._window.RecheckLocalDate.Value = settings.RecheckLocalDate;
            this._window.RecheckLocalDays.Value = settings.RecheckLocalDays;
            this._window.LocalDaysGone.Value = Math.Floor((DateTime.Today - settings.RecheckLocalDate).TotalDays);
        }

        /// <summary>
        /// Sets the GUI evaluation hint threshold.
        /// </summary>
        /// <param name="evaluationBuyHintThreshold">hint after xx days EvaluationBuyHintThreshold.</param>
        private void SetEvaluationBuyHintThreshold(EvaluationBuyHintThresholdMode evaluationBuyHintThreshold)
        {
            this._window.EvaluationBuyHintThreshold.Value = evaluationBuyHintThreshold;
        }

        /// <summary>
        /// Sets the GUI keepalive interval
        /// </summary>
        /// <param name="keepAlive"></param>
        private void SetEvaluationKeepAlive(TimeSpan keepAlive)
        {
            this._window.EvaluationKeepAliveInterval.Value = keepAlive;
        }

        /// <summary>
        /// Sets the GUI keepalive interval
        /// </summary>
        /// <param name="keepAlive"></param>
        private void SetValidationKeepAlive(TimeSpan keepAlive)
        {
            this._window.ValidationKeepAliveInterval.Value = keepAlive;
        }

        /// <summary>
        /// Sets the GUI server start date
        /// </summary>
        /// <param name="date"></param>
        private void SetServerDate(DateTime date)
        {
            this._window.RecheckServerDate.Value = date;
            this._window.ServerDaysGone.Value = Math.Floor((DateTime.Today - date).TotalDays);
        }

        /// <summary>
        /// Sets the GUI flag for recheck server date
        /// </summary>
        /// <param name="days"></param>
        private void SetServerDays(uint days)
        {
            this._window.RecheckServerDays.Value = days;
        }
        /// <summary>
        /// Sets the GUI local start date
        /// </summary>
        /// <param name="date"></param>
        private void SetLocalDate(DateTime date)
        {
            this._window.RecheckLocalDate.Value = date;
            this._window.LocalDaysGone.Value = Math.Floor((DateTime.Today - date).TotalDays);
        }

        /// <summary>
        /// Sets the GUI flag for recheck local date
        /// </summary>
        /// <param name="days"></param>
        private void SetLocalDays(uint days)
        {
            this._window.RecheckLocalDays.Value = days;
        }

        /// <summary>
        /// Does the real init stuff.
        /// </summary>
        private void InitImpl()
        {
            object obj;
            // This takes the same lock as Read, but it runs on the UI thread through Invoke. A
            // Read blocked in Invoke while holding the lock would therefore stall here.
            Monitor.Enter(obj = this._lockObj);
            try
            {
                // Guards against a second Init creating another window. Repeated calls leave the
                // first window in place.
                if (this._window == null)
                {
                    this._window = new LiveEditLicenseWrapperWindow();
                    this._window.Show();
                    // SetSettings runs before the null check below, so the window receives
                    // _settings even when it is still null, as happens when Init precedes
                    // SetLicStateMachine.
                    this._window.SetSettings(this._settings);

                    // _settings is set only by SetLicStateMachine. If Init runs first, the fields
                    // stay unfilled until the initial DoOnGui in SetLicStateMachine fills them.
                    if (this._settings != null)
                    {
                        // config
                        this._window.EvaluationBuyHintThreshold.Value = this._settings.EvaluationBuyHintThreshold;
                        this._window.EvaluationKeepAliveInterval.Value = this._settings.EvaluationKeepAliveInterval;
                        this._window.ValidationKeepAliveInterval.Value = this._settings.ValidationKeepAliveInterval;

                        // Server
                        this._window.RecheckServerDate.Value = this._settings.RecheckServerDate;
                        this._window.RecheckServerDays.Value = this._settings.RecheckServerDays;
                        this._window.ServerDaysGone.Value = Math.Floor((DateTime.Today - this._settings.RecheckServerDate).TotalDays);

                        // Local
                        this._window.RecheckLocalDate.Value = this._settings.RecheckLocalDate;
                        this._window.RecheckLocalDays.Value = this._settings.RecheckLocalDays;
                        this._window.LocalDaysGone.Value = Math.Floor((DateTime.Today - this._settings.RecheckLocalDate).TotalDays);
                    }
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Does the real close stuff.
        /// </summary>
        private void CloseImpl()
        {
            // Dispose before Init leaves no window, so nothing is closed.
            if (this._window != null)
            {
                this._window.Close();
            }
        }
        #endregion
    }
}
