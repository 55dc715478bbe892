/*
 * Declares two update contracts. IUpdateCheckState exposes the outcome of a check through getters
 * only, including a next-write interval held as an unsigned number. IUpdateConfig holds update
 * settings. In it the last check time, the next load interval and the last handled push info ID
 * can be written back, while the install version string is read-only.
 */
using System;

namespace Interfaces
{
    public interface IUpdateCheckState
    {
        bool UpdateAvailable
        {
            get;
        }

        DateTime LastUpdateCheck
        {
            get;
        }

        string CoCPitUpdateVersion
        {
            get;
        }

        string Description
        {
            get;
        }

        string ReportingIDs
        {
            get;
        }

        uint ReportingNextWriteInterval
        {
            get;
        }

        string SocialNetwUserAgent
        {
            get;
        }

         string SocialNetwTwitterUserAgent
        {
            get;
        }
    }

    public interface IUpdateConfig
    {
        DateTime LastOnlineUpdateCheck
        {
            get;
            set;
        }

        UInt32 UpdateNextLoadInterval
        {
            get;
            set;
        }

        string InstallVersionString
        {
            get;
        }

        /// <summary>
        /// UpdateID verhindert das wiederholte Anzeigen einer Meldung zu einem alten Update in alten Versionen
        /// </summary>
        string LastHandledPushInfoID
        {
            get;
            set;
        }
    }
}
