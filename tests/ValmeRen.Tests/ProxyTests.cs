using System;
using MInfraIS3IF;
using MInfraIS3IF.Info;
using ValmeRen.MInfraIS3IFProxy;
using ValmeRen.UserModeAgent;
using Shared.Tests;
using Xunit;

namespace ValmeRen.Tests
{
    /// <summary>
    /// J19 (MInfraIS3): registration with the service and the service's callbacks reaching the
    /// dispatcher and the lists the items read. The tests play the service's side.
    /// </summary>
    public class ProxyTests
    {
        /// <summary>
        /// The service end of the contract: answers Register with the given result.
        /// </summary>
        sealed class Service : IClientInfo
        {
            public ClientRegisterReturn Answer;
            public Exception Failure;
            public Guid RegisteredId;

            public ClientRegisterReturn Register(Guid id, ClientType clientType, string version, string user)
            {
                if (Failure != null) throw Failure;
                RegisteredId = id;
                return Answer;
            }
            public void StartScan(Guid id, int prio, StartScanParams startScanParams) { }
            public void StopScan(Guid id) { }
            public void ChangePrio(Guid id, int prio) { }
            public void UnRegister(Guid id) { }
            public void IsAlive(Guid id) { }
            public void Command(Guid id, ServiceCmd cmd, string param1, string param2) { }
            public CommonReturn SelectMask(Guid id, MIObjectMask mask) { return CommonReturn.OK; }
        }

        readonly Tracer m_tracer = new Tracer();

        [Theory]
        [InlineData(ClientRegisterReturn.OK)]
        [InlineData(ClientRegisterReturn.VersionNotSupported)]
        public void RegistrationIsAcceptedWhenTheServiceAgrees(ClientRegisterReturn answer)
        {
            Service service = new Service { Answer = answer };
            Guid id = Guid.NewGuid();

            ServiceControl.CreateInitializedServiceControl(m_tracer, service, id, ClientType.ClientInfoConsumer, IFVersion.V12, "user");

            Assert.Equal(id, service.RegisteredId);
        }

        [Fact]
        public void RefusedOrFailedRegistrationThrowsWithTheServiceAnswer()
        {
            Service busy = new Service { Answer = ClientRegisterReturn.DuplicateInstanceOtherUser };
            Service broken = new Service { Failure = new TimeoutException("no service") };

            var refused = Assert.Throws<MInfraIS3RegistrationException>(() =>
                ServiceControl.CreateInitializedServiceControl(m_tracer, busy, Guid.NewGuid(), ClientType.ClientInfoConsumer, IFVersion.V12, "user"));
            var failed = Assert.Throws<MInfraIS3RegistrationException>(() =>
                ServiceControl.CreateInitializedServiceControl(m_tracer, broken, Guid.NewGuid(), ClientType.ClientInfoConsumer, IFVersion.V12, "user"));

            Assert.Equal(ClientRegisterReturn.DuplicateInstanceOtherUser, refused.RegisterReturn);
            Assert.Equal(ClientRegisterReturn.DuplicateInstance, failed.RegisterReturn);
            Assert.Contains("no service", m_tracer.Lines);
        }

        [Fact]
        public void ServiceCallbacksReachTheDispatcherAndTheLists()
        {
            MIOEventDispatcher dispatcher = MIOEventDispatcher.CreateMIOEventDispatcher(Guid.NewGuid());
            UserModeAgentMorpher morpher = new UserModeAgentMorpher(dispatcher, m_tracer, true);
            // the callback object the channel hands the service's calls to, feeding the
            // collector the proxy forwards the service events to
            IClientInfoCallback service = new ClientInfoCallback(((IMorpher)morpher).GetCallback());
            IMInfraIS3GetMIOLists lists = morpher;
            MIO_PhysDisk[] disks = null;
            MIO_Processor[] processors = null;
            MIO_UPnPRtr router = null;
            ClientCommandEventArgs command = null;
            dispatcher.PhysDiskListReceived_Changed += (s, e) => disks = e.Data;
            dispatcher.ProcessorListReceived_Changed += (s, e) => processors = e.Data;
            dispatcher.UPnPRtrReceived_Changed += (s, e) => router = e.Data;
            dispatcher.ClientCommand_Changed += (s, e) => command = e;

            service.PhysDiskListReceived(new[] { new MIO_PhysDisk { InstanceName = "0 C:" } });
            service.ProcessorListReceived(new[] { new MIO_Processor { ProcessorID = "_Total", UsageTimePercent = 5 } });
            service.UPnPRtrReceived(new MIO_UPnPRtr { UDN = "uuid:a", ConnectionStatus = ConnectionStatus.Connected });
            service.UPnPRtrReceived(new MIO_UPnPRtr { UDN = "uuid:a", ConnectionStatus = ConnectionStatus.Disconnected });
            service.ClientCommand(Guid.Empty, ClientCommand.ShowInstance, "a", "b");

            Assert.Equal("0 C:", disks[0].InstanceName);
            Assert.Same(disks, lists.GetMIO_PhysDiskList());
            Assert.Same(processors, lists.GetMIO_ProcessorList());
            Assert.Equal(ConnectionStatus.Disconnected, router.ConnectionStatus);
            Assert.Same(router, Assert.Single(lists.GetMIO_UPnPRtrList()));
            Assert.Equal("b", command.Param2);
        }
    }
}
