/*
 * Adapts a CryptoLicensing UserBoundLicense engine to ILicense and translates the engine's
 * LicenseStatus values into LicenseValidationResult through a fixed lookup table.
 * Init4WorkerThread creates the engine, and Cleanup4WorkerThread, which Dispose also calls,
 * releases it. Most other members use the engine without a null check, so Init4WorkerThread must
 * run first. Every engine access except GetLicenseEngine takes one shared lock. Validation goes
 * through ValidateLicense, and activation and deactivation then query the license service to
 * refine its result.
 */
using Interfaces;
using LogicNP.CryptoLicensing;
using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;

namespace LicenseManager
{
    public sealed class LicenseWrapper : ILicense, IDisposable
    {
        /// <summary>
        /// Guards every read and write of _licenseEngine; the private helpers below do not lock and
        /// expect the caller to hold it.
        /// </summary>
        readonly object _lock;
        private UserBoundLicense _licenseEngine;
        private ITraceFactory _tFactory;
        private ITrace _trace;
        private IUtilities _utils;

        #region Cryptolicensing status->validation result mapping

        // Once new status definitions come - adjust the mapping table
        static Dictionary<LicenseStatus, LicenseValidationResult> _statusesMap = new Dictionary<LicenseStatus, LicenseValidationResult>{
            { (LicenseStatus)0x40, LicenseValidationResult.ActivationError},
            { (LicenseStatus)0x800000, LicenseValidationResult.DateManipulated},
            { (LicenseStatus)0x200000, LicenseValidationResult.DateManipulated},
            { (LicenseStatus)0x80000, LicenseValidationResult.DateManipulated},
            { (LicenseStatus)0x400, LicenseValidationResult.DateManipulated},
            { (LicenseStatus)0x2000000, LicenseValidationResult.DateManipulated},
            { (LicenseStatus)0x400000, LicenseValidationResult.DateManipulated},
            { (LicenseStatus)0x4000, LicenseValidationResult.Upgrade2FullVersion},
            { (LicenseStatus)0x6780, LicenseValidationResult.Upgrade2FullVersion},
            { (LicenseStatus)0x10, LicenseValidationResult.Upgrade2FullVersion},
            { (LicenseStatus)0x200, LicenseValidationResult.Upgrade2FullVersion},
            { (LicenseStatus)0x2000, LicenseValidationResult.Upgrade2FullVersion},
            { (LicenseStatus)0x100, LicenseValidationResult.Upgrade2FullVersion},
            { (LicenseStatus)0x80, LicenseValidationResult.Upgrade2FullVersion},
            { (LicenseStatus)0x40000, LicenseValidationResult.StatusInvalid_ErrorsInFile},
            { (LicenseStatus)0x0, LicenseValidationResult.Ok_LicenseValid},
            { (LicenseStatus)0x100000, LicenseValidationResult.StatusInvalid_LicenseInvalid},
            { (LicenseStatus)0x3FFFFFD, LicenseValidationResult.StatusInvalid_LicenseInvalid},
            { (LicenseStatus)0x8, LicenseValidationResult.StatusInvalid_LicenseInvalid},
            { (LicenseStatus)0x2, LicenseValidationResult.StatusInvalid_LicenseInvalid},
            { (LicenseStatus)0x4, LicenseValidationResult.StatusInvalid_LicenseInvalid},
            { (LicenseStatus)0x20000, LicenseValidationResult.StatusInvalid_LicenseInvalid},
            { (LicenseStatus)0x20, LicenseValidationResult.StatusInvalid_LicenseInvalid},
            { (LicenseStatus)0x10000, LicenseValidationResult.StatusInvalid_LicenseInvalid},
            { (LicenseStatus)0x8000, LicenseValidationResult.StatusInvalid_LicenseNotFound},
            { (LicenseStatus)0x1, LicenseValidationResult.StatusInvalid_LicenseNotFound},
            { (LicenseStatus)0x1000000, LicenseValidationResult.StatusInvalid_LicenseNotFound},
            { (LicenseStatus)0x800, LicenseValidationResult.StatusValid_LicensePartialValidation},
            { (LicenseStatus)0x1000, LicenseValidationResult.Status_NotActivated},
            };

        #endregion

        #region Public

