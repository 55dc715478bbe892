namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// 802.11 cipher of a WLAN profile or network (DOT11_CIPHER_ALGORITHM values; 0x100 is both the WPA and the RSN use-group cipher).
    /// </summary>
    public enum Dot11CipherAlgorithm : uint
    {
        ALGO_None = 0x00,
        ALGO_WEP40 = 0x01,
        ALGO_TKIP = 0x02,
        ALGO_CCMP = 0x04,
        ALGO_WEP104 = 0x05,
        ALGO_BIP = 0x06,
        ALGO_GCMP = 0x08,
        ALGO_GCMP_256 = 0x09,
        ALGO_CCMP_256 = 0x0a,
        ALGO_BIP_GMAC_128 = 0x0b,
        ALGO_BIP_GMAC_256 = 0x0c,
        ALGO_BIP_CMAC_256 = 0x0d,
        ALGO_WPA_UseGroup = 0x100,
        ALGO_WEP = 0x101,
        ALGO_IHV_Start = 0x80000000,
        ALGO_IHV_End = 0xffffffff
    }
}
