using System;
using System.Collections.Generic;
using System.Threading;
using Interfaces;
using Fendavel.CommonUtils;

namespace LicenseManager
{
	/// <summary>
	/// Works out the licence state through ILicense on a worker thread and hands each state to the
	/// registered handlers. Key entry and deactivation go through the same ILicense. The state is
	/// checked again every EvaluationKeepAliveInterval, so the trial days move on while the program
	/// runs; handlers hear only changes from those checks.
	/// </summary>
	public sealed class LicenseManager : ILicenseManager
	{
		private readonly object m_lock = new object();
		private readonly ITrace m_trace;
		private readonly ILicense m_license;
		private readonly IUtilities m_utilities;
		private readonly LicenseManagerSettings m_settings;
		private readonly List<LicenseStateSignal> m_handlers = new List<LicenseStateSignal>();
		private ILicenseInformationStateMachine m_licenseInformationStateMachine;
		private Timer m_keepAliveTimer;
		private LicState m_state = LicState.nothing;
		private LicensingProcessing m_processing = LicensingProcessing.nothing;
		private bool m_stateKnown;

		public LicenseManager(ITraceFactory tFactory, ILicense license, IUtilities utilities, IEncryptedPersistence persistence)
		{
			m_trace = tFactory.GetDebugTracer("LicenseManager");
			m_license = license;
			m_utilities = utilities;
			m_settings = new LicenseManagerSettings(tFactory, persistence);
		}

		public static void WriteHere(string text, ITrace trace)
		{
			trace.Writeline("{0}", text);
		}

		public void StartAsync(ILicenseInformationStateMachine licenseInformationStateMachine)
		{
			m_licenseInformationStateMachine = licenseInformationStateMachine;
			m_utilities.DoOnBackgroundWorker(() =>
			{
				lock (m_lock)
				{
					m_license.Init4WorkerThread();
					Signal(m_state, LicensingProcessing.CheckingStatus);
					Signal(WorkOutState(), LicensingProcessing.nothing);
				}
				TimeSpan interval = m_settings.EvaluationKeepAliveInterval;
				m_keepAliveTimer = new Timer(OnKeepAlive, null, interval, interval);
			}, m_trace.TraceException);
		}

		/// <summary>
		/// Only the trial and licensed states are checked again; a busy key entry or deactivation
		/// skips the check.
		/// </summary>
		private void OnKeepAlive(object unused)
		{
			if (!Monitor.TryEnter(m_lock))
			{
				return;
			}
			try
			{
				if (m_state == LicState.Evaluating || m_state == LicState.EvalBuyHint || m_state == LicState.Activated)
				{
					LicState state = WorkOutState();
					if (state != m_state)
					{
						Signal(state, LicensingProcessing.nothing);
					}
				}
			}
			catch (Exception ex)
			{
				m_trace.TraceException(ex);
			}
			finally
			{
				Monitor.Exit(m_lock);
			}
		}

		/// <summary>
		/// A stored licence that validates is licensed. Otherwise the evaluation key decides: a
		/// trial that is valid or not yet activated runs by its days, a used-up one is expired.
		/// </summary>
		private LicState WorkOutState()
		{
			if (m_license.LoadLicense())
			{
				switch (m_license.LocalValidateInActivatedState())
				{
					case LicenseValidationResult.Ok_LicenseValid:
						return LicState.Activated;
					case LicenseValidationResult.MachineNotSynced:
						return LicState.Blacklisted;
					case LicenseValidationResult.DateManipulated:
						return LicState.Tampered;
				}
			}
			m_license.SetEvaluationKey();
			LicenseValidationResult result = m_license.LocalValidateInEvaluatingState();
			WriteHere(string.Format("evaluation key: {0}", result), m_trace);
			switch (result)
			{
				case LicenseValidationResult.Ok_LicenseValid:
				case LicenseValidationResult.Status_NotActivated:
					return EvaluationStateFromDays();
				case LicenseValidationResult.MachineNotSynced:
					return LicState.Blacklisted;
				case LicenseValidationResult.DateManipulated:
					return LicState.Tampered;
				default:
					return LicState.EvalPeriodExpired;
			}
		}

		/// <summary>
		/// The buy hint starts once half (or two thirds, as the settings say) of the period is gone.
		/// Example: 30 days, half: days 0 to 14 Evaluating, 15 to 29 EvalBuyHint, from 30 expired.
		/// </summary>
		private LicState EvaluationStateFromDays()
		{
			int max = m_license.EvaluationPeriodMax;
			int gone = m_license.EvaluationPeriodGone;
			if (gone >= max)
			{
				return LicState.EvalPeriodExpired;
			}
			bool buyHint = m_settings.EvaluationBuyHintThreshold == EvaluationBuyHintThresholdMode.twothird ? gone * 3 >= max * 2 : gone * 2 >= max;
			return buyHint ? LicState.EvalBuyHint : LicState.Evaluating;
		}

