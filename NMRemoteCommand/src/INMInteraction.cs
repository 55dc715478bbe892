using System;
using Interfaces;

namespace NMRemoteCommand
{
    /// <summary>
    /// The toolbar's link to the connection manager program: its process state and the commands
    /// sent to it.
    /// </summary>
    public interface INMInteraction
    {
        NMProcessAvailability GetNMProcessAvailability();

        /// <summary>
        /// Raised after every check of the process, also when the availability stayed the same.
        /// </summary>
        event EventHandler<NMProcessAvailabilityChangedArgs> NMProcessAvailabilityChecked;

        bool StartBrowserWithDialing();

        bool TryToSwitchToKompaktAnsicht();

        bool TryToSwitchToMainWindow();

        bool PageChange(NMRemoteCommandPageID pageID);

        CommandDelegate StartNetzManager();
    }
}
