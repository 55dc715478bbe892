namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// 802.11 cipher of a WLAN profile or network (DOT11_CIPHER_ALGORITHM values).
    /// </summary>
    public enum Dot11CipherAlgorithm : uint
    {
        ALGO_None = 0x00,
        ALGO_TKIP = 0x02,
        ALGO_CCMP = 0x04,
        ALGO_WEP = 0x101
    }
}
