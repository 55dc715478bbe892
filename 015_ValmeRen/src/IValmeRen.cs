using System;
using ValmeRen.MInfraIS3IFProxy;
using ValmeRen.UserModeAgent;

namespace ValmeRen {
    /// <summary>
    /// Adds events for the locally collected memory, disk performance and processor data to the
    /// service events.
    /// </summary>
    public interface IMInfraIS3Events : MInfraIS3IFProxy.IMInfraIS3Events {
        event EventHandler<ValmeRen.MInfraIS3IFProxy.MISCBCustomEventArgs<MInfraIS3IF.Info.MIO_Memory>> MemoryReceived_Changed;
        event EventHandler<ValmeRen.MInfraIS3IFProxy.MISCBCustomEventArgs<MInfraIS3IF.Info.MIO_PhysDiskPerformance[]>> PhysDiskPerformanceListReceived_Changed;
        event EventHandler<ValmeRen.MInfraIS3IFProxy.MISCBCustomEventArgs<MInfraIS3IF.Info.MIO_Processor[]>> ProcessorListReceived_Changed;
    }
    
    /// <summary>
    /// Gives the latest received data as arrays, one kind of data per method.
    /// </summary>
    public interface IMInfraIS3GetMIOLists {
        MInfraIS3IF.Info.MIO_Memory[] GetMIO_MemoryList();
        MInfraIS3IF.Info.MIO_Processor[] GetMIO_ProcessorList();
        MInfraIS3IF.Info.MIO_PhysDiskPerformance[] GetMIO_PhysDiskPerformanceList();
        MInfraIS3IF.Info.MIO_PhysDisk[] GetMIO_PhysDiskList();
        MInfraIS3IF.Info.MIO_UPnPRtr[] GetMIO_UPnPRtrList();
    }

    public interface IValmeRen {
        ValmeRen.IMInfraIS3Events MInfraIS3Events { get; }
        IMInfraIS3GetMIOLists MInfraIS3Lists{get; }
        IMInfraIS3Control MInfraIS3Control { get; }
    }

    public interface IValmeRenFactory {
        IValmeRen CreateValmeRen(MInfraIS3IF.ClientType clientType, MInfraIS3IF.IFVersion interfaceVersion);
        /// <summary>
        /// A factory method for a proxy that also collects local performance data.
        /// </summary>
        IValmeRen CreateValmeRenWithLocalPerf(MInfraIS3IF.ClientType clientType, MInfraIS3IF.IFVersion interfaceVersion);
    }

    /// <summary>
    /// Adds callbacks for the memory and disk performance data the service does not send.
    /// </summary>
    public interface IUserModeAgentCallback : MInfraIS3IF.IClientInfoCallback{
        void MemoryReceived(MInfraIS3IF.Info.MIO_Memory memory);
        void PhysDiskPerformanceListReceived(MInfraIS3IF.Info.MIO_PhysDiskPerformance[] physDiskPerformanceList);
    }
}
