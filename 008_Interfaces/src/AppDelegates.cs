using System;

namespace Interfaces
{
    /// <summary>
    /// Service Initialize signal. must call on every caller
    /// </summary>
    public delegate void AfterServiceStartDelegate(IAsyncService inter, Exception ex);

    /// <summary>
    /// signals upload and download rate of interface speed - speed in bits per second
    /// </summary>
    public delegate void BwInfoHandler(double upload, double download);

    public delegate void CommandDelegate();
    public delegate void ErrorDelegate(Exception e);

    /// <summary>
    /// Forced and Requested tell whether a deactivation was imposed or asked for.
    /// </summary>
    public delegate void FeatureDeactivation(FeatureDeactivationType type);
    
    /// <summary>
    /// DatabaseSource for Databasework
    /// </summary>
    public enum DBSource
    {
        /// <summary>local Databases only</summary>
        local,
        /// <summary>remote Databases only</summary>
        remote,
    }
    /// <summary>
    /// Merges mergeFrom into mergeTo; the bool reports the merge result to the caller.
    /// </summary>
    public delegate bool DoMerge<TData>(TData mergeFrom, TData mergeTo);

    #region EnterLicenseKeyResult
    /// <summary>
    ///used in EnterLicenseKeyViewModel
    ///determine what is happen after Enter Key
    /// </summary>
    public enum EnterLicenseKeyResult
    {
        /// <summary>Can not verify Key: set Warnings</summary>
        InvalidParam,
        /// <summary>Verification has been successful and SelfUpdateOfNWLicenseCache started</summary>
        Ok,
        /// <summary>Another SelfUpdateOfNWLicenseCache is currently in progress, do not proceed Verification</summary>
        AlreadyProcessing,
        KeyActivated,
        Void,
        keyValue,
        licenseCorrupted,
        licenseInstalled,
    }
    #endregion



    public enum FeatureDeactivationType
    {
        Forced,
        Requested,
        ActivationChange,
        CompletelyDeactivate,
        Deactivate,
        Default,
        Disabled,
        NoCache,
        UnlicensedDeactivation,
    }
}
