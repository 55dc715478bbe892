namespace Item.Resources
{
    /// <summary>
    /// Error texts the info panel shows. Their resource is not in the first commit, so each entry
    /// stands as its name.
    /// </summary>
    internal static class Application_Errors
    {
        internal const string AppSoftwareInstalledIsCorrupted = "AppSoftwareInstalledIsCorrupted";
        internal const string AppLicenseKeyNotCorrect = "AppLicenseKeyNotCorrect";
    }
}
