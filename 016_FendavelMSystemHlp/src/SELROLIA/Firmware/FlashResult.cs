/*
 * Pairs the result code of a flash attempt with the firmware it concerns. The constructor sets
 * both, and subclasses may overwrite them.
 */
namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    public class FlashResult : IFlashResult
    {
        public FlashResult(FlashResultCodes rC, Firmware firmware)
        {
            ResultCode = rC;
            FlashedFirmware = firmware;
        }

        public virtual Firmware FlashedFirmware { get; protected set; }
        public virtual FlashResultCodes ResultCode { get; protected set; }
    }
}
