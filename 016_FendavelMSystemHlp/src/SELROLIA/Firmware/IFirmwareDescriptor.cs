namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    /// <summary>
    /// What a device tells about its firmware, so that a matching upgrade can be found.
    /// </summary>
    public interface IFirmwareDescriptor
    {
        string ProductClass { get; }
        string ModelName { get; }
        string FirmwareVersion { get; }
    }
}
