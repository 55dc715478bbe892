/*
 * Holds a 64-bit flag set in one ulong. CheckSetInBits ORs in one bit. Equality and hashing use
 * val alone, and ToString prints it as 16 hex digits.
 */
using System;

namespace Interfaces
{
    [Serializable]
    public sealed class Bit64Vector : IEquatable<Bit64Vector>
    {
        #region ctor
        public Bit64Vector() { }
        #endregion


        #region property val
        public ulong val { get; set; }
        #endregion


        #region algorithm methods
        public void CheckSetInBits(byte bitFlag)
        {
            // C# masks a ulong shift count to its low 6 bits. So bitFlag 64 sets bit 0 and 65 sets
            // bit 1; no index is rejected. Bits already set are never cleared.
            ulong bit = ((ulong)1) << (bitFlag);
            this.val = this.val | bit;
        }

        public override int GetHashCode()
        {
            return val.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is Bit64Vector))
                return false;

            Bit64Vector bv = (Bit64Vector)obj;
            return bv.val.Equals(val);
        }
        bool IEquatable<Bit64Vector>.Equals(Bit64Vector other)
        {
            return other.val.Equals(val);
        }
        public override string ToString()
        {
            return string.Format("{0}", val.ToString("X16"));
        }
        #endregion
    }
}
