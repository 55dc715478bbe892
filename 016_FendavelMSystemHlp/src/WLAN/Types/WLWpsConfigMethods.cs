using System;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// WPS configuration methods a network offers, reported by the connection service
    /// (DOT11_WPS_CONFIG_METHOD values).
    /// </summary>
    [Flags]
    public enum WLWpsConfigMethods : ushort
    {
        None = 0x0000,
        Display = 0x0008,
        NfcTag = 0x0020,
        NfcInterface = 0x0040,
        PushButton = 0x0080,
        Keypad = 0x0100,
        WfdsDefault = 0x1000
    }
}
