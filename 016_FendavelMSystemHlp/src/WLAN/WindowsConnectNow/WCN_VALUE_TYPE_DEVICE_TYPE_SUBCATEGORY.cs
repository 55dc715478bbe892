namespace Fendavel.MSystemHlp.WLAN.WindowsConnectNow
{
    /// <summary>
    /// The sub-category of a primary device type (a 16-bit value, read within its category);
    /// written from WCN_VALUE_TYPE_PRIMARY_DEVICE_TYPE, which names no member.
    /// </summary>
    public enum WCN_VALUE_TYPE_DEVICE_TYPE_SUBCATEGORY
        : ushort
    {
    }
}
