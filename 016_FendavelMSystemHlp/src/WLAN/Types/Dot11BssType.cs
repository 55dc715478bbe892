namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// 802.11 network type (DOT11_BSS_TYPE values).
    /// </summary>
    public enum Dot11BssType : uint
    {
        Infrastructure = 1,
        Independent = 2,
        Any = 3
    }
}
