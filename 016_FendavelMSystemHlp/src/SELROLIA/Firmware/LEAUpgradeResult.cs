namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    /// <summary>
    /// Outcome of a powerline (homeplug) adapter firmware upgrade, reported by the connection
    /// service. The code names no outcome, so none is listed here.
    /// </summary>
    public enum LEAUpgradeResult
    {
    }
}
