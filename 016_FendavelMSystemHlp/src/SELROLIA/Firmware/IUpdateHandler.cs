namespace Fendavel.MSystemHlp.SELROLIA.Firmware
{
    /// <summary>
    /// A firmware update handler for one handler class; written from SpeedportUpdateHandler, which
    /// implements it, and UpdateHandlerFactory, which picks one by handler class and firmware.
    /// </summary>
    public interface IUpdateHandler
    {
        string HandlerClass { get; }
        bool IsSupportedFirmware(IFirmwareDescriptor desc);
        bool IsSupportedHandlerClass(string handlerClass);
        string ParseFirmwareVersion(string firmwareString);
        int Compare(IFirmwareDescriptor firmware1, IFirmwareDescriptor firmware2);
    }
}
