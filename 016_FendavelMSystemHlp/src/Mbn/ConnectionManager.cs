/*
 * Wraps the Mobile Broadband COM connection manager so that callers receive connection events
 * keyed by interface ID strings rather than COM connection objects. The constructor creates the
 * manager object once from its CLSID. Each Subscribe method asks that object for a connection
 * point by the events interface's IID, advises a private sink wrapper and keeps the returned
 * cookie. The wrappers log each callback and forward it to the caller's sink. A cookie of zero
 * marks "not subscribed": subscribing again first unadvises the old sink, and unsubscribing needs
 * both a stored connection point and a non-zero cookie.
 */
using Fendavel.MSystemHlp.OS;
using System;
using System.Runtime.InteropServices;

namespace Fendavel.MSystemHlp.Mbn
{
    internal class ConnectionManager : TraceHelper
    {
        /// <summary>
        /// Both subscriptions use this one manager object, but each event kind keeps its own
        /// connection point and cookie pair below.
        /// </summary>
        MbnApi.MbnConnectionManager _connectionM;
        /// <summary>
        /// Advise cookie for connection events; zero means no sink is currently advised through
        /// this object.
        /// </summary>
        UInt32 _cookieConnectionEventsSink;
        MbnApi.IConnectionPoint _connectionPointConnection;
        UInt32 _cookieConnectionManagerEventsSink;
        MbnApi.IConnectionPoint _connectionPointConnectionManager;

        internal ConnectionManager(T_Debugout debugout, T_ExtDebugout extdebugout)
            :base(debugout, extdebugout)
        {
            // Resolves the COM class from its CLSID; the instance is cast to the interop type so
            // that FindConnectionPoint can be called on it.
            Type connManType = Type.GetTypeFromCLSID(new Guid("BDFEE05C-4418-11DD-90ED-001C257CCFF1")); //MobileBroadbandApi CLSID MbnConnectionManager
            _connectionM = (MbnApi.MbnConnectionManager)Activator.CreateInstance(connManType);
            _cookieConnectionEventsSink = 0;
            _cookieConnectionManagerEventsSink = 0;
        }

        #region ConnectionEventSink part
        /// <summary>
        /// Callback contract for callers: each method gets the affected connection's interface ID,
        /// and completions also get the request ID and the raw status code.
        /// </summary>
        internal interface IConnectionEventSink
        {
            void OnConnectComplete(string InterfaceId, uint requestID, int status);
            void OnConnectStateChange(string InterfaceId);
            void OnDisconnectComplete(string InterfaceId, uint requestID, int status);
            void OnVoiceCallStateChange(string InterfaceId);
        }

        internal void SubscribeToConnectionEvents(IConnectionEventSink sink)
        {
            ExtDebugout(">>SubscribeToConnectionEvents");
            // Replaces any existing subscription, so at most one connection-events sink is advised
            // through this object at a time.
            if (_cookieConnectionEventsSink != 0)
            {
                UnsubscribeConnectionEvents();
            }
            Guid IID_MBN_CONNECTION_EVENTS = typeof(MbnApi.IMbnConnectionEvents).GUID;
            // The connection point goes into the field before Advise; if the wrapper constructor
            // throws on a null sink, the field is already set but the cookie stays zero.
            _connectionM.FindConnectionPoint(ref IID_MBN_CONNECTION_EVENTS, out _connectionPointConnection);
            UInt32 tmpCookie;
            _connectionPointConnection.Advise(new ConnectionEventSink(sink, Debugout, ExtDebugout), out tmpCookie);
            // Kept because Unadvise needs this exact cookie to detach the sink from the connection
            // point.
            _cookieConnectionEventsSink = tmpCookie;
            ExtDebugout("<<SubscribeToConnectionEvents: cookie = {0}", _cookieConnectionEventsSink);
        }

        internal void UnsubscribeConnectionEvents()
        {
            ExtDebugout("<>UnsubscribeConnectionEvents: cookie = {0}", _cookieConnectionEventsSink);
            // Calling this with no subscription, or a second time, does not throw; it only logs an
            // error through Debugout.
            if (_connectionPointConnection != null && _cookieConnectionEventsSink != 0)
            {
                _connectionPointConnection.Unadvise(_cookieConnectionEventsSink);
                _cookieConnectionEventsSink = 0;
            }
            else
            {
                Debugout("UnsubscribeConnectionEvents: error, no ConnectionPoint or no cookie");
            }
        }

        /// <summary>
        /// Adapter handed to Advise: it implements the COM events interface, traces each call and
        /// passes the connection's InterfaceID to the caller's sink.
        /// </summary>
        private class ConnectionEventSink : TraceHelper, MbnApi.IMbnConnectionEvents
        {
            private IConnectionEventSink _sink;
            public ConnectionEventSink(IConnectionEventSink sink, T_Debugout debugout, T_ExtDebugout extdebugout)
                : base(debugout, extdebugout)
            {
                // Checking here makes a null sink fail before Advise is reached, so no empty
                // wrapper is registered.
                if (sink == null)
                {
                    throw new ArgumentNullException("sink", "ConnectionEventSink: The event sink argument is null.");
                }
                _sink = sink;
            }

