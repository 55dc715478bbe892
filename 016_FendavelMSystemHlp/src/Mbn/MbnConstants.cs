/*
 * Defines the lowest RSSI value, which MbnSignal uses as its default strength.
 */
namespace Fendavel.MSystemHlp.Mbn
{
    public class MbnConstants
    {
        public const int RssiMin = -120;
    }
}
