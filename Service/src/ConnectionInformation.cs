using System;
using System.Collections.Generic;
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2.Info;
using Interfaces;

namespace Service
{
    /// <summary>
    /// The state of the internet connection from the service's connection list: the best route
    /// (best proxy route first) is the connection in use. It is up once signaled, up with full
    /// information once the service found internet access over it, and down when there is no
    /// best route or the access check failed. Without the service nothing is known.
    /// </summary>
    public sealed class ConnectionInformation : IConnectionInformation, IGatewayInformationSource
    {
        private readonly object m_lock = new object();
        private IAsyncService m_service;
        private ICMIOBHelper m_helper;
        private ITrace m_tracer;
        private WANState m_wanState = WANState.UNKNOWN;
        private ServiceConnection m_connection;
        private DateTime m_startTime = DateTime.MinValue;
        private int m_gatewayCount;

        public event EventHandler<ConnectionSignalEventArgs> SignalUpWithFullInformation;
        public event EventHandler<ConnectionSignalEventArgs> SignalUp;
        public event EventHandler SignalDown;
        public event EventHandler SignalNoInformation;
        public event EventHandler<WANStateEventArgs> WANStateChanged;
        public event EventHandler GatewaysChanged;
        public event EventHandler DefaultGatewayChanged;

        public ConnectionInformation(IAsyncService service, ICMIOBHelper helper, ITraceFactory tFactory)
        {
            ParameterTester.TestObjectArgumentsOnNull(service, helper, tFactory);
            m_service = service;
            m_helper = helper;
            m_tracer = tFactory.GetDebugTracer();
            m_service.RegisterOrCallInitializationHandler(ServiceStateChanged);
        }

        private void ServiceStateChanged(ServiceConnectionState state)
        {
            switch (state)
            {
                case ServiceConnectionState.Initialized:
                    m_service.ServiceEvents.InfoCMIOB_Connection_Changed += (sender, e) => Evaluate();
                    Evaluate();
                    break;
                case ServiceConnectionState.ServiceCommunicationError:
                case ServiceConnectionState.NotConnected:
                    Update(WANState.UNKNOWN, null, 0);
                    break;
            }
        }

        /// <summary>
        /// Reads the connection list and signals what changed.
        /// </summary>
        internal void Evaluate()
        {
            CMIOB_Connection[] connections = m_service.DoOnlyIfMInfraIS2IsInitialized(s => s.Lists.GetCMIOB_ConnectionList(), null);
            if (connections == null)
            {
                Update(WANState.UNKNOWN, null, 0);
                return;
            }
            int signaled = 0;
            foreach (CMIOB_Connection connection in connections)
            {
                if (connection.isSignaled)
                {
                    signaled++;
                }
            }
            CMIOB_Connection best = m_helper.GetBestRouteConnection(connections);
            if (best == null || !best.isSignaled || (best.bHttpINetAccessChecked && !best.bHttpINetAvailable))
            {
                Update(WANState.DOWN, null, signaled);
            }
            else
            {
                Update(best.bHttpINetAccessChecked ? WANState.UP_FULL_INFO : WANState.UP, best, signaled);
            }
        }

        private void Update(WANState wanState, CMIOB_Connection best, int gatewayCount)
        {
            bool stateChanged;
            bool newConnection;
            bool gatewaysChanged;
            ServiceConnection connection;
            lock (m_lock)
            {
                stateChanged = m_wanState != wanState;
                m_wanState = wanState;
                gatewaysChanged = m_gatewayCount != gatewayCount;
                m_gatewayCount = gatewayCount;
                newConnection = best == null
                    ? m_connection != null
                    : m_connection == null || !string.Equals(m_connection.GetConnectionKey(), best.eConnectionTypeSNrOrBSSIDOrMACOrRuidHash);
                if (newConnection)
                {
                    m_startTime = best != null ? DateTime.Now : DateTime.MinValue;
                }
                m_connection = best != null ? new ServiceConnection(best, m_helper, m_startTime) : null;
                connection = m_connection;
            }
            if (gatewaysChanged)
            {
                Raise(GatewaysChanged);
            }
            if (newConnection)
            {
                Raise(DefaultGatewayChanged);
            }
            if (stateChanged)
            {
                EventHandler<WANStateEventArgs> handler = WANStateChanged;
                if (handler != null)
                {
                    handler(this, new WANStateEventArgs(wanState));
                }
            }
            if (!stateChanged && !newConnection)
            {
                return;
            }
            switch (wanState)
            {
                case WANState.UP:
                    Raise(SignalUp, new ConnectionSignalEventArgs(connection, newConnection));
                    break;
                case WANState.UP_FULL_INFO:
                    Raise(SignalUpWithFullInformation, new ConnectionSignalEventArgs(connection, newConnection));
                    break;
                case WANState.DOWN:
                    Raise(SignalDown);
                    break;
                default:
                    Raise(SignalNoInformation);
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

        private void Raise(EventHandler<ConnectionSignalEventArgs> handler, ConnectionSignalEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region IConnectionInformation
        public WANState GetWANState()
        {
            lock (m_lock)
            {
                return m_wanState;
            }
        }

        public DateTime GetConnectionStartTime()
        {
            lock (m_lock)
            {
                return m_startTime;
            }
        }

        public bool IsConnected
        {
            get { return IsConnectedWANState(GetWANState()); }
        }

        public bool IsConnectedWANState(WANState wanState)
        {
            return wanState == WANState.UP || wanState == WANState.UP_FULL_INFO;
        }

        public ReducedWanState GetReducedWANState()
        {
            WANState wanState = GetWANState();
            if (IsConnectedWANState(wanState))
            {
                return ReducedWanState.Online;
            }
            return wanState == WANState.DOWN ? ReducedWanState.Offline : ReducedWanState.Unknown;
        }
        #endregion

        #region IGatewayInformationSource
        /// <summary>
        /// One entry per connection the service signals.
        /// </summary>
        public List<GatewayInformation> GetGateways()
        {
            List<GatewayInformation> gateways = new List<GatewayInformation>();
            lock (m_lock)
            {
                for (int i = 0; i < m_gatewayCount; i++)
                {
                    gateways.Add(new GatewayInformation());
                }
            }
            return gateways;
        }

        public DefaultRouteInformation GetDefaultRoute()
        {
            lock (m_lock)
            {
                return new DefaultRouteInformation() { ConnectionInfo = m_connection };
            }
        }
        #endregion
    }
}
