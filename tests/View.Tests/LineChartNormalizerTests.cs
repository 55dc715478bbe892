using System;
using System.Collections.Generic;
using System.Linq;
using Fendavel.CommonUtils;
using Interfaces;
using View.Controls;
using Xunit;

namespace View.Tests
{
    /// <summary>
    /// The transfer-rate charts (main tile, routers, drives) show each value as a percentage of
    /// the axis maximum, the largest value rounded up by CalcMax.
    /// </summary>
    public class LineChartNormalizerTests
    {
        private static LineChartCtrlBinding CreateBinding(int lines)
        {
            LineChartCtrlBinding binding = new LineChartCtrlBinding();
            for (int i = 0; i < lines; i++)
            {
                binding.Lines.Add(new ChartLine(Guid.NewGuid(), null, 200));
            }
            return binding;
        }

        private static LineChartNormalizer CreateNormalizer(LineChartCtrlBinding binding, params double[][] values)
        {
            return new LineChartNormalizer(new EmptyTraceFactory(), binding, values.Select(v => v.ToList()).ToList(),
                LineChartNormalizer.CalcMax, max => max.ToString());
        }

        private static void AssertValues(IChartLine line, params double[] expected)
        {
            Assert.Equal(expected.Length, line.Values.Count);
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], line.Values[i], 6);
            }
        }

        [Theory]
        [InlineData(347, 400)]
        [InlineData(1000, 2000)]
        [InlineData(950, 1000)]
        [InlineData(0.5, 0.6)]
        public void CalcMaxRoundsUpToTheNextTenthOfThePowerOfTen(double value, double expected)
        {
            Assert.Equal(expected, LineChartNormalizer.CalcMax(value), 9);
        }

        [Fact]
        public void ValuesArePercentOfTheRoundedMaximumAndARisingPeakRescalesTheHistory()
        {
            LineChartCtrlBinding binding = CreateBinding(2);
            LineChartNormalizer normalizer = CreateNormalizer(binding, new double[] { 100, 200 }, new double[] { 50 });

            Assert.Equal("300", binding.ScaleMax.Value);
            AssertValues(binding.Lines[0], 100 / 3.0, 200 / 3.0);
            AssertValues(binding.Lines[1], 50 / 3.0);

            normalizer.AddEntry(1000, 0);

            Assert.Equal("2000", binding.ScaleMax.Value);
            AssertValues(binding.Lines[0], 5, 10, 50);
            AssertValues(binding.Lines[1], 2.5, 0);
        }

        [Fact]
        public void APeakScrolledOutOfTheShownPointsLowersTheAxis()
        {
            LineChartCtrlBinding binding = CreateBinding(2);
            CreateNormalizer(binding, new double[] { 1000, 100 }, new double[] { 50 });
            Assert.Equal("2000", binding.ScaleMax.Value);

            binding.Lines[0].RaiseLineShown(1);

            Assert.Equal("200", binding.ScaleMax.Value);
            AssertValues(binding.Lines[0], 50);
            AssertValues(binding.Lines[1], 25);
        }

        [Fact]
        public void AnEntryNeedsOneValuePerLine()
        {
            LineChartNormalizer normalizer = CreateNormalizer(CreateBinding(2), new double[0], new double[0]);

            Assert.Throws<ArgumentException>(() => normalizer.AddEntry(1));
        }
    }
}
