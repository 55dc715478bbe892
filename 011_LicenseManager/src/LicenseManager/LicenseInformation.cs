using System;
using System.Collections.Generic;
using System.Linq;
using A;
using Interfaces;
using Fendavel.CommonUtils;

namespace LicenseManager
{
	/// <summary>
	/// Caches the licence state and processing step that the engine reports. It raises StateChanged
	/// and ProgressChanged on the GUI dispatcher.
	/// </summary>
	public sealed class LicenseInformation : ILicenseInformation
	{
		public LicenseInformation(ITraceFactory tFactory, ILicenseManager licenseManager, IUtilities utils)
		{
			this.trace = tFactory.GetDebugTracer(KQ.A(3199));
			this.licenseManager = licenseManager;
			this.utilities = utils;
			this.evaluationData = new LicEvaluationData();
			// The handler is registered before the evaluation figures are copied. This means a
			// callback raised during registration can still be overwritten by the two reads that
			// follow.
			this.licenseManager.RegisterOrCallStateHandler(new LicenseStateSignal(this.OnLicenseStateSignal));
			this.evaluationData.EvaluationPeriodMax = this.licenseManager.EvaluationPeriodMax;
			this.evaluationData.EvaluationPeriodGone = this.licenseManager.EvaluationPeriodGone;
		}

		public event EventHandler<GenericEventArgs<LicState>> StateChanged;

		public event EventHandler<GenericEventArgs<LicensingProcessing>> ProgressChanged;

		LicState ILicenseInformation.GetLicState()
		{
			return this.licState;
		}

		LicensingProcessing ILicenseInformation.GetLicensingProcessing()
		{
			return this.licensingProcessing;
		}

		LicEvaluationData ILicenseInformation.GetEvaluationData()
		{
			return this.evaluationData;
		}

		EnterLicenseKeyResult ILicenseInformation.ActivateKey(string licenseKey)
		{
			EnterLicenseKeyResult enterLicenseKeyResult = EnterLicenseKeyResult.Ok;
			// A null or empty key never reaches the engine and is reported as Success. No progress
			// is raised for it.
			if (!string.IsNullOrEmpty(licenseKey))
			{
				this.SetProcessing(LicensingProcessing.Activating);
				enterLicenseKeyResult = this.licenseManager.EnterNewLicenseKey(licenseKey);
			}
			return enterLicenseKeyResult;
		}

		EnterLicenseKeyResult ILicenseInformation.DeactivateLicense()
		{
			EnterLicenseKeyResult enterLicenseKeyResult = EnterLicenseKeyResult.Ok;
			// Deactivating progress is published before the engine call, so the UI can show it
			// while the call is running.
			this.SetProcessing(LicensingProcessing.Deactivating);
			enterLicenseKeyResult = this.licenseManager.DeactivateLicense();
			return enterLicenseKeyResult;
		}

		bool ILicenseInformation.AbortDeactivateLicense()
		{
			return this.licenseManager.AbortDeactivateLicense();
		}

		bool ILicenseInformation.HasFeature(LicenseFeatures feature)
		{
			return this.licenseManager.HasFeature(feature);
		}

		/// <summary>
		/// 0 when the licence has the feature, else the wait for an invalid licence.
		/// </summary>
		int ILicenseInformation.EscalationSecondsFromFeature(LicenseFeatures feature)
		{
			return this.licenseManager.HasFeature(feature) ? 0 : ((ILicenseInformation)this).EscalationSecondsForInvalidLicense();
		}

		/// <summary>
		/// 5 seconds, and one more for each day past the end of the evaluation, at most 60.
		/// </summary>
		int ILicenseInformation.EscalationSecondsForInvalidLicense()
		{
			int daysOver = this.evaluationData.EvaluationPeriodGone - this.evaluationData.EvaluationPeriodMax;
			return Math.Min(60, 5 + Math.Max(0, daysOver));
		}

		string ILicenseInformation.GetLicenseeName()
		{
			string text = this.licenseManager.GetLicenseeName();
			// When the engine returns null or empty, a fixed fallback name is used, so callers
			// never receive an empty name.
			if (string.IsNullOrEmpty(text))
			{
				text = KQ.A(2783);
			}
			return text;
		}

