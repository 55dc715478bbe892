namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Combined authentication and cipher of a WLAN network.
    /// </summary>
    public enum WL802Dot11EcryptType
    {
        None = 0,
        WepOpen,
        WepShared,
        WepAutoswitch,
        WpaTkip,
        WpaTkipPsk,
        Wpa2Aesccmp,
        Wpa2AesccmpPsk,
        Wpa2AesccmpPskNorsn,
        Wpa2AesCcmpPskGtkTkip,
        Wpa2AesCcmpPskGtkTkipNoRsn
    }
}
