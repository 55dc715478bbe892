/*
 * Reports the internet connection state through several events: signal up (with or without full
 * information), down, no information, and WAN state change. Beside these it offers getters for the
 * WAN state, its reduced form and the connection start time.
 */
using Common;
using System;

namespace Interfaces
{
    public interface IConnectionInformation
    {
        event EventHandler<ConnectionSignalEventArgs> SignalUpWithFullInformation;
        event EventHandler<ConnectionSignalEventArgs> SignalUp;

        event EventHandler SignalDown;
        event EventHandler SignalNoInformation;
        WANState GetWANState();
        event EventHandler<WANStateEventArgs> WANStateChanged;

        DateTime GetConnectionStartTime();

        bool IsConnected { get; }
        bool IsConnectedWANState(WANState wanState);

        ReducedWanState GetReducedWANState();
    }
}
