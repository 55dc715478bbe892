using System;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// WPS configuration methods a network offers, reported by the connection service. The code
    /// names no method, so none is listed here.
    /// </summary>
    [Flags]
    public enum WLWpsConfigMethods : ushort
    {
    }
}
