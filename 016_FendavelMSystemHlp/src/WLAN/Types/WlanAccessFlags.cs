using System;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Access rights of the user on a WLAN profile (WLAN_*_ACCESS values).
    /// </summary>
    [Flags]
    public enum WlanAccessFlags : uint
    {
        None = 0
    }
}
