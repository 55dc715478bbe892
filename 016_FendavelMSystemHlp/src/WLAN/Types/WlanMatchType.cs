namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// How a WLAN profile and a seen network (BSSID) fit together.
    /// </summary>
    public enum WlanMatchType
    {
        Match = 0,
        SsidMismatch,
        InfrastructureMismatch,
        EncryptMismatch,
        NeedKeyMismatch
    }
}
