namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Connection mode of a WLAN profile, reported by the connection service. The code names no
    /// mode, so none is listed here.
    /// </summary>
    public enum WLanProfileConnectionMode
    {
    }
}
