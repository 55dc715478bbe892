/*
 * Wraps the Mobile Broadband (MbnApi) COM interfaces in static methods that return HRESULT codes
 * instead of throwing, and passes the API's asynchronous events on to caller-supplied listeners.
 * Each public query or request runs its COM work inside TryStandardCatcher, which turns exceptions
 * into HRESULTs. Results come back through out parameters that are set only on S_OK, after
 * conversion into this library's own data types. A reference-counted Open/Close pair creates one
 * private instance, and that instance is subscribed to the interface and connection managers as
 * their event sink. PIN requests store their callback in a map keyed by the returned requestID,
 * and the matching completion event removes it and calls it at most once. Connection events go to
 * one listener per interface ID, while arrival, removal and registration changes are raised as
 * static .NET events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp;
using System.Diagnostics;

namespace Fendavel.MSystemHlp.Mbn
{
    /// <summary>
    /// The instance holds no state of its own, since every field is static. The single object
    /// exists to be handed to the interface and connection managers as the sink for PIN,
    /// registration, connection and connection-manager events, which it forwards to the static
    /// listener maps and events.
    /// </summary>
    public class MbnApiHelper : InterfaceManager.IPinEventSink, InterfaceManager.IRegistrationEventSink, ConnectionManager.IConnectionEventSink, IConnectionManagerEventSink
    {
        private static InterfaceManager _ifMng;
        /// <summary>
        /// Creates one InterfaceManager on first use and keeps it for the rest of the process,
        /// because Close does not reset it. The h-prefixed wrappers are passed instead of Debugout
        /// because a method marked Conditional can't be turned into a delegate.
        /// </summary>
        private static InterfaceManager IFMng
        {
            get
            {
                if (_ifMng == null)
                {
                    _ifMng = new Fendavel.MSystemHlp.Mbn.InterfaceManager(hDebugout, hExtDebugout);
                }
                return _ifMng;
            }
        }
        private static ConnectionProfileManager _ConProfMng;
        /// <summary>
        /// Created on first use in the same way as IFMng, with the same logging wrappers. Only
        /// MbnConnect and GetConnectionProfileData use it.
        /// </summary>
        private static ConnectionProfileManager ConProfMng
        {
            get
            {
                if (_ConProfMng == null)
                {
                    _ConProfMng = new ConnectionProfileManager(hDebugout, hExtDebugout);
                }
                return _ConProfMng;
            }
        }
        private static ConnectionManager _ConnectionMng;
        /// <summary>
        /// Created on first use. RegisterEvents and UnregisterEvents are its only users,
        /// subscribing and unsubscribing the singleton for connection and connection-manager
        /// events.
        /// </summary>
        private static ConnectionManager ConnectionMng
        {
            get
            {
                if (_ConnectionMng == null)
                {
                    _ConnectionMng = new ConnectionManager(hDebugout, hExtDebugout);
                }
                return _ConnectionMng;
            }
        }

        // NOTE: this must be called by all the public methods in order to handle exceptions properly
        private static HRESULT TryStandardCatcher (string label, Action apiCall)
        {
            // Starts as S_OK and is changed only inside a catch block, so an action that returns
            // normally always yields S_OK.
            HRESULT ret = HRESULT.S_OK;
            try
            {
                // The action writes its results into variables captured by the caller's lambda.
                // Callers copy those into their out parameters only when this returns S_OK, so
                // partial results from a failed call never reach them.
                apiCall();
            }
            catch (OutOfMemoryException e)
            {
                ret = HRESULT.E_OUTOFMEMORY;
                Debugout(label + ": OutOfMemoryException :" + e.Message.ToString());
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // ErrorCode carries the HRESULT the COM call failed with. That is how codes such
                // as ERROR_SERVICE_NOT_ACTIVE, E_MBN_MAX_ACTIVATED_CONTEXTS and
                // E_MBN_CONTEXT_NOT_ACTIVATED reach the callers that test for them.
                ret = (HRESULT)e.ErrorCode;
                Debugout(label + ": COMException :" + e.Message.ToString());
            }
            catch (UnauthorizedAccessException e)
            {
                ret = HRESULT.E_ACCESSDENIED;
                Debugout(label + ": UnauthorizedAccessException :" + e.Message.ToString());
            }
            catch (Exception e)
            {
                // Catch-all for any other exception, including a NullReferenceException from a
                // null COM result; it becomes E_UNEXPECTED, so no exception thrown by apiCall
                // leaves this method.
                ret = HRESULT.E_UNEXPECTED;
                Debugout(label + ": Exception :" + e.Message.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Private, so the only instance is the one GetInstance builds while Open holds
        /// INSTANCE_LOCK.
        /// </summary>
        private MbnApiHelper () 
        {
            if (OSInfo.OSArchitecture.X86 != OSInfo.GetOSArchitecture())
            {
                OSInfo.GetOSArchitecture();
            }

            // The result is discarded here, but the call still runs the GetInterfaces probe
            // through IFMng, which creates the InterfaceManager if it does not exist yet.
            MbnIsApiAvailable();
        }
        /// <summary>
        /// Verify API availability.
        /// </summary>
        /// <returns>
        /// Available when the Mbn Api is available.
        /// NotAvailable when running XP or Vista.
        /// WWanSvcNotRunning when the WWAN service is not running.
        /// </returns>
        public static MbnApiAvailability MbnIsApiAvailable()
        {
            // Starts as Available; only the OS check or the service-not-active code below changes
            // it.
            MbnApiAvailability ret = MbnApiAvailability.Available;

            // On these OS versions the method returns before any COM object is touched.
            if (OSInfo.IsOSWinXP() || OSInfo.IsOSWinVista())
            {
                ret = MbnApiAvailability.NotAvailable;
            }
            else
            {
                // GetInterfaces serves only as a probe: its result is ignored and only the HRESULT
                // is examined.
                HRESULT callToApiHandler = TryStandardCatcher ("MbnIsApiAvailable", () => 
                    { 
                        IFMng.GetInterfaces ();
                    }
                );

                // Any other failure, such as E_UNEXPECTED or E_ACCESSDENIED, leaves the result as
                // Available. Only the stopped-service code and the OS check change it.
                if (HRESULT.ERROR_SERVICE_NOT_ACTIVE == callToApiHandler)
                {
                    Debugout("MbnIsApiAvailable: Service is not running");
                    ret = MbnApiAvailability.WWanSvcNotRunning;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns true exactly when IFMng.GetInterface finishes for this ID without throwing. The
        /// interface object itself is dropped, and any failure, whatever its HRESULT, reads as
        /// false.
        /// </summary>
        public static bool IsThisInterfaceSupported(string InterfaceID)
        {
            HRESULT hr = TryStandardCatcher("IsThisInterfaceSupported", () => 
                { 
                    IFMng.GetInterface (InterfaceID);
                }
            );
            
            return (HRESULT.S_OK == hr);
        }
//-------------------------------------------------------
        private static MbnApiHelper _instance;
        /// <summary>
        /// Guards _instanceCounter and _instance while Open and Close run.
        /// </summary>
        private static object INSTANCE_LOCK = new object();
        /// <summary>
        /// Guards PinEventListenerList. Every PIN request method holds it around both the COM call
        /// and the insertion, and ExtractPinStateEventListener takes it on the event side.
        /// </summary>
        private static object PIN_STATE_LOCK = new object();
        /// <summary>
        /// Guards ConnectionEventListenerList for lookup, subscribe, unsubscribe and clear.
        /// </summary>
        private static object CONNECTION_EVENT_LOCK = new object();
        /// <summary>
        /// Number of Open calls not yet matched by a Close; Close keeps it from going below zero.
        /// </summary>
        private static int _instanceCounter = 0;

        // The listener maps are static, so they are independent of the instance lifetime; they are only cleared on Close.
        private static Dictionary<string, Fendavel.MSystemHlp.Mbn.IConnectionEventSink> ConnectionEventListenerList = new Dictionary<string, Fendavel.MSystemHlp.Mbn.IConnectionEventSink>();
        /// <summary>
        /// Maps the requestID returned by a PIN request to the callback passed with that request.
        /// Entries are one-shot: the completion event for a requestID removes the entry before
        /// calling the callback, and the final Close clears any entries whose requests never
        /// completed.
        /// </summary>
        private static Dictionary<uint, Fendavel.MSystemHlp.Mbn.IPinStateEvent> PinEventListenerList = new Dictionary<uint, Fendavel.MSystemHlp.Mbn.IPinStateEvent>();
//---------------------- Public Lifetime API
        public static bool IsOpen
        {
            // True from the first successful Open until the Close that brings the counter back to zero.
            get
            {
                if (_instance == null)
                {
                    return false;
                }
                return true;
            }
        }

        public static HRESULT Open()
        {
            // Holding INSTANCE_LOCK keeps the counter, instance creation and event subscription
            // consistent when Open and Close run on different threads.
            lock (INSTANCE_LOCK)
            {
                // WWanSvcNotRunning is not NotAvailable, so Open still proceeds when the service
                // is stopped. Only the XP and Vista case returns E_FAIL.
                if (MbnApiAvailability.NotAvailable != MbnIsApiAvailable())
                {
                    // Each successful Open adds one count. A later Open reuses the same instance
                    // and calls RegisterEvents again.
                    _instanceCounter++;
                    GetInstance();
                    // The HRESULT from RegisterEvents is not passed on; Open reports S_OK once the
                    // counter has been raised.
                    RegisterEvents();
                    return HRESULT.S_OK;
                }
                return HRESULT.E_FAIL;
            }
        }

        public static HRESULT Close()
        {
            lock (INSTANCE_LOCK)
            {
                // Each Close undoes one Open. Teardown happens only when the counter reaches zero.
                if (_instanceCounter > 0)
                {
                    // This check keeps a Close without a matching Open from driving the counter
                    // negative.
                    _instanceCounter--;
                }
                // If the counter was already zero, this branch still runs, so an unmatched Close
                // repeats the teardown.
                if (0 == _instanceCounter)
                {
                    // Unsubscribing comes first, and then both listener maps are emptied, which
                    // drops pending PIN callbacks and all connection listeners. The managers held
                    // by IFMng, ConProfMng and ConnectionMng are kept for the next Open.
                    UnregisterEvents();
                    ClearEveryEventListenerList();
                    // Clearing _instance makes IsOpen false and lets the next Open build a new
                    // sink object.
                    _instance = null;
                }
                return HRESULT.S_OK;
            }
        }

        private static MbnApiHelper GetInstance ()
        {
            // Takes no lock of its own; it is reached from Open and from RegisterEvents, both
            // while INSTANCE_LOCK is held.
            if (_instance == null)
            {
                _instance = new MbnApiHelper();
            }
            return _instance;
        }
//---------------------- END Public Lifetime for MbnAPI
        private static HRESULT RegisterEvents ()
        {
            ExtDebugout(">>RegisterEvents");
            // All five subscriptions share one TryStandardCatcher call, so the first one that
            // throws skips the rest, and its HRESULT is the one returned.
            HRESULT hr = TryStandardCatcher("RegisterEvents", () =>{
                // GetInstance returns the object Open has just ensured exists, so every
                // subscription names the same sink.
                IFMng.SubscribeToPinEvents (GetInstance ());
                IFMng.SubscribeToPinManagerEvents (GetInstance ());
                IFMng.SubscribeToRegistrationEvents (GetInstance ());
                
                ConnectionMng.SubscribeToConnectionManagerEvents(GetInstance ());
                ConnectionMng.SubscribeToConnectionEvents(GetInstance ());
            });
            ExtDebugout("<<RegisterEvents: rc = {0}", hr);
            return hr;
        }

        private static HRESULT UnregisterEvents () 
        {
            ExtDebugout (">>UnregisterEvents");
            // As in RegisterEvents, a throw from any unsubscribe call skips the calls that follow
            // it.
            HRESULT hr = TryStandardCatcher ("RegisterEvents", () => 
            {
                IFMng.UnsubscribePinEvents ();
                IFMng.UnsubscribePinManagerEvents ();
                IFMng.UnsubscribeRegistrationEvents ();
                
                ConnectionMng.UnsubscribeConnectionManagerEvents ();
                ConnectionMng.UnsubscribeConnectionEvents();
            });
            ExtDebugout("<<UnregisterEvents: rc = {0}", hr);
            return hr;
        }

// PUBLIC API 
        /// <summary>
        /// Request an asynchronous connection attempt
        /// </summary>
        /// <param name="InterfaceID"> the ifID for the provider to connect</param>
        public static HRESULT MbnConnect (string InterfaceID)
        {
            MbnApi.IMbnInterface iface = null;
            HRESULT ret = TryStandardCatcher("MbnConnect", () =>
            {
                // The connection uses a temporary profile that ConProfMng builds from the
                // interface, and Connect is given the profile name it returns.
                iface = IFMng.GetInterface (InterfaceID);
                MbnApi.IMbnConnection conn = iface.GetConnection ();
                uint requestID;
                string pfName = ConProfMng.CreateConnectionProfile(iface, false);
                // Connect only starts the attempt and requestID is not kept. The outcome arrives
                // later through OnConnectComplete, which forwards it to the listener subscribed
                // for this InterfaceID.
                conn.Connect(MbnApi.MBN_CONNECTION_MODE.MBN_CONNECTION_MODE_TMP_PROFILE, pfName, out requestID);
            });
            // This code is reported as success, so MbnConnect on an interface that already has an
            // active context returns S_OK instead of an error.
            if (HRESULT.E_MBN_MAX_ACTIVATED_CONTEXTS == ret)
            {
                Debugout("MbnConnect: Connection already established");
                ret = HRESULT.S_OK;
            }
            return ret;
        }

        /// <summary>
        /// Request an asynchronous disconnection attempt
        /// </summary>
        /// <param name="InterfaceID"> the ifID for the provider to disconnect</param>
        /// <returns></returns>
        public static HRESULT MbnDisconnect (string InterfaceID)
        {
            MbnApi.IMbnInterface iface = null;
            
            HRESULT ret = TryStandardCatcher ("MbnDisconnect", () => 
            {
                iface = IFMng.GetInterface(InterfaceID);
                uint requestID;
                // Like Connect, Disconnect only starts the request; the result comes through
                // OnDisconnectComplete to the interface's listener.
                iface.GetConnection().Disconnect(out requestID);
            }); 
            // Disconnecting an interface with no activated context counts as success, so repeated
            // disconnects return S_OK.
            if (HRESULT.E_MBN_CONTEXT_NOT_ACTIVATED == ret)
            {
                Debugout("MbnDisconnect: context not activated, assuming the device is disconnected");
                ret = HRESULT.S_OK;
            }
            return ret;
        }

        //------------------------------ IPin State
        // all the enter, validate, change, disable and others to handle Pin (sim pin or re pin) goes through this one
        private static void ManagePinState(MbnApi.MBN_PIN_INFO pinInfo, uint requestID, HRESULT status)
        {
            // The callback is taken out of the map before the state is checked. Whatever the
            // state, a requestID is therefore handled at most once, and a second event with the
            // same requestID finds nothing.
            IPinStateEvent pinStateCallBack = ExtractPinStateEventListener(requestID);

            ExtDebugout(string.Format("IPinEventSink for {0} with pinState {1}  pass lock", requestID, pinInfo.pinState.ToString()));
            
            // ENTER calls PinInvalidEnterPin, NONE calls PinValidReady and UNBLOCK calls
            // PinInvalidEnterPuk. For any other state the callback, already removed from the map,
            // is dropped without being called.
            switch (pinInfo.pinState)
            {
                // if the states is ENTER probably someone invoked an unblock, or an enter with a pin code but the state doesn't unlock
                // or unblock but enter another pin (that would result in an error as well) anyway state out should be ENTER as well
                case MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_ENTER:
                    ExtDebugout("Device is locked. Enter Pin");
                    ExtDebugout("Device is locked. Enter Pin: attemptsRemaining " + pinInfo.attemptsRemaining.ToString());
                    if (pinStateCallBack != null)
                    {
                        // attemptsRemaining comes straight from the pin info, and pinType is cast
                        // to MbnPinType by its numeric value.
                        pinStateCallBack.PinInvalidEnterPin(pinInfo.attemptsRemaining, (MbnPinType)pinInfo.pinType);
                        ExtDebugout(string.Format("------Remove-----{0}-----IPinEventSink Remove requestID {0} with pinState {1}  pass lock", requestID, pinInfo.pinState.ToString()));
                    }
                    break;
                case MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_NONE:
                    if (pinStateCallBack != null)
                    {
                        // NONE means no PIN is needed, so the caller is told the PIN of this type
                        // is ready.
                        pinStateCallBack.PinValidReady((MbnPinType)pinInfo.pinType);
                        ExtDebugout(string.Format("------Remove-----{0}-----IIPinEventSink Remove  requestID {0} with pinState {1}  pass lock", requestID, pinInfo.pinState.ToString()));
                    }
                    ExtDebugout("ManagePinState: Device does not require any pin.");
                    break;
                // this state should deliver a PUK value set, which would bring the pin state to enter ... 
                // unless we handle unblock and enter states togheter (probably unblock would be enough for everything)
                case MbnApi.MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK:
                    ExtDebugout("Device is locked. PUK is needed to unlock the device");
                    if (pinStateCallBack != null)
                    {
                        // Gets the same arguments as PinInvalidEnterPin, but this callback tells
                        // the caller a PUK is needed, which EnterPuk can then supply.
                        pinStateCallBack.PinInvalidEnterPuk(pinInfo.attemptsRemaining, (MbnPinType)pinInfo.pinType);
                        ExtDebugout(string.Format("------Remove-----{0}-----IIPinEventSink Remove  requestID {0} with pinState {1}  pass lock", requestID, pinInfo.pinState.ToString()));
                    }
                    break;
                default:
                    break;
            };
        }

        /// <summary>
        /// Manage the get pin state on a IIfCard event
        /// </summary>
        /// <param name="pinInfo">the parameters passed in to the delegate, holding status and flags for pin request</param>
        /// <param name="requestID">the corresponding request id to manage the call back propely</param>
        void InterfaceManager.IPinEventSink.OnGetPinStateComplete(MbnApi.IMbnPinManager pinManager, MbnApi.MBN_PIN_INFO pinInfo, uint requestID, Int32 status)
        {
            // GetPinState's completion goes through the same state dispatch as the Enter and
            // Unblock completions, because all three report the resulting pin state.
            ExtDebugout("--->IPinEventSink.OnGetPinStateComplete requestID:{0} pinInfo{1}", requestID, pinInfo.pinState.ToString());

            ManagePinState(pinInfo, requestID, (HRESULT)status);
        }

        void InterfaceManager.IPinEventSink.OnPinListAvailable(MbnApi.IMbnPinManager pinManager)
        {
            // Only logged; no listener is notified and no map entry is touched.
            ExtDebugout(">>>>>>>>>>>>>>>>>>Connection added OnPinListAvailable:::");
        }

        void InterfaceManager.IPinEventSink.OnChangeComplete(MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, uint requestID, Int32 status)
        {
            // The Change, Disable and Enable completions skip ManagePinState. They pass the pin
            // type and the operation's status to a dedicated callback instead of mapping the
            // resulting state.
            IPinStateEvent pinStateCallBack = ExtractPinStateEventListener(requestID);
            ExtDebugout(string.Format(">>>IPinEventSink.OnChangeComplete requestID:{0} pinInfo:{1} status:{2}", requestID, pinInfo.pinState.ToString(), status));
           
            if (pinStateCallBack != null)
            {
                // The pin type comes from the pin object, not from pinInfo.
                pinStateCallBack.OnChangeComplete((MbnPinType)pin.pinType, (HRESULT)status);
                ExtDebugout(string.Format("------Remove-----{0}-----IIPinEventSink Remove  requestID {0} with pinState {1}  pass lock", requestID, pinInfo.pinState.ToString()));
            }
        }

        void InterfaceManager.IPinEventSink.OnDisableComplete(MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, uint requestID, Int32 status)
        {
            IPinStateEvent pinStateCallBack = ExtractPinStateEventListener(requestID);
            ExtDebugout(string.Format(">>>>>>>>>>>>>IPinEventSink.OnDisableComplete requestID:{0} pinInfo:{1} status:{2}", requestID, pinInfo.pinState.ToString(), status));
           

            if (pinStateCallBack != null)
            {
                // The status is cast directly to HRESULT, so a failed disable reaches the callback
                // with its COM error code.
                pinStateCallBack.OnDisableComplete((MbnPinType)pin.pinType, (HRESULT)status);
                ExtDebugout(string.Format("------Remove-----{0}-----IIPinEventSink Remove  requestID {0} with pinState {1}  pass lock", requestID, pinInfo.pinState.ToString()));
            }
        }

        void InterfaceManager.IPinEventSink.OnEnableComplete(MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, uint requestID, Int32 status)
        {
            IPinStateEvent pinStateCallBack = ExtractPinStateEventListener(requestID);
            ExtDebugout(string.Format(">>>>>>>>>>>>>>>>>>IPinEventSink.OnEnableComplete requestID:{0} pinInfo:{1} status:{2}", requestID, pinInfo.pinState.ToString(), status));
            

            if (pinStateCallBack != null)
            {
                // As with Disable, a null callback means the entry was missing or already taken,
                // and the event is only logged.
                pinStateCallBack.OnEnableComplete((MbnPinType)pin.pinType, (HRESULT)status);
                ExtDebugout(string.Format("------Remove-----{0}-----IIPinEventSink Remove  requestID {0} with pinState {1}  pass lock", requestID, pinInfo.pinState.ToString()));
            }
        }

        void InterfaceManager.IPinEventSink.OnEnterComplete(MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, uint requestID, Int32 status)
        {
            ExtDebugout("--->IPinEventSink.OnEnterComplete requestID:{0} pinInfo{1}", requestID, pinInfo.pinState.ToString());
            // If the state after the attempt is still ENTER, the callback gets PinInvalidEnterPin
            // with the remaining attempts; if it is UNBLOCK, the callback gets PinInvalidEnterPuk.
            ManagePinState(pinInfo, requestID, (HRESULT)status);
        }

        void InterfaceManager.IPinEventSink.OnUnblockComplete(MbnApi.IMbnPin pin, ref MbnApi.MBN_PIN_INFO pinInfo, uint requestID, Int32 status)
        {
            ExtDebugout("--->IPinEventSink.OnUnblockComplete requestID:{0} pinInfo{1}", requestID, pinInfo.pinState.ToString());
            // The state after the PUK attempt decides which callback is called; for example, NONE
            // leads to PinValidReady.
            ManagePinState(pinInfo, requestID, (HRESULT)status);
        }

//---------------------------------- Registration State
        public static event EventHandler<InterfaceEventArgs> InterfaceArrival;
        public static event EventHandler<InterfaceEventArgs> InterfaceRemoval;
        /// <summary>
        /// The registration events pass an empty EventArgs and drop the MbnApi.IMbnRegistration
        /// argument, so handlers learn only that something changed and must query the state
        /// themselves. Close clears the listener maps but not the subscriptions to these static
        /// events.
        /// </summary>
        public static event EventHandler RegisterStateChange;
        public static event EventHandler PacketServiceStateChange;
        public static event EventHandler RegisterModeAvailable;
        public static event EventHandler SetRegisterModeComplete;

        void InterfaceManager.IRegistrationEventSink.OnRegisterStateChange(MbnApi.IMbnRegistration newInterface)
        {
            ExtDebugout("IRegistrationEventSink.OnRegisterStateChange");
            // Copying the delegate into a local before the null test keeps a concurrent
            // unsubscribe from emptying it between the test and the call.
            EventHandler regHandler = RegisterStateChange;
            if (regHandler != null)
            {
                // The sender is the singleton sink, not the interface that changed.
                regHandler(this, new EventArgs());
            }
        }

        void InterfaceManager.IRegistrationEventSink.OnPacketServiceStateChange(MbnApi.IMbnRegistration newInterface)
        {
            ExtDebugout("IRegistrationEventSink.OnPacketServiceStateChange");
            EventHandler regHandler = PacketServiceStateChange;
            if (regHandler != null)
            {
                regHandler(this, new EventArgs());
            }
        }

        void InterfaceManager.IRegistrationEventSink.OnRegisterModeAvailable(MbnApi.IMbnRegistration newInterface)
        {
            ExtDebugout("IRegistrationEventSink.OnRegisterModeAvailable");
            EventHandler regHandler = RegisterModeAvailable;
            if (regHandler != null)
            {
                regHandler(this, new EventArgs());
            }
        }

        void InterfaceManager.IRegistrationEventSink.OnSetRegisterModeComplete(MbnApi.IMbnRegistration newInterface, uint requestID, Int32 status)
        {
            ExtDebugout("IRegistrationEventSink.OnSetRegisterModeComplete");
            // The requestID and status are not forwarded, so subscribers can't tell which request
            // completed or whether it succeeded.
            EventHandler regHandler = SetRegisterModeComplete;
            if (regHandler != null)
            {
                regHandler(this, new EventArgs());
            }
        }

//------------------------------------------------------------------------------- IMbnConnectionEvents

        void ConnectionManager.IConnectionEventSink.OnConnectComplete(string InterfaceID, uint requestID, int status)
        {
            ExtDebugout("IMbnConnectionEvents.OnConnectComplete");
            // Connection events are routed by InterfaceID, not by requestID. The listener stays
            // registered after the call, unlike the one-shot PIN callbacks.
            IConnectionEventSink listener = FindConnectionEventListenerIFace(InterfaceID);
            if (listener != null)
            {
                // The int status is cast to HRESULT by value.
                listener.OnConnectComplete(InterfaceID, requestID, (HRESULT)status);
            }
        }

        void ConnectionManager.IConnectionEventSink.OnConnectStateChange(string InterfaceID)
        {
            ExtDebugout("IMbnConnectionEvents.OnConnectStateChange");
            IConnectionEventSink listener = FindConnectionEventListenerIFace(InterfaceID);
            if (listener != null)
            {
                listener.OnConnectStateChange(InterfaceID);
            }
        }

        void ConnectionManager.IConnectionEventSink.OnDisconnectComplete(string InterfaceID, uint requestID, int status)
        {
            // Routed the same way as OnConnectComplete, to the single listener registered for this
            // interface.
            IConnectionEventSink listener = FindConnectionEventListenerIFace(InterfaceID);
            if (listener != null)
            {
                listener.OnDisconnectComplete(InterfaceID, requestID, (HRESULT)status);
            }
        }

        void ConnectionManager.IConnectionEventSink.OnVoiceCallStateChange(string InterfaceID)
        {
            ExtDebugout("IMbnConnectionEvents.OnVoiceCallStateChange");
            IConnectionEventSink listener = FindConnectionEventListenerIFace(InterfaceID);
            if (listener != null)
            {
                listener.OnVoiceCallStateChange(InterfaceID);
            }
        }

        void IConnectionManagerEventSink.OnConnectionArrival(string InterfaceID)
        {
            ExtDebugout("IMbnConnectionManagerEvents.OnConnectionArrival");
            EventHandler<InterfaceEventArgs> arrivalEventHandler = InterfaceArrival;
            if (arrivalEventHandler != null)
            {
                // Arrival and removal go to every subscriber of the static events, not to the
                // per-interface listeners in ConnectionEventListenerList.
                arrivalEventHandler (this, new InterfaceEventArgs(InterfaceID));
            }
        }

        void IConnectionManagerEventSink.OnConnectionRemoval(string InterfaceID) 
        {
            ExtDebugout("IMbnConnectionManagerEvents.OnConnectionRemoval");
            EventHandler<InterfaceEventArgs> removalEventHandler = InterfaceRemoval;
            if (removalEventHandler != null)
            {
                removalEventHandler(this, new InterfaceEventArgs(InterfaceID));
            }
        }

        private static IConnectionEventSink FindConnectionEventListenerIFace(string InterfaceID)
        {
            IConnectionEventSink conManager = null;
            // Only the lookup holds the lock; the caller invokes the returned listener after the
            // lock is released. The result is null when no listener is registered for the ID.
            lock (CONNECTION_EVENT_LOCK)
            {
                if (ConnectionEventListenerList.ContainsKey(InterfaceID))
                {
                    conManager = ConnectionEventListenerList[InterfaceID];
                }
            }
            return conManager;
        }

        /// <summary>
        /// Gets the Callback registered for the key and removes it from the dictionary.
        /// </summary>
        /// <param name="key">the key to extract in the dictionary</param>
        /// <returns>the callback registered</returns>
        private static IPinStateEvent ExtractPinStateEventListener(uint key)
        {
            IPinStateEvent callBack = null;

            lock (PIN_STATE_LOCK)
            {
                // Lookup and removal happen under one lock, so two events carrying the same
                // requestID can't both obtain the callback.
                if (PinEventListenerList.ContainsKey(key))
                {
                    callBack = PinEventListenerList[key];
                    // Remove from list to clear the pair
                    PinEventListenerList.Remove(key);

                }
            }

            return callBack;
        }

        public static void SubscribeToConnectionEvents(string InterfaceId, IConnectionEventSink callback)
        {
            lock (CONNECTION_EVENT_LOCK)
            {
                // Only the first listener per interface ID is kept. A later subscribe for the same
                // ID is logged and ignored, and the earlier listener stays in place. A null
                // callback is stored as given and then skipped when events arrive.
                if (!ConnectionEventListenerList.ContainsKey(InterfaceId))
                {
                    ConnectionEventListenerList.Add (InterfaceId, callback);
                }
                else
                {
                    Debugout ("SubscribeToConnectionEvents: error, another listener with interface {0} has already registered for connection events", InterfaceId);
                }
            }
        }

        public static void UnsubscribeToConnectionEvents(string InterfaceID)
        {
            lock (CONNECTION_EVENT_LOCK)
            {
                // Unsubscribing an ID that isn't registered does nothing.
                if (ConnectionEventListenerList.ContainsKey(InterfaceID))
                {
                    ConnectionEventListenerList.Remove (InterfaceID);
                }
            }
        }

        private static void ClearEveryEventListenerList ()
        {
            // Each map is cleared under its own lock, one after the other, so the two clears are
            // not one atomic step.
            ClearConnectionEventsList();
            ClearPinEventsList();
        }

        private static void ClearConnectionEventsList()
        {
            lock (CONNECTION_EVENT_LOCK)
            {
                ConnectionEventListenerList.Clear();
            }
        }

        private static void ClearPinEventsList()
        {
             lock (PIN_STATE_LOCK)
             {
                 PinEventListenerList.Clear();
             }
        }
//-------------------------------------------------- Pin 
        public static HRESULT GetPinState(string InterfaceID, Fendavel.MSystemHlp.Mbn.IPinStateEvent callback)
        {
            ExtDebugout(String.Format(">>GetPinState for Device {0}  ", InterfaceID));
            // The lambda fills in requestID, and it is read only after TryStandardCatcher returns
            // S_OK.
            uint requestID = 0;
            HRESULT hr;
            // PIN_STATE_LOCK is held across both the request and the insertion below.
            // ExtractPinStateEventListener takes the same lock, so a completion for this requestID
            // delivered on another thread waits until the callback is in the map instead of
            // finding it missing.
            lock (PIN_STATE_LOCK)
            {
            hr = TryStandardCatcher("GetPinState", () =>
            {
                requestID = IFMng.GetPinState(InterfaceID);
                ExtDebugout(String.Format("------Add-----{1}-----IGetPinState add requestID{1} to PinEventListenerList  Device {0}  ", InterfaceID, requestID));                
            });

            if (HRESULT.S_OK == hr)
            {
                // Taking PIN_STATE_LOCK again on the thread that already holds it succeeds at
                // once, because the Monitor locks behind the lock statement are re-entrant.
                lock (PIN_STATE_LOCK)
                {
                    // On failure nothing is stored, so the callback is never called for a request
                    // that did not start, and the returned HRESULT is the only report.
                    PinEventListenerList.Add (requestID, callback);
                }
            }
            }
            
            return hr;
        }

        public static HRESULT EnterPuk(string PUK, MbnPinType PinType, string newPIN, string InterfaceID, IPinStateEvent callback)
        {
            // The PUK and the new PIN appear as "****" in the log lines here, so their values are
            // not written to the debug output.
            ExtDebugout(string.Format(">>EnterPuk for Device {0}  PUK :{3} NEWPIN:{1} PinType:{2}  get IMbnPinManager", InterfaceID, "****", PinType.ToString(), "****"));   

            uint requestId = 0;

            HRESULT hr;
            lock (PIN_STATE_LOCK)
            {
            hr = TryStandardCatcher("EnterPuk", () =>
            {
                // GetPinInterface resolves the interface's PIN manager, and GetPin selects the PIN
                // whose MBN_PIN_TYPE has the same numeric value as PinType.
                MbnApi.IMbnPinManager pinManager = IFMng.GetPinInterface(InterfaceID);

                // Enter the unblock code (PUK) and the new PIN.
                pinManager.GetPin((MbnApi.MBN_PIN_TYPE)PinType).Unblock(PUK, newPIN, out requestId);
                ExtDebugout(string.Format("EnterPuk: Register {4} for Device {0}  PUK :{3} NEWPIN:{1} PinType:{2}  get IMbnPinManager", InterfaceID, "****", PinType.ToString(), "****", requestId));   

            });

            // As in GetPinState, the callback is stored under the returned requestId only on
            // success; OnUnblockComplete later takes it out.
            if (HRESULT.S_OK == hr)
            {
                lock (PIN_STATE_LOCK)
                {
                    PinEventListenerList.Add(requestId, callback);
                }
            }
            }
            return hr;
        }

        public static HRESULT EnterPin(string PIN, MbnPinType PinType, string InterfaceID, IPinStateEvent callback)
        {
            ExtDebugout(string.Format(">>EnterPin for Device {0} PIN:{1} PinType:{2}  get IMbnPinManager", InterfaceID, "****", PinType.ToString()));

            uint requestID = 0;
            HRESULT hr;
            lock (PIN_STATE_LOCK)
            {
            hr = TryStandardCatcher("EnterPin", () =>
            {
                MbnApi.IMbnPinManager pinManager = IFMng.GetPinInterface(InterfaceID);
                // Enter PIN.
                pinManager.GetPin((MbnApi.MBN_PIN_TYPE)PinType).Enter(PIN, out requestID);
                ExtDebugout(string.Format("Register {3} PinEvent for Device {0} PIN:{1} PinType:{2} ", InterfaceID, "****", PinType.ToString(), requestID));
            });

            // OnEnterComplete later removes this entry and calls the callback that matches the
            // resulting pin state.
            if (HRESULT.S_OK == hr)
            {
                lock (PIN_STATE_LOCK)
                {
                    PinEventListenerList.Add(requestID, callback);
                }
            }
            }
            return hr;
        }

        public static HRESULT ChangePin (string PIN, string NewPIN, MbnPinType PinType, string InterfaceID, IPinStateEvent callback)
        {
            // requestID this is the ID we are obtaining after the request, it will be stored in the callback, in order to 
            // catch it after the pinEvent with the same requestID has been delivered
            uint requestID = 0;
            HRESULT hr;
            lock (PIN_STATE_LOCK)
            {
            hr = TryStandardCatcher("ChangePin", () =>
            {

                MbnApi.IMbnPinManager pinManager = IFMng.GetPinInterface (InterfaceID);

                // Change takes the current PIN and the new one. Its completion arrives through
                // OnChangeComplete, which passes the status to the callback's OnChangeComplete.
                pinManager.GetPin ((MbnApi.MBN_PIN_TYPE)PinType).Change (PIN, NewPIN, out requestID);
                ExtDebugout(string.Format ("ChangePin {3} PinEvent for Device {0} PIN:{1} NewPin:{4} PinType:{2} ", InterfaceID, "****", PinType.ToString (), requestID, "****"));
            });
                
            if (HRESULT.S_OK == hr)
            {
                lock (PIN_STATE_LOCK)
                {
                    PinEventListenerList.Add(requestID, callback);
                }
            }
            }
            return hr;
        }

        public static HRESULT EnablePin(string PIN, MbnPinType PinType, string InterfaceID, IPinStateEvent callback)
        {
            uint requestID = 0;
            
            HRESULT hr;
            lock (PIN_STATE_LOCK)
            {
            hr = TryStandardCatcher("EnablePin", () => 
            {
                MbnApi.IMbnPinManager pinManager = IFMng.GetPinInterface (InterfaceID);
                // Enable needs the current PIN, and the result is delivered to the callback's
                // OnEnableComplete.
                pinManager.GetPin((MbnApi.MBN_PIN_TYPE)PinType).Enable(PIN, out requestID);
                ExtDebugout(string.Format ("EnablePin {3} PinEvent for Device {0} PIN:{1} PinType:{2} ", InterfaceID, "****", PinType.ToString (), requestID));
            });

            if (HRESULT.S_OK == hr)
            {
                lock (PIN_STATE_LOCK)
                {
                    PinEventListenerList.Add(requestID, callback);
                }
            }
            }
            return hr;
        }

        public static HRESULT DisablePin(string PIN, MbnPinType PinType, string InterfaceID, IPinStateEvent callback)
        {
            uint requestID = 0;
            HRESULT hr;
            lock (PIN_STATE_LOCK)
            {
            hr = TryStandardCatcher("DisablePin", () => 
            {
                MbnApi.IMbnPinManager pinManager = IFMng.GetPinInterface(InterfaceID);
                // Disable also needs the current PIN, and the result goes to the callback's
                // OnDisableComplete.
                pinManager.GetPin((MbnApi.MBN_PIN_TYPE)PinType).Disable(PIN, out requestID);
                ExtDebugout(string.Format("DisablePin {3} PinEvent for Device {0} PIN:{1} PinType:{2} ", InterfaceID, "****", PinType.ToString(), requestID));
            });
            
            if (HRESULT.S_OK == hr)
            {
                lock (PIN_STATE_LOCK)
                {
                    PinEventListenerList.Add(requestID, callback);
                }
            }
            }
            
            return hr;
        }

        public static HRESULT GetSubscriberInformation (string interfaceID, out MbnSubscription ret)
        {
            ExtDebugout("<>GetSubscriberInformation: ifId = {0}", interfaceID);
            // ret is set up front because C# requires every out parameter to be assigned before
            // returning, including on the failure path.
            ret = null;
            MbnSubscription temp = null;

            HRESULT hr = TryStandardCatcher("GetSubscriberInformation", () =>
            {
                MbnApi.IMbnSubscriberInformation subscrInfo = IFMng.GetInterface(interfaceID).GetSubscriberInformation();
                // If the subscriber information object is null, temp stays null, so the method can
                // return S_OK with ret null.
                if (subscrInfo != null)
                {
                    temp = ConvertSubscriberInformation(subscrInfo);
                }
            });

            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetSignalDetails (string interfaceID, out MbnSignal ret)
        {
            ExtDebugout("<>GetSignalDetails: ifId = {0}", interfaceID);
            ret = null;
            // Created before the call so the lambda can fill it field by field. If either getter
            // throws, the partly filled object is discarded.
            MbnSignal temp = new MbnSignal();
            
            HRESULT hr = TryStandardCatcher("GetSignalDetails", () =>
            {
                MbnApi.IMbnSignal signal = IFMng.GetSignal (interfaceID);
                temp.Error = signal.GetSignalError ();
                // The error value is copied as the device reports it, while strength goes through
                // ConvertSignalStrengthToRssi; for example, a coded 10 becomes -93.
                temp.Strength = ConvertSignalStrengthToRssi(signal.GetSignalStrength ());
            });
            
            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetConnectionProfileData(string interfaceID, out string[] ret)
        {
            ExtDebugout("<>GetConnectionProfileData: ifId = {0}", interfaceID);
            ret = null;
            string[] temp = null;
            HRESULT hr = TryStandardCatcher ("GetConnectionProfileData", () => 
            {
                MbnApi.IMbnInterface iface = IFMng.GetInterface(interfaceID);
                temp = ConProfMng.GetConnectionProfiles(iface);
            });
            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetReadyState (string interfaceID, out MbnReadyState ret)
        {
            ExtDebugout("<>GetReadyState: ifId = {0}", interfaceID);
            ret = MbnReadyState.OFF;
            // OFF is what ret holds when the call fails, so callers must check hr to tell a
            // failure apart from a device that really is off.
            MbnReadyState temp = MbnReadyState.OFF;
            HRESULT hr = TryStandardCatcher ("GetReadyState", () =>
            {
                MbnApi.IMbnInterface iface = IFMng.GetInterface(interfaceID);
                temp = ConvertReadyState(iface.GetReadyState());
            });
            
            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            
            return hr;
        }

        public static HRESULT GetActiveInterfaceIDs(out List<string> ret)
        {
            ExtDebugout("<>GetActiveInterfaces");
            ret = null;
            List<string> temp = new List<string>();
            HRESULT hr = TryStandardCatcher("GetActiveInterfaces", () =>
            {
                MbnApi.IMbnInterface[] localInterfaces = IFMng.GetInterfaces();
                // A null array from GetInterfaces leaves temp empty, so the method returns S_OK
                // with an empty list, not null.
                if (localInterfaces != null)
                {
                    foreach (var localInterface in localInterfaces)
                    {
                        // Duplicate IDs are removed with a linear Contains scan that keeps
                        // first-seen order; for example, IDs A, B, A give the list A, B.
                        if (!temp.Contains(localInterface.InterfaceID))
                        {
                            temp.Add(localInterface.InterfaceID);
                        }
                    }
                }
            });

            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetContext(string interfaceID, out MbnContext[] ret)
        {
            ExtDebugout("<>GetContext: ifId = {0}", interfaceID);
            ret = null;
            MbnContext[] temp = null;

            HRESULT hr = TryStandardCatcher("GetContext", () => 
            {
                // GetContextInterface resolves the interface's context object. A null provisioned
                // list becomes a null ret through ConvertContextList, still with S_OK.
                MbnApi.MBN_CONTEXT[] list = IFMng.GetContextInterface(interfaceID).GetProvisionedContexts();
                temp = ConvertContextList(list);
            });
                  
            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetConnection(string interfaceID, out MbnConnection ret)
        {
            ExtDebugout("<>GetConnection: ifId = {0}", interfaceID);
            ret = null;
            MbnConnection temp = null;
            HRESULT hr = TryStandardCatcher ("GetConnection", () => 
            {
                // A null connection makes ConvertConnection throw NullReferenceException, which
                // TryStandardCatcher reports as E_UNEXPECTED.
                MbnApi.IMbnConnection connection = IFMng.GetInterface(interfaceID).GetConnection();
                temp = ConvertConnection(connection);
            });
                  
            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetConnectionState (string interfaceID, out ConnectionStateInfo ret)
        {
            ExtDebugout("<>GetConnectionState: ifId = {0}", interfaceID);
            ret = null;
            ConnectionStateInfo temp = new ConnectionStateInfo();
           
            HRESULT hr = TryStandardCatcher("GetConnectionState", () => 
            {
                MbnApi.MBN_ACTIVATION_STATE connectionState ; // out param
                String profileName;// out param
                // The activation state and the profile name both come back through out parameters
                // of a single call.
                IFMng.GetInterface(interfaceID).GetConnection().GetConnectionState(out connectionState, out profileName);
                temp.ProfileName = profileName;
                // The cast keeps the numeric value, so each MbnConnectionState member lines up
                // with the MBN_ACTIVATION_STATE member that has the same value.
                temp.ConnectionState = (MbnConnectionState)connectionState;
            });
                  
            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetPinList(string interfaceID, out Fendavel.MSystemHlp.Mbn.PinData[] ret)
        {
            ExtDebugout("<>GetPinList: ifId = {0}", interfaceID);
            ret = null;
            Fendavel.MSystemHlp.Mbn.PinData[] temp = null;
            HRESULT hr = TryStandardCatcher("GetPinList", () => 
            {
                // ConvertPinList skips null entries, so ret may be shorter than the list the
                // device returns.
                MbnApi.IMbnPin[] listResult = IFMng.GetPinInterface(interfaceID).GetPinList();
                temp = ConvertPinList(listResult);
            });
                  
            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            
            return hr;
        }

        public static HRESULT GetInterfaceCapability(string interfaceID, out MbnInterfaceCaps ret)
        {
            ExtDebugout("<>GetInterfaceCapability: ifId = {0}", interfaceID);
            ret = null;
            MbnInterfaceCaps temp = null;
            HRESULT hr = TryStandardCatcher ("GetInterfaceCapability", () => 
            {
                // The capability structure is converted whole; see ConvertInterfaceCapability for
                // how FriendlyName is built.
                MbnApi.MBN_INTERFACE_CAPS capabilities = IFMng.GetInterface(interfaceID).GetInterfaceCapability();
                temp = ConvertInterfaceCapability(capabilities);
            });

            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetHomeProvider(string interfaceID, out MbnProvider ret)
        {
            ExtDebugout("<>GetHomeProvider: ifId = {0}", interfaceID);
            ret = null;
            MbnProvider temp = null;
            HRESULT hr = TryStandardCatcher ("GetHomeProvider", () => 
            {
                MbnApi.MBN_PROVIDER provider = IFMng.GetInterface(interfaceID).GetHomeProvider();
                temp = ConvertProviderData(provider);
            });

            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }

        public static HRESULT GetVisibleProviders(string interfaceID, out MbnProvider[] ret)
        {
            ExtDebugout("<>GetVisibleProviders: ifId = {0}", interfaceID);
            ret = null;
            MbnProvider[] temp = null;
            HRESULT hr = TryStandardCatcher ("GetVisibleProviders", () => 
            {
                MbnApi.IMbnInterface iface = IFMng.GetInterface(interfaceID);
                uint totalLength=0;
                // totalLength is required by the call but not read afterwards; only the returned
                // array is converted.
                MbnApi.MBN_PROVIDER[] providerList = iface.GetVisibleProviders (out totalLength);
                temp = ConvertProviderList(providerList);
            });

            if (HRESULT.S_OK == hr)
            {
                ret = temp;
            }
            return hr;
        }
//------------------------- Conversions from IfCard Data structures to MSystem Data Structures
        /// <summary>
        /// Converts IfCard capabilities into a MbnInterfaceCaps object
        /// </summary>
        /// <param name="caps">IMbnInterface.GetInterfaceCapability</param>
        /// <returns>The converted capabilities</returns>
        public static MbnInterfaceCaps ConvertInterfaceCapability(MbnApi.MBN_INTERFACE_CAPS caps)
        {
            // FriendlyName joins manufacturer and model with no separator, so manufacturer "Maker"
            // and model "M1" give "MakerM1".
            return new MbnInterfaceCaps () {
                FriendlyName = caps.manufacturer + caps.model,
                Manufacturer = caps.manufacturer,
                Model = caps.model,
                Firmware = caps.firmwareInfo,
                DeviceID = caps.deviceID
            };
        }

        /// <summary>
        /// Converts IfCard subscription into a MbnSubscription object
        /// </summary>
        /// <param name="subscr">IMbnSubscriberInformation from IMbnInterface</param>
        /// <returns>The converted subscription</returns>
        private static MbnSubscription ConvertSubscriberInformation(MbnApi.IMbnSubscriberInformation subscr)
        {
            return new MbnSubscription()
            {
                SimIccID = subscr.SimIccID,
                SubscriberID = subscr.SubscriberID,
                TelephoneNumbers = subscr.TelephoneNumbers
            };
        }

        private static MbnSubscription ConvertDataFromSubscription (MbnApi.IMbnSubscriberInformation subscrInfo)
        {
            return new MbnSubscription()
            {
                SimIccID = subscrInfo.SimIccID,
                SubscriberID = subscrInfo.SubscriberID,
                TelephoneNumbers = subscrInfo.TelephoneNumbers
            };
        }

        private static MbnContext[] ConvertContextList(MbnApi.MBN_CONTEXT[] list)
        {
            MbnContext[] ret = null;

            // A null input gives null rather than an empty array, and GetContext passes that null
            // on as its result.
            if (list != null)
            {
                List<MbnContext> temp = new List<MbnContext>();

                foreach (var ctx in list)
                {
                    temp.Add(ConvertContext(ctx));
                }

                ret = temp.ToArray ();
            }
            
            return ret;
        }

        private static MbnContext ConvertContext (MbnApi.MBN_CONTEXT mbnContext)
        {
            // A null or empty userName, password or accessString is replaced by the literal
            // "empty", so callers can't tell a missing value from one that really reads "empty".
            // contextID is copied unchanged.
            return new MbnContext ()
            {
                userName = string.IsNullOrEmpty(mbnContext.userName) ? "empty" : mbnContext.userName,
                password = string.IsNullOrEmpty(mbnContext.password) ? "empty" : mbnContext.password,
                accessString = string.IsNullOrEmpty(mbnContext.accessString) ? "empty" : mbnContext.accessString,
                contextID = mbnContext.contextID
            };
        }

        /// <summary>
        /// Converts IfCard pin list into an array of PinData
        /// </summary>
        /// <returns>The converted pins, null when the list is null</returns>
        private static Fendavel.MSystemHlp.Mbn.PinData[] ConvertPinList(MbnApi.IMbnPin[] list)
        {
            Fendavel.MSystemHlp.Mbn.PinData[] ret = null;
            if (list != null)
            {
                List<Fendavel.MSystemHlp.Mbn.PinData> temp = new List<Fendavel.MSystemHlp.Mbn.PinData>();
                foreach (var pin in list)
                {
                    // Null pins are dropped; for example, an input of three pins with one null
                    // yields a two-element array.
                    if (pin != null)
                    {
                        temp.Add(ConvertPinData(pin));
                    }
                }
                ret = temp.ToArray();
            }
            return ret;
        }

        private static Fendavel.MSystemHlp.Mbn.PinData ConvertPinData(MbnApi.IMbnPin pin)
        {
            // The enum fields are cast by numeric value, and the length limits are copied as
            // given.
            return new Fendavel.MSystemHlp.Mbn.PinData()
            {
                PinFormat = (MbnPinFormat)pin.PinFormat,
                PinLengthMax = pin.PinLengthMax,
                PinLengthMin = pin.PinLengthMin,
                PinMode = (MbnPinMode)pin.PinMode,
                pinType = (MbnPinType)pin.pinType
            };
        }

        private static MbnProvider[] ConvertProviderList(MbnApi.MBN_PROVIDER[] list)
        {
            MbnProvider[] ret = null;

            // A null input gives null, and each element is otherwise converted in order.
            if (list != null)
            {
                List<MbnProvider> temp = new List<MbnProvider>();

                foreach (var prov in list)
                {
                    temp.Add(ConvertProviderData(prov));
                }
                ret = temp.ToArray();
            }
            return ret;
        }

        /// <summary>
        /// Converts IfCard provider into a MbnProvider object
        /// </summary>
        /// <param name="homeProvider"></param>
        /// <returns>The converted provider</returns>
        private static MbnProvider ConvertProviderData(MbnApi.MBN_PROVIDER homeProvider)
        {
            // dataClass and providerState are cast to this library's enums by numeric value; the
            // ID and name are copied.
            return new MbnProvider()
            {
                dataClass = (MbnDataClass)homeProvider.dataClass,
                providerID = homeProvider.providerID,
                providerName = homeProvider.providerName,
                providerState = (MbnProviderState)homeProvider.providerState
            };
        }

        private static MbnConnection ConvertConnection(MbnApi.IMbnConnection connection)
        {
            return new MbnConnection()
            {
                ConnectionID = connection.ConnectionID,
                InterfaceID = connection.InterfaceID
            };
        }

         /// <summary>
        /// Translate the IfCard ready state
        /// </summary>
        /// <param name="val">IMbnInterface.GetReadyState</param>
        /// <returns></returns>
        private static MbnReadyState ConvertReadyState(MbnApi.MBN_READY_STATE val)
        {
            // Known states map by name. The default branch logs the value and casts it by number,
            // so an unknown state still returns a value instead of throwing.
            switch (val)
            {
                case MbnApi.MBN_READY_STATE.MBN_READY_STATE_OFF:             return MbnReadyState.OFF;
                case MbnApi.MBN_READY_STATE.MBN_READY_STATE_INITIALIZED:         return MbnReadyState.INITIALIZED;
                case MbnApi.MBN_READY_STATE.MBN_READY_STATE_SIM_NOT_INSERTED:    return MbnReadyState.SIM_NOT_INSERTED;
                case MbnApi.MBN_READY_STATE.MBN_READY_STATE_BAD_SIM:             return MbnReadyState.BAD_SIM;
                case MbnApi.MBN_READY_STATE.MBN_READY_STATE_FAILURE:             return MbnReadyState.FAILURE;
                case MbnApi.MBN_READY_STATE.MBN_READY_STATE_NOT_ACTIVATED:       return MbnReadyState.NOT_ACTIVATED;
                case MbnApi.MBN_READY_STATE.MBN_READY_STATE_DEVICE_LOCKED:       return MbnReadyState.DEVICE_LOCKED;
                case MbnApi.MBN_READY_STATE.MBN_READY_STATE_DEVICE_BLOCKED:      return MbnReadyState.DEVICE_BLOCKED;
                default:
                    Debugout ("ConvertReadyState: unexpected enum value: {0}", val);
                    return (MbnReadyState)val;
            }
        }

        /// <summary>
        /// Translate the IfCard signal strength to RSSI
        /// </summary>
        /// <param name="rssiCoded">full byte signal <0-99></param>
        /// <returns></returns>
        private static int ConvertSignalStrengthToRssi(uint rssiCoded)
        {
            // Code 99 skips the formula and yields -120.
            int rssi = -120;
            if (99 != rssiCoded)
            {
                // Codes are clamped to 0..31 before scaling, so 40 is treated as 31.
                rssiCoded = Math.Max (0, Math.Min (31, rssiCoded));
                // Each step adds 2 to a base of -113: 0 gives -113, 10 gives -93 and 31 gives -51.
                rssi = -113 + (int)rssiCoded * 2; 
            }
            return rssi;
        }

        /// <summary>
        /// A plain wrapper with no Conditional attribute, so it can be passed to the managers as a
        /// delegate. When DEBUG_OUT is not defined, the inner call is removed and the wrapper does
        /// nothing.
        /// </summary>
        private static void hDebugout (string str, params object[] args)
        {
            Debugout (str, args);
        }
        /// <summary>
        /// Conditional: when DEBUG_OUT is not defined, every call, including the evaluation of its
        /// arguments, is removed at compile time.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str, params object[] args)
        {
            // Formats the message first, then hands it to the single-string overload, which adds
            // the prefix.
            Debugout(String.Format(str, args));
        }

        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            // Every message gets the "mbn:ApiHelper:" prefix so this class's output can be told
            // apart from other writers to OutputHelper.
            OutputHelper.WriteLine("mbn:ApiHelper:" + str);
        }

        /// <summary>
        /// Same delegate wrapper as hDebugout, but for the EXT_DEBUGOUT channel.
        /// </summary>
        private static void hExtDebugout(string str, params object[] args)
        {
            ExtDebugout(str, args);
        }

        /// <summary>
        /// EXT_DEBUGOUT is a separate symbol from DEBUG_OUT, so the detailed trace can be on while
        /// the ordinary messages are off, and the other way round.
        /// </summary>
        [Conditional("EXT_DEBUGOUT")]
        private static void ExtDebugout(string str, params object[] args)
        {
            ExtDebugout(String.Format(str, args));
        }

        [Conditional("EXT_DEBUGOUT")]
        private static void ExtDebugout(string str)
        {
            OutputHelper.WriteLine("mbn:ApiHelper:" + str);
        }
    }
}
