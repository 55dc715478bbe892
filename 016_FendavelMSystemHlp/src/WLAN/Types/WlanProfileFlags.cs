using System;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// Scope of a WLAN profile (WLAN_PROFILE_* values); 0 is an all-user profile.
    /// </summary>
    [Flags]
    public enum WlanProfileFlags : uint
    {
        AllUser = 0,
        GroupPolicy = 0x00000001,
        User = 0x00000002,
        GetPlaintextKey = 0x00000004,
        ConnectionModeSetByClient = 0x00010000,
        ConnectionModeAuto = 0x00020000
    }
}
