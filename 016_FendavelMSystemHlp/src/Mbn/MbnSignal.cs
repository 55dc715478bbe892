/*
 * Holds one signal reading's error code and strength.
 */
namespace Fendavel.MSystemHlp.Mbn
{
    public class MbnSignal
    {
        public uint Error;
        public int Strength;

        public MbnSignal()
        {
            Error = 0;
            // Defaults to the RSSI floor of -120, so an unset reading shows as the weakest signal
            // rather than zero.
            Strength = MbnConstants.RssiMin;
        }

        public override string ToString()
        {
            return string.Format("Error:[{0}], Strength:[{1}]", Error, Strength);
        }
    }
}
