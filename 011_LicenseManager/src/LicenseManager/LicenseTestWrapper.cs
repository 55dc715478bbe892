/*
 * Implements ILicense for testing by forwarding each call to an injected test wrapper, pausing the
 * calling thread after most calls and tracing each outcome. The one constructor argument is held
 * under two interfaces: the test interface carries the license operations, while its cast to
 * ILiveEditLicenseWrapper supplies the usage-day figures and disposal. UserData comes from a local
 * field that only DoActivateLicense sets, so it reflects the last activation attempt. Blacklisting
 * and removal are not supported and throw NotSupportedException.
 */
using Interfaces;
using LogicNP.CryptoLicensing;
using Fendavel.CommonUtils;
using System;
using System.Threading;

namespace LicenseManager
{
    public sealed class LicenseTestWrapper : ILicense, IDisposable
    {
        private ITraceFactory _tFactory;
        private ITrace _trace;
        private IUtilities _utils;

        /// <summary>
        /// Both fields refer to the same constructor argument; this one comes from an `as` cast, so
        /// it is null if the object does not implement ILiveEditLicenseWrapper, and then Dispose,
        /// EvaluationPeriodMax and EvaluationPeriodGone throw NullReferenceException.
        /// </summary>
        private ILiveEditLicenseWrapper _liveEditLicenseWrapperIntf;
        private ILiveEditLicenseTestWrapper _liveEditLicenseTest;

        /// <summary>
        /// Reset to "N/A" at the start of each DoActivateLicense and replaced by the email only
        /// when that activation returns Ok_LicenseValid.
        /// </summary>
        private string _dummyUserData = "N/A";

        public LicenseTestWrapper(ITraceFactory tFactory, IUtilities utils, ILiveEditLicenseTestWrapper liveEditLicenseWrapper)
        {
            _tFactory = tFactory;
            _trace = tFactory.GetDebugTracer("Test");
            _utils = utils;
            _liveEditLicenseTest = liveEditLicenseWrapper;
            _liveEditLicenseWrapperIntf = liveEditLicenseWrapper as ILiveEditLicenseWrapper;
        }

        void IDisposable.Dispose()
        {
            _liveEditLicenseWrapperIntf.Dispose();
        }

        #region ILicense implementation

        /// <summary>
        /// No per-thread setup exists here, so both thread hooks report success without touching
        /// the wrapper.
        /// </summary>
        bool ILicense.Init4WorkerThread()
        {
            return true;
        }

        bool ILicense.Cleanup4WorkerThread()
        {
            return true;
        }

        bool ILicense.LoadLicense()
        {
            // Init(false) runs before every load, so each LoadLicense call reinitialises the test
            // wrapper before loading.
            _liveEditLicenseTest.Init(false);
            bool retval = false;

            retval = _liveEditLicenseTest.LoadLicense();

            // A fixed two-second pause after the load, before the result is traced.
            int sleepInMs = 2000;
            Thread.Sleep(sleepInMs);

            T("LoadLicense successfull={0}", retval);


            return retval;
        }

        void ILicense.SetEvaluationKey()
        {
            _liveEditLicenseTest.SetEvaluationKey();
        }

        LicenseValidationResult ILicense.LocalValidateInEvaluatingState()
        {
            LicenseValidationResult retval = LicenseValidationResult.Status_NotActivated;

            retval = _liveEditLicenseTest.LocalValidateInEvaluatingState();

            T("LocalValidateInEvaluatingState valRes={0}", retval);

            return retval;
        }

        string ILicense.UserData
        {
            get
            {
                return _dummyUserData;
            }
        }

        LicenseValidationResult ILicense.DoActivateLicense(string code, string email)
        {
            LicenseValidationResult retval = LicenseValidationResult.Status_NotActivated;

            int sleepInMs = 2000;

            _dummyUserData = "N/A";
            // The wrapper sets the delay through the out parameter, replacing the 2000 default;
            // the code argument is not passed on.
            retval = _liveEditLicenseTest.DoActivateLicense(out sleepInMs);
            if (retval == LicenseValidationResult.Ok_LicenseValid)
            {
                _dummyUserData = email;
            }
            Thread.Sleep(sleepInMs);

            // The delay is traced in whole seconds by integer division, e.g. 2500 ms is logged as
            // 2.
            T("DoActivateLicense email={0} sleepTime={1} res={2}", email, sleepInMs/1000, retval);

            return retval;
        }

