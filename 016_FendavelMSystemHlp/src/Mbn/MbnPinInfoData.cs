namespace Fendavel.MSystemHlp.Mbn
{
    /// <summary>
    /// Remaining attempts, state and type for one PIN. attemptsRemaining is unsigned, so it never
    /// holds a negative count.
    /// </summary>
    public class MbnPinInfoData
    {
        /// <summary>
        /// Брой оставащи опити за въвеждане на ПИН-код
        /// </summary>
        public uint attemptsRemaining;

        /// <summary>
        /// Състояние на PIN – заключен, отключен и др.
        /// </summary>
        public MbnPinState pinState;

        /// <summary>
        /// Тип на ПИН - ПИН SIM-карта, PUK ключ от SIM-карта и др.
        /// </summary>
        public MbnPinType pinType;
    }
}
