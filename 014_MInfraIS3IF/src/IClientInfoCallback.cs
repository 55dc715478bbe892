using System;
using System.ServiceModel;
using MInfraIS3IF.Info;

namespace MInfraIS3IF
{
  /// <summary>
  /// All callbacks are one-way: the service does not wait, and client faults are not returned to
  /// it.
  /// </summary>
  public interface IClientInfoCallback
  {
    // This method will be used to trigger a keep alive on the client interface.
    // Since the client has to provide an CallbackHandler for the G_ClientInfoUnit GUID the publishing
    // feature is reduced to that dedicated process.
    [OperationContract(IsOneWay=true)]
    void RequestAlive(MIO_ServiceState serviceState);

    /// <summary>
    /// Common interface method of the service to issue a command to the client.
    /// Please refer to the enumeration ClientCommand for the details.
    /// </summary>
    [OperationContract(IsOneWay=true)]
    void ClientCommand(Guid guid, ClientCommand cmd, String param1, String param2);

    /// <summary>
    /// Carries the same state type as RequestAlive; either may be used to push state.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void InfoServiceState(MIO_ServiceState serviceState);

    /// <summary>
    /// Arrays may be empty; size is capped by MaxReceivedMessageSize.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void PhysDiskListReceived(MInfraIS3IF.Info.MIO_PhysDisk[] physDiskList);

    [OperationContract(IsOneWay = true)]
    void ProcessorListReceived(MInfraIS3IF.Info.MIO_Processor[] processorList);

    [OperationContract(IsOneWay = true)]
    void UPnPRtrReceived(MInfraIS3IF.Info.MIO_UPnPRtr uPnPRtr);
  }
}
