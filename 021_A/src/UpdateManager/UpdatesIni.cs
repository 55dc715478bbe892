using System;
using System.Collections.Generic;
using Fendavel.CommonUtils;
using Fendavel.OS;
using Interfaces;

namespace UpdateManager
{
    /// <summary>
    /// Reads the program's update ini (as the update loader stored it in the program data folder):
    /// the update offered to the installed version, the check interval, the reporting and user
    /// agent values and the push notice.
    /// </summary>
    internal sealed class UpdatesIni
    {
        internal const string UPDATE_INI_NAME = "updates.ini";

        /// <summary>
        /// Section names.
        /// </summary>
        private static class Sections
        {
            internal const string CoCPit = "CoCPit";
            internal const string CoCPitUpdate = "CoCPitUpdate";
            internal const string PushInfo = "PushInfo";
        }

        /// <summary>
        /// Key names inside the sections.
        /// </summary>
        private static class Keys
        {
            internal const string NEXT_LOAD = "next_load";
            internal const string ReportingIDs = "ReportingIDs";
            internal const string ReportingNextWriteInterval = "ReportingNextWriteInterval";
            internal const string SocialNetwUserAgent = "SocialNetwUserAgent";
            internal const string SocialNetwTwitterUserAgent = "SocialNetwTwitterUserAgent";
            internal const string PushInfoID = "PushInfoID";
            internal const string PushInfoText = "PushInfoText";
            internal const string PushInfoLinkText = "PushInfoLinkText";
            internal const string PushInfoLinkURL = "PushInfoLinkURL";
            internal const string Description = "Description";
        }

        private ITrace trace;
        private IUtilities utils;

        internal UpdatesIni(ITraceFactory tFactory, IUtilities utils)
        {
            this.trace = tFactory.GetDebugTracer("UpdatesIni");
            this.utils = utils;
        }

        internal bool UpdateAvailable { get; private set; }

        /// <summary>
        /// The text after the last space of the update's section name, e.g. "Update 2.1.0" gives
        /// "2.1.0".
        /// </summary>
        internal string CoCPitUpdateVersion { get; private set; }

        /// <summary>
        /// Line breaks are stored as the two characters backslash and n.
        /// </summary>
        internal string Description { get; private set; }

        internal uint NextLoad { get; private set; }

        internal string ReportingIDs { get; private set; }

        internal uint ReportingNextWriteInterval { get; private set; }

        internal string SocialNetwUserAgent { get; private set; }

        internal string SocialNetwTwitterUserAgent { get; private set; }

        internal string PushInfoID { get; private set; }

        internal string PushInfoText { get; private set; }

        internal string PushInfoLinkText { get; private set; }

        internal string PushInfoLinkURL { get; private set; }

        /// <summary>
        /// Loads the stored ini. An update is there when the section CoCPitUpdate holds the
        /// installed version as a key with a value, which names the update's section. A missing
        /// value is read as null (0 for numbers).
        /// </summary>
        /// <returns>ERROR_FILE_NOT_FOUND without a stored ini</returns>
        internal SystemErrorCodes Load(string installVersion)
        {
            string path = this.utils.GetFullProgrammDataPath(UPDATE_INI_NAME);
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                this.DebugOut("No update ini: " + path);
                return SystemErrorCodes.ERROR_FILE_NOT_FOUND;
            }

            string updateSection = null;
            Dictionary<string, string> versions = null;
            if (!string.IsNullOrEmpty(installVersion) &&
                IniFileHandler.GetPrivateProfileSection(Sections.CoCPitUpdate, path, ref versions) == SystemErrorCodes.ERROR_SUCCESS &&
                versions != null)
            {
                versions.TryGetValue(installVersion, out updateSection);
            }
            this.UpdateAvailable = !string.IsNullOrEmpty(updateSection);

            if (this.UpdateAvailable)
            {
                this.CoCPitUpdateVersion = updateSection.Substring(updateSection.LastIndexOf(' ') + 1);
                string description = this.Read(updateSection, Keys.Description, path);
                this.Description = description == null ? null : description.Replace("\\n", Environment.NewLine);
            }

            uint number = 0;
            IniFileHandler.GetPrivateProfileInt(Sections.CoCPit, Keys.NEXT_LOAD, 0U, path, ref number);
            this.NextLoad = number;
            number = 0;
            IniFileHandler.GetPrivateProfileInt(Sections.CoCPit, Keys.ReportingNextWriteInterval, 0U, path, ref number);
            this.ReportingNextWriteInterval = number;

            this.ReportingIDs = this.Read(Sections.CoCPit, Keys.ReportingIDs, path);
            this.SocialNetwUserAgent = this.Read(Sections.CoCPit, Keys.SocialNetwUserAgent, path);
            this.SocialNetwTwitterUserAgent = this.Read(Sections.CoCPit, Keys.SocialNetwTwitterUserAgent, path);
            this.PushInfoID = this.Read(Sections.PushInfo, Keys.PushInfoID, path);
            this.PushInfoText = this.Read(Sections.PushInfo, Keys.PushInfoText, path);
            this.PushInfoLinkText = this.Read(Sections.PushInfo, Keys.PushInfoLinkText, path);
            this.PushInfoLinkURL = this.Read(Sections.PushInfo, Keys.PushInfoLinkURL, path);

            return SystemErrorCodes.ERROR_SUCCESS;
        }

        private string Read(string section, string key, string path)
        {
            string value;
            if (IniFileHandler.GetPrivateProfileString(section, key, null, path, out value) != SystemErrorCodes.ERROR_SUCCESS)
            {
                return null;
            }
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private void DebugOut(string log)
        {
            if (this.trace != null)
            {
                this.trace.Writeline(log);
            }
        }
    }
}
