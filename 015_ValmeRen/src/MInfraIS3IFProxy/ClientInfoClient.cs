using System;
using System.ServiceModel;
using MInfraIS3IF;
using MInfraIS3IF.Info;
using Fendavel.CommonUtils;
using ValmeRen.UserModeAgent;

namespace ValmeRen.MInfraIS3IFProxy
{
    /// <summary>
    /// Client side of the MInfraIS3 service (MInfraIS3IF.IClientInfo) over the named pipe. The
    /// connection is made on the first request; a faulted channel is rebuilt on the next request,
    /// and the registration, a running scan and the selected mask are replayed on it.
    /// </summary>
    public sealed class ClientInfoClient : IClientInfo, IDisposable
    {
        #region members

        Guid _registerClientGUID;
        bool _connectionRegistered;
        bool _scanning;
        int _scanningPrio;
        StartScanParams _scanningParam;

        ClientType _regClientType;
        string _regVersion;
        string _regUserName;

        MIObjectMask _objectMask;

        ITrace _tracer;
        ClientInfoCallback _callback;
        ServiceChannelFactory<IClientInfo, InstanceContext, ClientInfoCallback> _factory;
        IClientInfo _channel;

        #endregion members

        #region construction/destruction

        public ClientInfoClient(MInfraIS3IF.IClientInfoCallback ccb, ITrace tracer)
        {
            ParameterTester.TestObjectArgumentsOnNull(ccb, tracer);
            _tracer = tracer;
            _callback = new ClientInfoCallback(ccb);
            _factory = new ServiceChannelFactory<IClientInfo, InstanceContext, ClientInfoCallback>(_callback, ABC.BindingType.NetNamedPipe);
        }

        public void Dispose()
        {
            ICommunicationObject comObject = _channel as ICommunicationObject;
            if (comObject != null)
            {
                try
                {
                    comObject.Close();
                }
                catch (CommunicationException) { }
                catch (TimeoutException) { }
            }
            _channel = null;
            if (_factory != null)
            {
                _factory.Close();
            }
            _factory = null;
        }

        #endregion construction/destruction

        #region helper methods

        IClientInfo Channel
        {
            get
            {
                ICommunicationObject comObj = _channel as ICommunicationObject;
                if (_channel != null && (comObj == null || comObj.State == CommunicationState.Faulted))
                {
                    _tracer.Writeline("MInfraIS3 ClientInfoClient.Channel: channel faulted");
                    if (comObj != null)
                    {
                        comObj.Abort();
                    }
                    _channel = null;
                    if (_registerClientGUID != Guid.Empty)
                    {
                        _connectionRegistered = true;
                    }
                }
                if (_channel == null)
                {
                    _channel = _factory.CreateChannel();
                    if (_connectionRegistered)
                    {
                        try
                        {
                            _channel.Register(_registerClientGUID, _regClientType, _regVersion, _regUserName);
                            if (_scanning)
                            {
                                _channel.StartScan(_registerClientGUID, _scanningPrio, _scanningParam);
                            }
                            if (_objectMask != MIObjectMask.None)
                            {
                                _channel.SelectMask(_registerClientGUID, _objectMask);
                            }
                        }
                        catch (Exception e)
                        {
                            // restoring is optional; the next request reports a lasting fault
                            _tracer.TraceException(e);
                        }
                    }
                }
                return _channel;
            }
        }

        #endregion helper methods

        #region IClientInfo Members

        ClientRegisterReturn IClientInfo.Register(Guid id, ClientType clientType, string version, string user)
        {
            _registerClientGUID = id;
            _regClientType = clientType;
            _regVersion = version;
            _regUserName = user;
            try
            {
                return Channel.Register(id, clientType, version, user);
            }
            catch (CommunicationObjectFaultedException e)
            {
                _tracer.Writeline("MInfraIS3 ClientInfoClient.Register: " + e.Message);
                return Channel.Register(id, clientType, version, user);
            }
        }

        void IClientInfo.StartScan(Guid id, int prio, StartScanParams startScanParams)
        {
            try
            {
                Channel.StartScan(id, prio, startScanParams);
            }
            catch (CommunicationObjectFaultedException e)
            {
                _tracer.Writeline("MInfraIS3 ClientInfoClient.StartScan: " + e.Message);
                Channel.StartScan(id, prio, startScanParams);
            }
            _scanningPrio = prio;
            _scanningParam = startScanParams;
            _scanning = true;
        }

