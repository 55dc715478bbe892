using System;

namespace Fendavel.MSystemHlp.Network
{
    /// <summary>
    /// Result of IPAddressCompare.CompareTo; the flags may combine.
    /// </summary>
    [Flags]
    public enum IPAddressCompareResult
    {
        Identical = 0,
        SrcAddressAdded = 1,
        TargAddressAdded = 2
    }
}
