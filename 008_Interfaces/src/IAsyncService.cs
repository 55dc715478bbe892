/*
 * A service contract that joins two service interfaces and adds Start and Stop. It also adds
 * register and unregister pairs for initialization handlers on each of the two services. The
 * DoOnlyIf members take an action against one of the services; the generic overloads also take a
 * value of the result type, which is supplied for use in place of the action's result.
 */
using System;
using ValmeRen;
using CarrierServiceInterface;

namespace Interfaces
{
    public interface IAsyncService : IServiceInterface, IValmeRen
    {
        void StartAsync();

        void Stop();



        void RegisterOrCallInitializationHandler(ServiceStateSignal method);
        void UnregisterInitializationHandler(ServiceStateSignal method);



        void RegisterOrCallInitializationHandlerForMInfraIS3(ServiceStateSignal method);
        void UnregisterInitializationHandlerForMInfraIS3(ServiceStateSignal method);



        void DoOnlyIfMInfraIS2IsInitialized(Action<CarrierServiceInterface.IServiceInterface> act);
        TRet DoOnlyIfMInfraIS2IsInitialized<TRet>(Func<CarrierServiceInterface.IServiceInterface, TRet> act, TRet defaultInstead);



        void DoOnlyIfMInfraIS3IsInitialized(Action<ValmeRen.IValmeRen> act);
        TRet DoOnlyIfMInfraIS3IsInitialized<TRet>(Func<ValmeRen.IValmeRen, TRet> act, TRet defaultInstead);
    }
}
