/*
 * Wraps a COM mobile broadband interface manager. It lists and looks up interfaces and exposes one
 * interface object through several MbnApi views by casting it. It also lets managed code subscribe
 * to PIN manager, PIN and registration events. Each subscription finds a connection point on the
 * manager for the event interface's GUID and calls Advise with a private wrapper sink. It stores
 * the connection point and the returned cookie in fields. Each wrapper logs the event and forwards
 * it unchanged to the caller's IPinEventSink or IRegistrationEventSink. A cookie of zero stands
 * for "not subscribed": subscribing again first unadvises the old sink, and unsubscribing clears
 * the cookie back to zero.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;

namespace Fendavel.MSystemHlp.Mbn
{
	internal class InterfaceManager : TraceHelper
	{
		/// <summary>
		/// Created in the constructor and used both as the interface manager and as the connection
		/// point container for all three event subscriptions.
		/// </summary>
		MbnApi.MbnInterfaceManager _interfaceM;

		/// <summary>
		/// Each subscription kind keeps its own connection point and cookie pair, so the PIN
		/// manager, PIN and registration subscriptions can be active at the same time and removed
		/// separately.
		/// </summary>
		MbnApi.IConnectionPoint _connectionPointPinManager;
		UInt32 _cookiePinManagerEventsSink;

		UInt32 _cookiePinEventsSink;
		MbnApi.IConnectionPoint _connectionPointPin;

		UInt32 _cookieRegistrationEventSink;
		MbnApi.IConnectionPoint _connectionPointRegistration;

		/// <summary>
		/// Callback contract for PIN events; the two PIN manager callbacks and the five PIN
		/// operation callbacks are all delivered through the same PinEventsSink wrapper.
		/// </summary>
		internal interface IPinEventSink
		{
			void OnGetPinStateComplete (MbnApi.IMbnPinManager pinManager, MbnApi.MBN_PIN_INFO pinInfo, UInt32 requestID, int status);
			void OnPinListAvailable (MbnApi.IMbnPinManager pinManager);

			void OnChangeComplete (MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, UInt32 requestID, int status);
			void OnDisableComplete (MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, UInt32 requestID, int status);
			void OnEnableComplete (MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, UInt32 requestID, int status);
			void OnEnterComplete (MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, UInt32 requestID, int status);
			void OnUnblockComplete (MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, UInt32 requestID, int status);
		}

		internal interface IRegistrationEventSink
		{
			void OnPacketServiceStateChange (MbnApi.IMbnRegistration newInterface);
			void OnRegisterModeAvailable (MbnApi.IMbnRegistration newInterface);
			void OnRegisterStateChange (MbnApi.IMbnRegistration newInterface);
			void OnSetRegisterModeComplete (MbnApi.IMbnRegistration newInterface, UInt32 requestID, int status);
		}

		internal InterfaceManager (TraceHelper.T_Debugout debugout,
			TraceHelper.T_ExtDebugout extdebugout)
			: base (debugout, extdebugout)
		{
			// The COM class is created from its CLSID, so construction fails if it is not
			// registered.
			this._interfaceM =
				(MbnApi.MbnInterfaceManager)Activator.CreateInstance (System.Type.GetTypeFromCLSID (new Guid ("BDFEE05B-4418-11DD-90ED-001C257CCFF1")));

			// Zero marks each subscription as absent until an Advise stores a real cookie.
			this._cookiePinEventsSink = 0;
			this._cookiePinManagerEventsSink = 0;
			this._cookieRegistrationEventSink = 0;
		}

		internal MbnApi.IMbnInterface[] GetInterfaces ()
		{
			ExtDebugout.Invoke (">>GetInterfaces");
			return ((MbnApi.IMbnInterfaceManager)_interfaceM).GetInterfaces ();
		}

		/// <summary>
		/// The cast asks the COM object for another interface, so an interface that does not
		/// support it throws InvalidCastException rather than returning null.
		/// </summary>
		internal MbnApi.IMbnRegistration GetRegistrationInterface (string InterfaceID)
		{
			MbnApi.IMbnInterface iface = GetInterface (InterfaceID);

			return (MbnApi.IMbnRegistration)iface;
		}

		internal MbnApi.IMbnConnectionContext GetContextInterface (string InterfaceID)
		{
			MbnApi.IMbnInterface iface = GetInterface (InterfaceID);

			return (MbnApi.IMbnConnectionContext)iface;
		}

		internal MbnApi.IMbnSignal GetSignal (string InterfaceID)
		{
			MbnApi.IMbnInterface iface = GetInterface (InterfaceID);

			return (MbnApi.IMbnSignal)iface;
		}


		internal MbnApi.IMbnPinManager GetPinInterface (string InterfaceID)
		{
			MbnApi.IMbnInterface iface = GetInterface (InterfaceID);

			return (MbnApi.IMbnPinManager)iface;
		}

		internal MbnApi.IMbnInterface GetInterface (string InterfaceID)
		{
			ExtDebugout.Invoke (">>GetInterface({0})", InterfaceID);

			return ((MbnApi.IMbnInterfaceManager)_interfaceM).GetInterface (InterfaceID);
		}

		/// <summary>
		/// The out value from GetPinState is returned unchanged. Completion is reported through
		/// IMbnPinManagerEvents.OnGetPinStateComplete, which carries a requestID and the pin info.
		/// </summary>
		internal uint GetPinState (string InterfaceID)
		{
			MbnApi.IMbnPinManager IMBNPIN;
			IMBNPIN = GetPinInterface (InterfaceID);
			uint uiPinResp;

			IMBNPIN.GetPinState (out uiPinResp);

			return uiPinResp;
		}

		internal MbnApi.IMbnPin GetPin (string InterfaceID,
			MbnApi.MBN_PIN_TYPE pinType)
		{
			return GetPinInterface (InterfaceID).GetPin (pinType);
		}

		/// <summary>
		/// Calling this twice replaces the earlier sink, because a stored non-zero cookie is
		/// unadvised first. The earlier subscription is removed even if the new Advise then fails.
		/// </summary>
		internal void SubscribeToPinManagerEvents (IPinEventSink sink)
		{

			ExtDebugout.Invoke (">>SubscribeToPinManagerEvents");

			Guid interfaceId = typeof(MbnApi.IMbnPinManagerEvents).GUID;
			MbnApi.MbnInterfaceManager connPointContainer = _interfaceM;
			UInt32 cookie;

			if (_cookiePinManagerEventsSink != 0) {
				UnsubscribePinManagerEvents ();
			}

			MbnApi.IConnectionPoint cp;

			// The connection point is looked up by the event interface's GUID; the stored
			// connection point is what Unadvise later uses with the cookie.
			connPointContainer.FindConnectionPoint (ref interfaceId, out cp);
			_connectionPointPinManager = cp;
			cp.Advise (new PinEventsSink (sink, Debugout, ExtDebugout), out cookie);
			_cookiePinManagerEventsSink = cookie;

			ExtDebugout.Invoke ("<<SubscribeToPinManagerEvents: cookie = {0}", _cookiePinManagerEventsSink);

		}

		/// <summary>
		/// If nothing is subscribed, this only logs an error and leaves the state as it was. It is
		/// also called internally before a resubscribe, and there the cookie is known to be
		/// non-zero.
		/// </summary>
		internal void UnsubscribePinManagerEvents ()
		{

			ExtDebugout.Invoke ("<>UnsubscribePinManagerEvents: cookie = {0}", _cookiePinManagerEventsSink);

			// Resetting the cookie to zero after Unadvise makes a second call a logged no-op
			// instead of a second Unadvise.
			if (_connectionPointPinManager != null && _cookiePinManagerEventsSink != 0) {
				_connectionPointPinManager.Unadvise (_cookiePinManagerEventsSink);
				_cookiePinManagerEventsSink = 0;
			} else {
				Debugout.Invoke ("UnsubscribePinManagerEvents: error, no ConnectionPoint or no cookie");
			}

		}

		/// <summary>
		/// Same sequence as SubscribeToPinManagerEvents, but for the PIN event interface and with
		/// its own cookie and connection point fields.
		/// </summary>
		internal void SubscribeToPinEvents (IPinEventSink sink)
		{

			ExtDebugout.Invoke (">>SubscribeToPinEvents");

			Guid interfaceId = typeof(MbnApi.IMbnPinEvents).GUID;
			MbnApi.MbnInterfaceManager connPointContainer = _interfaceM;

			UInt32 cookie;

			MbnApi.IConnectionPoint cp;

			if (_cookiePinEventsSink != 0) {
				UnsubscribePinEvents ();
			}

			connPointContainer.FindConnectionPoint (ref interfaceId, out cp);
			_connectionPointPin = cp;
			cp.Advise (new PinEventsSink (sink, Debugout, ExtDebugout), out cookie);
			_cookiePinEventsSink = cookie;

			ExtDebugout.Invoke ("<<SubscribeToPinEvents: cookie = {0}", _cookiePinEventsSink);

		}

		internal void UnsubscribePinEvents ()
		{

			ExtDebugout.Invoke ("<>UnsubscribePinEvents: cookie = {0}", _cookiePinEventsSink);

			if (_connectionPointPin != null && _cookiePinEventsSink != 0) {
				_connectionPointPin.Unadvise (_cookiePinEventsSink);
				_cookiePinEventsSink = 0;
			} else {
				Debugout.Invoke ("UnsubscribePinEvents: error, no ConnectionPoint or no cookie");
			}

		}

		/// <summary>
		/// Unlike the PIN subscriptions, the connection point is stored only after Advise succeeds,
		/// together with the cookie.
		/// </summary>
		internal void SubscribeToRegistrationEvents (IRegistrationEventSink sink)
		{

			ExtDebugout.Invoke (">>SubscribeToRegistrationEvents");

			Guid interfaceId = typeof(MbnApi.IMbnRegistrationEvents).GUID;
			MbnApi.MbnInterfaceManager connPointContainer = _interfaceM;
			UInt32 cookie;
			MbnApi.IConnectionPoint cp;

			if (_cookieRegistrationEventSink != 0) {
				UnsubscribeRegistrationEvents ();
			}

			connPointContainer.FindConnectionPoint (ref interfaceId, out cp);
			// A null sink makes the wrapper constructor throw ArgumentNullException before Advise.
			// Any previous registration subscription has already been removed by then.
			cp.Advise (new RegistrationEventSink (sink, Debugout, ExtDebugout), out cookie);

			_cookieRegistrationEventSink = cookie;
			_connectionPointRegistration = cp;

			ExtDebugout.Invoke ("<<SubscribeToRegistrationEvents: cookie = {0}", _cookieRegistrationEventSink);
		}

		internal void UnsubscribeRegistrationEvents ()
		{
			ExtDebugout.Invoke ("<>UnsubscribeRegistrationEvents: cookie = {0}", _cookieRegistrationEventSink);

			if (_connectionPointRegistration != null && _cookieRegistrationEventSink != 0) {
				_connectionPointRegistration.Unadvise (_cookieRegistrationEventSink);
				_cookieRegistrationEventSink = 0;
			} else {
				Debugout.Invoke ("UnsubscribeRegistrationEvents: error, no ConnectionPoint or no cookie");
			}
		}

		/// <summary>
		/// One wrapper class serves both PIN event interfaces. It is registered once per
		/// subscription, and only the methods of the interface it was advised for are called on it.
		/// </summary>
		class PinEventsSink : TraceHelper,
			MbnApi.IMbnPinManagerEvents,
			MbnApi.IMbnPinEvents
		{
			IPinEventSink _sink;

			public PinEventsSink (IPinEventSink sink,
				TraceHelper.T_Debugout debugout,
				TraceHelper.T_ExtDebugout extdebugout)
				: base (debugout, extdebugout)
			{
				// Rejecting null here means the forwarding methods can call _sink without a check.
				if (null == sink) {
					throw new ArgumentNullException ("sink", "PinEventsSink: The event sink argument is null.");
				}

				_sink = sink;
			}

			// MbnApi.IMbnPinManagerEvents

			void MbnApi.IMbnPinManagerEvents.OnGetPinStateComplete (
				MbnApi.IMbnPinManager pinManager,
				MbnApi.MBN_PIN_INFO pinInfo,
				UInt32 requestID,
				int status)
			{

				ExtDebugout.Invoke (">>OnGetPinStateComplete: pinInfo = {0}, reqId = {1}, status = {2}",
					pinInfo.ToExtString (), requestID, status);

				// Only the ENTER, NONE and UNBLOCK states get an extra log line; any other state
				// falls through silently. The event is forwarded in every case.
				switch (pinInfo.pinState) {
				case MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_ENTER:
					ExtDebugout.Invoke ("<<OnGetPinStateComplete: Device is locked. Enter Pin");
					break;
				case MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_NONE:
					ExtDebugout.Invoke ("<<OnGetPinStateComplete: Device is unlocked. Pin were entered");
					break;
				case MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK:
					ExtDebugout.Invoke ("<<OnGetPinStateComplete: Device is locked. PUK is needed to unlock the device");
					break;
				}
				_sink.OnGetPinStateComplete (pinManager, pinInfo, requestID, status);
			}

			void MbnApi.IMbnPinManagerEvents.OnPinListAvailable (
				MbnApi.IMbnPinManager pinManager)
			{
				ExtDebugout.Invoke ("<>IMbnPinManagerEvents.OnPinListAvailable");
				_sink.OnPinListAvailable (pinManager);
			}

			// MbnApi.IMbnPinEvents

			void MbnApi.IMbnPinEvents.OnChangeComplete (
				MbnApi.IMbnPin pin,
				ref MbnApi.MBN_PIN_INFO pinInfo,
				UInt32 requestID,
				int status)
			{
				ExtDebugout.Invoke ("<>IMbnPinEvents.OnChangeComplete: pinInfo = {0},  reqId = {1}, status = {2}",
					pinInfo.ToExtString (), requestID, status);
				// pinInfo is passed on by reference, so whatever the caller's sink writes into it
				// reaches the COM caller's structure.
				_sink.OnChangeComplete (pin, ref pinInfo, requestID, status);
			}

			void MbnApi.IMbnPinEvents.OnDisableComplete (
				MbnApi.IMbnPin pin,
				ref MbnApi.MBN_PIN_INFO pinInfo,
				UInt32 requestID,
				int status)
			{
				ExtDebugout.Invoke ("<>IMbnPinEvents.OnDisableComplete: pinInfo = {0},  reqId = {1}, status = {2}",
					pinInfo.ToExtString (), requestID, status);
				_sink.OnDisableComplete (pin, ref pinInfo, requestID, status);
			}

			void MbnApi.IMbnPinEvents.OnEnableComplete (
				MbnApi.IMbnPin pin,
				ref MbnApi.MBN_PIN_INFO pinInfo,
				UInt32 requestID,
				int status)
			{
				ExtDebugout.Invoke ("<>IMbnPinEvents.OnEnableComplete: pinInfo = {0},  reqId = {1}, status = {2}",
					pinInfo.ToExtString (), requestID, status);
				_sink.OnEnableComplete (pin, ref pinInfo, requestID, status);
			}

			void MbnApi.IMbnPinEvents.OnEnterComplete (
				MbnApi.IMbnPin pin,
				ref MbnApi.MBN_PIN_INFO pinInfo,
				UInt32 requestID,
				int status)
			{
				ExtDebugout.Invoke ("<>IMbnPinEvents.OnEnterComplete: pinInfo = {0},  reqId = {1}, status = {2}",
					pinInfo.ToExtString (), requestID, status);
				_sink.OnEnterComplete (pin, ref pinInfo, requestID, status);
			}

			void MbnApi.IMbnPinEvents.OnUnblockComplete (
				MbnApi.IMbnPin pin,
				ref MbnApi.MBN_PIN_INFO pinInfo,
				UInt32 requestID,
				int status)
			{
				ExtDebugout.Invoke ("<>IMbnPinEvents.OnUnblockComplete: pinInfo = {0},  reqId = {1}, status = {2}",
					pinInfo.ToExtString (), requestID, status);
				_sink.OnUnblockComplete (pin, ref pinInfo, requestID, status);
			}
		}

		/// <summary>
		/// Logs each registration event and forwards it, with the same arguments, to the caller's
		/// IRegistrationEventSink.
		/// </summary>
		class RegistrationEventSink : TraceHelper,
			MbnApi.IMbnRegistrationEvents
		{
			IRegistrationEventSink _sink;

			public RegistrationEventSink (IRegistrationEventSink sink,
				TraceHelper.T_Debugout debugout,
				TraceHelper.T_ExtDebugout extdebugout)
				: base (debugout, extdebugout)
			{
				// A null sink is rejected up front, as in PinEventsSink.
				if (null == sink) {
					throw new ArgumentNullException ("sink", "RegistrationEventSink: The event sink argument is null.");
				}
				_sink = sink;
			}

			void MbnApi.IMbnRegistrationEvents.OnPacketServiceStateChange (MbnApi.IMbnRegistration newInterface)
			{
				ExtDebugout.Invoke ("<>IMbnRegistrationEvents.OnPacketServiceStateChange");
				_sink.OnPacketServiceStateChange (newInterface);
			}

			void MbnApi.IMbnRegistrationEvents.OnRegisterModeAvailable (MbnApi.IMbnRegistration newInterface)
			{
				ExtDebugout.Invoke ("<>IMbnRegistrationEvents.OnRegisterModeAvailable");
				_sink.OnRegisterModeAvailable (newInterface);
			}

			void MbnApi.IMbnRegistrationEvents.OnRegisterStateChange (MbnApi.IMbnRegistration newInterface)
			{
				ExtDebugout.Invoke ("<>IMbnRegistrationEvents.OnRegisterStateChange");
				_sink.OnRegisterStateChange (newInterface);
			}

			void MbnApi.IMbnRegistrationEvents.OnSetRegisterModeComplete (MbnApi.IMbnRegistration newInterface, UInt32 requestID, int status)
			{
				ExtDebugout.Invoke ("<>IMbnRegistrationEvents.OnSetRegisterModeComplete: requestId = {0}, status = {1}", requestID, status);
				// requestID and status are logged before forwarding, so they appear in the trace
				// even if the caller's sink throws.
				_sink.OnSetRegisterModeComplete (newInterface, requestID, status);
			}
		}
	}
}
