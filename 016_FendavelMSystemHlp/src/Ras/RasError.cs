namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// RAS error codes (raserror.h, unsigned like the DWORD the RAS functions return); written from
    /// its callers, with the members they name.
    /// </summary>
    public enum RasError : uint
    {
        NONE = 0,
        /// <summary>ERROR_UNKNOWN: an unknown RAS error.</summary>
        UNKNOWN = 635,
    }
}
