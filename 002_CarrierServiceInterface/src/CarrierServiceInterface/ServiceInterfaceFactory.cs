using System;
using System.ServiceModel;

using Fendavel.CommonUtils;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.MSystemHlp;
using Fendavel.MSystemHlp.Web;
using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.SELROLIA.Firmware;

namespace CarrierServiceInterface
{
  /// <summary>
  /// Builds service interfaces that share one client id across the event dispatcher, the pipe
  /// client, the list getter and the service control, so every part addresses the same
  /// registration.
  /// </summary>
  public sealed class ServiceInterfaceFactory : IServiceInterfaceFactory
  {
    ITrace _tracer;

    ServiceInterfaceFactory(ITrace tracer)
    {
      _tracer = tracer;
    }

    /// <summary>
    /// Creates a factory that traces to the debug tracer of the given trace factory.
    /// </summary>
    /// <param name="tFactory"></param>
    /// <returns></returns>
    static public IServiceInterfaceFactory CreateServiceInterfaceFactory(ITraceFactory tFactory)
    {
      return(new ServiceInterfaceFactory(tFactory.GetDebugTracer()));
    }

    /// <summary>
    /// Creates a service interface without cache.
    /// </summary>
    /// <param name="clientType"></param>
    /// <param name="interfaceVersion"></param>
    public IServiceInterface CreateServiceInterface(ClientType clientType, IFVersion interfaceVersion)
    {
      _tracer.Writeline("CreateServiceInterface, Args: {0}, {1}", clientType, interfaceVersion);

      // A fresh id per interface; two interfaces created by one factory never share a
      // registration.
      Guid clientId = Guid.NewGuid();

      CMIOBEventDispatcher callback = CMIOBEventDispatcher.CreateCMIOBEventDispatcher(clientId);
      // Without a cache the dispatcher itself receives the service callbacks.
      MCommon.MInfraIS2.ClientInfoClient ciClient = new MCommon.MInfraIS2.ClientInfoClient(callback, _tracer);

      ListGetter listGetter = ListGetter.CreateListGetter(clientId, ciClient);

      // Created after the pipe client so the initialized control can register through it with the
      // same client id.
      IServiceControl serviceControl = 
        ServiceControl.CreateInitializedServiceControl(_tracer, ciClient, clientId, clientType, interfaceVersion, Environment.UserName);

      return(new ServiceInterface(clientId, callback, listGetter, serviceControl));
    }

    /// <summary>
    /// Creates a service interface whose lists are held in a cache.
    /// </summary>
    /// <param name="clientType"></param>
    /// <param name="interfaceVersion"></param>
    /// <returns></returns>
    public IServiceInterface CreateServiceInterfaceWithCache(ClientType clientType, IFVersion interfaceVersion)
    {
      _tracer.Writeline("CreateServiceInterface, Args: {0}, {1}", clientType, interfaceVersion);

      Guid clientId = Guid.NewGuid();

      CMIOBEventDispatcher callback = CMIOBEventDispatcher.CreateCMIOBEventDispatcher(clientId);

      //Create the CMIOBCache using the callback-object CMIOBEventDispatcher. Then no further members will be referenced by the cache.
      CMIOBCache cache = CMIOBCache.CreateCMIOBCache(clientId, callback);

      //Adjust the cache as new callback target.
      MCommon.MInfraIS2.ClientInfoClient ciClient = new MCommon.MInfraIS2.ClientInfoClient(cache, _tracer);

      // The cache already holds the dispatcher and receives the callbacks; only its getter is
      // still missing at this point.
      IServiceControl serviceControl = 
        ServiceControl.CreateInitializedServiceControl(_tracer, ciClient, clientId, clientType, interfaceVersion, Environment.UserName);

      // The getter is created last and then handed to the cache, because the cache exists before
      // the pipe client it has to read through.
      ListGetter listGetter = ListGetter.CreateListGetter(clientId, ciClient);

      //Set listGetter as getter at cache.
      cache.SetGetter(listGetter);

      // The dispatcher is passed alongside the cache, so the caller can subscribe to the events
      // that the cache passes on.
      return(new ServiceInterface(clientId, callback, cache, serviceControl));
    }

    /// <summary>
    /// Creates a service interface with cache, which additionally forwards the callbacks to an own callback.
    /// </summary>
    /// <param name="ownCallback"></param>
    /// <param name="clientType"></param>
    /// <param name="interfaceVersion"></param>
    /// <returns></returns>
    public IServiceInterface CreateServiceInterfaceWithCacheAndOwnCallback(IClientInfoCallback ownCallback, ClientType clientType, IFVersion interfaceVersion)
    {
      _tracer.Writeline("CreateServiceInterface, Args: {0}, {1}", clientType, interfaceVersion);

      Guid clientId = Guid.NewGuid();

      //create the callback-object CMIOBEventDispatcher for the cache. 
      CMIOBEventDispatcher cmiobEventDispatcher = CMIOBEventDispatcher.CreateCMIOBEventDispatcher(clientId);
      
      //create the extension. This will register an own ii-callback, and pass a cmiobEventDispatcher to ii
      ClientInfoCallbackSplitter clientInfoCallbackSplitter = new ClientInfoCallbackSplitter(clientId, cmiobEventDispatcher, ownCallback);
      
      //Create the CMIOBCache using the existing callback-object clientInfoCallbackSplitter. 
      CMIOBCache cache = CMIOBCache.CreateCMIOBCache(clientId, clientInfoCallbackSplitter);

      //Adjust the cache as new callback target.
      MCommon.MInfraIS2.ClientInfoClient ciClient = new MCommon.MInfraIS2.ClientInfoClient(cache, _tracer);

      IServiceControl serviceControl = 
        ServiceControl.CreateInitializedServiceControl(_tracer, ciClient, clientId, clientType, interfaceVersion, Environment.UserName);

      ListGetter listGetter = ListGetter.CreateListGetter(clientId, ciClient);

      //Set listGetter as getter at cache.
      cache.SetGetter(listGetter);

      // The dispatcher, not the splitter, is handed out; the caller's own callback is reached only
      // through the splitter inside the cache.
      return(new ServiceInterface(clientId, cmiobEventDispatcher, cache, serviceControl));
    }
  }//class
}
