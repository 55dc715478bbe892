using Fendavel.CommonUtils;
using MInfraIS3IF;
using ValmeRen.MInfraIS3IFProxy;
using MInfraIS3IF.Info;

namespace ValmeRen.UserModeAgent {
    /// <summary>
    /// Connects the proxy to the user callback; lists and callbacks go through one
    /// MIOCallbackCollector.
    /// </summary>
    internal sealed class UserModeAgentMorpher : IMorpher, IMorpheableMInfraIS3, IMInfraIS3GetMIOLists
    {
        private ITrace guiDebugTracer;
        private IUserModeAgentCallback _incall;
        private IMInfraIS3GetMIOLists _iincall;
        private bool _withLocalPerf;
        private IMInfraIS3 _service;
        private IAgentAdapter _agent;

        public UserModeAgentMorpher(IUserModeAgentCallback userCallback, ITrace tracer, bool withLocalPerf)
            : this(userCallback, tracer)
        {
            _withLocalPerf = withLocalPerf;
        }

        public UserModeAgentMorpher(IUserModeAgentCallback userCallback, ITrace tracer)
        {

            ParameterTester.TestObjectArgumentsOnNull(userCallback, tracer);

            this.guiDebugTracer = tracer;

            // One collector serves as both the callback and the list source, so both see the same
            // data.
            var z = new MIOCallbackCollector(userCallback, this);
            _incall = z;
            _iincall = z;
        }

        /// <summary>
        /// With local perf, StartLocalScan starts the user mode agent (created on first use), whose
        /// data reaches the user callback through the collector; StopLocalScan and LocalCommand
        /// go to that agent. Without local perf they do nothing.
        /// </summary>
        void IMorpher.Connect(IMInfraIS3 service) {
            _service = service;
        }

        void IMorpher.StartLocalScan(int prio, bool usePhysDiskCounter, bool useProcessorCounter, bool useMemoryCounter) {
            if (!_withLocalPerf) {
                return;
            }
            if (_agent == null) {
                _agent = new UserModeAgentWrapper(_incall, guiDebugTracer);
                _agent.Init(_service);
            }
            _agent.Start(prio, usePhysDiskCounter, useProcessorCounter, useMemoryCounter);
        }

        void IMorpher.StopLocalScan() {
            if (_agent != null) {
                _agent.Abort();
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public IMInfraIS3 Morphee() {
            return null;
        }

        IUserModeAgentCallback IMorpher.GetCallback() {
            return _incall;
        }       

        MIO_Memory[] IMInfraIS3GetMIOLists.GetMIO_MemoryList()
        {
            return _iincall.GetMIO_MemoryList();
        }

        MIO_Processor[] IMInfraIS3GetMIOLists.GetMIO_ProcessorList()
        {
            return _iincall.GetMIO_ProcessorList();
        }

        MIO_PhysDiskPerformance[] IMInfraIS3GetMIOLists.GetMIO_PhysDiskPerformanceList()
        {
            return _iincall.GetMIO_PhysDiskPerformanceList();
        }

        MIO_PhysDisk[] IMInfraIS3GetMIOLists.GetMIO_PhysDiskList()
        {
            return _iincall.GetMIO_PhysDiskList();
        }

        MIO_UPnPRtr[] IMInfraIS3GetMIOLists.GetMIO_UPnPRtrList()
        {
            return _iincall.GetMIO_UPnPRtrList();
        }

        void IMorpher.LocalCommand(MInfraIS3IF.ServiceCmd cmd, string param1, string param2)
        {
            if (_agent != null) {
                _agent.Command(cmd, param1, param2);
            }
        }
    }
}
