/*
 * Declares the public contracts of the license manager. A settings interface sends change
 * notifications and exposes keep-alive intervals, recheck dates and days, minimum activation and
 * deactivation times, and server retry limits. Enums list the license states, the triggers and the
 * evaluation buy-hint threshold. Two disposable wrapper interfaces finish the file: one offers
 * separate load, activation, deactivation and validation steps, the other takes a
 * license-information state machine plus settings and reports usage days.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Common;
using ViewHelper;
using Interfaces;

namespace LicenseManager {
	/// <summary>
	/// Only the two keep-alive intervals and the two recheck dates have setters; every other member
	/// is read-only for consumers.
	/// </summary>
	public interface ILicenseManagerSettings : INotifyPropertyChanged, IDisposable {
		EvaluationBuyHintThresholdMode EvaluationBuyHintThreshold { get; }
		TimeSpan EvaluationKeepAliveInterval { get; set; }
		TimeSpan ValidationKeepAliveInterval { get; set; }
		uint ActivationMinTimeSec { get; }
		uint DeactivationMinTimeSec { get; }
		DateTime RecheckServerDate { get; set; }
		DateTime RecheckLocalDate { get; set; }
		uint RecheckServerDays { get; }
		uint RecheckLocalDays { get; }
		uint LicenseNeedsRecheckDays { get; }
		uint ServerValidateExcRetryTimeMin { get; }
		uint MaxServerValidateExcRetries { get; }
	}

	/// <summary>
	/// Backed by uint with implicit values, so half is 0 and twothird is 1.
	/// </summary>
	public enum EvaluationBuyHintThresholdMode : uint {
		half,
		twothird,
	}

	/// <summary>
	/// Members take implicit values from 0 in declaration order, so inserting or reordering entries
	/// changes the number of every later state.
	/// </summary>
	public enum State {
		Evaluation,
		EvalBuyHint,
		EvalExpired,
		ActivationProcessing,
		EvalActivErr,
		ErrLicSave,
		ActErrorLimitExceeded,
		EvalBlacklisted,
		Activated,
		Deactivated,
		DeactivationProcessing,
		ActivatedNeedsValidation,
		DeaError,
		Tampered,
	}

	public enum Trigger {
		EvalBuyHint, EvalPeriodExpired, EnteredKey, LicActivated, StartedDeactivation, LicDeactivated, LicBlacklisted, 
		Evaluating,
		ServerValidationError, ProcessActivating, ProcessActErrorLicenseSaving, ProcessActErrorOther, ProcessActErrorLimitExceeded, ProcessDeactivating, ProcessDeaError, Tampering,
	}

	public interface ILiveEditLicenseTestWrapper : IDisposable {
		bool LoadLicense();
		void SetEvaluationKey();
		/// <summary>
		/// Both server checks return a tristate result and hand back a duration through their out
		/// parameter.
		/// </summary>
		Interfaces.LicenseServerResponseTristate ServerActivationCheck(out int duration);
		Interfaces.LicenseServerResponseTristate ServerBlacklistCheck(out int duration);
		Interfaces.SaveLicenseResult SaveActivatedLicense();
		Interfaces.LicenseValidationResult LocalValidateInEvaluatingState();
		Interfaces.LicenseValidationResult DoActivateLicense(out int duration);
		Interfaces.LicenseValidationResult DoDeactivateLicense(out string Serial);
		Interfaces.LicenseValidationResult LocalValidateInActivatedState();
		Interfaces.ValidationReCheckResult ReCheckLicenseValidation(uint numberOfRetries, uint maxNumberOfRetries);
		bool ServerCheckErrorOnlNoPing(uint licenseNeedsRecheckCounter, uint maxLicenseNeedsRecheck);
		bool Wait4Server(uint onlineWaitRecheckCounter, uint maxOnlineWaitRecheck);
		bool Init(bool startmode);
		bool IsServerReachable();
	}

	public interface ILiveEditLicenseWrapper : IDisposable {
		bool Init();
		void SetLicStateMachine(Interfaces.ILicenseInformationStateMachine licenseInformationStateMachine, ILicenseManagerSettings settings);
		bool HasMaxUsageDays { get; }
		int MaxUsageDays { get; }
		int CurrentUsageDays { get; }
		void ReactOnState(string str);
	}
}
