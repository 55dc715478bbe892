using System;
using Fendavel.OS;

namespace NMUpdateManager
{
    /// <summary>
    /// Result of an update check download: the error code and, on success, the loaded update ini.
    /// </summary>
    public sealed class UpdateDownloadDoneEventArgs : EventArgs
    {
        public UpdateDownloadDoneEventArgs(SystemErrorCodes result, NMUpdatesIni loadedNMUpdates)
        {
            Result          = result;
            LoadedNMUpdates = loadedNMUpdates;
        }

        public SystemErrorCodes Result { get; private set; }

        public NMUpdatesIni LoadedNMUpdates { get; private set; }
    }
}
