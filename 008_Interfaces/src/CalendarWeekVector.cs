/*
 * Pairs a Year with a 64-bit flag word, _cw. Equals(object), IEquatable.Equals, == and != all
 * treat two instances as the same only when Year and _cw both match, and the hash combines both.
 * ToString gives "year;hex".
 */
using System;

namespace Interfaces
{
    [Serializable]
    public sealed class CalendarWeekVector : IEquatable<CalendarWeekVector>
    {
        #region ctor/props
        /// <summary>
        /// Year and _cw stay 0; a serializer can fill them through the public setters.
        /// </summary>
        public CalendarWeekVector() { }
        public CalendarWeekVector(int year)
        {
            Year = year;
        }



        public int Year { get; set; }
        public ulong _cw { get; set; }


        #endregion


        #region algorithm methods
        public override int GetHashCode()
        {
            // XOR of the two hashes, consistent with equality on Year and _cw.
            int ret = Year.GetHashCode();
            ret ^= _cw.GetHashCode();
            return ret;
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is CalendarWeekVector))
                return false;

            CalendarWeekVector tmp = (CalendarWeekVector)obj;
            if (tmp.Year.Equals(this.Year))
            {
                if (tmp._cw == _cw)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// The explicit implementation uses the same Year-then-_cw test as Equals(object).
        /// </summary>
        bool IEquatable<CalendarWeekVector>.Equals(CalendarWeekVector other)
        {
            if (Year == other.Year)
            {
                if (_cw.Equals(other._cw))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// These operators compare year and bits; null is equal only to null.
        /// </summary>
        public static bool operator ==(CalendarWeekVector a, CalendarWeekVector b)
        {
            // ReferenceEquals is used because writing a == null here would call this operator
            // again. Two null references are equal; one null and one instance are not.
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            bool retA = a.Year == b.Year;
            if (retA)
                retA = a._cw == b._cw;
            return retA;
        }
        /// <summary>
        /// Mirrors == step by step, so a != b always equals !(a == b), including the null cases.
        /// </summary>
        public static bool operator !=(CalendarWeekVector a, CalendarWeekVector b)
        {
            if (ReferenceEquals(a, b))
                return false;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return true;
            bool retA = !(a.Year == b.Year);
            if (!retA)
                retA = !(a._cw == b._cw);
            return retA;
        }
        public override string ToString()
        {
            // Example: Year 5 with _cw 0x1F gives "5;000000000000001F".
            return string.Format("{0};{1}", Year, _cw.ToString("X16"));
        }
        #endregion
    }
}
