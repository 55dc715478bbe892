/*
 * Holds a 128-bit flag set as two 64-bit halves: val carries bits 0–63 and valhigh carries bits
 * 64–127. CheckSetInBits turns on one bit by its index. Equality and hashing compare both halves.
 * ToString prints the high half first.
 */
using System;

namespace Interfaces
{
    [Serializable]
    public sealed class Bit128Vector : IEquatable<Bit128Vector>
    {
        #region ctor
        public Bit128Vector() { }
        #endregion


        #region property val
        public ulong val { get; set; }
        public ulong valhigh { get; set; }
        #endregion


        #region algorithm methods
        public override int GetHashCode()
        {
            // XOR of the two halves' hashes, so equal halves cancel out: val and valhigh both 5
            // hash to 0.
            return val.GetHashCode() ^ valhigh.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is Bit128Vector))
                return false;

            Bit128Vector bv = (Bit128Vector)obj;
            var bl = bv.val;
            if (bl.Equals(val))
            {
                var bh = bv.valhigh;
                return bh.Equals(valhigh);
            }
            return false;
        }
        /// <summary>
        /// Only reachable through an IEquatable&lt;Bit128Vector&gt; reference; compares the same
        /// two halves in the same order as Equals(object).
        /// </summary>
        bool IEquatable<Bit128Vector>.Equals(Bit128Vector other)
        {
            var bl = other.val;
            if (bl.Equals(val))
            {
                var bh = other.valhigh;
                return bh.Equals(valhigh);
            }
            return false;
        }
        public override string ToString()
        {
            // The high half comes first, so the text reads as one 128-bit hex number split by '|'.
            // Setting bit 64 alone gives "0000000000000001|0000000000000000".
            return string.Format("{0}|{1}", valhigh.ToString("X16"), val.ToString("X16"));
        }
        public void CheckSetInBits(int bitFlag)
        {
            int rest;
            // Worked example: bitFlag 70 gives quotient 1 and rest 6, so bit 6 of valhigh is set.
            // An index of 128 or more gives a quotient of 2 or more and sets nothing. A negative
            // index gives a negative rest, which Convert.ToByte rejects with an OverflowException.
            int integerDivision = Math.DivRem(bitFlag, 64, out rest);

            ulong bit = ((ulong)1) << (Convert.ToByte(rest));

            if (integerDivision == 0)
                val = val | bit;
            else if (integerDivision == 1)
                valhigh = valhigh | bit;
        }
        #endregion
    }
}
