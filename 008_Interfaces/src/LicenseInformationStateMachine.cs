/*
 * License state contracts. ILicenseInformation exposes the current LicState and processing phase
 * with change events, evaluation data, licensee, features and escalation delays, and it runs
 * activation and deactivation. ILicenseInformationStateMachine repeats the events and key actions
 * and hands out the ILicenseInformation.
 */
using System;
using Fendavel.CommonUtils;
using System.Collections.Generic;

namespace Interfaces
{
    public interface ILicenseInformation
    {
        event EventHandler<GenericEventArgs<LicState>> StateChanged;
        event EventHandler<GenericEventArgs<LicensingProcessing>> ProgressChanged;
        List<LicState> DefaultActivatedStates { get; }

        bool IsDefaultActivatedState(LicState state);

        /// <summary>
        /// Through params, callers name the accepted states inline; DefaultActivatedStates offers a
        /// ready list of them.
        /// </summary>
        bool AreWeInALicenseValidState(params LicState[] states);

        LicState GetLicState();

        LicensingProcessing GetLicensingProcessing();

        LicEvaluationData GetEvaluationData();

        EnterLicenseKeyResult ActivateKey(string keyContent);

        EnterLicenseKeyResult DeactivateLicense();

        bool AbortDeactivateLicense();

        string GetLicenseeName();

        bool HasFeature(LicenseFeatures feature);

        /// <summary>
        /// Feature escalation delay in seconds.
        /// </summary>
        int EscalationSecondsFromFeature(LicenseFeatures feature);

        /// <summary>
        /// Gives a delay in seconds, like EscalationSecondsFromFeature, but for an invalid license
        /// rather than for one feature.
        /// </summary>
        int EscalationSecondsForInvalidLicense();
    }

    public interface ILicenseInformationStateMachine
    {
        event EventHandler<GenericEventArgs<LicState>> StateChanged;
        event EventHandler<GenericEventArgs<LicensingProcessing>> ProgressChanged;
        ILicenseInformation GetILicenseInformation();

        EnterLicenseKeyResult ActivateKey(string keyContent);
        EnterLicenseKeyResult DeactivateLicense();
        bool AbortDeactivateLicense();
    }
}
