namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Kind of shared key of a WLAN profile.
    /// </summary>
    public enum WLanKeyType
    {
        Unknown = 0,
        NetworkKey,
        Passphrase,
        PSK
    }
}
