using MInfraIS3IF;
using ValmeRen.MInfraIS3IFProxy;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// The local (user mode) measuring agent: Init once with the service proxy, then Start and
    /// Abort scans; commands switch single measurements on or off.
    /// </summary>
    internal interface IAgentAdapter
    {
        void Init(IMInfraIS3 ims3);
        void Start(int prio, bool usePhysDiskCounter, bool useProcessorCounter, bool useMemoryCounter);
        void Abort();
        IUserModeAgentCallback GetAgentCallback();
        void Command(ServiceCmd cmd, string param1, string param2);
    }

    /// <summary>
    /// Gives the service proxy an agent was initialized with.
    /// </summary>
    internal interface IMInfraIS3Holder
    {
        IMInfraIS3 GetMInfraIS3();
    }
}
