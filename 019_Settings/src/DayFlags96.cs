/*
 * Defines a 32-bit flag set where each member other than None owns a single bit, so any mix of
 * them packs into one uint.
 */
#nullable enable
namespace Settings
{
    using System;

    [Flags]
    [Serializable]
    public enum DayFlags96 : uint
    {
        None = 0x00,
        /// <summary>
        /// Bit 0; each following member doubles, so _127 lands on bit 31.
        /// </summary>
        _96 = 0x01,
        _97 = 0x02,
        _98 = 0x04,
        _99 = 0x08,
        _100 = 0x10,
        _101 = 0x20,
        _102 = 0x40,
        _103 = 0x80,
        _104 = 0x100,
        _105 = 0x200,
        _106 = 0x400,
        _107 = 0x800,
        _108 = 0x1000,
        _109 = 0x2000,
        _110 = 0x4000,
        _111 = 0x8000,
        _112 = 0x10000,
        _113 = 0x20000,
        _114 = 0x40000,
        _115 = 0x80000,
        _116 = 0x100000,
        _117 = 0x200000,
        _118 = 0x400000,
        _119 = 0x800000,
        _120 = 0x1000000,
        _121 = 0x2000000,
        _122 = 0x4000000,
        _123 = 0x8000000,
        _124 = 0x10000000,
        _125 = 0x20000000,
        _126 = 0x40000000,
        /// <summary>
        /// Fits only because the base type is unsigned.
        /// </summary>
        _127 = 0x80000000
    }
}
