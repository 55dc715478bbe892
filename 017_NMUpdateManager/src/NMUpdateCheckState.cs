using System;
using Interfaces;

namespace NMUpdateManager
{
    /// <summary>
    /// Result of the last update check of the connection manager.
    /// </summary>
    public sealed class NMUpdateCheckState : INMUpdateCheckState
    {
        public NMUpdateCheckState(Boolean updateAvailable, DateTime lastUpdateCheck, String updateVersion, String description, String onlineCheckInpixURI, int onlineCheckInpixInterval)
        {
            UpdateAvailable             = updateAvailable;
            LastUpdateCheck             = lastUpdateCheck;
            NetzmanagerUpdateVersion    = updateVersion;
            Description                 = description;
            OnlineCheckInpixURI         = onlineCheckInpixURI;
            OnlineCheckInpixInterval    = onlineCheckInpixInterval;
        }

        public Boolean UpdateAvailable { get; private set; }

        public DateTime LastUpdateCheck { get; private set; }

        public String NetzmanagerUpdateVersion { get; private set; }

        public String Description { get; private set; }

        public String OnlineCheckInpixURI { get; private set; }

        public int OnlineCheckInpixInterval { get; private set; }
    }
}
