using System;

namespace Fendavel.MSystemHlp.Ras
{
    /// <summary>
    /// Custom dial options of a dial-up entry, reported by the connection service. The code names
    /// no option, so none is listed here.
    /// </summary>
    [Flags]
    public enum RasCustomDialOptions : uint
    {
    }
}
