namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Connection mode of a WLAN profile, reported by the connection service (the profile's
    /// connectionMode: auto or manual).
    /// </summary>
    public enum WLanProfileConnectionMode
    {
        Auto = 0,
        Manual
    }
}