		/// <summary>
		/// While a step is in progress, the state is left as it is and only progress is reported.
		/// Once the step finishes, processing is reset to Null and the state is published.
		/// Evaluation figures are refreshed at every step where the trial period may have moved.
		/// </summary>
		private void OnLicenseStateSignal(LicState state, LicensingProcessing processing)
		{
			switch (state)
			{
			case LicState.Activated:
				switch (processing)
				{
				case LicensingProcessing.Deactivating:
					this.SetProcessing(LicensingProcessing.Deactivating);
					break;
				case LicensingProcessing.GoingBackToTrial:
					this.SetProcessing(LicensingProcessing.GoingBackToTrial);
					break;
				default:
					// The field is written directly so that no Null progress event is raised
					// before the state change.
					this.licensingProcessing = LicensingProcessing.nothing;
					this.evaluationData.EvaluationPeriodMax = this.licenseManager.EvaluationPeriodMax;
					this.evaluationData.EvaluationPeriodGone = this.licenseManager.EvaluationPeriodGone;
					this.SetState(state);
					break;
				}
				break;
			case LicState.Blacklisted:
				this.licensingProcessing = LicensingProcessing.nothing;
				this.SetState(state);
				break;
			case LicState.Deactivated:
				this.licensingProcessing = LicensingProcessing.nothing;
				this.SetState(state);
				break;
			case LicState.nothing:
			case LicState.Evaluating:
			case LicState.EvalBuyHint:
			case LicState.EvalPeriodExpired:
				switch (processing)
				{
				case LicensingProcessing.Activating:
					this.SetProcessing(LicensingProcessing.Activating);
					break;
				case LicensingProcessing.TrialStarted:
					this.evaluationData.EvaluationPeriodMax = this.licenseManager.EvaluationPeriodMax;
					this.evaluationData.EvaluationPeriodGone = this.licenseManager.EvaluationPeriodGone;
					this.SetProcessing(LicensingProcessing.TrialStarted);
					break;
				case LicensingProcessing.SecureStorageAccess:
					this.evaluationData.EvaluationPeriodMax = this.licenseManager.EvaluationPeriodMax;
					this.evaluationData.EvaluationPeriodGone = this.licenseManager.EvaluationPeriodGone;
					this.SetProcessing(LicensingProcessing.SecureStorageAccess);
					break;
				case LicensingProcessing.CheckingStatus:
					this.evaluationData.EvaluationPeriodMax = this.licenseManager.EvaluationPeriodMax;
					this.evaluationData.EvaluationPeriodGone = this.licenseManager.EvaluationPeriodGone;
					this.SetProcessing(LicensingProcessing.CheckingStatus);
					break;
				default:
					this.licensingProcessing = LicensingProcessing.nothing;
					this.evaluationData.EvaluationPeriodMax = this.licenseManager.EvaluationPeriodMax;
					this.evaluationData.EvaluationPeriodGone = this.licenseManager.EvaluationPeriodGone;
					this.SetState(state);
					break;
				}
				break;
			case LicState.Tampered:
				this.licensingProcessing = LicensingProcessing.nothing;
				this.SetState(state);
				break;
			// Unlike the other terminal states, ActivatedNeedsValidation leaves the current processing
			// step unchanged.
			case LicState.ActivatedNeedsValidation:
				this.SetState(state);
				break;
			// Unknown states only produce a trace. Neither the cached state nor processing
			// changes.
			default:
				this.WriteTrace(KQ.A(2802), new object[]
				{
					state,
					processing
				});
				break;
			}
		}

		private void SetProcessing(LicensingProcessing processing)
		{
			// Without subscribers only a trace is written, but the field is still updated below.
			if (this.ProgressChanged != null)
			{
				// The local snapshot is what the dispatched delegate invokes, so handlers that
				// unsubscribe later are still called for this change.
				EventHandler<GenericEventArgs<LicensingProcessing>> progressChanged = this.ProgressChanged;
				if (progressChanged != null)
				{
					this.utilities.DoOnGuiDispatcher(delegate
					{
						progressChanged(this, new GenericEventArgs<LicensingProcessing>(processing));
					});
				}
				// This trace logs the old value next to the new one, so the assignment has to stay
				// after it.
				this.WriteTrace(KQ.A(2877), new object[]
				{
					processing,
					this.licensingProcessing
				});
			}
			else
			{
				this.WriteTrace(KQ.A(2950), new object[]
				{
					processing
				});
			}
			this.licensingProcessing = processing;
		}

		private void SetState(LicState state)
		{
			LicState lastState = this.licState;
			this.licState = state;
			if (this.StateChanged != null)
			{
				// Same snapshot rule as in SetProcessing. licState is assigned above, before the
				// handler is posted, because the handler reads it back on the GUI thread.
				EventHandler<GenericEventArgs<LicState>> stateChanged = this.StateChanged;
				if (stateChanged != null)
				{
					this.utilities.DoOnGuiDispatcher(delegate
					{
						stateChanged(this, new GenericEventArgs<LicState>(state));
					});
				}
				this.WriteTrace(KQ.A(3043), new object[]
				{
					state,
					lastState
				});
			}
			else
			{
				this.WriteTrace(KQ.A(3110), new object[]
				{
					state
				});
			}
		}

		private void WriteTrace(string format, params object[] args)
		{
			this.WriteTrace(string.Format(format, args));
		}

		private void WriteTrace(string message)
		{
			LicenseManager.WriteHere(message, this.trace);
		}

		public List<LicState> DefaultActivatedStates
		{
			get
			{
				return this.defaultActivatedStates;
			}
		}

		/// <summary>
		/// A null or empty argument falls back to the default activated states. Example: calling it
		/// with no arguments while the state is Evaluating returns true.
		/// </summary>
		public bool AreWeInALicenseValidState(params LicState[] states)
		{
			return (states != null && states.Count<LicState>() != 0) ? states.Contains(this.licState) : this.defaultActivatedStates.Contains(this.licState);
		}

		public bool IsDefaultActivatedState(LicState state)
		{
			return this.defaultActivatedStates.Contains(state);
		}

		private ITrace trace;

		private ILicenseManager licenseManager;

		private IUtilities utilities;

		/// <summary>
		/// Volatile because the engine's callbacks write these fields while the UI thread reads
		/// them.
		/// </summary>
		private volatile LicState licState;

		private volatile LicensingProcessing licensingProcessing;

		private LicEvaluationData evaluationData;

		/// <summary>
		/// nothing and the trial states count as activated by default, so a fresh install passes
		/// the default check.
		/// </summary>
		private List<LicState> defaultActivatedStates = new List<LicState>
		{
			LicState.Activated,
			LicState.Evaluating,
			LicState.EvalBuyHint,
			LicState.nothing
		};
	}
}
