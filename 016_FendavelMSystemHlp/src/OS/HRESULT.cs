namespace Fendavel.MSystemHlp.OS
{
    /// <summary>
    /// COM result codes (winerror.h); failures have the high bit set.
    /// </summary>
    public enum HRESULT : int
    {
        S_OK = 0,
        E_FAIL = unchecked((int)0x80004005),
    }
}
