using System;
using Interfaces;

namespace A
{
    /// <summary>
    /// The update check state: the result of the last check and what the update ini offered.
    /// </summary>
    internal sealed class UpdateCheckState : IUpdateCheckState
    {
        internal UpdateCheckState(bool updateAvailable,
                                  DateTime lastUpdateCheck,
                                  string coCPitUpdateVersion,
                                  string description,
                                  string reportingIDs,
                                  uint reportingNextWriteInterval,
                                  string socialNetwUserAgent,
                                  string socialNetwTwitterUserAgent)
        {
            this.UpdateAvailable = updateAvailable;
            this.LastUpdateCheck = lastUpdateCheck;
            this.CoCPitUpdateVersion = coCPitUpdateVersion;
            this.Description = description;
            this.ReportingIDs = reportingIDs;
            this.ReportingNextWriteInterval = reportingNextWriteInterval;
            this.SocialNetwUserAgent = socialNetwUserAgent;
            this.SocialNetwTwitterUserAgent = socialNetwTwitterUserAgent;
        }

        public bool UpdateAvailable { get; private set; }

        public DateTime LastUpdateCheck { get; private set; }

        public string CoCPitUpdateVersion { get; private set; }

        public string Description { get; private set; }

        public string ReportingIDs { get; private set; }

        public uint ReportingNextWriteInterval { get; private set; }

        public string SocialNetwUserAgent { get; private set; }

        public string SocialNetwTwitterUserAgent { get; private set; }
    }
}
