/*
 * Update-check contracts. The manager runs a check, reports progress and the resulting
 * INMUpdateCheckState through events, and can start the update. The state holds availability,
 * check time, version, description, and an online check URI with its interval. The config keeps
 * the last check time and next load interval. INMVersion reads the installed version and returns
 * its path through an out parameter.
 */
using System;
using Fendavel.CommonUtils;

namespace Interfaces
{
    public interface INMUpdateCheckState
    {
        Boolean UpdateAvailable { get; }

        DateTime LastUpdateCheck { get; }

        String NetzmanagerUpdateVersion { get; }

        String Description { get; }
        String OnlineCheckInpixURI { get; }

        int OnlineCheckInpixInterval { get; }
    }

    public interface INMUpdateConfig
    {
        DateTime LastOnlineUpdateCheck { get; set; }
        UInt32 UpdateNextLoadInterval { get; set; }

        String InstallVersionString { get; }
    }

    public interface INMUpdateManager
    {
        INMUpdateCheckState GetUpdateCheckState();

        NMUpdateCheckProcessing GetUpdateCheckProcessing();

        NMUpdateStatus StartUpdate();

        void SetIConnectionInformation(IConnectionInformation conInfo);

        void StartUpdateCheck();

        event EventHandler<GenericEventArgs<NMUpdateCheckProcessing>> UpdateCheckProgressChanged;

        event EventHandler<GenericEventArgs<INMUpdateCheckState>> UpdateCheckStateChanged;
    }

    public interface INMVersion
    {
        String GetInstalledNMVersion(out String nmPath);
    }
}
