namespace ValmeRen.MInfraIS3IFProxy {
    using System;
    using MInfraIS3IF;
    using Fendavel.CommonUtils;

    //**************Local instance interface classes*****************

    public sealed class ServiceControl : IMInfraIS3Control
    {
        #region Variables

        /// <summary>
        /// Channel to the service; every call below passes selfID so the service can tell clients
        /// apart.
        /// </summary>
        private IClientInfo uimaster;
        private Guid selfID = new Guid();
        private ClientType clTyp;
        private IFVersion _iFVersion;
        private string _userName = String.Empty;
        private ITrace _guiDebugTracer;
        private const int detailsID = 1;
        #endregion

        #region Constructor

        /// <summary>
        /// All arguments are checked for null before any field is set, so a half-built control
        /// never exists.
        /// </summary>
        public ServiceControl(ITrace tracer, IClientInfo info, Guid id,
            ClientType clientType, IFVersion interfaceVersion, string userName)
        {
            ParameterTester.TestObjectArgumentsOnNull(info, id, clientType, interfaceVersion, userName, tracer);

            this.uimaster = info;
            this.selfID = id;
            this.clTyp = clientType;
            this._iFVersion = interfaceVersion;
            this._userName = userName;
            this._guiDebugTracer = tracer;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The Control Guid
        /// </summary>
        public Guid guid { get { return selfID; } }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a ServiceControl (unregistered)
        /// </summary>
        /// <param name="tracer"></param>
        /// <param name="info"></param>
        /// <param name="id"></param>
        /// <param name="clientType"></param>
        /// <param name="interfaceVersion"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static IMInfraIS3Control CreateServiceControl(ITrace tracer, IClientInfo info, Guid id,
            ClientType clientType, IFVersion interfaceVersion, string userName)
        {
            // The control comes back unregistered; the caller must call Register before scan or
            // command calls.
            return new ServiceControl(tracer, info, id, clientType, interfaceVersion, userName);
        }

        /// <summary>
        /// Creates a ServiceControl and registers it
        /// </summary>
        /// <param name="tracer"></param>
        /// <param name="info"></param>
        /// <param name="id"></param>
        /// <param name="clientType"></param>
        /// <param name="interfaceVersion"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static IMInfraIS3Control CreateInitializedServiceControl(ITrace tracer, IClientInfo info, Guid id,
            ClientType clientType, IFVersion interfaceVersion, string userName)
        {
            // Registration happens inside the factory, so the control returned has already
            // registered.
            ServiceControl control = new ServiceControl(tracer, info, id,
            clientType, interfaceVersion, userName);

            ((IMInfraIS3Control)control).Register();

            return control;
        }

        /// <summary>
        /// The finalizer stops any scan and unregisters with the service, so a client that is
        /// collected without unregistering does not stay registered. Exceptions are traced and
        /// swallowed, because letting one escape a finalizer would end the process.
        /// </summary>
        ~ServiceControl()
        {
            try
            {
                uimaster.StopScan(this.selfID);
                uimaster.UnRegister(this.selfID);
            }
            catch (Exception ex)
            {
                _guiDebugTracer.TraceException(ex);
            }
        }

        #endregion

        #region IMInfraIS3Control Members

        void IMInfraIS3Control.Register()
        {
            // Starts as DuplicateInstance (busy), so if the service call throws, the check below
            // still fails and raises a registration exception.
            ClientRegisterReturn regRet = ClientRegisterReturn.DuplicateInstance;
            try
            {
                regRet = this.uimaster.Register(selfID, clTyp, _iFVersion.ToString(), _userName);
            }
            catch (Exception ex)
            {
                this._guiDebugTracer.TraceException(ex);
            }

            // A wrong revision (version not supported) is accepted as registered, just like OK;
            // every other result, including DuplicateInstance, throws.
            if ((regRet != ClientRegisterReturn.VersionNotSupported) && (regRet != ClientRegisterReturn.OK))
            {
                // The exception carries the return code, so callers can tell busy from other
                // failures.
                throw new MInfraIS3RegistrationException("MInfraIS 3 Service registration not possible", regRet);
            }
        }

        /// <summary>
        /// Each call below traces the exception and then rethrows it, so the caller still sees the
        /// failure.
        /// </summary>
        void IMInfraIS3Control.SelectMask(MIObjectMask selMask)
        {
            try
            {
                CommonReturn cr = this.uimaster.SelectMask(this.selfID, selMask);
            }
            catch (Exception ex)
            {
                _guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        void IMInfraIS3Control.StartScan(int prio, StartScanParams startParams)
        {
            try
            {
                this.uimaster.StartScan(this.selfID, prio, startParams);
            }
            catch (Exception ex)
            {
                _guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        void IMInfraIS3Control.StopScan()
        {
            try
            {
                this.uimaster.StopScan(this.selfID);
            }
            catch (Exception ex)
            {
                _guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        void IMInfraIS3Control.Unregister()
        {
            try
            {
                this.uimaster.UnRegister(this.selfID);
            }
            catch (Exception ex)
            {
                _guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        void IMInfraIS3Control.Command(ServiceCmd cmd, string param1, string param2)
        {
            try
            {
                this.uimaster.Command(this.selfID, cmd, param1, param2);
            }
            catch (Exception ex)
            {
                _guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        /// <summary>
        /// Liveness ping for this client ID; a failure is traced and then reaches the caller.
        /// </summary>
        void IMInfraIS3Control.IsAlive()
        {
            try
            {
                this.uimaster.IsAlive(this.selfID);
            }
            catch (Exception ex)
            {
                _guiDebugTracer.TraceException(ex);
                throw;
            }
        }

        #endregion
    }
}
