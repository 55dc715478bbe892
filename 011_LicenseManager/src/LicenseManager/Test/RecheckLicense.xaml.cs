/*
 * A test window whose radio buttons choose the results that licence operations should report. Each
 * Checked handler copies its choice into a public field, which callers read as the canned outcome
 * of loading, local validation, activation, deactivation, saving, re-checking and server checks.
 * Internal methods let callers preset the load result and switch the test mode boxes. The
 * MViewType properties hold counters, limits and load flags, and the constructor binds them
 * together with the two history lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using ViewHelper;

using Interfaces;

using LicenseManager;
namespace LicenseManager.Test
{
    /// <summary>
    /// Interaction logic for RecheckLicense.xaml
    /// </summary>
    public sealed partial class LiveEditLicenseTestWrapperWindow : Window
    {
        /// <summary>
        /// The public fields default to the values below until a button changes them, so a caller
        /// reading them before any click gets, for example, wasTampered for both local validations
        /// and Error for saving.
        /// </summary>
        public bool _LicenseLoadResult = false;
        public System.Threading.AutoResetEvent Event = new System.Threading.AutoResetEvent(false);
        public LicenseValidationResult _LocalValidateInEvaluatingStateResult = LicenseValidationResult.wasTampered;
        public Interfaces.LicenseValidationResult
            _DoActivateLicenseResult = LicenseValidationResult.valid;
        /// <summary>
        /// Delays are in milliseconds; the DAL_dur handlers set 2000, 20000 or 60000 to match their
        /// 2, 20 and 60 second buttons.
        /// </summary>
        public int _DoActivateLicenseResultDuration = 2000;
        public SaveLicenseResult _SaveActivatedLicenseResult = SaveLicenseResult.Error;
        public Interfaces.LicenseValidationResult _DoDeActivateLicenseResult = LicenseValidationResult.valid;
        public Interfaces.LicenseValidationResult _LocalValidateInActivatedStateResult = LicenseValidationResult.wasTampered;
        public ValidationReCheckResult _ReCheckLicenseValidation = ValidationReCheckResult.LocalValidationRequired;
        public bool _IsServerReachable = false;
        /// <summary>
        /// Set true only by the expiring-threshold button, which pairs it with a valid result;
        /// every other LVE button resets it to false.
        /// </summary>
        public bool _isExpiringThresholdExceeded;
        public int _ServerActivationCheckResultDuration = 2000;
        public bool _ServerActivationCheckResult = false;
        public int _ServerBlacklistCheckResultDuration = 2000;
        public bool _ServerBlacklistCheckResult = false;
        /// <summary>
        /// False is the postpone choice and true the error choice, as set by the two rbSCEONP
        /// handlers.
        /// </summary>
        public bool _ServerCheckErrorOnlNoPing = false;
        /// <summary>
        /// Follows the same false-postpone, true-error pattern as the field above, driven by the
        /// rbW4S buttons.
        /// </summary>
        public bool _Wait4Server = false;
        /// <summary>
        /// Observable collections raise change notifications, so list boxes bound to them refresh
        /// as entries are added.
        /// </summary>
        public ObservableCollection<string> _eventHistory = new ObservableCollection<string>();
        public ObservableCollection<string> _managerHistory = new ObservableCollection<string>();

        public MViewType<bool> LicenseLoaded { get; set; }
        public MViewType<bool> LicNotFound { get; set; }
        public MViewType<uint> NumberOfRetries { get; set; }
        public MViewType<uint> MaxNumberOfRetries { get; set; }
        public MViewType<uint> LicenseNeedsRecheckCounter { get; set; }
        public MViewType<uint> MaxLicenseNeedsRecheck { get; set; }
        public MViewType<uint> OnlineWaitRecheckCounter { get; set; }
        public MViewType<uint> MaxOnlineWaitRecheck { get; set; }

        #region Constructor
        /// <summary>
        /// The load flags start as not found, the retry limit is 5, and both recheck limits are 7,
        /// with every counter at 0.
        /// </summary>
        public LiveEditLicenseTestWrapperWindow()
        {
            LicenseLoaded = new MViewType<bool>(false);
            LicNotFound = new MViewType<bool>(true);
            NumberOfRetries = new MViewType<uint>(0);
            MaxNumberOfRetries = new MViewType<uint>(5);
            LicenseNeedsRecheckCounter = new MViewType<uint>(0);
            MaxLicenseNeedsRecheck = new MViewType<uint>(7);
            OnlineWaitRecheckCounter = new MViewType<uint>(0);
            MaxOnlineWaitRecheck = new MViewType<uint>(7);
            // CurrentDispatcher is the dispatcher of the thread building the window, so exceptions
            // left unhandled on that thread reach the handler below.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException +=
                        new DispatcherUnhandledExceptionEventHandler(
                            CurrentDispatcher_UnhandledException);
            // The data context is set before InitializeComponent so that bindings created from the
            // markup resolve against this instance and its already built properties.
            DataContext = this;

            InitializeComponent();

            // Named elements exist only after InitializeComponent, so the list boxes and grid get
            // their contexts here; each list box sees its own collection rather than the window.
            lbEventHistory.DataContext = _eventHistory;
            lbManagerHistory.DataContext = _managerHistory;
            gridMain.DataContext = this;
        }
        #endregion

        #region Event Handler declaration and definition

       
        /// <summary>
        /// Takes the inner exception of the unhandled one into a local and returns.
        /// </summary>
        void CurrentDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            System.Exception xe = e.Exception.InnerException;
        }
        /// <summary>
        /// Keeps the field and both view flags consistent: not found means loaded is false and not
        /// found is true.
        /// </summary>
        private void NotFound_Checked(object sender, RoutedEventArgs e)
        {
            _LicenseLoadResult = false;
            LicenseLoaded.Value = false;
            LicNotFound.Value = true;
        }
        /// <summary>
        /// Checks the not-found button and disables the loaded one, so the tester cannot switch the
        /// load result afterwards. The view flags are set directly, while _LicenseLoadResult is
        /// changed only by the Checked handlers.
        /// </summary>
        internal void SelectLicenseLoadResultNotFound()
        {
            rbNotFound.IsChecked = true;
            rbLoaded.IsEnabled = false;
            rbNotFound.IsEnabled = true;

            LicenseLoaded.Value = false;
            LicNotFound.Value = true;
        }
        /// <summary>
        /// The test mode is the check of the mode box the wrapper enabled when it opened the window
        /// (online or evaluation, the other one disabled). The wrapper closes it after an
        /// activation and activates it again when the licence is not (or no longer) activated.
        /// </summary>
        internal void CloseTestMode()
        {
            onlineMode.IsChecked = false;
            evalMode.IsChecked = false;
        }

        /// <summary>
        /// Checks a mode box only if it is enabled. For example, with online enabled and evaluation
        /// disabled, online becomes checked and evaluation stays unchecked, restoring the state
        /// that CloseTestMode cleared.
        /// </summary>
        internal void ActivateTestMode()
        {
            onlineMode.IsChecked = onlineMode.IsEnabled;
            evalMode.IsChecked = evalMode.IsEnabled;
        }
        /// <summary>
        /// The mirror of NotFound_Checked: the field and LicenseLoaded become true, and LicNotFound
        /// becomes false.
        /// </summary>
        private void Loaded_Checked(object sender, RoutedEventArgs e)
        {
            _LicenseLoadResult = true;
            LicenseLoaded.Value = true;
            LicNotFound.Value = false;
        }
        /// <summary>
        /// The counterpart of SelectLicenseLoadResultNotFound: it locks the choice on loaded by
        /// disabling the not-found button.
        /// </summary>
        internal void SelectLicenseLoadResultLoaded()
        {
            rbLoaded.IsChecked = true;
            rbNotFound.IsEnabled = false;
            rbLoaded.IsEnabled = true;

            LicenseLoaded.Value = true;
            LicNotFound.Value = false;
        }

        /// <summary>
        /// The LVE handlers set the result of local validation in the evaluating state, and each
        /// one also sets the expiring flag, so switching away from the threshold button clears it.
        /// </summary>
        private void LVE_valid_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInEvaluatingStateResult = LicenseValidationResult.valid;
            _isExpiringThresholdExceeded = false;
        }

        /// <summary>
        /// Expiring past the threshold is not a separate result: it is reported as valid, with
        /// _isExpiringThresholdExceeded telling it apart from plain valid.
        /// </summary>
        private void LVE_expiringThresholdExceeded_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInEvaluatingStateResult = LicenseValidationResult.valid;
            _isExpiringThresholdExceeded = true;
        }

        private void LVE_expiredPeriod_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInEvaluatingStateResult = LicenseValidationResult.expiredPeriod;
            _isExpiringThresholdExceeded = false;
        }

        private void LVE_wasTampered_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInEvaluatingStateResult = LicenseValidationResult.wasTampered;
            _isExpiringThresholdExceeded = false;
        }
        private void LVE_invalid_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInEvaluatingStateResult = LicenseValidationResult.invalid;
            _isExpiringThresholdExceeded = false;
        }

        private void LVE_invalidaction_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInEvaluatingStateResult = LicenseValidationResult.invalidaction;
            _isExpiringThresholdExceeded = false;
        }

        private void LVE_processingerror_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInEvaluatingStateResult = LicenseValidationResult.processingerror;
            _isExpiringThresholdExceeded = false;
        }


        /// <summary>
        /// The DAL handlers choose the result reported for activation; the default stays valid
        /// until one of them is checked.
        /// </summary>
        private void DAL_deactivated_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult =  LicenseValidationResult.deactivated;
        }

        private void DAL_ActivationLimitReached_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult = LicenseValidationResult.ActivationLimitReached;
        }

        private void DAL_valid_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult = LicenseValidationResult.valid;
        }

        private void DAL_blacklisted_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult = LicenseValidationResult.blacklisted;
        }

        private void DAL_processingerror_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult = LicenseValidationResult.processingerror;
        }

        private void DAL_invalidaction_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult = LicenseValidationResult.invalidaction;
        }

        private void DAL_expiredPeriod_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult = LicenseValidationResult.expiredPeriod;
        }

        private void DAL_wastampered_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult = LicenseValidationResult.wasTampered;
        }

        private void DAL_invalid_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResult = LicenseValidationResult.invalid;
        }


        /// <summary>
        /// The DDAL handlers choose the result reported for deactivation, offering the same nine
        /// results as the activation group.
        /// </summary>
        private void DDAL_deactivated_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.deactivated;
        }

        private void DDAL_ActivationLimitReached_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.ActivationLimitReached;
        }

        private void DDAL_valid_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.valid;
        }

        private void DDAL_blacklisted_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.blacklisted;
        }

        private void DDAL_processingerror_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.processingerror;
        }

        private void DDAL_invalidaction_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.invalidaction;
        }

        private void DDAL_expiredPeriod_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.expiredPeriod;
        }

        private void DDAL_wastampered_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.wasTampered;
        }

        private void DDAL_invalid_Checked(object sender, RoutedEventArgs e)
        {
            _DoDeActivateLicenseResult = LicenseValidationResult.invalid;
        }


        /// <summary>
        /// The duration buttons change only the delay; the activation result itself comes from the
        /// DAL result group.
        /// </summary>
        private void DAL_dur2Sek_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResultDuration = 2000;
        }

        private void DAL_dur20Sek_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResultDuration = 20000;
        }

        private void DAL_dur60Sek_Checked(object sender, RoutedEventArgs e)
        {
            _DoActivateLicenseResultDuration = 60000;
        }


        /// <summary>
        /// The LVA handlers set the result of local validation in the activated state. Unlike the
        /// LVE group, there is no expiring-threshold choice, and they do not touch
        /// _isExpiringThresholdExceeded.
        /// </summary>
        private void LVA_valid_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInActivatedStateResult = LicenseValidationResult.valid;
        }

        private void LVA_expiredPeriod_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInActivatedStateResult = LicenseValidationResult.expiredPeriod;
        }

        private void LVA_wasTampered_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInActivatedStateResult = LicenseValidationResult.wasTampered;
        }
        private void LVA_invalid_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInActivatedStateResult = LicenseValidationResult.invalid;
        }

        private void LVA_invalidaction_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInActivatedStateResult = LicenseValidationResult.invalidaction;
        }

        private void LVA_processingerror_Checked(object sender, RoutedEventArgs e)
        {
            _LocalValidateInActivatedStateResult = LicenseValidationResult.processingerror;
        }

        /// <summary>
        /// The save-result buttons map one to one onto the three SaveLicenseResult values Error,
        /// InvalidAction and OK.
        /// </summary>
        private void rbSALR_Error_Checked(object sender, RoutedEventArgs e)
        {
            _SaveActivatedLicenseResult = SaveLicenseResult.Error;
        }

        private void rbSALR_InvalidAction_Checked(object sender, RoutedEventArgs e)
        {
            _SaveActivatedLicenseResult = SaveLicenseResult.InvalidAction;
        }

        private void rbSALR_OK_Checked(object sender, RoutedEventArgs e)
        {
            _SaveActivatedLicenseResult = SaveLicenseResult.OK;
        }

        /// <summary>
        /// Chooses whether a recheck reports that local or online validation is required; the
        /// default is local.
        /// </summary>
        private void localvalidate_Checked(object sender, RoutedEventArgs e)
        {
            _ReCheckLicenseValidation = ValidationReCheckResult.LocalValidationRequired;
        }

        private void serverValidate_Checked(object sender, RoutedEventArgs e)
        {
            _ReCheckLicenseValidation = ValidationReCheckResult.OnlineValidationRequired;
          
        }


        /// <summary>
        /// Chooses postpone for this setting by storing false.
        /// </summary>
        private void rbSCEONP_Postpone_Checked(object sender, RoutedEventArgs e)
        {
            _ServerCheckErrorOnlNoPing = false;
        }

        private void rbSCEONP_Error_Checked(object sender, RoutedEventArgs e)
        {
            _ServerCheckErrorOnlNoPing = true;
        }




        /// <summary>
        /// Chooses postpone for waiting on the server by storing false; rbW4S_Error stores true.
        /// </summary>
        private void rbW4S_Postpone_Checked(object sender, RoutedEventArgs e)
        {
            _Wait4Server = false;
        }

        private void rbW4S_Error_Checked(object sender, RoutedEventArgs e)
        {
            _Wait4Server = true;
        }
        
        /// <summary>
        /// The server handlers come in OK and failed pairs setting a boolean; all three booleans
        /// start false, so the failed case applies until an OK button is checked.
        /// </summary>
        private void IsServerReachableOK_Checked(object sender, RoutedEventArgs e)
        {
            _IsServerReachable = true;
        }

        internal void IsServerReachableFailed_Checked(object sender, RoutedEventArgs e)
        {
            _IsServerReachable = false;
        }

        /// <summary>
        /// The activation check delay in _ServerActivationCheckResultDuration has no button here,
        /// so it keeps its 2000 default.
        /// </summary>
        private void ServerActivationCheckResultOK_Checked(object sender, RoutedEventArgs e)
        {
            _ServerActivationCheckResult = true;
        }

        internal void ServerActivationCheckResultFailed_Checked(object sender, RoutedEventArgs e)
        {
            _ServerActivationCheckResult = false;
        }

        /// <summary>
        /// The blacklist check delay likewise has no button and keeps its 2000 default.
        /// </summary>
        private void ServerBlacklistCheckResultOK_Checked(object sender, RoutedEventArgs e)
        {
            _ServerBlacklistCheckResult = true;
        }

        internal void ServerBlacklistCheckResultFailed_Checked(object sender, RoutedEventArgs e)
        {
            _ServerBlacklistCheckResult = false;
        }
        #endregion
    }
}
