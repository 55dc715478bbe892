using System;
using System.Collections.Generic;
using Interfaces;

namespace HardDiskInformationSource
{
    /// <summary>
    /// The disks of the machine and their transfer rates (up = written, down = read bytes per
    /// second), per disk and for all disks together. Rates already received are kept, so a chart
    /// that starts late can show them.
    /// </summary>
    public interface IHardDiskInformationSource
    {
        /// <summary>
        /// Raised on the service's thread whenever the list of disks has been received.
        /// </summary>
        event EventHandler HardDiskInformationChanged;

        IEnumerable<HardDiskInformation> GetAllHardDiskInformation();
        HardDiskInformation GetTotalHardDiskInformation();

        void RegisterForHardDiskTransferRate(BwInfoHandler handler, Guid driveID);
        void Unregister(Guid driveID, BwInfoHandler handler);
        List<TransferRate> GetCachedEntries(Guid driveID);

        void RegisterForTotalHardDiskTransferRate(BwInfoHandler handler);
        void UnregisterFromTotal(BwInfoHandler handler);
        List<TransferRate> GetCachedEntriesForTotal();
    }
}
