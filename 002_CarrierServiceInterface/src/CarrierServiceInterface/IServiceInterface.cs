/*
 * Groups events, list access and control commands behind one disposable service interface. It also
 * declares a factory whose three creation methods differ in whether a cache is used and whether
 * the caller supplies its own IClientInfoCallback.
 */
using System;
using Fendavel.MInfraIS2;


namespace CarrierServiceInterface
{
    /// <summary>
    /// Services-Schnittstelle, bietet Zugriff auf die Services.
    /// </summary>
    public interface IServiceInterface : IIdentifier, IDisposable
    {
        IServiceEvents ServiceEvents { get; }
        IGetCMIOBLists Lists { get; }
        IServiceControl Control { get; }
    }

    /// <summary>
    /// Service-Schnittstellen-Factory, instanziert neue Service-interfaces
    /// </summary>
    public interface IServiceInterfaceFactory
    {
        /// <summary>
        /// This is the only factory method that accepts a caller-supplied callback object.
        /// </summary>
        IServiceInterface CreateServiceInterfaceWithCacheAndOwnCallback(IClientInfoCallback eventDeMultiplexer, ClientType clientType, IFVersion interfaceVersion);
        IServiceInterface CreateServiceInterfaceWithCache(ClientType clientType, IFVersion interfaceVersion);
        IServiceInterface CreateServiceInterface(ClientType clientType, IFVersion interfaceVersion);
    }
}
