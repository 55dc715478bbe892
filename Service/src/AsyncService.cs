using System;
using System.Collections.Generic;
using System.Threading;
using CarrierServiceInterface;
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2;
using Interfaces;
using ValmeRen;

namespace Service
{
    /// <summary>
    /// Connects to the connection service (MInfraIS2, with cache) and to the MInfraIS3 service on
    /// a worker thread, starts their scans and tells the registered handlers the state of each
    /// connection. Until a connection is initialized, the DoOnlyIf... calls do nothing.
    /// </summary>
    public sealed class AsyncService : IAsyncService
    {
        /// <summary>
        /// Priority of the scans asked for (1: one second between the local perf-data samples).
        /// </summary>
        private const int ScanPrio = 1;

        private readonly object m_lock = new object();
        private IServiceInterfaceFactory m_is2Factory;
        private IValmeRenFactory m_is3Factory;
        private ITrace m_tracer;

        private IServiceInterface m_is2;
        private IValmeRen m_is3;
        private ServiceConnectionState m_is2State = ServiceConnectionState.NotConnected;
        private ServiceConnectionState m_is3State = ServiceConnectionState.NotConnected;
        private List<ServiceStateSignal> m_is2Handlers = new List<ServiceStateSignal>();
        private List<ServiceStateSignal> m_is3Handlers = new List<ServiceStateSignal>();
        private Thread m_thread;

        public AsyncService(IServiceInterfaceFactory is2Factory, IValmeRenFactory is3Factory, ITraceFactory tFactory)
        {
            ParameterTester.TestObjectArgumentsOnNull(is2Factory, is3Factory, tFactory);
            m_is2Factory = is2Factory;
            m_is3Factory = is3Factory;
            m_tracer = tFactory.GetDebugTracer();
        }

        /// <summary>
        /// Connects on a background thread; a second call while connected does nothing.
        /// </summary>
        public void StartAsync()
        {
            lock (m_lock)
            {
                if (m_thread != null)
                {
                    return;
                }
                m_thread = new Thread(Connect);
                m_thread.IsBackground = true;
                m_thread.Name = "AsyncService";
                m_thread.Start();
            }
        }

