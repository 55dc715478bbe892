using System;
using Fendavel.CommonUtils;
using Interfaces;
using NMRemoteCommand;

namespace Service
{
    /// <summary>
    /// Maps the connection information and the service state onto the state events: online (with
    /// full information), offline with or without the connection manager program to dial, service
    /// unavailable, unknown.
    /// </summary>
    public sealed class ConnectionInformationStateMachine : IConnectionInformationStateMachine
    {
        private IConnectionInformation m_connInfo;
        private INMInteraction m_nmInteraction;

        public event EventHandler StateUnknown;
        public event EventHandler StateServiceUnavailable;
        public event EventHandler StateOnline;
        public event EventHandler StateOnlineFullInformation;
        public event EventHandler StateOfflineNMAvailable;
        public event EventHandler StateOfflineNMUnavailable;

        public ConnectionInformationStateMachine(IConnectionInformation connInfo, IAsyncService service, INMInteraction nmInteraction)
        {
            ParameterTester.TestObjectArgumentsOnNull(connInfo, service, nmInteraction);
            m_connInfo = connInfo;
            m_nmInteraction = nmInteraction;
            m_connInfo.WANStateChanged += (sender, e) => Signal(e.WANState);
            service.RegisterOrCallInitializationHandler(ServiceStateChanged);
        }

        private void ServiceStateChanged(ServiceConnectionState state)
        {
            if (state == ServiceConnectionState.ServiceCommunicationError)
            {
                Raise(StateServiceUnavailable);
            }
        }

        private void Signal(WANState wanState)
        {
            switch (wanState)
            {
                case WANState.UP:
                    Raise(StateOnline);
                    break;
                case WANState.UP_FULL_INFO:
                    Raise(StateOnlineFullInformation);
                    break;
                case WANState.DOWN:
                    CheckNMAvailability();
                    break;
                default:
                    Raise(StateUnknown);
                    break;
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public IConnectionInformation GetConnectionInformation()
        {
            return m_connInfo;
        }

        /// <summary>
        /// Offline with the program available when it is installed in a usable version.
        /// </summary>
        public void CheckNMAvailability()
        {
            switch (m_nmInteraction.GetNMProcessAvailability())
            {
                case NMProcessAvailability.NotRunning:
                case NMProcessAvailability.Starting:
                case NMProcessAvailability.Running:
                case NMProcessAvailability.RunningWithProgressMessage:
                case NMProcessAvailability.RunningWithSessionTimeoutMessage:
                    Raise(StateOfflineNMAvailable);
                    break;
                default:
                    Raise(StateOfflineNMUnavailable);
                    break;
            }
        }
    }
}
