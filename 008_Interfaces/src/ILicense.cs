using System;

namespace Interfaces
{
    /// <summary>
    /// Local and server license operations; the worker thread must be set up and cleaned up around
    /// them.
    /// </summary>
    public interface ILicense : IDisposable
    {
        bool Init4WorkerThread();
        bool Cleanup4WorkerThread();
        void SetEvaluationKey();
        /// <summary>
        /// Loads the stored license and returns whether that succeeded.
        /// </summary>
        bool LoadLicense();

        SaveLicenseResult SaveActivatedLicense();
        bool RemoveLicense();

        /// <summary>
        /// read operation
        /// </summary>
        LicenseValidationResult LocalValidateInActivatedState();
        /// <summary>
        /// read operation
        /// </summary>
        LicenseValidationResult LocalValidateInEvaluatingState();

        /// <summary>
        /// server connection
        /// </summary>
        LicenseServerResponseTristate ServerActivationCheck();

        /// <summary>
        /// server connection
        /// </summary>
        LicenseServerResponseTristate ServerBlacklistCheck();

        /// <summary>
        /// Write operation
        /// </summary>
        LicenseValidationResult DoActivateLicense(string key, string userData);

        /// <summary>
        /// Returns the serial of the deactivated license through Serial.
        /// </summary>
        LicenseValidationResult DoDeactivateLicense(out string Serial);
        bool DoBlacklistLicense();

        bool IsServerReachable();

        /// <summary>
        /// Evaluation counts in days; Max is the whole period, Gone the days used of it.
        /// </summary>
        int EvaluationPeriodMax { get; }
        int EvaluationPeriodGone { get; }

        String UserData { get; }

        /// <summary>
        /// Passes the engine object to the callback instead of returning it.
        /// </summary>
        void GetLicenseEngine(Action<object> hiddenObjectAccess);

    }
}