        /// <summary>
        /// Waits for a running connect, then stops the scans and closes both connections.
        /// </summary>
        public void Stop()
        {
            Thread thread;
            lock (m_lock)
            {
                thread = m_thread;
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
            IServiceInterface is2;
            IValmeRen is3;
            lock (m_lock)
            {
                is2 = m_is2;
                is3 = m_is3;
                m_is2 = null;
                m_is3 = null;
                m_thread = null;
            }
            if (is2 != null)
            {
                Try(() => is2.Control.StopScan());
                Try(() => is2.Dispose());
                SetState(ref m_is2State, m_is2Handlers, ServiceConnectionState.NotConnected);
            }
            if (is3 != null)
            {
                Try(() => is3.MInfraIS3Control.StopScan());
                Try(() => is3.MInfraIS3Control.Unregister());
                SetState(ref m_is3State, m_is3Handlers, ServiceConnectionState.NotConnected);
            }
        }

        private void Connect()
        {
            SetState(ref m_is2State, m_is2Handlers, ServiceConnectionState.Connecting);
            try
            {
                IServiceInterface is2 = m_is2Factory.CreateServiceInterfaceWithCache(ClientType.ClientInfoConsumer, IFVersion.V101);
                lock (m_lock)
                {
                    m_is2 = is2;
                }
                SetState(ref m_is2State, m_is2Handlers, ServiceConnectionState.Connected);
                is2.Control.StartScan(ScanPrio, is2.Control.CreateStartScanParams());
                SetState(ref m_is2State, m_is2Handlers, ServiceConnectionState.Initialized);
            }
            catch (Exception e)
            {
                m_tracer.TraceException(e);
                SetState(ref m_is2State, m_is2Handlers, ServiceConnectionState.ServiceCommunicationError);
            }

            SetState(ref m_is3State, m_is3Handlers, ServiceConnectionState.Connecting);
            try
            {
                IValmeRen is3 = m_is3Factory.CreateValmeRenWithLocalPerf(MInfraIS3IF.ClientType.ClientInfoConsumer, MInfraIS3IF.IFVersion.V12);
                lock (m_lock)
                {
                    m_is3 = is3;
                }
                SetState(ref m_is3State, m_is3Handlers, ServiceConnectionState.Connected);
                is3.MInfraIS3Control.StartScan(ScanPrio, new MInfraIS3IF.StartScanParams());
                SetState(ref m_is3State, m_is3Handlers, ServiceConnectionState.Initialized);
            }
            catch (Exception e)
            {
                m_tracer.TraceException(e);
                SetState(ref m_is3State, m_is3Handlers, ServiceConnectionState.ServiceCommunicationError);
            }
        }

        private void Try(Action act)
        {
            try
            {
                act();
            }
            catch (Exception e)
            {
                m_tracer.TraceException(e);
            }
        }

        private void SetState(ref ServiceConnectionState field, List<ServiceStateSignal> handlers, ServiceConnectionState state)
        {
            ServiceStateSignal[] toCall;
            lock (m_lock)
            {
                field = state;
                toCall = handlers.ToArray();
            }
            foreach (ServiceStateSignal handler in toCall)
            {
                Try(() => handler(state));
            }
        }

        private void RegisterOrCall(ServiceStateSignal method, List<ServiceStateSignal> handlers, Func<ServiceConnectionState> state)
        {
            bool initialized;
            lock (m_lock)
            {
                initialized = state() == ServiceConnectionState.Initialized;
                if (!handlers.Contains(method))
                {
                    handlers.Add(method);
                }
            }
            if (initialized)
            {
                method(ServiceConnectionState.Initialized);
            }
        }

        private void Unregister(ServiceStateSignal method, List<ServiceStateSignal> handlers)
        {
            lock (m_lock)
            {
                handlers.Remove(method);
            }
        }

        #region IAsyncService
        public void RegisterOrCallInitializationHandler(ServiceStateSignal method)
        {
            RegisterOrCall(method, m_is2Handlers, () => m_is2State);
        }

        public void UnregisterInitializationHandler(ServiceStateSignal method)
        {
            Unregister(method, m_is2Handlers);
        }

        public void RegisterOrCallInitializationHandlerForMInfraIS3(ServiceStateSignal method)
        {
            RegisterOrCall(method, m_is3Handlers, () => m_is3State);
        }

        public void UnregisterInitializationHandlerForMInfraIS3(ServiceStateSignal method)
        {
            Unregister(method, m_is3Handlers);
        }

        private IServiceInterface InitializedIS2
        {
            get
            {
                lock (m_lock)
                {
                    return m_is2State == ServiceConnectionState.Initialized ? m_is2 : null;
                }
            }
        }

        private IValmeRen InitializedIS3
        {
            get
            {
                lock (m_lock)
                {
                    return m_is3State == ServiceConnectionState.Initialized ? m_is3 : null;
                }
            }
        }

        public void DoOnlyIfMInfraIS2IsInitialized(Action<IServiceInterface> act)
        {
            IServiceInterface is2 = InitializedIS2;
            if (is2 != null)
            {
                act(is2);
            }
        }

        public TRet DoOnlyIfMInfraIS2IsInitialized<TRet>(Func<IServiceInterface, TRet> act, TRet defaultInstead)
        {
            IServiceInterface is2 = InitializedIS2;
            return is2 != null ? act(is2) : defaultInstead;
        }

        public void DoOnlyIfMInfraIS3IsInitialized(Action<IValmeRen> act)
        {
            IValmeRen is3 = InitializedIS3;
            if (is3 != null)
            {
                act(is3);
            }
        }

        public TRet DoOnlyIfMInfraIS3IsInitialized<TRet>(Func<IValmeRen, TRet> act, TRet defaultInstead)
        {
            IValmeRen is3 = InitializedIS3;
            return is3 != null ? act(is3) : defaultInstead;
        }
        #endregion

        #region IServiceInterface, IValmeRen: the connections themselves, null until connected
        public IServiceEvents ServiceEvents
        {
            get { IServiceInterface is2 = m_is2; return is2 != null ? is2.ServiceEvents : null; }
        }

        public IGetCMIOBLists Lists
        {
            get { IServiceInterface is2 = m_is2; return is2 != null ? is2.Lists : null; }
        }

        public IServiceControl Control
        {
            get { IServiceInterface is2 = m_is2; return is2 != null ? is2.Control : null; }
        }

        public Guid guid
        {
            get { IServiceInterface is2 = m_is2; return is2 != null ? is2.guid : Guid.Empty; }
        }

        public bool HasSameIdentifier(IIdentifier id)
        {
            IServiceInterface is2 = m_is2;
            return is2 != null && is2.HasSameIdentifier(id);
        }

        public IMInfraIS3Events MInfraIS3Events
        {
            get { IValmeRen is3 = m_is3; return is3 != null ? is3.MInfraIS3Events : null; }
        }

        public IMInfraIS3GetMIOLists MInfraIS3Lists
        {
            get { IValmeRen is3 = m_is3; return is3 != null ? is3.MInfraIS3Lists : null; }
        }

        public ValmeRen.MInfraIS3IFProxy.IMInfraIS3Control MInfraIS3Control
        {
            get { IValmeRen is3 = m_is3; return is3 != null ? is3.MInfraIS3Control : null; }
        }

        public void Dispose()
        {
            Stop();
        }
        #endregion
    }
}