            void MbnApi.IMbnConnectionEvents.OnConnectComplete(MbnApi.IMbnConnection newConnection, uint requestID, int status)
            {
                // The status is cast to HRESULT only for the log text; the sink receives the
                // original int.
                ExtDebugout("<>IMbnConnectionEvents.OnConnectComplete: conn = {0}, requestId = {1}, status = {2}", newConnection.ToExtString(), requestID, (HRESULT) status);
                _sink.OnConnectComplete(newConnection.InterfaceID, requestID, status);
            }

            void MbnApi.IMbnConnectionEvents.OnConnectStateChange(MbnApi.IMbnConnection newConnection)
            {
                ExtDebugout("<>IMbnConnectionEvents.OnConnectStateChange: conn = {0}", newConnection.ToExtString());
                _sink.OnConnectStateChange(newConnection.InterfaceID);
            }

            void MbnApi.IMbnConnectionEvents.OnDisconnectComplete(MbnApi.IMbnConnection newConnection, uint requestID, int status)
            {
                ExtDebugout("<>IMbnConnectionEvents.OnDisconnectComplete: conn = {0}, requestId = {1}, status = {2}", newConnection.ToExtString(), requestID, (HRESULT) status);
                _sink.OnDisconnectComplete(newConnection.InterfaceID, requestID, status);
            }

            void MbnApi.IMbnConnectionEvents.OnVoiceCallStateChange(MbnApi.IMbnConnection newConnection)
            {
                ExtDebugout("<>IMbnConnectionEvents.OnVoiceCallStateChange: conn = {0}", newConnection.ToExtString());
                _sink.OnVoiceCallStateChange(newConnection.InterfaceID);
            }
        }
        #endregion

        #region ConnectionManagerEventSink part
        /// <summary>
        /// Follows the same cookie and connection point steps as SubscribeToConnectionEvents, for
        /// connections arriving and being removed.
        /// </summary>
        internal void SubscribeToConnectionManagerEvents(IConnectionManagerEventSink sink)
        {
            ExtDebugout(">>SubscribeToConnectionManagerEvents");
            if (_cookieConnectionManagerEventsSink != 0)
            {
                UnsubscribeConnectionManagerEvents();
            }
            Guid IID_MBN_CONNECTION_MANAGER_EVENTS = typeof(MbnApi.IMbnConnectionManagerEvents).GUID;
            _connectionM.FindConnectionPoint(ref IID_MBN_CONNECTION_MANAGER_EVENTS, out _connectionPointConnectionManager);
            UInt32 tmpCookie;
            _connectionPointConnectionManager.Advise(new ConnectionManagerEventSink(sink, Debugout, ExtDebugout), out tmpCookie);
            _cookieConnectionManagerEventsSink = tmpCookie;
            ExtDebugout("<<SubscribeToConnectionManagerEvents: cookie = {0}", _cookieConnectionManagerEventsSink);
        }

        internal void UnsubscribeConnectionManagerEvents()
        {
            ExtDebugout("<>UnsubscribeConnectionManagerEvents: cookie = {0}", _cookieConnectionManagerEventsSink);
            // Like the connection-events variant, a missing connection point or a zero cookie is
            // logged instead of thrown.
            if (_connectionPointConnectionManager != null && _cookieConnectionManagerEventsSink != 0)
            {
                _connectionPointConnectionManager.Unadvise(_cookieConnectionManagerEventsSink);
                _cookieConnectionManagerEventsSink = 0;
            }
            else
            {
                Debugout("UnsubscribeConnectionManagerEvents: error, no ConnectionPoint or no cookie");
            }
        }

        /// <summary>
        /// Adapter for arrival and removal callbacks; it traces each call and passes on only the
        /// interface ID.
        /// </summary>
        private class ConnectionManagerEventSink : TraceHelper, MbnApi.IMbnConnectionManagerEvents
        {
            private IConnectionManagerEventSink _sink;
            public ConnectionManagerEventSink(IConnectionManagerEventSink sink, T_Debugout debugout, T_ExtDebugout extdebugout)
                :base(debugout, extdebugout)
            {
                if (sink == null)
                {
                    throw new ArgumentNullException("sink", "ConnectionManagerEventSink: The event sink argument is null.");
                }
                _sink = sink;
            }

            void MbnApi.IMbnConnectionManagerEvents.OnConnectionArrival(MbnApi.IMbnConnection newConnection)
            {
                ExtDebugout("<>IMbnConnectionManagerEvents.OnConnectionArrival: conn = {0}", newConnection.ToExtString());
                _sink.OnConnectionArrival(newConnection.InterfaceID);
            }

            void MbnApi.IMbnConnectionManagerEvents.OnConnectionRemoval(MbnApi.IMbnConnection oldConnection)
            {
                ExtDebugout("<>IMbnConnectionManagerEvents.OnConnectionRemoval: conn = {0}", oldConnection.ToExtString());
                _sink.OnConnectionRemoval(oldConnection.InterfaceID);
            }
        }
        #endregion
    }
}
