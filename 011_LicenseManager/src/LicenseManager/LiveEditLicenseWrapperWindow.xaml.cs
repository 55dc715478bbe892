/*
 * Provides a WPF window whose radio buttons pick licence-check results and flags, each stored in a
 * public field that other code can read. The fields start with the values declared here until a
 * button is checked. The internal Show methods switch the loaded/not-found display from outside
 * without touching the stored result. SetSettings hands in the settings object that the interval
 * and date buttons edit. Two observable collections back the event and manager history lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Interfaces;
using ViewHelper;

namespace LicenseManager
{
	/// <summary>
	/// Interaction logic for LiveEditLicenseWrapperWindow.xaml
	/// </summary>
	public sealed partial class LiveEditLicenseWrapperWindow : Window
	{
		/// <summary>
		/// Each field keeps the initial value below until its matching radio button is checked. For
		/// example, the evaluating-state result starts as TamperError and the activation result as
		/// Ok.
		/// </summary>
		public bool _LicenseLoadResult = false;
		public bool _isExpiringThresholdExceeded = false;
		public LicenseValidationResult _LocalValidateInEvaluatingStateResult = LicenseValidationResult.TamperError;
		public LicenseValidationResult _DoActivateLicenseResult = LicenseValidationResult.Ok;
		/// <summary>
		/// Durations are in milliseconds: the 2, 20 and 60 second choices store 2000, 20000 and
		/// 60000.
		/// </summary>
		public int _DoActivateLicenseResultDuration = 2000;
		public SaveLicenseResult _SaveActivatedLicenseResult = SaveLicenseResult.Error;
		public LicenseValidationResult _DoDeActivateLicenseResult = LicenseValidationResult.Ok;
		public LicenseValidationResult _LocalValidateInActivatedStateResult = LicenseValidationResult.TamperError;
		public ValidationReCheckResult _ReCheckLicenseValidation = ValidationReCheckResult.localvalidate;
		public bool _IsServerReachable = false;
		public bool _ServerActivationCheckResult = false;
		public bool _ServerBlacklistCheckResult = false;
		public int _ServerActivationCheckResultDuration = 2000;
		public int _ServerBlacklistCheckResultDuration = 2000;
		public bool _ServerCheckErrorOnlNoPing = false;
		public bool _Wait4Server = false;

		/// <summary>
		/// Created unsignaled; as an AutoResetEvent it releases one waiter per Set and then resets
		/// itself.
		/// </summary>
		public System.Threading.AutoResetEvent Event = new AutoResetEvent(false);
		public ObservableCollection<string> _eventHistory = new ObservableCollection<string>();
		public ObservableCollection<string> _managerHistory = new ObservableCollection<string>();

		/// <summary>
		/// This is null until SetSettings is called. Every interval and date button checks for null
		/// first, so they do nothing before then.
		/// </summary>
		private ILicenseManagerSettings m_settings;
		public LiveEditLicenseWrapperWindow()
		{
			// The bound view values are created before InitializeComponent, so the objects already
			// exist when the bindings built against DataContext = this are resolved.
			LicenseLoaded = new MViewType<bool>(false);
			LicNotFound = new MViewType<bool>(true);
			EvaluationBuyHintThreshold = new MViewType<EvaluationBuyHintThresholdMode>(EvaluationBuyHintThresholdMode.half);
			EvaluationKeepAliveInterval = new MViewType<TimeSpan>();
			ValidationKeepAliveInterval = new MViewType<TimeSpan>();
			RecheckLocalDate = new MViewType<DateTime>();
			RecheckLocalDays = new MViewType<uint>();
			LocalDaysGone = new MViewType<double>();
			RecheckServerDate = new MViewType<DateTime>();
			RecheckServerDays = new MViewType<uint>();
			ServerDaysGone = new MViewType<double>();


			// Subscribes on the dispatcher of the thread that constructs the window.
			System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(CurrentDispatcher_UnhandledException);
			this.DataContext = this;
			InitializeComponent();
			// Named list boxes exist only after InitializeComponent, so their DataContext can be
			// set only from here on. Each history list gets its own collection.
			this.lbHistoryEvents.DataContext = _eventHistory;
			this.lbHistoryManager.DataContext = _managerHistory;
			this.EValues.DataContext = this;
		}

		private void CurrentDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			var zoInner = e.Exception.InnerException;
		}

		/// <summary>
		/// Checking this button updates both _LicenseLoadResult and the display.
		/// ShowLicenseNotFound below changes only the display and leaves _LicenseLoadResult as it
		/// was.
		/// </summary>
		void NotFound_Checked(object sender, RoutedEventArgs e)
		{
			this._LicenseLoadResult = false;
			LicenseLoaded.Value = false;
			LicNotFound.Value = true;
		}

		internal void ShowLicenseNotFound()
		{
			LicenseLoaded.Value = false;
			LicNotFound.Value = true;
		}

		/// <summary>
		/// LicenseLoaded and LicNotFound start as false/true, and every method here sets them to
		/// opposite values, so exactly one of them is true.
		/// </summary>
		void Loaded_Checked(object sender, RoutedEventArgs e)
		{
			this._LicenseLoadResult = true;
			LicenseLoaded.Value = true;
			LicNotFound.Value = false;
		}

		/// <summary>
		/// Display-only counterpart of Loaded_Checked; _LicenseLoadResult is not changed.
		/// </summary>
		internal void ShowLicenseLoaded()
		{
			LicenseLoaded.Value = true;
			LicNotFound.Value = false;
		}

		/// <summary>
		/// Called by LiveEditLicenseWrapper on the state LicensedTransfered (1) and Demo (2), after
		/// the event is listed; the first commit gives them no content, and their names say they
		/// are not to be used.
		/// </summary>
		internal void WindowDemoDont1Use()
		{
		}

		internal void WindowDemoDont2Use()
		{
		}
		#region LocalValidateInEvaluatingStateResult
		/// <summary>
		/// Each handler in this group sets the evaluating-state result and clears
		/// _isExpiringThresholdExceeded. The exception is the threshold choice, which pairs Ok with
		/// the flag set, so the flag is true only together with an Ok result.
		/// </summary>
		void LVE_valid_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInEvaluatingStateResult = LicenseValidationResult.Ok;
			this._isExpiringThresholdExceeded = false;
		}

		void LVE_expiringThresholdExceeded_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInEvaluatingStateResult = LicenseValidationResult.Ok;
			this._isExpiringThresholdExceeded = true;
		}

		void LVE_expiredPeriod_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInEvaluatingStateResult = LicenseValidationResult.Expired;
			this._isExpiringThresholdExceeded = false;
		}

		void LVE_wasTampered_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInEvaluatingStateResult = LicenseValidationResult.TamperError;
			this._isExpiringThresholdExceeded = false;
		}

		void LVE_invalid_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInEvaluatingStateResult = LicenseValidationResult.LicenseInvalid;
			this._isExpiringThresholdExceeded = false;
		}

		void LVE_invalidaction_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInEvaluatingStateResult = LicenseValidationResult.invalidaction;
			this._isExpiringThresholdExceeded = false;
		}

		void LVE_processingerror_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInEvaluatingStateResult = LicenseValidationResult.processingerror;
			this._isExpiringThresholdExceeded = false;
		}
		#endregion LocalValidateInEvaluatingStateResult

		#region DoActivateLicenseResult
		/// <summary>
		/// Activation and deactivation results are chosen independently. The DAL handlers write
		/// _DoActivateLicenseResult and the DDAL handlers write _DoDeActivateLicenseResult, each
		/// group covering the same nine outcomes.
		/// </summary>
		void DAL_deactivated_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.deactivated;
		}

		void DAL_ActivationLimitReached_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.ActivationLimitReached;
		}

		void DAL_valid_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.Ok;
		}

		void DAL_blacklisted_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.blacklisted;
		}

		void DAL_processingerror_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.processingerror;
		}

		void DAL_invalidaction_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.invalidaction;
		}

		void DAL_expiredPeriod_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.Expired;
		}

		void DAL_wastampered_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.TamperError;
		}

		void DAL_invalid_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResult = LicenseValidationResult.LicenseInvalid;
		}

		void DDAL_deactivated_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.deactivated;
		}
		void DDAL_ActivationLimitReached_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.ActivationLimitReached;
		}

		void DDAL_valid_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.Ok;
		}

		void DDAL_blacklisted_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.blacklisted;
		}

		void DDAL_processingerror_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.processingerror;
		}

		void DDAL_invalidaction_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.invalidaction;
		}

		void DDAL_expiredPeriod_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.Expired;
		}

		void DDAL_wastampered_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.TamperError;
		}

		void DDAL_invalid_Checked(object sender, RoutedEventArgs e)
		{
			this._DoDeActivateLicenseResult = LicenseValidationResult.LicenseInvalid;
		}

		/// <summary>
		/// Only the three durations offered by these handlers can be stored through the window.
		/// </summary>
		void DAL_dur2Sek_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResultDuration = 2000;
		}

		void DAL_dur20Sek_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResultDuration = 20000;
		}

		void DAL_dur60Sek_Checked(object sender, RoutedEventArgs e)
		{
			this._DoActivateLicenseResultDuration = 60000;
		}
		#endregion DoActivateLicenseResult

		#region LocalValidateInActivatedStateResult
		/// <summary>
		/// The activated-state group has no threshold flag. These handlers touch only
		/// _LocalValidateInActivatedStateResult.
		/// </summary>
		void LVA_valid_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInActivatedStateResult = LicenseValidationResult.Ok;
		}

		void LVA_expiredPeriod_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInActivatedStateResult = LicenseValidationResult.Expired;
		}

		void LVA_wasTampered_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInActivatedStateResult = LicenseValidationResult.TamperError;
		}

		void LVA_invalid_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInActivatedStateResult = LicenseValidationResult.LicenseInvalid;
		}

		void LVA_invalidaction_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInActivatedStateResult = LicenseValidationResult.invalidaction;
		}

		void LVA_processingerror_Checked(object sender, RoutedEventArgs e)
		{
			this._LocalValidateInActivatedStateResult = LicenseValidationResult.processingerror;
		}
		#endregion LocalValidateInActivatedStateResult

		#region SaveActivateLicenseResult
		/// <summary>
		/// The three choices map one-to-one onto SaveLicenseResult values; Error is also the
		/// field's initial value.
		/// </summary>
		void rbSALR_Error_Checked(object sender, RoutedEventArgs e)
		{
			this._SaveActivatedLicenseResult = SaveLicenseResult.Error;
		}

		void rbSALR_InvalidAction_Checked(object sender, RoutedEventArgs e)
		{
			this._SaveActivatedLicenseResult = SaveLicenseResult.InvalidAction;
		}

		void rbSALR_OK_Checked(object sender, RoutedEventArgs e)
		{
			this._SaveActivatedLicenseResult = SaveLicenseResult.OK;
		}
		#endregion SaveActivateLicenseResult

		#region ReCheckLicenseValidation
		void localvalidate_Checked(object sender, RoutedEventArgs e)
		{
			this._ReCheckLicenseValidation = ValidationReCheckResult.localvalidate;
		}

		void serverValidate_Checked(object sender, RoutedEventArgs e)
		{
			this._ReCheckLicenseValidation = ValidationReCheckResult.Error;
		}
		#endregion ReCheckLicenseValidation

		#region ServerCheckErrorOnlNoPing
		/// <summary>
		/// Postpone stores false and Error stores true. The Wait4Server pair below uses the same
		/// mapping.
		/// </summary>
		void rbSCEONP_Postpone_Checked(object sender, RoutedEventArgs e)
		{
			this._ServerCheckErrorOnlNoPing = false;
		}

		void rbSCEONP_Error_Checked(object sender, RoutedEventArgs e)
		{
			this._ServerCheckErrorOnlNoPing = true;
		}
		#endregion ServerCheckErrorOnlNoPing

		#region Wait4Server
		void rbW4S_Postpone_Checked(object sender, RoutedEventArgs e)
		{
			this._Wait4Server = false;
		}

		void rbW4S_Error_Checked(object sender, RoutedEventArgs e)
		{
			this._Wait4Server = true;
		}
		#endregion Wait4Server

		/// <summary>
		/// The OK handlers here are private while the Failed handlers are internal, so other code
		/// in the assembly can reset these flags to false directly.
		/// </summary>
		void IsServerReachableOK_Checked(object sender, RoutedEventArgs e)
		{
			this._IsServerReachable = true;
		}
		internal void IsServerReachableFailed_Checked(object sender, RoutedEventArgs e)
		{
			this._IsServerReachable = false;
		}

		void ServerActivationCheckResultOK_Checked(object sender, RoutedEventArgs e)
		{
			this._ServerActivationCheckResult = true;
		}
		internal void ServerActivationCheckResultFailed_Checked(object sender, RoutedEventArgs e)
		{
			this._ServerActivationCheckResult = false;
		}
		void ServerBlacklistCheckResultOK_Checked(object sender, RoutedEventArgs e)
		{
			this._ServerBlacklistCheckResult = true;
		}
		internal void ServerBlacklistCheckResultFailed_Checked(object sender, RoutedEventArgs e)
		{
			this._ServerBlacklistCheckResult = false;
		}
		/// <summary>
		/// Passing null turns the interval and date buttons back into no-ops.
		/// </summary>
		public void SetSettings(ILicenseManagerSettings settings)
		{
			m_settings = settings;
		}

		/// <summary>
		/// Each press shrinks the evaluation interval through DividedTimeSpan with a one-second
		/// floor and writes it back through the settings setter.
		/// </summary>
		private void btEvaluationIntervalHalf_Click(object sender, RoutedEventArgs e)
		{
			if (m_settings != null)
			{
				m_settings.EvaluationKeepAliveInterval = DividedTimeSpan(m_settings.EvaluationKeepAliveInterval, TimeSpan.FromSeconds(1));
			}
		}

		/// <summary>
		/// Doubles the interval with a one-hour ceiling; for example, 40 min becomes 1 h rather
		/// than 80 min.
		/// </summary>
		private void btEvaluationIntervalDouble_Click(object sender, RoutedEventArgs e)
		{
			if (m_settings != null)
			{
				m_settings.EvaluationKeepAliveInterval = DoubledTimeSpan(m_settings.EvaluationKeepAliveInterval, TimeSpan.FromHours(1));
			}

		}


		private void btValidationIntervalHalf_Click(object sender, RoutedEventArgs e)
		{
			if (m_settings != null)
			{
				m_settings.ValidationKeepAliveInterval = DividedTimeSpan(m_settings.ValidationKeepAliveInterval, TimeSpan.FromSeconds(1));
			}
		}

		private void btValidationIntervalDouble_Click(object sender, RoutedEventArgs e)
		{
			if (m_settings != null)
			{
				m_settings.ValidationKeepAliveInterval = DoubledTimeSpan(m_settings.ValidationKeepAliveInterval, TimeSpan.FromHours(1));
			}
		}

		/// <summary>
		/// Compares ticks against the limit and returns the limit itself when it is exceeded: 2 min
		/// gives 4 min, and 45 min gives 1 h.
		/// </summary>
		TimeSpan DoubledTimeSpan(TimeSpan original, TimeSpan max)
		{
			long newTicks = original.Ticks * 2;
			if (newTicks > max.Ticks)
				return max;
			return TimeSpan.FromTicks(newTicks);
		}
		/// <summary>
		/// Ticks are halved twice, so the result is a quarter of the input: 2 min gives 30 s. Below
		/// min the method returns min; for example, 2 s gives 0.5 s and therefore 1 s.
		/// </summary>
		TimeSpan DividedTimeSpan(TimeSpan original, TimeSpan min)
		{
			long newTicks = original.Ticks / 2;
			newTicks = newTicks / 2;
			if (newTicks < min.Ticks)
				return min;
			return TimeSpan.FromTicks(newTicks);
		}

		/// <summary>
		/// Each date button subtracts whole days from the stored recheck date and writes the result
		/// back. The server date moves back one or ten days, and the local date one or five.
		/// </summary>
		private void btServerDateMinOne_Click(object sender, RoutedEventArgs e)
		{
			if (m_settings != null)
			{
				m_settings.RecheckServerDate = m_settings.RecheckServerDate - new TimeSpan(1,0,0,0);
			}
		}

		private void btServerDateMinTen_Click(object sender, RoutedEventArgs e)
		{
			if (m_settings != null)
			{
				m_settings.RecheckServerDate = m_settings.RecheckServerDate - new TimeSpan(10, 0, 0, 0);
			}
		}

		private void btLocalDateMinOne_Click(object sender, RoutedEventArgs e)
		{
			if (m_settings != null)
			{
				m_settings.RecheckLocalDate = m_settings.RecheckLocalDate - new TimeSpan(1,0,0,0);
			}
		}

		private void btLocalDateMinFive_Click(object sender, RoutedEventArgs e)
		{
			if (m_settings != null)
			{
				m_settings.RecheckLocalDate = m_settings.RecheckLocalDate - new TimeSpan(5, 0, 0, 0);
			}
		}

		/// <summary>
		/// Only LicenseLoaded and LicNotFound are changed by the methods above. The others keep the
		/// values they got in the constructor.
		/// </summary>
		public MViewType<bool> LicenseLoaded { get; set; }
		public MViewType<bool> LicNotFound { get; set; }
		public MViewType<EvaluationBuyHintThresholdMode> EvaluationBuyHintThreshold { get; set; }
		public MViewType<TimeSpan> EvaluationKeepAliveInterval { get; set; }
		public MViewType<TimeSpan> ValidationKeepAliveInterval { get; set; }

		public MViewType<DateTime> RecheckLocalDate { get; set; }
		public MViewType<uint> RecheckLocalDays { get; set; }
		public MViewType<double> LocalDaysGone { get; set; }

		public MViewType<DateTime> RecheckServerDate { get; set; }
		public MViewType<uint> RecheckServerDays { get; set; }
		public MViewType<double> ServerDaysGone { get; set; }


	}
}
