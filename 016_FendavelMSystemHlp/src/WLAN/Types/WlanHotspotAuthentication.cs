namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Login method of a known hotspot SSID; Ambiguous when it stands in more than one table.
    /// </summary>
    public enum WlanHotspotAuthentication
    {
        None = 0,
        WhisprV1,
        Manual,
        Ambiguous
    }
}
