using System;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Access rights of the user on a WLAN profile (WLAN_*_ACCESS values: read, execute and write
    /// each include the rights before them).
    /// </summary>
    [Flags]
    public enum WlanAccessFlags : uint
    {
        None = 0,
        ReadAccess = 0x00020001,
        ExecuteAccess = 0x00020021,
        WriteAccess = 0x00070023
    }
}
