/*
 * Defines typed change events for client commands, service state, physical disk arrays and router
 * info, plus a factory that creates IMInfraIS3 instances.
 */
using System;
using System.Collections.Concurrent;

namespace ValmeRen.MInfraIS3IFProxy {
  public interface IMInfraIS3Events {

    event EventHandler<ClientCommandEventArgs> ClientCommand_Changed;
    event EventHandler<MISCBCustomEventArgs<MInfraIS3IF.MIO_ServiceState>> InfoServiceState_Changed;
    event EventHandler<MISCBCustomEventArgs<MInfraIS3IF.Info.MIO_PhysDisk[]>> PhysDiskListReceived_Changed;
    event EventHandler<MISCBCustomEventArgs<MInfraIS3IF.Info.MIO_UPnPRtr>> UPnPRtrReceived_Changed;

  }

  public interface IMInfraIS3Factory {

    /// <summary>
    /// The caller picks the client type and interface version when creating the instance.
    /// </summary>
    IMInfraIS3 CreateServiceProxy(MInfraIS3IF.ClientType clientType, MInfraIS3IF.IFVersion interfaceVersion);

  }


}
