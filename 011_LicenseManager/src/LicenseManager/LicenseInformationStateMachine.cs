/*
 * Drives a Stateless state machine from the events of an ILicenseInformation object and
 * republishes its transitions as StateChanged and ProgressChanged events. Licence-object events
 * and the ActivateKey and DeactivateLicense calls are turned into Trigger values and fired through
 * FireTrigger, which drops any trigger the current state does not permit. Entering a state runs
 * its entry action: licence states raise StateChanged with the licence object's current LicState,
 * while processing and error states raise ProgressChanged with the matching LicensingProcessing
 * value. The constructor subscribes to the licence object and Dispose unsubscribes, so the
 * instance reacts only between those two calls.
 */
using System;
using Stateless;
using Fendavel.CommonUtils;
using Interfaces;

namespace LicenseManager
{
    public sealed class LicenseInformationStateMachine : ILicenseInformationStateMachine, IDisposable
    {
        /// <summary>
        /// Raised from the entry actions of the processing and error states (ActivationProcessing,
        /// DeactivationProcessing, EvalActivErr, ErrLicSave, ActErrorLimitExceeded, DeaError), via
        /// FireProgressChanged.
        /// </summary>
        public event EventHandler<GenericEventArgs<LicensingProcessing>> ProgressChanged;

        /// <summary>
        /// Raised from the entry actions of the remaining states; the payload is read from the
        /// licence object at that moment, not taken from the machine's State.
        /// </summary>
        public event EventHandler<GenericEventArgs<LicState>> StateChanged;

        private ILicenseInformation licenseInformation;

        /// <summary>
        /// Created in the constructor in State.Evaluation; every transition goes through
        /// FireTrigger, and the entry actions wired in ConfigureStateMachine raise this class's
        /// events.
        /// </summary>
        private StateMachine<State, Trigger> stateMachine;

        private ITrace traceFactory;

        public LicenseInformationStateMachine(ILicenseInformation licenseInformation, ITraceFactory tFactory)
        {
            // The tracer is kept for the WriteHere overloads, which hand it to
            // LicenseManager.WriteHere together with each message.
            this.traceFactory = tFactory.GetDebugTracer("LicenseManager.LicenseInformationStateMachine");

            this.stateMachine = new StateMachine<State, Trigger>(State.Evaluation);
            ConfigureStateMachine(this.stateMachine);
            // Replaces the library's reaction to a trigger the current state does not permit with
            // a trace line from the WriteHere(State, Trigger) overload; FireTrigger already checks
            // CanFire before firing.
            this.stateMachine.OnUnhandledTrigger(new Action<State, Trigger>(this.WriteHere));

            this.licenseInformation = licenseInformation;

            // Subscribing last means the machine is fully configured and licenseInformation is set
            // before any licence event can reach the handlers; a null licenseInformation throws
            // here.
            LicenseInformation_Hook();
        }

        ILicenseInformation ILicenseInformationStateMachine.GetILicenseInformation()
        {
            return this.licenseInformation;
        }

        /// <summary>
        /// A null or empty key returns EnterLicenseKeyResult.Void without calling the licence
        /// object.
        /// </summary>
        EnterLicenseKeyResult ILicenseInformationStateMachine.ActivateKey(string key)
        {
            EnterLicenseKeyResult retVal = EnterLicenseKeyResult.Void;
            if (!string.IsNullOrEmpty(key))
            {
                // EnteredKey is fired only after this call returns, and only when it reports
                // KeyActivated; any licence events raised during the call are handled first
                // against the current state.
                retVal = this.licenseInformation.ActivateKey(key);
                if (retVal == EnterLicenseKeyResult.KeyActivated)
                {
                    // From Evaluation, EvalBuyHint, EvalExpired, EvalActivErr, EvalBlacklisted,
                    // ErrLicSave, Deactivated or ActErrorLimitExceeded this leads to
                    // ActivationProcessing; in Tampered it re-enters Tampered, and in the other
                    // states it is dropped.
                    this.FireTrigger(Trigger.EnteredKey);
                }
            }

            return retVal;
        }

        EnterLicenseKeyResult ILicenseInformationStateMachine.DeactivateLicense()
        {
            EnterLicenseKeyResult retVal = EnterLicenseKeyResult.Void;
            retVal = this.licenseInformation.DeactivateLicense();
            // StartedDeactivation is fired only when the licence object returns KeyActivated;
            // every other result is passed back with the machine left where it is.
            if (retVal == EnterLicenseKeyResult.KeyActivated)
            {
                this.FireTrigger(Trigger.StartedDeactivation);
            }

            return retVal;
        }

