namespace Fendavel.MSystemHlp.UPnP
{
    /// <summary>
    /// Kind of a UPnP device, from its device type URI.
    /// </summary>
    public enum UPnPDeviceType
    {
        Unknown = 0,
        MediaServer,
        MediaRenderer
    }
}