        SaveLicenseResult ILicense.SaveActivatedLicense()
        {
            SaveLicenseResult retval = SaveLicenseResult.NotActivated;
            retval = _liveEditLicenseTest.SaveActivatedLicense();
            T("SaveLicense retval={0}", retval);

            return retval;
        }

        LicenseServerResponseTristate ILicense.ServerActivationCheck()
        {
            LicenseServerResponseTristate retRes = LicenseServerResponseTristate._NoResponse;

            int sleepInMs = 2000;

            // As with activation, the wrapper chooses the delay, and the 2000 default is
            // overwritten.
            retRes = _liveEditLicenseTest.ServerActivationCheck(out sleepInMs);

            Thread.Sleep(sleepInMs);

            T("ServerActivationCheck sleepTime={0} retRes={1}", sleepInMs/1000, retRes);

            return retRes;
        }

        LicenseServerResponseTristate ILicense.ServerBlacklistCheck()
        {
            LicenseServerResponseTristate retRes = LicenseServerResponseTristate._NoResponse;

            int sleepInMs = 2000;

            retRes = _liveEditLicenseTest.ServerBlacklistCheck(out sleepInMs);

            Thread.Sleep(sleepInMs);

            T("ServerBlacklistCheck sleepTime={0} retRes={1}", sleepInMs/1000, retRes);

            return retRes;
        }

        LicenseValidationResult ILicense.DoDeactivateLicense(out string licenseKeyRet)
        {
            LicenseValidationResult retval = LicenseValidationResult.StatusInvalid_LicenseInvalid;

            int sleepInMs = 2000;

            // Here the wrapper returns the license key rather than a delay, so the pause stays at
            // 2000 ms and is traced as 2.
            retval = _liveEditLicenseTest.DoDeactivateLicense(out licenseKeyRet);

            Thread.Sleep(sleepInMs);

            T("DoDeactivateLicense sleepTime={0} validationRes={1}", sleepInMs/1000, retval);

            return retval;
        }

        bool ILicense.DoBlacklistLicense()
        {
            throw new NotSupportedException();
        }

        bool ILicense.RemoveLicense()
        {
            throw new NotSupportedException();
        }

        int ILicense.EvaluationPeriodMax
        {
            get
            {
                // Throws NotSupportedException when the wrapper reports no maximum, whereas
                // LicenseWrapper returns 32767 in that case.
                if (_liveEditLicenseWrapperIntf.HasMaxUsageDays)
                    return _liveEditLicenseWrapperIntf.MaxUsageDays;
                else
                    throw new NotSupportedException();
            }
        }

        int ILicense.EvaluationPeriodGone
        {
            get
            {
                return _liveEditLicenseWrapperIntf.CurrentUsageDays;
            }
        }

        bool ILicense.IsServerReachable()
        {
            return _liveEditLicenseTest.IsServerReachable();
        }

        LicenseValidationResult ILicense.LocalValidateInActivatedState()
        {
            LicenseValidationResult retval = LicenseValidationResult.Upgrade2FullVersion;

            retval = _liveEditLicenseTest.LocalValidateInActivatedState();

            T("LocalValidateInActivatedState valRes={0}", retval);

            return retval;

        }

        /// <summary>
        /// The test setup has no engine object, so the callback receives null.
        /// </summary>
        void ILicense.GetLicenseEngine(Action<object> action)
        {
            action(null);
        }

        #endregion


        #region helpers

        /// <summary>
        /// Formats the message, then hands it to the single-string overload, which writes it via
        /// LicenseManager.WriteHere to the "Test" tracer.
        /// </summary>
        private void T(string format, params object[] args)
        {
            T(string.Format(format, args));
        }

        private void T(string toTrace)
        {
            LicenseManager.WriteHere(toTrace, _trace);
        }

        #endregion

    }

}