        /// <summary>
        /// The engine is not created here and stays null until Init4WorkerThread runs.
        /// </summary>
        public LicenseWrapper(ITraceFactory tFactory, IUtilities utils)
        {
            _tFactory = tFactory;
            _trace = tFactory.GetDebugTracer("LicenseLive");
            _utils = utils;

            _lock = new object();

            lock (_lock)
            {
                _licenseEngine = null;
            }
        }

        /// <summary>
        /// Disposal is the same as cleanup; a second release finds a null engine and does nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
            (this as ILicense).Cleanup4WorkerThread();
        }

        /// <summary>
        /// Returns false and keeps the existing engine when one is already present; otherwise it
        /// builds a new engine from a template file path supplied by the utilities.
        /// </summary>
        bool ILicense.Init4WorkerThread()
        {
            lock (_lock)
            {
                if (null != _licenseEngine)
                    return false;

                string tempPath = _utils.GetPersistentProgrammDataPath("Inspectiz.LicenseTemplate.xml");

                _licenseEngine = new UserBoundLicense(_trace, tempPath);
            }
            return true;
        }

        /// <summary>
        /// Returns true only when an engine was actually disposed. After this, members that use the
        /// engine without a null check throw until Init4WorkerThread runs again.
        /// </summary>
        bool ILicense.Cleanup4WorkerThread()
        {
            lock (_lock)
            {
                if (null != _licenseEngine)
                {
                    _licenseEngine.Dispose();
                    _licenseEngine = null;
                    return true;
                }
            }
            return false;
        }

        void ILicense.SetEvaluationKey()
        {
            lock (_lock)
            {
                // Overwrites whatever code the engine held, including one set by an earlier
                // DoActivateLicense.
                _licenseEngine.LicenseCode = "<EVALUATION_LICENSE_KEY>";
            }
        }

        bool ILicense.LoadLicense()
        {
            bool retval = false;
            lock (_lock)
            {
                retval = _licenseEngine.Load();
            }
            return retval;
        }

        SaveLicenseResult ILicense.SaveActivatedLicense()
        {
            SaveLicenseResult retval = SaveLicenseResult.NotActivated;
            lock (_lock)
            {
                // Only a license that IsLicenseActivated accepts is saved; otherwise NotActivated
                // is returned without calling Save.
                if (this.IsLicenseActivated())
                {
                    if (_licenseEngine.Save())
                        retval = SaveLicenseResult.OK;
                    else
                        retval = SaveLicenseResult.Error;
                }
            }
            return retval;
        }

        bool ILicense.RemoveLicense()
        {
            bool retval = false;
            lock (_lock)
            {
                retval = _licenseEngine.Remove();
            }
            return retval;
        }

        LicenseValidationResult ILicense.LocalValidateInActivatedState()
        {
            LicenseValidationResult retval = LicenseValidationResult.StatusInvalid;
            lock (_lock)
            {
                // Without an activated license this returns StatusInvalid and skips validation
                // entirely.
                if (IsLicenseActivated())
                    retval = this.ValidateLicense();
            }
            return retval;
        }

        LicenseValidationResult ILicense.LocalValidateInEvaluatingState()
        {
            LicenseValidationResult retval = LicenseValidationResult.StatusInvalid;
            lock (_lock)
            {
                // The mirror of the activated-state check: validation runs only for an evaluation
                // license, otherwise StatusInvalid.
                if (this.IsEvaluationActivated())
                    retval = this.ValidateLicense();
            }
            return retval;
        }

        LicenseServerResponseTristate ILicense.ServerActivationCheck()
        {
            LicenseServerResponseTristate retVal;
            lock (_lock)
            {
                retVal = _licenseEngine.IsCurrentMachineActivated();
            }
            return retVal;
        }

        LicenseServerResponseTristate ILicense.ServerBlacklistCheck()
        {
            LicenseServerResponseTristate retVal;
            lock (_lock)
            {
                retVal = _licenseEngine.IsLicenseDisabledInService();
            }
            return retVal;
        }

