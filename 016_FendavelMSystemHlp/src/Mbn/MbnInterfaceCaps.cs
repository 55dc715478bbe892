/*
 * Plain data holder describing a device: friendly name, maker, model, firmware and device ID.
 */
namespace Fendavel.MSystemHlp.Mbn
{
    public class MbnInterfaceCaps
    {
        public string FriendlyName;
        public string Manufacturer;
        public string Model;
        public string Firmware;
        public string DeviceID;
    }
}
