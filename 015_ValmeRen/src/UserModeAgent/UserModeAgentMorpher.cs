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
        /// Connect, StartLocalScan, StopLocalScan and LocalCommand do nothing here.
        /// </summary>
        void IMorpher.Connect(IMInfraIS3 service) {

        }

        void IMorpher.StartLocalScan(int prio, bool usePhysDiskCounter, bool useProcessorCounter, bool useMemoryCounter) {

        }

        void IMorpher.StopLocalScan() {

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

        }
    }
}
