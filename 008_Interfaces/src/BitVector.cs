/*
 * Wraps a System.Collections.BitArray of fixed length behind an indexer and Length. Two vectors
 * are equal when their lengths and every bit match. The hash is built from the length and the hex
 * text, so equal vectors hash alike. ToString renders 64-bit blocks as hex, highest block first.
 * IsEmpty compares against a new all-false vector of the same length.
 */
using System;
using System.Linq;
using System.Text;

namespace Interfaces
{
    [Serializable]
    public class BitVector : IEquatable<BitVector>
    {
        #region ctor
        public BitVector(int length)
        {
            // A length of zero or less throws an ArgumentException, so every instance has at least
            // one bit.
            if (length < 1)
                throw new ArgumentException("Length must be a positve value.", "length");

            InnerArray = new System.Collections.BitArray(length);
        }
        #endregion


        #region props
        public System.Collections.BitArray InnerArray { get; private set; }
        public bool this[int bitIndex]
        {
            get { return InnerArray[bitIndex]; }
            set { InnerArray[bitIndex] = value; }
        }

        public int Length
        {
            get { return InnerArray.Length; }
        }
        #endregion




        #region overrides
        public override int GetHashCode()
        {
            // Equal vectors give the same length and the same hex string, so they also give the
            // same hash. The cost is building a string on each call.
            return (Length.ToString() + ";" + this.ToString()).GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!(obj is BitVector))
                return false;

            BitVector bv = obj as BitVector;
            if (bv.Length != this.Length)
                return false;

            for (int n = 0; n < Length; n++)
            {
                if (this[n] != bv[n])
                    return false;
            }

            return true;
        }
        bool IEquatable<BitVector>.Equals(BitVector other)
        {
            return this.Equals((object)other);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // CeilDivBlockSize64 returns the length rounded up to a multiple of 64, not a block
            // count. Subtracting 64 gives the start index of the top block. For length 100 the
            // result is 128, so the first offset is 64.
            int count = CeilDivBlockSize64(InnerArray.Length, 64);
            int offset = count - 64;

            while (offset >= 0)
            {
                ulong digit = 0;
                // Shortens the top block when the length is not a multiple of 64. For length 100,
                // the top block reads bits 64–99 (36 bits) and prints the missing high bits as
                // zeros.
                int slice = Math.Min(64, InnerArray.Length - offset);
                for (int n = 0; n < slice; n++)
                    digit += (InnerArray[offset + n]) ? ((ulong)1 << n) : ((ulong)0);

                // Each block always takes 16 hex digits, so 384 bits give 96 digits and 100 bits
                // give 32.
                sb.AppendFormat("{0}", digit.ToString("X16"));
                offset -= 64;
            }
            return sb.ToString();
        }

        public bool IsEmpty()
        {
            // Allocates a fresh vector on every call; a new BitArray starts with all bits false.
            return Equals(new BitVector(Length));
        }
        #endregion




        #region helper methods
        /// <summary>
        /// Rounds length up to the next multiple of BlockSize. With 100 and 64: dividend 163,
        /// modulo 35, result 128. An exact multiple such as 384 stays 384.
        /// </summary>
        private static int CeilDivBlockSize64(int length, int BlockSize)
        {
            int dividend = BlockSize + length - 1;
            int modulo = dividend % BlockSize;
            return dividend - modulo;
        }
        #endregion
    }
}