		private void Signal(LicState state, LicensingProcessing processing)
		{
			LicenseStateSignal[] handlers;
			lock (m_handlers)
			{
				m_state = state;
				m_processing = processing;
				m_stateKnown = true;
				handlers = m_handlers.ToArray();
			}
			WriteHere(string.Format("signal state={0} processing={1}", state, processing), m_trace);
			foreach (LicenseStateSignal handler in handlers)
			{
				handler(state, processing);
			}
		}

		public void RegisterOrCallStateHandler(LicenseStateSignal method)
		{
			bool known;
			LicState state;
			LicensingProcessing processing;
			lock (m_handlers)
			{
				m_handlers.Add(method);
				known = m_stateKnown;
				state = m_state;
				processing = m_processing;
			}
			if (known)
			{
				method(state, processing);
			}
		}

		public void UnregisterStateHandler(LicenseStateSignal method)
		{
			lock (m_handlers)
			{
				m_handlers.Remove(method);
			}
		}

		/// <summary>
		/// KeyActivated only when the key activated and the licence was saved. A refused key leaves
		/// the state as it was and signals it again, which ends the Activating step.
		/// </summary>
		public EnterLicenseKeyResult EnterNewLicenseKey(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return EnterLicenseKeyResult.InvalidParam;
			}
			if (!Monitor.TryEnter(m_lock))
			{
				return EnterLicenseKeyResult.AlreadyProcessing;
			}
			try
			{
				LicenseValidationResult result = m_license.DoActivateLicense(key, m_license.UserData);
				WriteHere(string.Format("activate key: {0}", result), m_trace);
				if (result == LicenseValidationResult.Ok_LicenseValid && m_license.SaveActivatedLicense() == SaveLicenseResult.OK)
				{
					Signal(LicState.Activated, LicensingProcessing.nothing);
					return EnterLicenseKeyResult.KeyActivated;
				}
				Signal(m_state, LicensingProcessing.nothing);
				return EnterLicenseKeyResult.InvalidParam;
			}
			finally
			{
				Monitor.Exit(m_lock);
			}
		}

		/// <summary>
		/// Only a licensed state can be deactivated. KeyActivated when the licence no longer
		/// validates afterwards and was removed; otherwise the state stays.
		/// </summary>
		public EnterLicenseKeyResult DeactivateLicense()
		{
			if (m_state != LicState.Activated && m_state != LicState.ActivatedNeedsValidation)
			{
				Signal(m_state, LicensingProcessing.nothing);
				return EnterLicenseKeyResult.InvalidParam;
			}
			if (!Monitor.TryEnter(m_lock))
			{
				return EnterLicenseKeyResult.AlreadyProcessing;
			}
			try
			{
				string serial;
				LicenseValidationResult result = m_license.DoDeactivateLicense(out serial);
				WriteHere(string.Format("deactivate: {0}", result), m_trace);
				if (result == LicenseValidationResult.Ok_LicenseValid || result == LicenseValidationResult.StatusInvalid)
				{
					Signal(m_state, LicensingProcessing.nothing);
					return EnterLicenseKeyResult.InvalidParam;
				}
				m_license.RemoveLicense();
				Signal(LicState.Deactivated, LicensingProcessing.nothing);
				return EnterLicenseKeyResult.KeyActivated;
			}
			finally
			{
				Monitor.Exit(m_lock);
			}
		}

		/// <summary>
		/// Deactivation runs to its end within DeactivateLicense, so there is nothing to abort.
		/// </summary>
		public bool AbortDeactivateLicense()
		{
			return false;
		}

		public int EvaluationPeriodGone
		{
			get { return m_license.EvaluationPeriodGone; }
		}

		public int EvaluationPeriodMax
		{
			get { return m_license.EvaluationPeriodMax; }
		}

		public string GetLicenseeName()
		{
			return m_license.UserData;
		}

		/// <summary>
		/// A licence has every feature; a running trial the free ones below lastFreeFeature, not the
		/// editions; every other state none.
		/// </summary>
		public bool HasFeature(LicenseFeatures feature)
		{
			if (feature == LicenseFeatures.nothing)
			{
				return false;
			}
			switch (m_state)
			{
				case LicState.Activated:
				case LicState.ActivatedNeedsValidation:
					return true;
				case LicState.Evaluating:
				case LicState.EvalBuyHint:
					return feature < LicenseFeatures.lastFreeFeature;
				default:
					return false;
			}
		}

		public void Dispose()
		{
			if (m_keepAliveTimer != null)
			{
				m_keepAliveTimer.Dispose();
			}
			lock (m_lock)
			{
				m_license.Cleanup4WorkerThread();
			}
			m_settings.Dispose();
		}
	}
}
