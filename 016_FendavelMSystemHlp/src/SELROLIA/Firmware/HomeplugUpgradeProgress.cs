namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    /// <summary>
    /// Step of a powerline (homeplug) adapter firmware upgrade, reported by the connection service.
    /// The code names no step, so none is listed here.
    /// </summary>
    public enum HomeplugUpgradeProgress
    {
    }
}
