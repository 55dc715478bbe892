/*
 * Simulates a license backend for manual tests: each license operation returns a result that a
 * tester has preset in a WPF window, and the window also records state and progress events from
 * the license state machine. The constructor starts a background STA thread with its own
 * dispatcher. Init(bool) then creates the window on that thread. Every later access to the window
 * goes through Read, which takes a shared lock and runs the access synchronously on the window's
 * dispatcher. Results come back through locals captured by the lambdas, and when no window exists
 * yet each operation falls back to a fixed default.
 */
using LogicNP.CryptoLicensing;
using Fendavel.CommonUtils;
using Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace LicenseManager.Test
{
    /// <summary>
    /// Serves both wrapper interfaces from one object, so the state machine set through
    /// SetLicStateMachine is driven by test results from the same window that logs its events.
    /// </summary>
    public sealed class LiveEditLicenseTestWrapper : ILiveEditLicenseWrapper, ILiveEditLicenseTestWrapper, IDisposable
    {
        private ITraceFactory tFactory;
        private ITrace tracer;
        /// <summary>
        /// Dispatcher of the dedicated window thread; CreateDialog assigns it before the
        /// constructor returns, and every window access is marshalled through it.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Created lazily by Init(bool) on the dispatcher thread. It is null until then, and each
        /// reader checks it so that early calls yield defaults.
        /// </summary>
        private LiveEditLicenseTestWrapperWindow _window;
        private ILicenseInformationStateMachine _licStateMachine;
        private ILicenseManagerSettings _settings;
        /// <summary>
        /// Remembers the tester's last answer in LoadLicense: -1 means no answer yet, 0 selects
        /// evaluation mode and 1 selects online mode the next time Init(bool) creates a window.
        /// </summary>
        private int oldSelectedType = -1;
        /// <summary>
        /// Shared by Read and Init(bool) so that window creation and window reads do not
        /// interleave.
        /// </summary>
        private object _locker = new object();
        /// <summary>
        /// Fixed test values returned by the usage-day properties; test_CurrentUsageDays is
        /// overwritten on each read of CurrentUsageDays.
        /// </summary>
        private int test_MaxUsageDays = 30;
        private int test_CurrentUsageDays = 12;
        private bool test_HasMaxUsageDays = true;

        public LiveEditLicenseTestWrapper(ITraceFactory tFactory)
        {
            this.tFactory = tFactory;
            tracer = tFactory.GetDebugTracer();
            CreateDialog();
        }

        /// <summary>
        /// only required to have proper messages in standardTrace
        /// </summary>
        /// <param name="A_state"></param>
        private bool wrapperLicStateMachine_StateChanged(LicState A_state)
        {
            // Records the state in the event history and switches test mode: LICENSED ends it,
            // UNLICENSED starts it again, and other states are only logged.
            bool success = Read<bool>("wrapperLicStateMachine_StateChanged", false, () =>
            {
                if (_window != null)
                {
                    _window._eventHistory.Add(string.Format("State=Changed to >{0}<", A_state));
                    success = true;
                    // quit the test mode after an successful Activation
                    if (A_state == LicState.LICENSED)
                    {
                        _window.CloseTestMode();
                    }
                    else if (A_state == LicState.UNLICENSED)
                    {
                        _window.ActivateTestMode();
                    }
                }
            });
            return success;
        }

        void ILiveEditLicenseWrapper.SetLicStateMachine(ILicenseInformationStateMachine licStateMachine, ILicenseManagerSettings settings)
        {
            _settings = settings;
            _licStateMachine = licStateMachine;
            // Both handlers trace first and then log into the window, so events still reach the
            // trace before Init(bool) has created a window.
            _licStateMachine.StateChanged += stateMachine_StateChanged;
            _licStateMachine.ProgressChanged += stateMachine_ProgressChanged;
        }

        private void stateMachine_ProgressChanged(object sender, GenericEventArgs<LicensingProcessing> e)
        {
            tracer.Writeline("_ProgressChanged to {0}", e.Value);
            // Only appends the progress value to the window's event history; nothing is switched
            // here.
            bool success = Read<bool>("_ProgressChanged", false, () =>
                {
                    if (_window != null)
                    {
                        _window._eventHistory.Add(string.Format("Progress=Changed to >{0}<", e.Value));
                        success = true;
                    }
                });
        }

        private void stateMachine_StateChanged(object sender, GenericEventArgs<LicState> e)
        {
            tracer.Writeline("_StateChanged to {0}", e.Value);
            // Passing the LicState value selects the overload that logs to the event history and
            // toggles test mode, not the string overload.
            wrapperLicStateMachine_StateChanged(e.Value);
        }

        private void testStateMachine_StateChanged(LicState A_state)
        {
            // The formatted string selects the string overload, so manually triggered states land
            // in the manager history and do not toggle test mode.
            bool success = wrapperLicStateMachine_StateChanged(string.Format("State=Triggered to >{0}<", A_state));
        }

        void ILiveEditLicenseWrapper.ReactOnState(string info)
        {
            // Free-text info from the caller goes to the manager history only.
            bool success = wrapperLicStateMachine_StateChanged(info);
        }

        private bool wrapperLicStateMachine_StateChanged(string info)
        {
            // Shares its lock and dispatcher path with the other overload; it differs only in
            // writing to _managerHistory and in never changing the test mode.
            bool success = Read<bool>("wrapperLicStateMachine_StateChanged", false, () =>
            {
                if (_window != null)
                {
                    _window._managerHistory.Add(info);
                    success = true;
                }
            });
            return success;
        }

        private void CreateDialog()
        {
            // Lets the constructor block until the new thread has published its dispatcher.
            AutoResetEvent resetEvent = new AutoResetEvent(false);
            Thread dialogThread = new Thread(() =>
                {
                    try
                    {
                        // The following lines need to be sequenced in the used order (from down to up) for proper threading
                        _dispatcher = Dispatcher.CurrentDispatcher;
                        bool set = resetEvent.Set();
                        // Runs the message loop, which blocks this thread for the lifetime of the
                        // window; code placed after it would not run while the loop is active.
                        Dispatcher.Run();
                    }
                    catch (Exception e)
                    {
                        Exception ie = e.InnerException;
                    }
                });
            // WPF windows require an STA thread. IsBackground lets the process exit even though
            // Dispatcher.Run never returns on its own.
            dialogThread.SetApartmentState(ApartmentState.STA);
            dialogThread.IsBackground = true;
            dialogThread.Start();
            resetEvent.WaitOne(); // this is needed because the Dispatcher hast o be set when creating the window.
        }

        bool ILiveEditLicenseWrapper.Init()
        {
            return true;
        }
        
        bool ILiveEditLicenseTestWrapper.Init(bool selected)
        {
            // Invoke is synchronous, so the window exists and is shown by the time Init returns
            // true.
            _dispatcher.Invoke(() =>
                {
                    bool success = true;
                    lock (_locker)
                    {
                        // The window is only created once; later calls leave the existing window
                        // and its mode settings as they are.
                        if (_window == null)
                        {
                            _window = new LiveEditLicenseTestWrapperWindow();
                            _window.Show();
                            // A stored answer from LoadLicense overrides the caller's flag, for
                            // example oldSelectedType 1 forces online mode and 0 forces evaluation
                            // mode.
                            if (this.oldSelectedType != -1)
                            {
                                selected = this.oldSelectedType == 0 ? false : true;
                            }
                            if (selected == true)
                            {
                                // Online and evaluation modes are mutually exclusive. The chosen
                                // mode is checked and enabled, and the other is unchecked and
                                // disabled.
                                _window.onlineMode.IsEnabled = true;
                                _window.onlineMode.IsChecked = true; // implicitely enables the testmode
                                _window.evalMode.IsEnabled = false;
                                _window.evalMode.IsChecked = false; // implicitely disables the testmode
                                _window.licenseActivationFile.Text = @"C:\MX\Source\Ocheck_80_user\OperatorCheck\LicenseManager\StandAloneTest.lic";
                            }
                            else
                            {
                                _window.evalMode.IsEnabled = true;
                                _window.evalMode.IsChecked = true; // implicitely enables the testmode
                                _window.onlineMode.IsChecked = false; // implicitely disables the testmode
                                _window.onlineMode.IsEnabled = false; 
                            }
                        }
                        
                    }
                });

            return true;
        }

        /// <summary>
        /// This is a serializer to enfore the serial access to the window by different threads (especially from the
        /// LicenseServers/TimeServers). Access is serialized with a lock and executed on the dispatcher of the window.
        /// This helps us to keep the logic in the wrapper simple and lets use deep views in to testing capabilities
        /// of the LicenseManager by convenient windows forms.
        /// </summary>
        public TData Read<TData>(string name, TData list, Action ReadIt)
        {
            // The name is only validated here; it is not used otherwise.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("The name cannot be null");
            }
            TData ret;
            // The lock keeps callers from several threads in order. Invoke then runs ReadIt on the
            // window thread and blocks until it finishes.
            lock (_locker)
            {
                // The returned value is always the passed default; callers receive window data
                // only through locals that ReadIt assigns.
                ret = list;
                _dispatcher.Invoke(ReadIt);
            }
            return ret;
        }

        bool ILiveEditLicenseTestWrapper.LoadLicense()
        {
            bool success = false;
            Read<bool>("MBX", false, () =>
            {
                // Set to 0 before asking, so a No answer makes the next window start in evaluation
                // mode.
                oldSelectedType = 0;
                MessageBoxResult result = MessageBox.Show(@"The new License File could not yet be deserialized (Appr. Key). This can only happen for the first time after the feature wizard has created app.lic (or app<name>.lic). Later, if you have changed the Appr. Key you will have to response with No to this question ( then it will be loaded ).
Pressing Yes will Quit the test mode and proceed with the default one.
Pressing No will leave you in the test mode.", @"Question", System.Windows.MessageBoxButton.YesNo);
                // Yes records online mode (1), reports success and closes test mode. No keeps
                // success false and re-enables test mode.
                if (result == MessageBoxResult.Yes)
                {
                    oldSelectedType = 1;
                    success = true;
                    if (_window != null)
                    {
                        _window.CloseTestMode();
                    }
                }
                else
                {
                    if (_window != null)
                    {
                        _window.ActivateTestMode();
                    }
                }
            });
            return success;
        }

        void ILiveEditLicenseTestWrapper.SetEvaluationKey()
        {

        }

        LicenseValidationResult ILiveEditLicenseTestWrapper.LocalValidateInEvaluatingState()
        {
            // Without a window the result stays INVALID_ACTIVATION; otherwise it is whatever the
            // tester selected in the window.
            LicenseValidationResult res = LicenseValidationResult.INVALID_ACTIVATION;
            bool isLicenseWorkflowExceedingGraceThreshold = false;
            Read<LicenseValidationResult>("LocalValidateInEvaluatingState", LicenseValidationResult.INVALID_ACTIVATION, () =>
            {
                if (_window != null)
                {
                    res = _window._LocalValidateInEvaluatingStateResult;
                    isLicenseWorkflowExceedingGraceThreshold = _window._isExpiringThresholdExceeded;
                }
            });
            return res;
        }

        LicenseValidationResult ILiveEditLicenseTestWrapper.DoActivateLicense(out int wait4EndDuration)
        {
            LicenseValidationResult res = LicenseValidationResult.NO_LICENSE;
            int duration = 0;
            // The preset 2000 ms is always replaced below by the window's duration, or by 0 when
            // no window exists.
            wait4EndDuration = 2*1000;
            LicenseValidationResult validationResult = Read<LicenseValidationResult>("DoActivateLicense", LicenseValidationResult.NO_LICENSE, () =>
            {
                if (_window != null)
                {
                    res = _window._DoActivateLicenseResult;
                    duration = _window._DoActivateLicenseResultDuration;
                }
            });
            wait4EndDuration = duration;
            return res;

        }

        SaveLicenseResult ILiveEditLicenseTestWrapper.SaveActivatedLicense()
        {
            // NO_SAVE is returned when no window exists.
            SaveLicenseResult res = SaveLicenseResult.NO_SAVE;
            SaveLicenseResult validationResult = Read<SaveLicenseResult>("SaveActivatedLicense", SaveLicenseResult.NO_SAVE, () =>
            {
                if (_window != null)
                {
                    res = _window._SaveActivatedLicenseResult;
                }
            });
            return res;
        }
        LicenseValidationResult ILiveEditLicenseTestWrapper.DoDeactivateLicense(out string succesfull)
        {
            LicenseValidationResult res = LicenseValidationResult.NO_LICENSE;
            // The out string is always "NA"; only the returned result comes from the window.
            succesfull = "NA";
            LicenseValidationResult validationResult = Read<LicenseValidationResult>("DoDeActivateLicense", LicenseValidationResult.NO_LICENSE, () =>
            {
                if (_window != null)
                {
                    res = _window._DoDeActivateLicenseResult;
                }
            });
            return res;
        }

        LicenseValidationResult ILiveEditLicenseTestWrapper.LocalValidateInActivatedState()
        {
            // Mirrors LocalValidateInEvaluatingState but reads the activated-state result from the
            // window.
            LicenseValidationResult res = LicenseValidationResult.INVALID_ACTIVATION;
            bool isLicenseWorkflowExceedingGraceThreshold = false;
            Read<LicenseValidationResult>("LocalValidateInActivatedState", LicenseValidationResult.INVALID_ACTIVATION, () =>
            {
                if (_window != null)
                {
                    res = _window._LocalValidateInActivatedStateResult;
                    isLicenseWorkflowExceedingGraceThreshold = _window._isExpiringThresholdExceeded;
                }
            });
            return res;
        }

        LicenseServerResponseTristate ILiveEditLicenseTestWrapper.ServerActivationCheck(out int wait4EndDuration)
        {
            bool res = false;
            int duration = 0;
            wait4EndDuration = 2*1000;
            // The window's flag maps true to ITISREVOKED and false to NOTAPPLICABLE; without a
            // window the result is NOTAPPLICABLE and the wait is 0.
            Read<bool>("ServerRevocationCheck", false, () =>
            {
                if (_window != null)
                {
                    res = _window._ServerActivationCheckResult;
                    duration = _window._ServerActivationCheckResultDuration;
                }
            });
            wait4EndDuration = duration;
            return res ? LicenseServerResponseTristate.ITISREVOKED : LicenseServerResponseTristate.NOTAPPLICABLE;
        }

        LicenseServerResponseTristate ILiveEditLicenseTestWrapper.ServerBlacklistCheck(out int wait4EndDuration)
        {
            // Starts as true, so without a window this check reports ITISREVOKED, unlike
            // ServerActivationCheck.
            bool res = true;
            int duration = 0;
            wait4EndDuration = 2*1000;
            bool validationResult = Read<bool>("ServerBlacklistCheck", true, () =>
            {
                if (_window != null)
                {
                    res = _window._ServerBlacklistCheckResult;
                    duration = _window._ServerBlacklistCheckResultDuration;
                }
            });
            wait4EndDuration = duration;
            return res ? LicenseServerResponseTristate.ITISREVOKED : LicenseServerResponseTristate.NOTAPPLICABLE;
        }
        
        Interfaces.ValidationReCheckResult ILiveEditLicenseTestWrapper.ReCheckLicenseValidation(uint licenseNeedsRecheckCounter, uint maxLicenseNeedsRecheck)
        {
            Interfaces.ValidationReCheckResult res = Interfaces.ValidationReCheckResult.IsValid;
            Interfaces.ValidationReCheckResult validationResult = Read<Interfaces.ValidationReCheckResult>("ReCheckLicenseValidation", Interfaces.ValidationReCheckResult.IsValid, () =>
            {
                if (_window != null)
                {
                    // Writes the caller's retry counters into the window for the tester to see,
                    // then returns the result chosen there. Without a window the result is
                    // IsValid.
                    _window.NumberOfRetries.Value = licenseNeedsRecheckCounter;
                    _window.MaxNumberOfRetries.Value = maxLicenseNeedsRecheck;
                    res = _window._ReCheckLicenseValidation;
                }
            });
            return res;
        }

        bool ILiveEditLicenseTestWrapper.ServerCheckErrorOnlNoPing(uint licenseNeedsRecheckCounter, uint maxLicenseNeedsRecheck)
        {
            bool retriesAreZero = false;
            bool validationResult = Read<bool>("IsServerReachable", false, () =>
            {
                if (_window != null)
                {
                    // Shows the recheck counters to the tester; the returned flag is the window's
                    // preset, and false without a window.
                    _window.LicenseNeedsRecheckCounter.Value = licenseNeedsRecheckCounter;
                    _window.MaxLicenseNeedsRecheck.Value = maxLicenseNeedsRecheck;
                    retriesAreZero = _window._ServerCheckErrorOnlNoPing;
                }
            });
            return retriesAreZero;
        }

        bool ILiveEditLicenseTestWrapper.Wait4Server(uint onlineWaitRecheckCounter, uint maxOnlineWaitRecheck)
        {
            bool prepareNextRetryResult = false;
            bool initValue = false;
            bool validationResult = Read<bool>("IsServerReachable", initValue, () =>
            {
                if (_window != null)
                {
                    // Same pattern for the online-wait counters; the answer is the window's
                    // _Wait4Server preset, and false without a window.
                    _window.OnlineWaitRecheckCounter.Value = onlineWaitRecheckCounter;
                    _window.MaxOnlineWaitRecheck.Value = maxOnlineWaitRecheck;
                    prepareNextRetryResult = _window._Wait4Server;
                }
            });
            return prepareNextRetryResult;
        }

        int ILiveEditLicenseWrapper.MaxUsageDays
        {
            // Constant 30 unless the field is changed elsewhere in this class, which it is not.
            get { return test_MaxUsageDays; }
        }

        int ILiveEditLicenseWrapper.CurrentUsageDays
        {
            get 
            {
                // Derives the day count from the tester's grace-threshold checkbox: exceeded gives
                // 16 of 30 days, otherwise 8, including when no window exists yet.
                bool isLicenseWorkflowExceedingGraceThreshold = false;
                Read<LicenseValidationResult>("CurrentUsageDays", LicenseValidationResult.INVALID_ACTIVATION, () =>
                {
                    if (_window != null)
                    {
                        isLicenseWorkflowExceedingGraceThreshold = _window._isExpiringThresholdExceeded;
                    }
                });
                if (isLicenseWorkflowExceedingGraceThreshold)
                {
                    test_CurrentUsageDays = 16;
                }
                else
                {
                    test_CurrentUsageDays = 8;
                }
                return test_CurrentUsageDays; 
            }
        }

        bool ILiveEditLicenseWrapper.HasMaxUsageDays
        {
            get { return test_HasMaxUsageDays; }
        }

        void IDisposable.Dispose()
        {
            // Closes the window on its own thread. The dispatcher loop keeps running, and _window
            // keeps its reference, so Init(bool) will not create a new window after this.
            _dispatcher.Invoke(() =>
                {
                    if (_window != null)
                    {
                        _window.Close();
                    }
                }
            );
        }

        bool ILiveEditLicenseTestWrapper.IsServerReachable()
        {
            // Reports the tester's reachability setting; false when no window exists.
            bool isServerAlive = false;
            bool success = Read<bool>("IsServerReachable", false, () =>
                {
                    if (_window != null)
                    {
                        isServerAlive = _window._IsServerReachable;
                    }
                }
            );
            return isServerAlive;
        }
    }
}