        /// <summary>
        /// Passes straight through to the licence object; no trigger is fired here, so any state
        /// change must come back through its events.
        /// </summary>
        bool ILicenseInformationStateMachine.AbortDeactivateLicense()
        {
            return this.licenseInformation.AbortDeactivateLicense();
        }

        public void Dispose()
        {
            // Detaches both handlers attached in the constructor, after which licence events no
            // longer move the machine.
            LicenseInformation_UnHook();
        }

        private void LicenseInformation_Hook()
        {
            this.licenseInformation.StateChanged += this.LicenseInformation_StateChanged;
            this.licenseInformation.ProgressChanged += this.LicenseInformation_ProgressChanged;
        }

        private void LicenseInformation_UnHook()
        {
            this.licenseInformation.StateChanged -= this.LicenseInformation_StateChanged;
            this.licenseInformation.ProgressChanged -= this.LicenseInformation_ProgressChanged;
        }

        /// <summary>
        /// Maps each LicState to one trigger; values not listed are ignored.
        /// ActivatedNeedsValidation becomes ServerValidationError, which only Activated accepts.
        /// </summary>
        private void LicenseInformation_StateChanged(object sender, GenericEventArgs<LicState> e)
        {
            switch (e.Value)
            {
                case LicState.Evaluating:
                    this.FireTrigger(Trigger.Evaluating);
                    break;

                case LicState.Blacklisted:
                    this.FireTrigger(Trigger.LicBlacklisted);
                    break;

                case LicState.Deactivated:
                    this.FireTrigger(Trigger.LicDeactivated);
                    break;

                case LicState.Activated:
                    this.FireTrigger(Trigger.LicActivated);
                    break;

                case LicState.EvalPeriodExpired:
                    this.FireTrigger(Trigger.EvalPeriodExpired);
                    break;

                case LicState.EvalBuyHint:
                    this.FireTrigger(Trigger.EvalBuyHint);
                    break;

                case LicState.ActivatedNeedsValidation:
                    this.FireTrigger(Trigger.ServerValidationError);
                    break;

                case LicState.Tampered:
                    this.FireTrigger(Trigger.Tampering);
                    break;
            }
        }

        /// <summary>
        /// Maps licence progress reports to the Process* triggers; other LicensingProcessing values
        /// are ignored. For example Activating becomes ProcessActivating, which re-enters
        /// ActivationProcessing and so raises ProgressChanged(Activating) again.
        /// </summary>
        private void LicenseInformation_ProgressChanged(object sender, GenericEventArgs<LicensingProcessing> e)
        {
            switch (e.Value)
            {
                case LicensingProcessing.Activating:
                    this.FireTrigger(Trigger.ProcessActivating);
                    break;

                case LicensingProcessing.ActErrorLicenseSaving:
                    this.FireTrigger(Trigger.ProcessActErrorLicenseSaving);
                    break;

                case LicensingProcessing.ActErrorOther:
                    this.FireTrigger(Trigger.ProcessActErrorOther);
                    break;

                case LicensingProcessing.ActErrorLimitExceeded:
                    this.FireTrigger(Trigger.ProcessActErrorLimitExceeded);
                    break;

                case LicensingProcessing.Deactivating:
                    this.FireTrigger(Trigger.ProcessDeactivating);
                    break;

                case LicensingProcessing.DeaError:
                    this.FireTrigger(Trigger.ProcessDeaError);
                    break;
            }
        }

        /// <summary>
        /// Single path for firing triggers: the CanFire check turns a trigger the current state
        /// does not permit into a logged no-op instead of a call to Fire.
        /// </summary>
        private void FireTrigger(Trigger t)
        {
            if (this.stateMachine.CanFire(t))
            {
                // The state is logged before Fire, so it shows the state being left.
                this.WriteHere("   >>> Fire Trigger: {0} --> actual state: {1}", t, this.stateMachine.State);
                this.stateMachine.Fire(t);
            }
            else
            {
                this.WriteHere("   XXX Do NOT fire Trigger: {0} --> {1}!", t, this.stateMachine.State);
            }
        }

