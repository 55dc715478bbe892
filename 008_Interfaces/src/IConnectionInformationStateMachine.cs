/*
 * Raises one event per connection state, from unknown or service unavailable through online and
 * offline variants, and exposes an IConnectionInformation.
 */
using System;

namespace Interfaces
{
    public interface IConnectionInformationStateMachine
    {
        IConnectionInformation GetConnectionInformation();


        #region State Events
        event EventHandler StateUnknown;
        event EventHandler StateServiceUnavailable;
        event EventHandler StateOnline;
        event EventHandler StateOnlineFullInformation;
        event EventHandler StateOfflineNMAvailable;
        event EventHandler StateOfflineNMUnavailable;
        #endregion

        void CheckNMAvailability();
    }
}
