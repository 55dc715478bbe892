using MInfraIS3IF.Info;
using MInfraIS3IF;

using ValmeRen.MInfraIS3IFProxy;
using ValmeRen.UserModeAgent.Scan;
using Fendavel.CommonUtils;

using AO.Common;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Adapts the performance data host to the agent interfaces and serves the MIO lists through
    /// the wrapped callback.
    /// </summary>
    sealed class UserModeAgentWrapper : IAgentAdapter, IAgentBaseMainProtected<IAgentPerfDataCallback>, IMInfraIS3Holder, IMInfraIS3GetMIOLists
    {
        private ITrace tracer;
        private IUserModeAgentCallback cbk;
        private IMInfraIS3GetMIOLists getter;
        private PerfDataHost pdHost;
        private IMInfraIS3 ims3;

        private AgentState state;
        private int lastError;
        private int abortTimeout = 500;

        public UserModeAgentWrapper(IUserModeAgentCallback cbk, ITrace tracer)
        {
            ParameterTester.TestObjectArgumentsOnNull(cbk, tracer);
            this.tracer = tracer;
            // The raw callback is wrapped once, and the same wrapper serves as both the callback
            // and the list getter, so both see the same state.
            AgentCallback acbk = new AgentCallback(cbk, this);

            this.cbk = acbk;
            getter = acbk;
        }

        public IMInfraIS3 GetMInfraIS3()
        {
            return ims3;
        }

        /// <summary>
        /// Must be called before Start, Abort or Command, since those use pdHost, which is created
        /// only here.
        /// </summary>
        void IAgentAdapter.Init(IMInfraIS3 ims3)
        {
            this.ims3 = ims3;
            this.pdHost = new PerfDataHost(this);
            pdHost.Init();
        }

        void IAgentAdapter.Start(int agentId, bool bLoop, bool bFull, bool bAsync)
        {
            pdHost.StartScan(agentId, bFull, bLoop, bAsync);
        }

        void IAgentAdapter.Abort()
        {
            // The abort result is ignored and no state change is made here.
            AgentReturn ar = pdHost.Abort();
        }

        IUserModeAgentCallback IAgentAdapter.GetAgentCallback()
        {
            return cbk;
        }

        void IAgentAdapter.Command(ServiceCmd cmd, string strSid, string strParam)
        {
            // Only these commands go to the performance data host; any other command is silently
            // ignored.
            switch (cmd)
            {
                case ServiceCmd.PhysDisk_ForceStart:
                case ServiceCmd.PhysDisk_ForceStop:
                case ServiceCmd.Processor_ForceStart:
                case ServiceCmd.Processor_ForceStop:
                case ServiceCmd.Memory_ForceStart:
                case ServiceCmd.Memory_ForceStop:
                    pdHost.Command(cmd, strSid, strParam);
                    break;
            }
        }

        IAgentPerfDataCallback IAgentBaseMainProtected<IAgentPerfDataCallback>.GetCallbackInstance()
        {
            // Cast fails if the wrapper does not also implement IAgentPerfDataCallback.
            return (IAgentPerfDataCallback)cbk;
        }

        bool IAgentBaseMainProtected<IAgentPerfDataCallback>.SetState(AgentState state)
        {
            // Any state is accepted without transition checks, and the call always reports
            // success.
            this.state = state;

            return true;
        }

        string IAgentBaseMainProtected<IAgentPerfDataCallback>.GetShortSessionID()
        {
            // This adapter has no session, so the invalid marker is always returned.
            return Const_.invalidShortSessionId;
        }

        AgentState IAgentBaseMainProtected<IAgentPerfDataCallback>.GetState()
        {
            return state;
        }

        /// <summary>
        /// Value is stored without range checks; the default is 500.
        /// </summary>
        void IAgentBaseMainProtected<IAgentPerfDataCallback>.SetAbortTimeout(int abortTimeout)
        {
            this.abortTimeout = abortTimeout;
        }

        int IAgentBaseMainProtected<IAgentPerfDataCallback>.GetAbortTimeout()
        {
            return abortTimeout;
        }

        void IAgentBaseMainProtected<IAgentPerfDataCallback>.SetLastError(int lastError)
        {
            this.lastError = lastError;
        }

        #region ValmeRen.IMInfraIS3GetMIOLists

        MIO_Memory[] IMInfraIS3GetMIOLists.GetMIO_MemoryList()
        {
            return getter.GetMIO_MemoryList();
        }

        MIO_Processor[] IMInfraIS3GetMIOLists.GetMIO_ProcessorList()
        {
            return getter.GetMIO_ProcessorList();
        }

        MIO_PhysDiskPerformance[] IMInfraIS3GetMIOLists.GetMIO_PhysDiskPerformanceList()
        {
            return getter.GetMIO_PhysDiskPerformanceList();
        }

        MIO_PhysDisk[] IMInfraIS3GetMIOLists.GetMIO_PhysDiskList()
        {
            return getter.GetMIO_PhysDiskList();
        }

        MIO_UPnPRtr[] IMInfraIS3GetMIOLists.GetMIO_UPnPRtrList()
        {
            return getter.GetMIO_UPnPRtrList();
        }

        #endregion ValmeRen.IMInfraIS3GetMIOLists
    }
}
