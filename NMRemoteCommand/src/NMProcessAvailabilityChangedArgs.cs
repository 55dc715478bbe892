using System;

namespace NMRemoteCommand
{
    public class NMProcessAvailabilityChangedArgs : EventArgs
    {
        public NMProcessAvailabilityChangedArgs(NMProcessAvailability availability)
        {
            Availability = availability;
        }

        public NMProcessAvailability Availability { get; private set; }
    }
}
