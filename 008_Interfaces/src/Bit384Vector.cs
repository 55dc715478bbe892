/*
 * A fixed-length 384-bit BitVector. Hashing and every equality path defer to BitVector, so it
 * equals any BitVector with the same length and bits.
 */
using System;

namespace Interfaces
{
    [Serializable]
    public sealed class Bit384Vector : BitVector, IEquatable<Bit384Vector>
    {
        #region ctor
        public Bit384Vector() : base(384) { }
        #endregion


        #region overrides
        public override int GetHashCode()
        {
            return (base.GetHashCode());
        }
        public override bool Equals(object obj)
        {
            return (base.Equals(obj));
        }
        bool IEquatable<Bit384Vector>.Equals(Bit384Vector other)
        {
            // The cast selects BitVector's explicit IEquatable implementation, which calls
            // Equals(object).
            return ((IEquatable<BitVector>)this).Equals(other);
        }
        #endregion
    }
}
