/*
 * Turns the IWLanNotifY callback interface into a base class where every notification is an
 * overridable no-op. Each interface member is implemented explicitly and passes its arguments
 * unchanged to a matching public virtual On... method. A subclass therefore overrides only the
 * events it handles and inherits empty bodies for the rest. The members fall into an ACM group and
 * an MSM group, each taking an interface Guid and, for most events, a payload struct. Because the
 * Signal methods are explicit, they can be reached only through an IWLanNotifY reference, such as
 * the target that WLanNotificationDecoder.DecodeEventArgs calls. Code holding the concrete type
 * sees only the On... methods.
 */
using System;

namespace Fendavel.MSystemHlp.WLAN
{
    /// <summary>
    /// The class is not abstract and has no fields or constructor logic, so an instance can be
    /// created and passed as a target directly. Every notification sent to such an instance then
    /// does nothing.
    /// </summary>
    public class WLanNotifY : IWLanNotifY
    {

        /// <summary>
        /// The explicit implementation keeps SignalACM_ConnectionStart off the public surface. Its
        /// only work is the forward, so an override of OnSignalACM_ConnectionStart receives exactly
        /// the Guid and payload the caller supplied.
        /// </summary>
        void IWLanNotifY.SignalACM_ConnectionStart(Guid InterfaceGuid, WlanConnectionNotificationData notify)
        {
            OnSignalACM_ConnectionStart(InterfaceGuid, notify);
        }
        /// <summary>
        /// Empty by default, so an override does not need to call base; the base body has no
        /// effect.
        /// </summary>
        public virtual void OnSignalACM_ConnectionStart(Guid InterfaceGuid, WlanConnectionNotificationData notify) { }

        /// <summary>
        /// Unlike ConnectionStart, this member takes a nullable payload and forwards it as is. The
        /// decoder can therefore report a completed connection even when it has no connection data.
        /// </summary>
        void IWLanNotifY.SignalACM_ConnectionComplete(Guid InterfaceGuid, WlanConnectionNotificationData? notify)
        {
            OnSignalACM_ConnectionComplete(InterfaceGuid, notify);
        }

        /// <summary>
        /// Overrides must handle notify being null; the base never reads it.
        /// </summary>
        public virtual void OnSignalACM_ConnectionComplete(Guid InterfaceGuid, WlanConnectionNotificationData? notify) { }


        void IWLanNotifY.SignalACM_ConnectionAttemptFail(Guid InterfaceGuid, WlanConnectionNotificationData notify)
        {
            OnSignalACM_ConnectionAttemptFail(InterfaceGuid, notify);
        }

        /// <summary>
        /// ConnectionAttemptFail takes a non-nullable payload because the decoder calls it only
        /// after confirming that connNotifyData has a value.
        /// </summary>
        public virtual void OnSignalACM_ConnectionAttemptFail(Guid InterfaceGuid, WlanConnectionNotificationData notify) { }


        void IWLanNotifY.SignalACM_Disconnecting(Guid InterfaceGuid, WlanConnectionNotificationData notify)
        {
            OnSignalACM_Disconnecting(InterfaceGuid, notify);
        }

        public virtual void OnSignalACM_Disconnecting(Guid InterfaceGuid, WlanConnectionNotificationData notify) { }


        /// <summary>
        /// Also nullable: DecodeEventArgs passes connNotifyData for Disconnected without checking
        /// HasValue. A disconnect with no payload still reaches OnSignalACM_Disconnected, with
        /// null.
        /// </summary>
        void IWLanNotifY.SignalACM_Disconnected(Guid InterfaceGuid, WlanConnectionNotificationData? notify)
        {
            OnSignalACM_Disconnected(InterfaceGuid, notify);
        }

        public virtual void OnSignalACM_Disconnected(Guid InterfaceGuid, WlanConnectionNotificationData? notify) { }

        /// <summary>
        /// BssTypeChange, PowerSettingChange, ScanFail, ProfileNameChange and
        /// AdhocNetworkStateChange each have their own payload struct. The decoder reads each one
        /// from a separate nullable field of its event args.
        /// </summary>
        void IWLanNotifY.SignalACM_BssTypeChange(Guid InterfaceGuid, WlanAcmBssTypeNotificationData notify)
        {
            OnSignalACM_BssTypeChange(InterfaceGuid, notify);
        }

        public virtual void OnSignalACM_BssTypeChange(Guid InterfaceGuid, WlanAcmBssTypeNotificationData notify) { }

        void IWLanNotifY.SignalACM_PowerSettingChange(Guid InterfaceGuid, WlanAcmPowerSettingNotificationData notify)
        {
            OnSignalACM_PowerSettingChange(InterfaceGuid, notify);
        }