        /// <summary>
        /// Builds the transition table. Permit moves to another state, and PermitReentry leaves and
        /// re-enters the same state, running its entry action again. Each state's OnEntry either
        /// raises StateChanged or hands the destination to FireProgressChanged.
        /// </summary>
        private void ConfigureStateMachine(StateMachine<State, Trigger> stateMachine)
        {
            // Evaluation is the start state and the only one that accepts LicActivated and
            // LicDeactivated directly as well as the evaluation triggers; Evaluating re-enters it.
            StateMachine<State, Trigger>.StateConfiguration evaluationConfig =
                stateMachine.Configure(State.Evaluation).Permit(Trigger.EvalBuyHint, State.EvalBuyHint)
                .Permit(Trigger.EvalPeriodExpired, State.EvalExpired)
                .Permit(Trigger.EnteredKey, State.ActivationProcessing)
                .Permit(Trigger.LicActivated, State.Activated)
                .Permit(Trigger.LicDeactivated, State.Deactivated)
                .Permit(Trigger.LicBlacklisted, State.EvalBlacklisted)
                .PermitReentry(Trigger.Evaluating).Permit(Trigger.Tampering, State.Tampered)
                .OnEntry(EvaluationOnEnter);

            StateMachine<State, Trigger>.StateConfiguration evalbuyhintConfig =
                stateMachine.Configure(State.EvalBuyHint).PermitReentry(Trigger.EvalBuyHint)
                .Permit(Trigger.EvalPeriodExpired, State.EvalExpired)
                .Permit(Trigger.EnteredKey, State.ActivationProcessing)
                .Permit(Trigger.Tampering, State.Tampered)
                .OnEntry(EvaluationBuyHintOnEnter);

            StateMachine<State, Trigger>.StateConfiguration evalExpConfig =
                stateMachine.Configure(State.EvalExpired).PermitReentry(Trigger.EvalPeriodExpired)
                .Permit(Trigger.EnteredKey, State.ActivationProcessing)
                .Permit(Trigger.Tampering, State.Tampered)
                .OnEntry(EvalExpiredOnEnter);

            // EvalActivErr and the other error states below can be left by a new key entry or by
            // an evaluation trigger.
            StateMachine<State, Trigger>.StateConfiguration evalActErrConfig =
                stateMachine.Configure(State.EvalActivErr)
                .Permit(Trigger.Evaluating, State.Evaluation)
                .Permit(Trigger.EvalBuyHint, State.EvalBuyHint)
                .Permit(Trigger.EvalPeriodExpired, State.EvalExpired)
                .Permit(Trigger.EnteredKey, State.ActivationProcessing)
                .Permit(Trigger.Tampering, State.Tampered)
                .OnEntry(this.EvalActivErrOnEnter);

            StateMachine<State, Trigger>.StateConfiguration evalblocConfig =
                stateMachine.Configure(State.EvalBlacklisted)
                .Permit(Trigger.Evaluating, State.Evaluation)
                .Permit(Trigger.EnteredKey, State.ActivationProcessing)
                .Permit(Trigger.Tampering, State.Tampered)
                .OnEntry(EvalBlacklistedOnEnter);

            // Entered via EnteredKey. Example: Evaluation, EnteredKey, ActivationProcessing,
            // ProgressChanged(Activating); a later LicActivated from the licence object moves to
            // Activated and raises StateChanged.
            StateMachine<State, Trigger>.StateConfiguration activatingConfig =
                stateMachine.Configure(State.ActivationProcessing)
                .PermitReentry(Trigger.ProcessActivating)
                .Permit(Trigger.ProcessActErrorOther, State.EvalActivErr)
                .Permit(Trigger.LicBlacklisted, State.EvalBlacklisted)
                .Permit(Trigger.LicActivated, State.Activated)
                .Permit(Trigger.LicDeactivated, State.Deactivated)
                .Permit(Trigger.ProcessActErrorLicenseSaving, State.ErrLicSave)
                .Permit(Trigger.ProcessActErrorLimitExceeded, State.ActErrorLimitExceeded)
                .Permit(Trigger.Tampering, State.Tampered)
                .OnEntry(this.ActivatingOnEnter);

            // Activated accepts neither Evaluating nor Tampering, so those reports are dropped
            // while activated; deactivation starts only through StartedDeactivation.
            StateMachine<State, Trigger>.StateConfiguration activatedConfig =
                stateMachine.Configure(State.Activated)
                .Permit(Trigger.ProcessActErrorOther, State.EvalActivErr)
                .Permit(Trigger.LicBlacklisted, State.EvalBlacklisted)
                .Permit(Trigger.StartedDeactivation, State.DeactivationProcessing)
                .Permit(Trigger.LicDeactivated, State.Deactivated)
                .Permit(Trigger.ServerValidationError, State.ActivatedNeedsValidation)
                .OnEntry(ActivatedOnEnter);

            StateMachine<State, Trigger>.StateConfiguration errLicSaveConfig =
                stateMachine.Configure(State.ErrLicSave)
                .Permit(Trigger.Evaluating, State.Evaluation)
                .Permit(Trigger.EvalBuyHint, State.EvalBuyHint)
                .Permit(Trigger.EvalPeriodExpired, State.EvalExpired)
                .Permit(Trigger.EnteredKey, State.ActivationProcessing)
                .OnEntry(this.ErrLicSaveOnEnter);

            // Left by a licence report (Deactivated or Blacklisted) or by ProcessDeaError, which
            // goes to DeaError.
            StateMachine<State, Trigger>.StateConfiguration deactivatingConfig =
                stateMachine.Configure(State.DeactivationProcessing)
                .Permit(Trigger.LicDeactivated, State.Deactivated)
                .Permit(Trigger.LicBlacklisted, State.EvalBlacklisted)
                .Permit(Trigger.ProcessDeaError, State.DeaError)
                .PermitReentry(Trigger.ProcessDeactivating)
                .OnEntry(this.DeactivatingOnEnter);

            StateMachine<State, Trigger>.StateConfiguration deactivatedConfig =
                stateMachine.Configure(State.Deactivated)
                .Permit(Trigger.Evaluating, State.Evaluation)
                .Permit(Trigger.EnteredKey, State.ActivationProcessing)
                .Permit(Trigger.Tampering, State.Tampered)
                .OnEntry(DeactivatedOnEnter);

            StateMachine<State, Trigger>.StateConfiguration validationErrorConfig =
                stateMachine.Configure(State.ActivatedNeedsValidation)
                .Permit(Trigger.LicBlacklisted, State.EvalBlacklisted)
                .Permit(Trigger.LicActivated, State.Activated)
                .Permit(Trigger.StartedDeactivation, State.DeactivationProcessing)
                .Permit(Trigger.LicDeactivated, State.Deactivated)
                .OnEntry(ActivatedNeedsValidationOnEnter);

            StateMachine<State, Trigger>.StateConfiguration actErrLimConfig =
                stateMachine.Configure(State.ActErrorLimitExceeded)
                .Permit(Trigger.Evaluating, State.Evaluation)
                .Permit(Trigger.EnteredKey, State.ActivationProcessing)
                .OnEntry(this.ActErrorLimitExceededOnEnter);

            // From DeaError, ProcessDeactivating goes to Deactivated, ProcessDeaError goes back to
            // Activated, and StartedDeactivation retries the deactivation.
            StateMachine<State, Trigger>.StateConfiguration deaErrConfig =
                stateMachine.Configure(State.DeaError)
                .Permit(Trigger.StartedDeactivation, State.DeactivationProcessing)
                .Permit(Trigger.ProcessDeactivating, State.Deactivated)
                .Permit(Trigger.ProcessDeaError, State.Activated)
                .OnEntry(this.DeaErrOnEnter);

            // Tampered has no outgoing Permit: the four listed triggers re-enter it and raise
            // StateChanged again, and every other trigger is dropped by FireTrigger.
            StateMachine<State, Trigger>.StateConfiguration tamperedConfig =
                stateMachine.Configure(State.Tampered)
                .PermitReentry(Trigger.Evaluating)
                .PermitReentry(Trigger.EvalBuyHint)
                .PermitReentry(Trigger.EvalPeriodExpired)
                .PermitReentry(Trigger.EnteredKey)
                .OnEntry(this.TamperedOnEnter);
        }

