namespace Fendavel.MSystemHlp.OS
{
    /// <summary>
    /// Result of the RegistryHelper calls.
    /// </summary>
    public enum RegistryError
    {
        SUCCESS = 0,
        INVALID_REGKEY,
        INVALID_PERMISSIONS,
        UNKNOWN
    }
}