        LicenseValidationResult ILicense.DoActivateLicense(string code, string email)
        {
            LicenseValidationResult retval = LicenseValidationResult.StatusInvalid;
            lock (_lock)
            {
                // Code and email are written to the engine before validation, so a failed attempt
                // leaves them set for later calls such as Save or UserData.
                _licenseEngine.LicenseCode = code;
                _licenseEngine.UserEMail = email;
                retval = this.ValidateLicense();

                // Only ActivationError leads to the follow-up service queries; any other mapped
                // result is returned as is.
                if (LicenseValidationResult.ActivationError == retval)
                {
                    // A ping that returns an exception means the service was not reached, and the
                    // result becomes StatusInvalid.
                    Exception ex = _licenseEngine.PingLicenseService();
                    if (ex != null)
                    {
                        retval = LicenseValidationResult.StatusInvalid;
                    }
                    else
                    {
                        // Compares the tristate's underlying value with 1. On a match the result
                        // becomes MachineNotSynced and a disabled-license record is created for
                        // the engine's RecordID; the bool it returns is not used.
                        if (1 == (int)_licenseEngine.IsLicenseDisabledInService())
                        {
                            retval = LicenseValidationResult.MachineNotSynced;
                            bool res = _licenseEngine.CreateDisabledLicenseRecord(_licenseEngine.RecordID);
                        }
                        else
                        {
                            // Fetches the engine's exception for status 0x40, the value the table
                            // maps to ActivationError. If its message starts with the quoted text,
                            // the result becomes Status_NotActivated; otherwise ActivationError
                            // stands.
                            ex = _licenseEngine.GetStatusException((LicenseStatus)0x40);
                            if (ex != null && ex.Message != null && ex.Message.StartsWith("Your license key is not valid"))
                                retval = LicenseValidationResult.Status_NotActivated;
                        }
                    }
                }
            }
            return retval;
        }

        string ILicense.UserData
        {
            get
            {
                string retval = string.Empty;
                lock (_lock)
                {
                    // An empty string comes back both for an evaluation license and for an
                    // activated one whose email is null or empty.
                    if (this.IsLicenseActivated() && !string.IsNullOrEmpty(_licenseEngine.UserEMail))
                    {
                        retval = _licenseEngine.UserEMail;
                    }
                }
                return retval;
            }
        }

        LicenseValidationResult ILicense.DoDeactivateLicense(out string licenseKeyRet)
        {
            LicenseValidationResult retval = LicenseValidationResult.StatusInvalid;
            // Stays null unless Deactivate runs, which happens only when IsLicenseActivated is
            // true.
            licenseKeyRet = null;
            lock (_lock)
            {
                if (IsLicenseActivated())
                {
                    licenseKeyRet = _licenseEngine.Deactivate();
                    this.T("DoDeactivateLicense:Deactivate res={0}", licenseKeyRet);
                    // The license is validated again after Deactivate, and only an Ok_LicenseValid
                    // result leads to the service checks.
                    retval = this.ValidateLicense();
                    if (LicenseValidationResult.Ok_LicenseValid == retval)
                    {
                        Exception ex = _licenseEngine.PingLicenseService();
                        // An unreachable service leaves the result at Ok_LicenseValid. A reachable
                        // one reporting 1 changes it to MachineNotSynced and records the license
                        // as disabled.
                        if (ex != null)
                        {
                            retval = LicenseValidationResult.Ok_LicenseValid;
                        }
                        else
                        {
                            if (1 == (int)_licenseEngine.IsLicenseDisabledInService())
                            {
                                retval = LicenseValidationResult.MachineNotSynced;
                                bool res = _licenseEngine.CreateDisabledLicenseRecord(_licenseEngine.RecordID);
                            }
                        }
                    }
                }
            }

            return retval;
        }

        bool ILicense.DoBlacklistLicense()
        {
            bool retval = false;
            lock (_lock)
            {
                // Uses the engine's current RecordID; the engine's bool result is returned
                // unchanged.
                retval = _licenseEngine.CreateDisabledLicenseRecord(_licenseEngine.RecordID);
            }
            return retval;
        }

        bool ILicense.IsServerReachable()
        {
            bool retval = false;
            lock (_lock)
            {
                // The server counts as reachable exactly when the ping returns no exception.
                retval = (null == _licenseEngine.PingLicenseService()) ? true : false;
            }
            return retval;
        }