        /// <summary>
        /// Translates a processing or error state into the LicensingProcessing value sent with
        /// ProgressChanged. The six entry actions that call this pass exactly the six states
        /// listed.
        /// </summary>
        private void FireProgressChanged(State state)
        {
            LicensingProcessing proV = LicensingProcessing.Deactivating;
            switch (state)
            {
                case State.ActivationProcessing: proV = LicensingProcessing.Activating; break;
                case State.DeactivationProcessing: proV = LicensingProcessing.Deactivating; break;
                case State.ActErrorLimitExceeded: proV = LicensingProcessing.ActErrorLimitExceeded; break;
                case State.DeaError: proV = LicensingProcessing.DeaError; break;
                case State.ErrLicSave: proV = LicensingProcessing.ActErrorLicenseSaving; break;
                case State.EvalActivErr: proV = LicensingProcessing.ActErrorOther; break;
                // For any other state a trace line is written and no event is raised.
                default: this.WriteHere("?????????????? {0}", state); return;
            }

            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            EventHandler<GenericEventArgs<LicensingProcessing>> handler = this.ProgressChanged;
            if (handler != null)
            {
                handler(this, new GenericEventArgs<LicensingProcessing>(proV));
            }
        }

        /// <summary>
        /// The caller passes the StateChanged delegate, so the subscriber list is the one captured
        /// at the time of the call.
        /// </summary>
        private void FireStateChanged(EventHandler<GenericEventArgs<LicState>> handler)
        {
            if (handler != null)
            {
                if (handler != null)
                {
                    // The payload is the licence object's GetLicState(), not the machine's state,
                    // so subscribers see what the licence object reports at entry time.
                    handler(this, new GenericEventArgs<LicState>(this.licenseInformation.GetLicState()));
                }
            }
        }