        public virtual void OnSignalACM_PowerSettingChange(Guid InterfaceGuid, WlanAcmPowerSettingNotificationData notify) { }


        void IWLanNotifY.SignalACM_ScanFail(Guid InterfaceGuid, WlanAcmScanFailNotificationData notify)
        {
            OnSignalACM_ScanFail(InterfaceGuid, notify);
        }

        public virtual void OnSignalACM_ScanFail(Guid InterfaceGuid, WlanAcmScanFailNotificationData notify) { }


        void IWLanNotifY.SignalACM_ProfileNameChange(Guid InterfaceGuid, WlanAcmProfileNameNotificationData notify)
        {
            OnSignalACM_ProfileNameChange(InterfaceGuid, notify);
        }

        public virtual void OnSignalACM_ProfileNameChange(Guid InterfaceGuid, WlanAcmProfileNameNotificationData notify) { }


        void IWLanNotifY.SignalACM_AdhocNetworkStateChange(Guid InterfaceGuid, WlanAcmAdhocNetworkStateNotificationData notify)
        {
            OnSignalACM_AdhocNetworkStateChange(InterfaceGuid, notify);
        }

        public virtual void OnSignalACM_AdhocNetworkStateChange(Guid InterfaceGuid, WlanAcmAdhocNetworkStateNotificationData notify) { }


        /// <summary>
        /// This member and the other ACM members whose only parameter is a Guid carry no payload.
        /// The decoder calls them without inspecting any payload field of its event args.
        /// </summary>
        void IWLanNotifY.SignalACM_AutoconfEnabled(Guid InterfaceGuid)
        {
            OnSignalACM_AutoconfEnabled(InterfaceGuid);
        }

