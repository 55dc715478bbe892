using System;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Scope of a WLAN profile (WLAN_PROFILE_* values); 0 is an all-user profile.
    /// </summary>
    [Flags]
    public enum WlanProfileFlags : uint
    {
        AllUser = 0
    }
}
