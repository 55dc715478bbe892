/*
 * Runs the license lifecycle on top of the state machine passed to StartAsync: entering or
 * deactivating a key, evaluation days, licensee and features.
 */
using System;

namespace Interfaces
{
    public interface ILicenseManager : IDisposable
    {
        void StartAsync(ILicenseInformationStateMachine licenseInformationStateMachine);
        EnterLicenseKeyResult EnterNewLicenseKey(string key);
        EnterLicenseKeyResult DeactivateLicense();
        bool AbortDeactivateLicense();

        /// <summary>
        /// Handlers are LicenseStateSignal delegates; UnregisterStateHandler takes the same
        /// delegate back to remove one.
        /// </summary>
        void RegisterOrCallStateHandler(LicenseStateSignal method);
        void UnregisterStateHandler(LicenseStateSignal method);

        int EvaluationPeriodGone { get; }

        int EvaluationPeriodMax { get; }

        String GetLicenseeName();

        bool HasFeature(LicenseFeatures feature);
    }
}
