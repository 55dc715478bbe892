/*
 * Stores a base date plus 256 day flags in four ulong words. The constructors set the base date
 * from today, from a copy, or from a given start, with the time always stripped. Equality needs
 * the same calendar date and identical words. ToString emits "b", the date as ddMMyy and ";", then
 * the words highest first. IsDaysEmpty reports whether all four words are zero.
 */
using System;
using System.Text;

namespace Interfaces
{
    [Serializable]
    public sealed class DayVector : IEquatable<DayVector>
    {
        #region ctor/props
        public DayVector()
        {
            // Uses the local clock with the time of day stripped, so two instances created on the
            // same day share a base date.
            _baseTime = DateTime.Now.Date;
            _days = new ulong[4];
        }
        public DayVector(DayVector source)
        {
            _baseTime = source._baseTime;
            // Copies the four words into a new array so the copy never shares the source's array.
            // The source must hold at least four words.
            _days = new[] { source._days[0], source._days[1], source._days[2], source._days[3] };
        }
        public DayVector(DateTime start)
        {
            _baseTime = start.Date;
            _days = new ulong[4];
        }



        public DateTime _baseTime { get; set; }
        /// <summary>
        /// The public setter allows any array. Equals loops over this instance's length and indexes
        /// the other's, and IsDaysEmpty reads indexes 0–3 directly.
        /// </summary>
        public ulong[] _days { get; set; }
        #endregion




        #region algorithm methods
        public override int GetHashCode()
        {
            // XORs the base date's hash with each word's hash.
            int ret = _baseTime.GetHashCode();
            for (int i = 0; i < this._days.Length; i++)
            {
                ret ^= _days[i].GetHashCode();
            }
            return ret;
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is DayVector))
                return false;

            DayVector tmp = (DayVector)obj;
            bool ret = false;
            // Compares .Date, so a differing time of day does not make two vectors unequal.
            if (_baseTime.Date == tmp._baseTime.Date)
            {
                ret = true;
                for (int i = 0; i < _days.Length; i++)
                {
                    if (!_days[i].Equals(tmp._days[i]))
                    {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }
        bool IEquatable<DayVector>.Equals(DayVector other)
        {
            bool ret = false;
            if (_baseTime.Date == other._baseTime.Date)
            {
                ret = true;
                for (int i = 0; i < _days.Length; i++)
                {
                    if (!_days[i].Equals(other._days[i]))
                    {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("b{0};", _baseTime.Date.ToString("ddMMyy"));
            // Index 3 is printed first, so the 64 hex digits read as one 256-bit number.
            for (int i = _days.Length - 1; i >= 0; i--)
                sb.AppendFormat("{0}", _days[i].ToString("X16"));
            return sb.ToString();
        }

        public bool IsDaysEmpty()
        {
            // The OR is zero only when every bit in all four words is clear; the base date plays
            // no part.
            var ret = (_days[0] | _days[1] | _days[2] | _days[3]);
            return (ret == 0);
        }
        #endregion
    }
}
