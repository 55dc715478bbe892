using System;
using MInfraIS3IF;
using ValmeRen.MInfraIS3IFProxy;
using ValmeRen.UserModeAgent;
using Fendavel.CommonUtils;

namespace ValmeRen
{
    /// <summary>
    /// Creates the MInfraIS3 proxy: the service proxy (registered at once) behind the events, the
    /// list getter and the control of one IValmeRen. With local perf, the data the service does
    /// not measure (memory always) is measured by the user mode agent when a scan starts.
    /// </summary>
    public sealed class ValmeRenFactory : IValmeRenFactory
    {
        private ITraceFactory m_traceFactory;

        private ValmeRenFactory(ITraceFactory traceFactory)
        {
            m_traceFactory = traceFactory;
        }

        public static IValmeRenFactory CreateValmeRenFactory(ITraceFactory traceFactory)
        {
            ParameterTester.TestObjectArgumentsOnNull(traceFactory);
            return new ValmeRenFactory(traceFactory);
        }

        IValmeRen IValmeRenFactory.CreateValmeRen(ClientType clientType, IFVersion interfaceVersion)
        {
            return Create(clientType, interfaceVersion, false);
        }

        IValmeRen IValmeRenFactory.CreateValmeRenWithLocalPerf(ClientType clientType, IFVersion interfaceVersion)
        {
            return Create(clientType, interfaceVersion, true);
        }

        private IValmeRen Create(ClientType clientType, IFVersion interfaceVersion, bool withLocalPerf)
        {
            Guid id = Guid.NewGuid();
            MIOEventDispatcher dispatcher = MIOEventDispatcher.CreateMIOEventDispatcher(id);
            UserModeAgentMorpher morpher = new UserModeAgentMorpher(dispatcher, m_traceFactory.GetDebugTracer(), withLocalPerf);
            IMInfraIS3Control control = ServiceProxyEx.Create(m_traceFactory, morpher, id, clientType, interfaceVersion, Environment.UserName);
            control.Register();
            return new Proxy.ValmeRen(id, dispatcher, morpher, control);
        }
    }
}
