/*
 * Declares the notifications a client can subscribe to. Ten change events each carry one CMIOB
 * info object type wrapped in MISCBCustomEventArgs<T>, so a handler receives the typed object
 * directly. Further events report client commands, service state and firmware-upgrade progress.
 */
using System;
using System.ServiceModel;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using MCommon;
using Fendavel.MSystemHlp.SELROLIA.Firmware;
using ValmeRen.MInfraIS3IFProxy;
using ClientCommandEventArgs = MCommon.ClientCommandEventArgs;


namespace CarrierServiceInterface
{
    public interface IServiceEvents : IIdentifier
    {
        event EventHandler<MISCBCustomEventArgs<CMIOB_ComputerExtended>> InfoCMIOB_ComputerExtended_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_IPMac>> InfoCMIOB_IPMac_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_Adapter>> InfoCMIOB_Adapter_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_Connection>> InfoCMIOB_Connection_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_TR64Router>> InfoCMIOB_TR64Router_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_RASEntry>> InfoCMIOB_RASEntry_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_WLanBssid>> InfoCMIOB_WLanBssid_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_WLanProfile>> InfoCMIOB_WLanProfile_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_UPnPDevice>> InfoCMIOB_UPnPDevice_Changed;
        event EventHandler<MISCBCustomEventArgs<CMIOB_MedienCenter>> InfoCMIOB_MedienCenter_Changed;
        /// <summary>
        /// ClientCommandEventArgs binds to MCommon.ClientCommandEventArgs through the using alias
        /// at the top of the file.
        /// </summary>
        event EventHandler<ClientCommandEventArgs> ClientCommand_Changed;
        /// <summary>
        /// This event carries the same ServiceState type that IServiceControl.GetServiceState
        /// returns.
        /// </summary>
        event EventHandler<MISCBCustomEventArgs<ServiceState>> InfoServiceState_Changed;

		event EventHandler<LEASpeedportFWUpgradeEventArgs> LEASpeedportFWUpgrade_Changed;
    }
}
