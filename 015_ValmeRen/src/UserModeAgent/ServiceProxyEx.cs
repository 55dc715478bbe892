using System;
using MInfraIS3IF;
using MInfraIS3IF.Info;
using ValmeRen.MInfraIS3IFProxy;
using Fendavel.CommonUtils;

namespace ValmeRen.UserModeAgent {
    internal interface IMorpher {
        void Connect(IMInfraIS3 service);
        void StartLocalScan(int prio, bool usePhysDiskCounter, bool useProcessorCounter, bool useMemoryCounter);
        void StopLocalScan();
        IUserModeAgentCallback GetCallback();
        void LocalCommand(ServiceCmd cmd, string param1, string param2);
    }

    internal interface IMorpheableMInfraIS3 {
        IMInfraIS3 Morphee();
    }

    /// <summary>
    /// Wraps the service proxy and adds local performance scanning through the IMorpher.
    /// </summary>
    internal sealed class ServiceProxyEx : IMInfraIS3Control {
        private IMorpher info;
        private ClientType clientType;
        private IFVersion interfaceVersion;
        private ITrace guiDebugTracer;
        IMInfraIS3 ims3Proxy;

        IUserModeAgentCallback _mio;

        private Guid clientId = new Guid();
        private string userName = String.Empty;

        public ServiceProxyEx(ITraceFactory tFactory, IMorpher infoCall, Guid id,
            ClientType clientType, IFVersion interfaceVersion, string userName) {
            ParameterTester.TestObjectArgumentsOnNull(infoCall, id, clientType, interfaceVersion, userName, tFactory);

            this.info = infoCall;

            this.clientId = id;
            this.clientType = clientType;
            this.interfaceVersion = interfaceVersion;
            this.userName = userName;
            this.guiDebugTracer = tFactory.GetDebugTracer();

            // Creating the service proxy here also registers it with the service, because the
            // factory creates an already registered control.
            IMInfraIS3Factory msiFactory = ServiceProxyFactory.CreateServiceProxyFactory(tFactory);
            this.ims3Proxy = msiFactory.CreateServiceProxy(clientType, interfaceVersion);
        }

        internal static IMInfraIS3Control Create(ITraceFactory traceFactory, IMorpher callMod,
        Guid id, ClientType clientType, IFVersion interfaceVersion,
        string userName) {
            return new ServiceProxyEx(traceFactory, callMod, id, clientType, interfaceVersion, userName);
        }

        public Guid MOID {
            get { return clientId; }
        }

        /// <summary>
        /// The finalizer stops and unregisters the service control, then removes the event
        /// handlers. Errors are traced and not rethrown.
        /// </summary>
        ~ServiceProxyEx() {
            try {
                this.ims3Proxy.MInfraIS3Control.StopScan();
                this.ims3Proxy.MInfraIS3Control.Unregister();

                this.ims3Proxy.MInfraIS3Events.ClientCommand_Changed -= SendClientCommand;
                this.ims3Proxy.MInfraIS3Events.InfoServiceState_Changed -= SendMIOInfoServiceState;
                this.ims3Proxy.MInfraIS3Events.PhysDiskListReceived_Changed -= SendMIOPhysDiskList;
                this.ims3Proxy.MInfraIS3Events.UPnPRtrReceived_Changed -= SendMIOUPnPRtr;
            } catch (Exception ex) {
                guiDebugTracer.TraceException(ex);
            }
        }

        void IMInfraIS3Control.Register() {
            try {
                // The callback must be set before the handlers are attached, because the handlers
                // call it.
                _mio = this.info.GetCallback();

                this.info.Connect(this.ims3Proxy);

                // Handlers are attached only after Register succeeds, so a failed registration
                // leaves no handlers behind.
                this.ims3Proxy.MInfraIS3Control.Register();

                this.ims3Proxy.MInfraIS3Events.ClientCommand_Changed += SendClientCommand;
                this.ims3Proxy.MInfraIS3Events.InfoServiceState_Changed += SendMIOInfoServiceState;
                this.ims3Proxy.MInfraIS3Events.PhysDiskListReceived_Changed += SendMIOPhysDiskList;
                this.ims3Proxy.MInfraIS3Events.UPnPRtrReceived_Changed += SendMIOUPnPRtr;
            } catch (Exception ex) {
                guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        private void SendMIOUPnPRtr(object sender, MISCBCustomEventArgs<MIO_UPnPRtr> e) {
            _mio.UPnPRtrReceived(e.Data);
        }
        private void SendMIOPhysDiskList(object sender, MISCBCustomEventArgs<MIO_PhysDisk[]> e) {
            _mio.PhysDiskListReceived(e.Data);
        }
        private void SendMIOInfoServiceState(object sender, MISCBCustomEventArgs<MIO_ServiceState> e) {
            _mio.InfoServiceState(e.Data);
        }
        private void SendClientCommand(object sender, ClientCommandEventArgs e) {
            // we dont care about this
        }

        void IMInfraIS3Control.SelectMask(MIObjectMask selMask) {
            try {
                this.ims3Proxy.MInfraIS3Control.SelectMask(selMask);
            } catch (Exception ex) {
                guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        void IMInfraIS3Control.StartScan(int prio, StartScanParams startParams) {
            try {
                // Local counters run only for the data the service does not collect itself; memory
                // is always collected locally.
                this.info.StartLocalScan(prio, !startParams.UsePhysDiskPerfInService, !startParams.UseProcessorPerfInService, true);
                this.ims3Proxy.MInfraIS3Control.StartScan(prio, startParams);
            } catch (Exception ex) {
                guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        void IMInfraIS3Control.StopScan() {
            try {
                // The local scan is stopped first, so local sampling ends even if the service call
                // then throws.
                this.info.StopLocalScan();
                this.ims3Proxy.MInfraIS3Control.StopScan();
            } catch (Exception ex) {
                guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        void IMInfraIS3Control.Unregister() {
            try {
                this.ims3Proxy.MInfraIS3Control.Unregister();
            } catch (Exception ex) {
                guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        void IMInfraIS3Control.Command(ServiceCmd cmd, string param1, string param2) {
            // This command is answered locally and never forwarded to the service.
            if (param1 == MIOptimalizationConstants.IPC_GetAllConstellation2) {
                try {
                    this.info.LocalCommand(cmd, param1, param2);
                } catch (Exception e) {
                    guiDebugTracer.TraceException(e);
                    throw;
                }

            } else {
                try {
                    this.ims3Proxy.MInfraIS3Control.Command(cmd, param1, param2);
                } catch (Exception e) {
                    guiDebugTracer.TraceException(e);
                    throw;
                }
            }
        }

        void IMInfraIS3Control.IsAlive() {
            try {
                this.ims3Proxy.MInfraIS3Control.IsAlive();
            } catch (Exception ex) {
                guiDebugTracer.TraceException(ex);
                throw;
            }
        }
    }
}
