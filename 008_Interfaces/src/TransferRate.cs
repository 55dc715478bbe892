namespace Interfaces
{
    /// <summary>
    /// One sample of a transfer rate: upload and download.
    /// </summary>
    public sealed class TransferRate
    {
        public TransferRate(double up, double down)
        {
            this.Up = up;
            this.Down = down;
        }

        public double Up { get; private set; }

        public double Down { get; private set; }
    }
}
