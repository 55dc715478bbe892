using System.ServiceModel;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Callback contract the service uses to push processor, disk performance and memory data to
    /// the agent.
    /// </summary>
    public interface IAgentPerfDataCallback
    {
        // fire event from service to Agent for getting Info-Service-Detail-Data
        void ProcessorListReceived(MInfraIS3IF.Info.MIO_Processor[] processorList);
        void PhysDiskPerformanceListReceived(MInfraIS3IF.Info.MIO_PhysDiskPerformance[] physDiskPerformanceList);
        void MemoryReceived(MInfraIS3IF.Info.MIO_Memory memory);
    }

}
