namespace View.Controls
{
    /// <summary>
    /// One chart point of LineChartNormalizer: the measured bandwidth and its share of the axis
    /// maximum in percent, which is rewritten whenever the axis maximum changes.
    /// </summary>
    public sealed class BwItem
    {
        public BwItem(double normValue, double absoluteValue)
        {
            NormValue = normValue;
            AbsoluteValue = absoluteValue;
        }

        public double NormValue { get; set; }

        public double AbsoluteValue { get; private set; }
    }
}