        public virtual void OnSignalACM_AutoconfEnabled(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_AutoconfDisabled(Guid InterfaceGuid)
        {
            OnSignalACM_AutoconfDisabled(InterfaceGuid);
        }

        public virtual void OnSignalACM_AutoconfDisabled(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_BackgroundScanEnabled(Guid InterfaceGuid)
        {
            OnSignalACM_BackgroundScanEnabled(InterfaceGuid);
        }

        public virtual void OnSignalACM_BackgroundScanEnabled(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_BackgroundScanDisabled(Guid InterfaceGuid)
        {
            OnSignalACM_BackgroundScanDisabled(InterfaceGuid);
        }

        public virtual void OnSignalACM_BackgroundScanDisabled(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_ScanComplete(Guid InterfaceGuid)
        {
            OnSignalACM_ScanComplete(InterfaceGuid);
        }

        public virtual void OnSignalACM_ScanComplete(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_FilterListChange(Guid InterfaceGuid)
        {
            OnSignalACM_FilterListChange(InterfaceGuid);
        }

        public virtual void OnSignalACM_FilterListChange(Guid InterfaceGuid) { }

        void IWLanNotifY.SignalACM_InterfaceArrival(Guid InterfaceGuid)
        {
            OnSignalACM_InterfaceArrival(InterfaceGuid);
        }

        public virtual void OnSignalACM_InterfaceArrival(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_InterfaceRemoval(Guid InterfaceGuid)
        {
            OnSignalACM_InterfaceRemoval(InterfaceGuid);
        }
        public virtual void OnSignalACM_InterfaceRemoval(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_ProfileChange(Guid InterfaceGuid)
        {
            OnSignalACM_ProfileChange(InterfaceGuid);
        }

        public virtual void OnSignalACM_ProfileChange(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_ProfilesExhausted(Guid InterfaceGuid)
        {
            OnSignalACM_ProfilesExhausted(InterfaceGuid);
        }

        public virtual void OnSignalACM_ProfilesExhausted(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_NetworkNotAvailable(Guid InterfaceGuid)
        {
            OnSignalACM_NetworkNotAvailable(InterfaceGuid);
        }

        public virtual void OnSignalACM_NetworkNotAvailable(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_NetworkAvailable(Guid InterfaceGuid)
        {
            OnSignalACM_NetworkAvailable(InterfaceGuid);
        }

        public virtual void OnSignalACM_NetworkAvailable(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_ProfileUnblocked(Guid InterfaceGuid)
        {
            OnSignalACM_ProfileUnblocked(InterfaceGuid);
        }

        public virtual void OnSignalACM_ProfileUnblocked(Guid InterfaceGuid) { }


        /// <summary>
        /// One of the later ACM members that carries a payload. The decoder calls it only when
        /// acmNotifyScreenPowerData has a value, so on that path notify is never built from a
        /// missing payload.
        /// </summary>
        void IWLanNotifY.SignalACM_ScreenPowerChange(Guid InterfaceGuid, WlanAcmScreenPowerNotificationData notify)
        {
            OnSignalACM_ScreenPowerChange(InterfaceGuid, notify);
        }

        public virtual void OnSignalACM_ScreenPowerChange(Guid InterfaceGuid, WlanAcmScreenPowerNotificationData notify) { }


        void IWLanNotifY.SignalACM_ProfileBlocked(Guid InterfaceGuid)
        {
            OnSignalACM_ProfileBlocked(InterfaceGuid);
        }

        public virtual void OnSignalACM_ProfileBlocked(Guid InterfaceGuid) { }


        void IWLanNotifY.SignalACM_ScanListRefresh(Guid InterfaceGuid)
        {
            OnSignalACM_ScanListRefresh(InterfaceGuid);
        }

        public virtual void OnSignalACM_ScanListRefresh(Guid InterfaceGuid) { }



        /// <summary>
        /// The MSM group begins here. Its parameters are named interfaceGuid and notifyData rather
        /// than InterfaceGuid and notify, but forwarding works the same way, and most MSM members
        /// share the WlanMsmNotificationData payload type.
        /// </summary>
        void IWLanNotifY.SignalMSM_Start(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Start(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_Start(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }

        void IWLanNotifY.SignalMSM_Associating(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Associating(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_Associating(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        void IWLanNotifY.SignalMSM_Associated(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Associated(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_Associated(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        void IWLanNotifY.SignalMSM_Authenticating(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Authenticating(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_Authenticating(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        void IWLanNotifY.SignalMSM_Connected(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Connected(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_Connected(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        void IWLanNotifY.SignalMSM_Roaming_start(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Roaming_start(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_Roaming_start(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        void IWLanNotifY.SignalMSM_Roaming_end(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Roaming_end(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_Roaming_end(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }

        void IWLanNotifY.SignalMSM_Disassociating(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Disassociating(interfaceGuid, notifyData);
        }
        public virtual void OnSignalMSM_Disassociating(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        void IWLanNotifY.SignalMSM_Disconnected(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_Disconnected(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_Disconnected(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        void IWLanNotifY.SignalMSM_PeerJoin(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_PeerJoin(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_PeerJoin(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        void IWLanNotifY.SignalMSM_PeerLeave(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_PeerLeave(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_PeerLeave(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }


        /// <summary>
        /// MSM adapter removal is separate from SignalACM_InterfaceRemoval, and the decoder routes
        /// each one by notification source. A subclass that reacts to removal from either source
        /// has to override both On... methods.
        /// </summary>
        void IWLanNotifY.SignalMSM_AdapterRemoval(Guid interfaceGuid, WlanMsmNotificationData notifyData)
        {
            OnSignalMSM_AdapterRemoval(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_AdapterRemoval(Guid interfaceGuid, WlanMsmNotificationData notifyData) { }



        /// <summary>
        /// RadioStateChange breaks the MSM pattern: its payload is WlanPhyRadioState, which the
        /// decoder takes from msmNotifyRadioState rather than msmNotifyData.
        /// </summary>
        void IWLanNotifY.SignalMSM_RadioStateChange(Guid interfaceGuid, WlanPhyRadioState notifyData)
        {
            OnSignalMSM_RadioStateChange(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_RadioStateChange(Guid interfaceGuid, WlanPhyRadioState notifyData) { }


        /// <summary>
        /// Signal quality arrives in its own WlanMsmSignalQualityNotificationData struct, read from
        /// msmNotifySignalQualityData.
        /// </summary>
        void IWLanNotifY.SignalMSM_SignalQualityChange(Guid interfaceGuid, WlanMsmSignalQualityNotificationData notifyData)
        {
            OnSignalMSM_SignalQualityChange(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_SignalQualityChange(Guid interfaceGuid, WlanMsmSignalQualityNotificationData notifyData) { }


        /// <summary>
        /// Operation-mode changes use their own payload type, which the decoder reads from
        /// msmNotifyAdapterOperationModeData. The base override is empty, like every other On...
        /// method in this class.
        /// </summary>
        void IWLanNotifY.SignalMSM_AdapterOperationModeChange(Guid interfaceGuid, WlanMsmAdapterOperationModeNotificationData notifyData)
        {
            OnSignalMSM_AdapterOperationModeChange(interfaceGuid, notifyData);
        }

        public virtual void OnSignalMSM_AdapterOperationModeChange(Guid interfaceGuid, WlanMsmAdapterOperationModeNotificationData notifyData) { }
    }
}