        int ILicense.EvaluationPeriodMax
        {
            get
            {
                lock (_lock)
                {
                    // 32767 is returned when there is no engine or neither limit is set. A plain
                    // usage-day limit takes precedence over a unique-usage-day limit.
                    if (null == _licenseEngine)
                        return 32767;
                    else if (_licenseEngine.HasMaxUsageDays)
                        return _licenseEngine.MaxUsageDays;
                    else if (_licenseEngine.HasMaxUniqueUsageDays)
                        return _licenseEngine.MaxUniqueUsageDays;
                }
                return 32767;
            }
        }

        int ILicense.EvaluationPeriodGone
        {
            get
            {
                lock (_lock)
                {
                    // Uses the same precedence as EvaluationPeriodMax, so the current count
                    // matches the kind of limit reported there, e.g. CurrentUniqueUsageDays pairs
                    // with MaxUniqueUsageDays.
                    if (null == _licenseEngine)
                        return 32767;
                    else if (_licenseEngine.HasMaxUsageDays)
                        return _licenseEngine.CurrentUsageDays;
                    else if (_licenseEngine.HasMaxUniqueUsageDays)
                        return _licenseEngine.CurrentUniqueUsageDays;
                }
                return 32767;
            }
        }

        void ILicense.GetLicenseEngine(Action<object> action)
        {
            // Passes the engine, or null before initialisation, without taking the lock, so the
            // callback's use of it is not serialised with other members.
            action(_licenseEngine);
        }

        #endregion

        #region Helper

        /// <summary>
        /// An exact-value lookup: a value that is not a key, such as 0x50, falls back to
        /// StatusInvalid_LicenseNotFound, while 0x0 maps to Ok_LicenseValid. The initial assignment
        /// is overwritten by TryGetValue, so the explicit fallback is what applies.
        /// </summary>
        static LicenseValidationResult _map2ValResult(LicenseStatus platformStatus)
        {
            LicenseValidationResult valRes = LicenseValidationResult.StatusInvalid_LicenseNotFound;
            bool found = _statusesMap.TryGetValue(platformStatus, out valRes);
            if (!found)
                valRes = LicenseValidationResult.StatusInvalid_LicenseNotFound;
            return valRes;
        }

        private LicenseValidationResult ValidateLicense()
        {
            LicenseValidationResult retval = LicenseValidationResult.StatusInvalid;
            // With no engine the result stays StatusInvalid and nothing is traced.
            if (null != _licenseEngine)
            {
                // ResetStatus runs before Status is read and sits outside the try, so an exception
                // it throws is not turned into a result.
                _licenseEngine.ResetStatus();

                // Only these two engine exceptions become results; any other one propagates to the
                // caller, and its lock block releases the lock as the exception unwinds.
                try
                {
                    LicenseStatus status = _licenseEngine.Status;
                    retval = _map2ValResult(status);
                    this.T("validateLicense:status={0} valRes={1}", status, retval);
                }
                catch (LicenseDisabledException)
                {
                    retval = LicenseValidationResult.MachineNotSynced;
                    this.T("validateLicense:status(LicenseDisabledException) valRes={0}", retval);
                }
                catch (LicenseRegAccessException)
                {
                    retval = LicenseValidationResult.InitializationError;
                    this.T("validateLicense:status(LicenseRegAccessException) valRes={0}", retval);
                }
            }
            return retval;
        }

        /// <summary>
        /// Called only while _lock is held; it throws NullReferenceException if no engine exists.
        /// </summary>
        private bool IsEvaluationActivated()
        {
            return _licenseEngine.IsEvaluationLicense();
        }

        /// <summary>
        /// "Activated" here means not an evaluation license and HasMaxActivations false; an
        /// evaluation license never counts as activated.
        /// </summary>
        private bool IsLicenseActivated()
        {
            if (!_licenseEngine.IsEvaluationLicense())
                return !_licenseEngine.HasMaxActivations;
            return false;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Formats the message and writes it through LicenseManager.WriteHere to the "LicenseLive"
        /// tracer via the single-string overload.
        /// </summary>
        private void T(string format, params object[] args)
        {
            this.T(string.Format(format, args));
        }

        private void T(string toTrace)
        {
            LicenseManager.WriteHere(toTrace, _trace);
        }

        #endregion

    }

}
