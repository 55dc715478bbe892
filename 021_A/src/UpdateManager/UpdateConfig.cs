using System;
using Interfaces;

namespace UpdateManager
{
    /// <summary>
    /// The program's update timing and last handled push notice, kept in the settings, and the
    /// installed version from the application data.
    /// </summary>
    public sealed class UpdateConfig : IUpdateConfig
    {
        private ISettings settings;

        public UpdateConfig(ISettings settings)
        {
            this.settings = settings;
        }

        public DateTime LastOnlineUpdateCheck
        {
            get { return this.settings.LastOnlineUpdateCheck; }
            set { this.settings.LastOnlineUpdateCheck = value; }
        }

        public UInt32 UpdateNextLoadInterval
        {
            get { return this.settings.UpdateNextLoadInterval; }
            set { this.settings.UpdateNextLoadInterval = value; }
        }

        public string InstallVersionString
        {
            get { return this.settings.AppBaseData.GetInstallVersionString(); }
        }

        public string LastHandledPushInfoID
        {
            get { return this.settings.LastHandledPushInfoID; }
            set { this.settings.LastHandledPushInfoID = value; }
        }
    }
}