        /// <summary>
        /// Formats with string.Format and passes the result to the string overload; args are
        /// ignored beyond what the format uses.
        /// </summary>
        private void WriteHere(string format, params object[] args)
        {
            this.WriteHere(string.Format(format, args));
        }

        private void WriteHere(string asl)
        {
            // All tracing from this class ends here, in LicenseManager.WriteHere with the tracer
            // created in the constructor.
            LicenseManager.WriteHere(asl, this.traceFactory);
        }

        /// <summary>
        /// Signature matches Action&lt;State, Trigger&gt; so it can be registered with
        /// OnUnhandledTrigger in the constructor.
        /// </summary>
        private void WriteHere(State state, Trigger trigger)
        {
            this.WriteHere("OnTrigger called for State " + state.ToString() + " with trigger " + trigger.ToString() + ".");
        }

        // StateMachine evaluating

        private void EvaluationOnEnter()
        {
            // The state entry actions below are wired up in ConfigureStateMachine and differ only
            // in which event they raise.
            this.FireStateChanged(this.StateChanged);
        }

        private void EvaluationBuyHintOnEnter()
        {
            this.FireStateChanged(this.StateChanged);
        }

        private void EvalExpiredOnEnter()
        {
            this.FireStateChanged(this.StateChanged);
        }

        /// <summary>
        /// Entry actions that take the Transition use its Destination as the state to report; for a
        /// re-entry this is the same state again.
        /// </summary>
        private void EvalActivErrOnEnter(StateMachine<State, Trigger>.Transition transition)
        {
            this.FireProgressChanged(transition.Destination);
        }

        private void EvalBlacklistedOnEnter()
        {
            this.FireStateChanged(this.StateChanged);
        }

        private void ActivatingOnEnter(StateMachine<State, Trigger>.Transition transition)
        {
            this.FireProgressChanged(transition.Destination);
        }

        private void ActErrorLimitExceededOnEnter(StateMachine<State, Trigger>.Transition transition)
        {
            this.FireProgressChanged(transition.Destination);
        }

        private void DeaErrOnEnter(StateMachine<State, Trigger>.Transition transition)
        {
            this.FireProgressChanged(transition.Destination);
        }

        private void ActivatedOnEnter()
        {
            this.FireStateChanged(this.StateChanged);
        }

        private void ErrLicSaveOnEnter(StateMachine<State, Trigger>.Transition transition)
        {
            this.FireProgressChanged(transition.Destination);
        }

        private void DeactivatingOnEnter(StateMachine<State, Trigger>.Transition transition)
        {
            this.FireProgressChanged(transition.Destination);
        }

        private void DeactivatedOnEnter()
        {
            this.FireStateChanged(this.StateChanged);
        }

        private void ActivatedNeedsValidationOnEnter()
        {
            this.FireStateChanged(this.StateChanged);
        }

        /// <summary>
        /// The transition is not used; re-entering Tampered through any of its four reentry
        /// triggers raises StateChanged each time.
        /// </summary>
        private void TamperedOnEnter(StateMachine<State, Trigger>.Transition transition)
        {
            this.FireStateChanged(this.StateChanged);
        }
    }
}
