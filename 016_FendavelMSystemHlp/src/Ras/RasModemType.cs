namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// Kind of device a dial-up entry uses, reported by the connection service. The code names
    /// no kind, so none is listed here.
    /// </summary>
    public enum RasModemType
    {
    }
}
