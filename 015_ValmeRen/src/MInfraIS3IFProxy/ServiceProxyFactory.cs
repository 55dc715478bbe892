using System;
using MInfraIS3IF;
using Fendavel.CommonUtils;

namespace ValmeRen.MInfraIS3IFProxy {
    public interface IMInfraIS3 {

        IMInfraIS3Events MInfraIS3Events { get; }
        IMInfraIS3Control MInfraIS3Control { get; }

    }


    public sealed class ServiceProxyFactory : IMInfraIS3Factory {
        private ITrace debTracer;


        private ServiceProxyFactory(ITrace debTracer) {
            this.debTracer = debTracer;
        }

        public static IMInfraIS3Factory CreateServiceProxyFactory(ITraceFactory tFactory) {
            return new ServiceProxyFactory(tFactory.GetDebugTracer());
        }



        /// <summary>
        /// Each proxy gets a new client ID; the dispatcher, the callback and the control all share
        /// it.
        /// </summary>
        IMInfraIS3 IMInfraIS3Factory.CreateServiceProxy(ClientType clientType, IFVersion interfaceVersion) {
            this.debTracer.Writeline("Create Service Proxy for SvC type: {0}", clientType);
            // unique client ID
            Guid id = Guid.NewGuid();

            MIOEventDispatcher eventDispatcher = MIOEventDispatcher.CreateMIOEventDispatcher(id);
            IClientInfo callback = new ClientInfoClient(eventDispatcher, debTracer);
            // The control registers at once under the current Windows user name; a failed
            // registration throws here.
            IMInfraIS3Control control = ServiceControl.CreateInitializedServiceControl(debTracer, callback, id, clientType, interfaceVersion, System.Environment.UserName);
            return new ServiceProxy(id, eventDispatcher, control);
        }
    }



    public sealed class ServiceProxy : IMInfraIS3 {

        /// <summary>
        /// The ID is not stored; only the dispatcher and the control are checked for null.
        /// </summary>
        public ServiceProxy(Guid g, IMInfraIS3Events dispatcher, IMInfraIS3Control control) {
            ParameterTester.TestObjectArgumentsOnNull(dispatcher, control);

            this.MInfraIS3Events = dispatcher;
            this.MInfraIS3Control = control;
        }

        #region IMInfraIS3 members

        private IMInfraIS3Events msiMInfraIS3Events;

        public IMInfraIS3Events MInfraIS3Events {
            get { return this.msiMInfraIS3Events; }
            private set { this.msiMInfraIS3Events = value; }
        }


        private IMInfraIS3Control msiMInfraIS3Control;

        public IMInfraIS3Control MInfraIS3Control {
            get { return this.msiMInfraIS3Control; }
            private set { this.msiMInfraIS3Control = value; }
        }

        #endregion
    }

}
