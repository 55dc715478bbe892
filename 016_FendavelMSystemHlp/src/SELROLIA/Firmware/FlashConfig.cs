/*
 * Exposes the flashed firmware, which only subclasses can set.
 */
namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    public class FlashConfig : IFlashConfig
    {
        public virtual Firmware FlashedFirmware { get; protected set; }
    }
}
