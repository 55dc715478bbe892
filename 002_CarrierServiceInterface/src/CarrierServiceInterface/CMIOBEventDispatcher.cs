using System;
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.SELROLIA.Firmware;
using ValmeRen.MInfraIS3IFProxy;
using ClientCommandEventArgs = MCommon.ClientCommandEventArgs;

namespace CarrierServiceInterface
{
    /// <summary>
    /// Receives the service's callbacks and raises them as the events of IServiceEvents, one event
    /// per object type, carrying the object sent.
    /// </summary>
    public sealed class CMIOBEventDispatcher : CompareIdentifier, IClientInfoCallback, IServiceEvents
    {
        private CMIOBEventDispatcher(Guid g)
            : base(g)
        {
        }

        public static CMIOBEventDispatcher CreateCMIOBEventDispatcher(Guid clientId)
        {
            return new CMIOBEventDispatcher(clientId);
        }

        #region IServiceEvents
        public event EventHandler<MISCBCustomEventArgs<CMIOB_Adapter>> InfoCMIOB_Adapter_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_IPMac>> InfoCMIOB_IPMac_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_ComputerExtended>> InfoCMIOB_ComputerExtended_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_Connection>> InfoCMIOB_Connection_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_TR64Router>> InfoCMIOB_TR64Router_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_RASEntry>> InfoCMIOB_RASEntry_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_WLanBssid>> InfoCMIOB_WLanBssid_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_WLanProfile>> InfoCMIOB_WLanProfile_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_UPnPDevice>> InfoCMIOB_UPnPDevice_Changed;
        public event EventHandler<MISCBCustomEventArgs<CMIOB_MedienCenter>> InfoCMIOB_MedienCenter_Changed;
        public event EventHandler<ClientCommandEventArgs> ClientCommand_Changed;
        public event EventHandler<MISCBCustomEventArgs<ServiceState>> InfoServiceState_Changed;
        public event EventHandler<LEASpeedportFWUpgradeEventArgs> LEASpeedportFWUpgrade_Changed;
        #endregion

        private void Raise<T>(EventHandler<MISCBCustomEventArgs<T>> handler, T data)
        {
            if (handler != null)
            {
                handler(this, new MISCBCustomEventArgs<T>(data));
            }
        }

        #region IClientInfoCallback
        public void InfoCMIOB_Adapter(SignalTyp typ, CMIOB_Adapter cMIOB_Adapter)
        {
            Raise(InfoCMIOB_Adapter_Changed, cMIOB_Adapter);
        }

        public void InfoCMIOB_IPMac(SignalTyp typ, CMIOB_IPMac cMIOB_IPMac)
        {
            Raise(InfoCMIOB_IPMac_Changed, cMIOB_IPMac);
        }

        public void InfoCMIOB_ComputerExtended(SignalTyp typ, CMIOB_ComputerExtended cMIOB_ComputerExtended)
        {
            Raise(InfoCMIOB_ComputerExtended_Changed, cMIOB_ComputerExtended);
        }

        public void InfoCMIOB_Connection(SignalTyp typ, CMIOB_Connection cMIOB_Connection)
        {
            Raise(InfoCMIOB_Connection_Changed, cMIOB_Connection);
        }

        public void InfoCMIOB_TR64Router(SignalTyp typ, CMIOB_TR64Router cMIOB_TR64Router)
        {
            Raise(InfoCMIOB_TR64Router_Changed, cMIOB_TR64Router);
        }

        public void InfoCMIOB_RASEntry(SignalTyp typ, CMIOB_RASEntry cMIOB_RASEntry)
        {
            Raise(InfoCMIOB_RASEntry_Changed, cMIOB_RASEntry);
        }

        public void InfoCMIOB_WLanBssid(SignalTyp typ, CMIOB_WLanBssid cMIOB_WLanBssid)
        {
            Raise(InfoCMIOB_WLanBssid_Changed, cMIOB_WLanBssid);
        }

        public void InfoCMIOB_WLanProfile(SignalTyp typ, CMIOB_WLanProfile cMIOB_WLanProfile)
        {
            Raise(InfoCMIOB_WLanProfile_Changed, cMIOB_WLanProfile);
        }

        public void InfoCMIOB_UPnPDevice(SignalTyp typ, CMIOB_UPnPDevice cMIOB_UPnPDevice)
        {
            Raise(InfoCMIOB_UPnPDevice_Changed, cMIOB_UPnPDevice);
        }

        public void InfoCMIOB_MedienCenter(SignalTyp typ, CMIOB_MedienCenter cMIOB_MedienCenter)
        {
            Raise(InfoCMIOB_MedienCenter_Changed, cMIOB_MedienCenter);
        }

        /// <summary>
        /// The service asks whether the client is alive and sends its newest state with it.
        /// </summary>
        public void RequestAlive(ServiceState serviceState)
        {
            Raise(InfoServiceState_Changed, serviceState);
        }

        public void InfoServiceState(SignalTyp typ, ServiceState serviceState)
        {
            Raise(InfoServiceState_Changed, serviceState);
        }

        public void ClientCommand(Guid guid, ClientCommand cmd, string param1, string param2)
        {
            EventHandler<ClientCommandEventArgs> handler = ClientCommand_Changed;
            if (handler != null)
            {
                handler(this, new ClientCommandEventArgs(cmd, param1, param2));
            }
        }

        public void LEASpeedportFWUpgrade(HomeplugUpgradeProgress progress, SystemErrorCodes ec, LEAUpgradeResult res, MACAddress mac)
        {
            EventHandler<LEASpeedportFWUpgradeEventArgs> handler = LEASpeedportFWUpgrade_Changed;
            if (handler != null)
            {
                handler(this, new LEASpeedportFWUpgradeEventArgs(progress, ec, res, mac));
            }
        }
        #endregion
    }
}
