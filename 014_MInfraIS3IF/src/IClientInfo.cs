using System;
using System.ServiceModel;

namespace MInfraIS3IF
{
  /// <summary>
  /// Main service interface.
  /// </summary>
  [ServiceContract(CallbackContract = typeof(IClientInfoCallback), Namespace = "Fendavel.MInfraIS3")]
  public interface IClientInfo
  {
    /// <summary>
    /// Defines the common interface method for client to service object registration.
    /// 
    /// Client details can be provided via version and the User string. The service
    /// can check within its register call back if the version is ok as well as support 
    /// other user(s) that connect simultanously with the same client-type.
    /// </summary>
    /// <returns>ClientRegisterReturn.OK of the service registered the Calback interface properly with provided requestID</returns>
    [OperationContract]
    ClientRegisterReturn Register(Guid id, ClientType clientType, String version, String user);

    /// <summary>
    /// Triggers the service to start an interface scan.
    /// 
    /// Each client has to start its own cycle via this method. However multi-clients
    /// will still trigger only one scanning.
    ///
    /// The start scan params can be used to precisely limit the to be scanned objects
    /// </summary>
    [OperationContract]
    void StartScan(Guid id, Int32 prio, StartScanParams startScanParams);

    /// <summary>
    /// Force stopping any scan operation(s) for the supplied client GUID
    /// </summary>
    [OperationContract]
    void StopScan(Guid id);

    /// <summary>
    /// Change the util prio of the supplied client GUID
    /// </summary>
    [OperationContract]
    void ChangePrio(Guid id, Int32 prio);

    /// <summary>
    /// Unregister dedicated GUID, will delete all services, worker threads, GUID-event handles
    /// </summary>
    /// <param name="id"></param>
    [OperationContract]
    void UnRegister(System.Guid id);

    /// <summary>
    /// This interface method can be used to trigger a keep alive based upon the UPnP interface.
    /// 
    /// After the call of this method the service will reset a keep alive timeout, for that GUID instance.
    /// 
    /// If the keep alive timeout expires the complete client data will be deleted
    /// </summary>
    /// <param name="id"></param>
    [OperationContract]
    void IsAlive(Guid id);

    /// <summary>
    /// This common interface method provides additional service state sepecific functionality.
    /// Please refer to the detailed command enumeration description.
    /// </summary>
    [OperationContract]
    void Command(Guid id, ServiceCmd cmd, String param1, String param2);

    /// <summary>
    /// Select the pro actively published object mask.
    /// </summary>
    [OperationContract]
    CommonReturn SelectMask(Guid id, MIObjectMask mask);

  }
}