        void IClientInfo.StopScan(Guid id)
        {
            try
            {
                Channel.StopScan(id);
            }
            catch (CommunicationObjectFaultedException e)
            {
                _tracer.Writeline("MInfraIS3 ClientInfoClient.StopScan: " + e.Message);
                Channel.StopScan(id);
            }
            _scanning = false;
        }

        void IClientInfo.ChangePrio(Guid id, int prio)
        {
            _scanningPrio = prio;
            try
            {
                Channel.ChangePrio(id, prio);
            }
            catch (CommunicationObjectFaultedException e)
            {
                _tracer.Writeline("MInfraIS3 ClientInfoClient.ChangePrio: " + e.Message);
                Channel.ChangePrio(id, prio);
            }
        }

        void IClientInfo.UnRegister(Guid id)
        {
            _connectionRegistered = false;
            _registerClientGUID = Guid.Empty;
            try
            {
                Channel.UnRegister(id);
            }
            catch (CommunicationObjectFaultedException e)
            {
                _tracer.Writeline("MInfraIS3 ClientInfoClient.UnRegister: " + e.Message);
                Channel.UnRegister(id);
            }
        }

        void IClientInfo.IsAlive(Guid id)
        {
            // No calls are made while the application domain unloads.
            if (AppDomain.CurrentDomain.IsFinalizingForUnload())
            {
                return;
            }
            try
            {
                Channel.IsAlive(id);
            }
            catch (CommunicationObjectFaultedException e)
            {
                _tracer.Writeline("MInfraIS3 ClientInfoClient.IsAlive: " + e.Message);
                Channel.IsAlive(id);
            }
        }

        void IClientInfo.Command(Guid id, ServiceCmd cmd, string param1, string param2)
        {
            try
            {
                Channel.Command(id, cmd, param1, param2);
            }
            catch (CommunicationObjectFaultedException e)
            {
                _tracer.Writeline("MInfraIS3 ClientInfoClient.Command: " + e.Message);
                Channel.Command(id, cmd, param1, param2);
            }
        }

        CommonReturn IClientInfo.SelectMask(Guid id, MIObjectMask mask)
        {
            // Stored before the call so the mask is replayed on reconnect even if this call fails.
            _objectMask = mask;
            try
            {
                return Channel.SelectMask(id, mask);
            }
            catch (CommunicationObjectFaultedException e)
            {
                _tracer.Writeline("MInfraIS3 ClientInfoClient.SelectMask: " + e.Message);
                return Channel.SelectMask(id, mask);
            }
        }

        #endregion IClientInfo Members
    }

    /// <summary>
    /// Forwards the callbacks of the service to the client's callback implementation, outside the
    /// GUI synchronization context.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, UseSynchronizationContext = false)]
    public sealed class ClientInfoCallback : MInfraIS3IF.IClientInfoCallback
    {
        MInfraIS3IF.IClientInfoCallback _callback;

        public ClientInfoCallback(MInfraIS3IF.IClientInfoCallback ccb)
        {
            _callback = ccb;
        }

        void MInfraIS3IF.IClientInfoCallback.RequestAlive(MIO_ServiceState serviceState)
        {
            _callback.RequestAlive(serviceState);
        }

        void MInfraIS3IF.IClientInfoCallback.ClientCommand(Guid guid, ClientCommand cmd, string param1, string param2)
        {
            _callback.ClientCommand(guid, cmd, param1, param2);
        }

        void MInfraIS3IF.IClientInfoCallback.InfoServiceState(MIO_ServiceState serviceState)
        {
            _callback.InfoServiceState(serviceState);
        }

        void MInfraIS3IF.IClientInfoCallback.PhysDiskListReceived(MIO_PhysDisk[] physDiskList)
        {
            _callback.PhysDiskListReceived(physDiskList);
        }

        void MInfraIS3IF.IClientInfoCallback.ProcessorListReceived(MIO_Processor[] processorList)
        {
            _callback.ProcessorListReceived(processorList);
        }

        void MInfraIS3IF.IClientInfoCallback.UPnPRtrReceived(MIO_UPnPRtr uPnPRtr)
        {
            _callback.UPnPRtrReceived(uPnPRtr);
        }
    }
}
