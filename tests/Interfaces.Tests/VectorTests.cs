using System;
using Xunit;

namespace Interfaces.Tests
{
    public class VectorTests
    {
        [Fact]
        public void Bit64VectorSetsBitsAndPrintsItsWord()
        {
            var v = new Bit64Vector();
            v.CheckSetInBits(3);
            v.CheckSetInBits(63);

            Assert.Equal(0x8000000000000008UL, v.val);
            Assert.Equal("8000000000000008", v.ToString());
            Assert.Equal(new Bit64Vector { val = 0x8000000000000008UL }, v);
            Assert.NotEqual(new Bit64Vector { val = 8 }, v);
        }

        [Fact]
        public void Bit128VectorPutsBitsAbove63IntoTheHighWordAndIgnoresBitsPast127()
        {
            var v = new Bit128Vector();
            v.CheckSetInBits(1);
            v.CheckSetInBits(70);
            v.CheckSetInBits(128);

            Assert.Equal(2UL, v.val);
            Assert.Equal(64UL, v.valhigh);
            Assert.Equal("0000000000000040|0000000000000002", v.ToString());
            Assert.NotEqual(new Bit128Vector { val = 2 }, v);
            Assert.Equal(new Bit128Vector { val = 2, valhigh = 64 }, v);
        }

        [Fact]
        public void BitVectorPrintsHighestBlockFirstAndComparesBitsAndLength()
        {
            var v = new Bit384Vector();
            Assert.True(v.IsEmpty());
            v[0] = true;
            v[383] = true;

            Assert.False(v.IsEmpty());
            Assert.Equal("8000000000000000" + new string('0', 64) + "0000000000000001", v.ToString());

            var other = new Bit384Vector();
            other[0] = true;
            Assert.NotEqual(other, v);
            other[383] = true;
            Assert.Equal(other, v);
            Assert.Equal(other.GetHashCode(), v.GetHashCode());

            // A partial last block: 100 bits print as two blocks.
            var odd = new BitVector(100);
            odd[64] = true;
            Assert.Equal("00000000000000010000000000000000", odd.ToString());
            Assert.NotEqual(new BitVector(101), new BitVector(100));
            Assert.Throws<ArgumentException>(() => new BitVector(0));
        }

        [Fact]
        public void DayVectorDropsTheTimeOfDayAndCopiesItsDays()
        {
            var v = new DayVector(new DateTime(2026, 12, 18, 13, 45, 0));
            Assert.Equal(new DateTime(2026, 12, 18), v._baseTime);
            Assert.True(v.IsDaysEmpty());
            Assert.Equal(new DayVector(new DateTime(2026, 12, 18, 1, 0, 0)), v);

            v._days[0] = 5;
            var copy = new DayVector(v);
            Assert.Equal(v, copy);
            Assert.False(copy.IsDaysEmpty());
            copy._days[3] = 1;
            Assert.Equal(0UL, v._days[3]);
            Assert.NotEqual(v, copy);
            Assert.NotEqual(new DayVector(new DateTime(2026, 12, 19)), new DayVector(new DateTime(2026, 12, 18)));

            Assert.Equal("b181226;" + "0000000000000001" + new string('0', 32) + "0000000000000005", copy.ToString());
        }

        [Fact]
        public void CalendarWeekVectorNeedsYearAndWeeksToMatch()
        {
            var v = new CalendarWeekVector(2026) { _cw = 1UL << 51 };

            Assert.True(v == new CalendarWeekVector(2026) { _cw = 1UL << 51 });
            Assert.True(v != new CalendarWeekVector(2025) { _cw = 1UL << 51 });
            Assert.True(v != new CalendarWeekVector(2026) { _cw = 1UL << 50 });
            Assert.False(v.Equals(new CalendarWeekVector(2025) { _cw = 1UL << 51 }));
            Assert.Equal("2026;0008000000000000", v.ToString());
        }
    }
}
