using System.Collections.Generic;

using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.HSDB
{
    /// <summary>
    /// The hotspot database: known hotspot SSIDs with their country codes, per login protocol.
    /// </summary>
    public static class HotspotDB
    {
        public enum HotspotAuthenticationProtocol
        {
            Whispr,
            Manual
        }

        public static readonly HotspotSSIDList SSIDList = new HotspotSSIDList();
    }

    public class HotspotSSIDList
    {
        /// <summary>
        /// No hotspot database ships with the program, so nothing is found: ssids stays null, and
        /// the connection service keeps its own hotspot lists (it ignores a null list).
        /// </summary>
        public SystemErrorCodes Search(HotspotDB.HotspotAuthenticationProtocol protocol, out Dictionary<string, List<string>> ssids)
        {
            ssids = null;
            return SystemErrorCodes.ERROR_NOT_FOUND;
        }
    }
}
