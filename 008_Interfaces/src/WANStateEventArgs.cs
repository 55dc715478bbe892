using System;

namespace Interfaces
{
    /// <summary>
    /// Carries the new WAN state.
    /// </summary>
    public sealed class WANStateEventArgs : EventArgs
    {
        public WANStateEventArgs(WANState wanState)
        {
            this.WANState = wanState;
        }

        public WANState WANState { get; private set; }
    }
}
