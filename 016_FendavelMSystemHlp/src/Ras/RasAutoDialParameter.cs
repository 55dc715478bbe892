/*
 * Keys for RasSetAutodialParam and RasGetAutodialParam, numbered implicitly from zero to four.
 */
namespace Fendavel.MSystemHlp.Ras
{
    public enum RasAutoDialParameter : uint
    {
        RASADP_DisableConnectionQuery = 0,
        RASADP_LoginSessionDisable,
        RASADP_SavedAddressesLimit,
        RASADP_FailedConnectionTimeout,
        RASADP_ConnectionQueryTimeout
    }
}
