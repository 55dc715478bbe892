using System;

namespace Fendavel.MSystemHlp.UPnP
{
    /// <summary>
    /// Tells the kind of a UPnP device from its device type URI, e.g.
    /// urn:schemas-upnp-org:device:MediaServer:1.
    /// </summary>
    public static class UPnPDeviceClassification
    {
        public static UPnPDeviceType GetDeviceType(string deviceTypeUri)
        {
            string[] parts = deviceTypeUri.Split(':');
            if (parts.Length >= 4 && String.Equals(parts[parts.Length - 3], "device", StringComparison.OrdinalIgnoreCase))
            {
                string name = parts[parts.Length - 2];
                if (String.Equals(name, "MediaServer", StringComparison.OrdinalIgnoreCase))
                {
                    return UPnPDeviceType.MediaServer;
                }
                if (String.Equals(name, "MediaRenderer", StringComparison.OrdinalIgnoreCase))
                {
                    return UPnPDeviceType.MediaRenderer;
                }
            }
            return UPnPDeviceType.Unknown;
        }
    }
}
