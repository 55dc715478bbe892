namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// 802.11 authentication algorithm of a WLAN profile or network (DOT11_AUTH_ALGORITHM values).
    /// </summary>
    public enum Dot11AuthAlgorithm : uint
    {
        ALGO_None = 0,
        ALGO_80211_Open = 1,
        ALGO_80211_SharedKey = 2,
        ALGO_WPA = 3,
        ALGO_WPA_PSK = 4,
        ALGO_WPA_None = 5,
        ALGO_RSNA = 6,
        ALGO_RSNA_PSK = 7,
        ALGO_WPA3 = 8,
        ALGO_WPA3_SAE = 9,
        ALGO_OWE = 10,
        ALGO_WPA3_ENT = 11,
        ALGO_IHV_Start = 0x80000000,
        ALGO_IHV_End = 0xffffffff
    }
}
