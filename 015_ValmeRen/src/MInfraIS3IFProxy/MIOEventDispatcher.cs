/*
 * Turns incoming info-service and user-mode-agent callbacks into .NET events. Each callback method
 * copies its event's delegate into a local, returns or skips when nobody is subscribed, and
 * otherwise raises the event with this instance as sender and the payload wrapped in
 * ClientCommandEventArgs or MISCBCustomEventArgs. The callbacks are explicit interface
 * implementations, so callers reach them only through the callback interfaces, and subscribers see
 * them only as events. The class keeps no state besides its subscriber lists, so calls can come in
 * any order.
 */
using System;
using MInfraIS3IF;
using MInfraIS3IF.Info;
using Fendavel.CommonUtils;

namespace ValmeRen.MInfraIS3IFProxy
{
    /// <summary>
    /// Zentrales Ereignisobjekt, das eingehende Info-Callbacks als Ereignisse weiterreicht.
    /// </summary>
    public class MIOEventDispatcher : MInfraIS3IF.IClientInfoCallback, IMInfraIS3Events, ValmeRen.IMInfraIS3Events, IUserModeAgentCallback
    {
        /// <summary>
        /// Erzeugt eine neue Ereignisdispatcherinstanz.
        /// </summary>
        /// <param name="guid">Eine gültige system-wide-unique Guid.</param>
        public MIOEventDispatcher(Guid guid)
        {
            ParameterTester.TestObjectArgumentsOnNull(guid);
        }

        /// <summary>
        /// Raised by ClientCommand with the command and both string arguments; the launcher Guid is
        /// not passed on.
        /// </summary>
        public event EventHandler<ClientCommandEventArgs> ClientCommand_Changed;

        /// <summary>
        /// Raised by InfoServiceState with the service state as payload.
        /// </summary>
        public event EventHandler<MISCBCustomEventArgs<MIO_ServiceState>> InfoServiceState_Changed;

        /// <summary>
        /// Raised by PhysDiskListReceived; the array is passed to subscribers as received, null
        /// included.
        /// </summary>
        public event EventHandler<MISCBCustomEventArgs<MIO_PhysDisk[]>> PhysDiskListReceived_Changed;

        /// <summary>
        /// Raised by ProcessorListReceived with the processor array as payload.
        /// </summary>
        public event EventHandler<MISCBCustomEventArgs<MIO_Processor[]>> ProcessorListReceived_Changed;

        public event EventHandler<MISCBCustomEventArgs<MIO_UPnPRtr>> UPnPRtrReceived_Changed;

        /// <summary>
        /// Raised by IUserModeAgentCallback.MemoryReceived, not by the client info callback.
        /// </summary>
        public event EventHandler<MISCBCustomEventArgs<MIO_Memory>> MemoryReceived_Changed;

        /// <summary>
        /// Raised by IUserModeAgentCallback.PhysDiskPerformanceListReceived with the array as
        /// payload.
        /// </summary>
        public event EventHandler<MISCBCustomEventArgs<MIO_PhysDiskPerformance[]>> PhysDiskPerformanceListReceived_Changed;

        /// <summary>
        /// Erzeugt eine neue Instanz auf die <see cref="MIOEventDispatcher"/>-Klasse.
        /// </summary>
        /// <param name="guid"><see cref="Guid"/>-Wert zur identifikation.</param>
        /// <returns>Die neue Instanz.</returns>
        public static MIOEventDispatcher CreateMIOEventDispatcher(Guid guid)
        {
            // Each call builds a new dispatcher, so subscribers attached to one instance never see
            // events from another.
            return new MIOEventDispatcher(guid);
        }

        #region IClientInfoCallback Members

        /// <summary>
        /// Nothing is raised here, so subscribers never see the state passed with an alive request.
        /// </summary>
        void MInfraIS3IF.IClientInfoCallback.RequestAlive(MIO_ServiceState sys_state)
        {
        }

        void MInfraIS3IF.IClientInfoCallback.ClientCommand(Guid launcherGuid, ClientCommand A_command, string A_arg1, string A_arg2)
        {
            EventHandler<ClientCommandEventArgs> handler = ClientCommand_Changed;
            if(handler != null)
                handler(this, new ClientCommandEventArgs(A_command, A_arg1, A_arg2));   
        }

        void MInfraIS3IF.IClientInfoCallback.InfoServiceState(MIO_ServiceState sys_state)
        {
            // The handler is read once into a local, so a subscriber leaving between the check and
            // the call cannot cause a NullReferenceException.
            EventHandler<MISCBCustomEventArgs<MIO_ServiceState>> handler = InfoServiceState_Changed;
            if (handler == null)
                return;
            handler(this, new MISCBCustomEventArgs<MIO_ServiceState>(sys_state));
        }

        void MInfraIS3IF.IClientInfoCallback.PhysDiskListReceived(MIO_PhysDisk[] arg)
        {
            EventHandler<MISCBCustomEventArgs<MIO_PhysDisk[]>> handler = PhysDiskListReceived_Changed;
            if (handler == null)
                return;
            handler(this, new MISCBCustomEventArgs<MIO_PhysDisk[]>(arg));
        }

        void MInfraIS3IF.IClientInfoCallback.ProcessorListReceived(MIO_Processor[] aProcessors)
        {
            EventHandler<MISCBCustomEventArgs<MIO_Processor[]>> handler = ProcessorListReceived_Changed;
            if (handler == null)
                return;
            handler(this, new MISCBCustomEventArgs<MIO_Processor[]>(aProcessors));
        }

        /// <summary>
        /// Same copy-check-raise pattern as the other callbacks; a null UPnP payload is still
        /// forwarded when there is a subscriber.
        /// </summary>
        void MInfraIS3IF.IClientInfoCallback.UPnPRtrReceived(MIO_UPnPRtr A_upnp_info)
        {
            EventHandler<MISCBCustomEventArgs<MIO_UPnPRtr>> handler = UPnPRtrReceived_Changed;
            if (handler == null)
                return;
            handler(this, new MISCBCustomEventArgs<MIO_UPnPRtr>(A_upnp_info));
        }

        #endregion

        #region IUserModeAgentCallback Members

        void IUserModeAgentCallback.MemoryReceived(MIO_Memory memory)
        {
            EventHandler<MISCBCustomEventArgs<MIO_Memory>> handler = MemoryReceived_Changed;
            if (handler != null)
                handler(this, new MISCBCustomEventArgs<MIO_Memory>(memory));
        }

        void IUserModeAgentCallback.PhysDiskPerformanceListReceived(MIO_PhysDiskPerformance[] physDiskPerformanceList)
        {
            EventHandler<MISCBCustomEventArgs<MIO_PhysDiskPerformance[]>> handler = PhysDiskPerformanceListReceived_Changed;
            if (handler != null)
                handler(this, new MISCBCustomEventArgs<MIO_PhysDiskPerformance[]>(physDiskPerformanceList));
        }

        #endregion
    }
}
