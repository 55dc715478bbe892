namespace Interfaces
{
    /// <summary>
    /// A factor to convert a value from one unit into another.
    /// </summary>
    public sealed class ConversionFactor
    {
        public static readonly ConversionFactor ByteToGB = new ConversionFactor(1.0 / 1073741824.0);

        public static readonly ConversionFactor MBToGB = new ConversionFactor(1.0 / 1024.0);

        private ConversionFactor(double factor)
        {
            this.Factor = factor;
        }

        public double Factor { get; private set; }
    }
}
