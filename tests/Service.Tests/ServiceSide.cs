using System;
using System.Collections.Generic;
using System.Threading;
using CarrierServiceInterface;
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp;
using Fendavel.MSystemHlp.Web;
using Interfaces;
using MCommon.MInfraIS2;
using ValmeRen;
using Shared.Tests;

namespace Service.Tests
{
    /// <summary>
    /// Plays the connection service: answers the list requests from its lists (counting them) and
    /// calls back through the program's callback endpoint.
    /// </summary>
    sealed class ServiceSide : IClientInfo
    {
        public CMIOB_IPMac[] IPMacs = new CMIOB_IPMac[0];
        public CMIOB_TR64Router[] Routers = new CMIOB_TR64Router[0];
        public CMIOB_UPnPDevice[] UPnPs = new CMIOB_UPnPDevice[0];
        public CMIOB_Connection[] Connections = new CMIOB_Connection[0];
        public CMIOB_ComputerExtended[] Computers = new CMIOB_ComputerExtended[0];
        public int IPMacListReads;
        public int IsAliveCalls;
        public IClientInfoCallback Callback;

        public CMIOB_Adapter[] GetCMIOB_AdapterList() { return new CMIOB_Adapter[0]; }
        public CMIOB_IPMac[] GetCMIOB_IPMacList() { IPMacListReads++; return IPMacs; }
        public CMIOB_ComputerExtended[] GetCMIOB_ComputerExtendedList() { return Computers; }
        public CMIOB_Connection[] GetCMIOB_ConnectionList() { return Connections; }
        public CMIOB_TR64Router[] GetCMIOB_TR64RouterList() { return Routers; }
        public CMIOB_RASEntry[] GetCMIOB_RASEntryList() { return new CMIOB_RASEntry[0]; }
        public CMIOB_WLanBssid[] GetCMIOB_WLanBssidList() { return new CMIOB_WLanBssid[0]; }
        public CMIOB_WLanProfile[] GetCMIOB_WLanProfileList() { return new CMIOB_WLanProfile[0]; }
        public CMIOB_UPnPDevice[] GetCMIOB_UPnPDeviceList() { return UPnPs; }
        public CMIOB_MedienCenter[] GetCMIOB_MedienCenterList() { return new CMIOB_MedienCenter[0]; }
        public void IsAlive(Guid id) { IsAliveCalls++; }
        public ClientRegisterReturn Register(Guid id, ClientType clientType, string version, string user) { return ClientRegisterReturn.OK; }
        public void StartScan(Guid id, int prio, StartScanParams startScanParams) { }
        public void StopScan(Guid id) { }
        public void ChangePrio(Guid id, int prio) { }
        public void UnRegister(Guid id) { }
        public void AutoScan(Guid id, bool on) { }
        public void SetUserInfos(Guid id, Guid baseObID, CMIOBObjectType type, UserInfo userInfo) { }
        public void SetMedienCenterInfos(string userName, WebDAVDriveInfo info) { }
        public void SetUserProxy(Guid id, InternetProxySettings userProxySettings) { }
        public void SetOnlineCheckParams(Guid id, string onlineCheckURI, int onlineCheckInterval) { }
        public void SetUserRasPhonebook(Guid id, string user, string phoneBookPath) { }
        public void SetHotspotSsids(Guid id, Dictionary<string, List<string>> HotspotSsidsWhispr, Dictionary<string, List<string>> HotspotSsidsManual) { }
        public ServiceState GetServiceState(Guid id) { return new ServiceState(); }
        public void SetStarter() { }
        public void Command(Guid id, ServiceCmd cmd, string param1, string param2) { }
        public void StartLEASpeedportFWUpgrade(Guid id, MACAddress mac, MACAddress adapterMac, string FWPath) { }
        public CommonReturn SelectMask(Guid id, CMIOBObjectMask mask) { return CommonReturn.OK; }
    }

    /// <summary>
    /// The scan control; the registration itself needs the named pipe, which Mono lacks.
    /// </summary>
    sealed class Control : CompareIdentifier, IServiceControl
    {
        public int Scans;
        public Control(Guid g) : base(g) { }
        public void Register() { }
        public void SelectMask(CMIOBObjectMask mask) { }
        public void StartScan(int prio, StartScanParams startParams) { Scans++; }
        public StartScanParams CreateStartScanParams(string ClientDataRootPath, Dictionary<string, List<string>> HotspotSsidsManual, Dictionary<string, List<string>> HotspotSsidsWhispr, int? OnlineCheckInterval, string OnlineCheckURI, string RasUserPhonebook, string UserName, InternetProxySettings UserProxySettings) { return new StartScanParams(); }
        public StartScanParams CreateStartScanParams() { return new StartScanParams(); }
        public void StopScan() { }
        public void SetUserInfos(Guid baseObjID, CMIOBObjectType type, UserInfo info) { }
        public void Command(ServiceCmd cmd, string Param1, string Param2) { }
        public void ForceAdapterActionMode(string DeviceID, AdapterActionModeParams Params) { }
        public void ForceRtrExtData(string adapterId) { }
        public void ForceRtrDeviceInfoData(string adapterId) { }
        public void TriggerScan() { }
        public void StartLEASpeedportFWUpgrade(MACAddress plcMac, MACAddress ethernetMac, string FWPath) { }
        public void SetUserProxy(InternetProxySettings UserProxySettings) { }
        public void SetOnlineCheckParams(string onlineCheckURI, int onlineCheckInterval) { }
        public ServiceState GetServiceState() { return new ServiceState(); }
        public void AutoScan(bool On) { }
        public void SetUserRasPhonebook(string User, string PhoneBookPath) { }
        public void SetHotspotSsids(Dictionary<string, List<string>> HotspotSsidsWhispr, Dictionary<string, List<string>> HotspotSsidsManual) { }
        public void Dispose() { }
    }

    /// <summary>
    /// Joins the program's dispatcher, cache and list getter as ServiceInterfaceFactory does with
    /// a cache, on the service side above instead of the named pipe.
    /// </summary>
    sealed class Factory : IServiceInterfaceFactory
    {
        public ServiceSide Side = new ServiceSide();
        public Control Control;

        public IServiceInterface CreateServiceInterfaceWithCache(ClientType clientType, IFVersion interfaceVersion)
        {
            Guid clientId = Guid.NewGuid();
            CMIOBEventDispatcher callback = CMIOBEventDispatcher.CreateCMIOBEventDispatcher(clientId);
            CMIOBCache cache = CMIOBCache.CreateCMIOBCache(clientId, callback);
            Side.Callback = new ClientInfoCallback(cache, new Tracer());
            cache.SetGetter(ListGetter.CreateListGetter(clientId, Side));
            Control = new Control(clientId);
            return new ServiceInterface(clientId, callback, cache, Control);
        }

        public IServiceInterface CreateServiceInterface(ClientType clientType, IFVersion interfaceVersion) { throw new NotSupportedException(); }
        public IServiceInterface CreateServiceInterfaceWithCacheAndOwnCallback(IClientInfoCallback eventDeMultiplexer, ClientType clientType, IFVersion interfaceVersion) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// The connection service is not there.
    /// </summary>
    sealed class NoIS2 : IServiceInterfaceFactory
    {
        public IServiceInterface CreateServiceInterfaceWithCache(ClientType clientType, IFVersion interfaceVersion) { throw new System.ServiceModel.EndpointNotFoundException(); }
        public IServiceInterface CreateServiceInterface(ClientType clientType, IFVersion interfaceVersion) { throw new NotSupportedException(); }
        public IServiceInterface CreateServiceInterfaceWithCacheAndOwnCallback(IClientInfoCallback eventDeMultiplexer, ClientType clientType, IFVersion interfaceVersion) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// The MInfraIS3 service is not there.
    /// </summary>
    sealed class NoIS3 : IValmeRenFactory
    {
        public IValmeRen CreateValmeRen(MInfraIS3IF.ClientType clientType, MInfraIS3IF.IFVersion interfaceVersion) { throw new System.ServiceModel.EndpointNotFoundException(); }
        public IValmeRen CreateValmeRenWithLocalPerf(MInfraIS3IF.ClientType clientType, MInfraIS3IF.IFVersion interfaceVersion) { throw new System.ServiceModel.EndpointNotFoundException(); }
    }

    static class Connected
    {
        /// <summary>
        /// The program's service object, started and waited for until MInfraIS2 is initialized.
        /// </summary>
        public static AsyncService Start(Factory factory)
        {
            return Start(factory, new NoIS3());
        }

        /// <summary>
        /// Started and waited for until the MInfraIS3 connection has been tried.
        /// </summary>
        public static AsyncService Start(Factory factory, IValmeRenFactory is3)
        {
            AsyncService service = new AsyncService(factory, is3, new Tracer());
            ManualResetEvent initialized = new ManualResetEvent(false);
            service.RegisterOrCallInitializationHandlerForMInfraIS3(state => { if (state == ServiceConnectionState.Initialized || state == ServiceConnectionState.ServiceCommunicationError) initialized.Set(); });
            service.StartAsync();
            if (!initialized.WaitOne(5000))
            {
                throw new TimeoutException();
            }
            return service;
        }
    }
}

namespace Service.Tests
{
    /// <summary>
    /// Plays the MInfraIS3 service: its events go through the program's MIO event dispatcher.
    /// </summary>
    sealed class IS3 : IValmeRenFactory, IValmeRen, IMInfraIS3GetMIOLists, ValmeRen.MInfraIS3IFProxy.IMInfraIS3Control
    {
        public ValmeRen.MInfraIS3IFProxy.MIOEventDispatcher Dispatcher = ValmeRen.MInfraIS3IFProxy.MIOEventDispatcher.CreateMIOEventDispatcher(Guid.NewGuid());
        public MInfraIS3IF.Info.MIO_UPnPRtr[] IGDs = new MInfraIS3IF.Info.MIO_UPnPRtr[0];

        public IValmeRen CreateValmeRen(MInfraIS3IF.ClientType clientType, MInfraIS3IF.IFVersion interfaceVersion) { return this; }
        public IValmeRen CreateValmeRenWithLocalPerf(MInfraIS3IF.ClientType clientType, MInfraIS3IF.IFVersion interfaceVersion) { return this; }
        public IMInfraIS3Events MInfraIS3Events { get { return Dispatcher; } }
        public IMInfraIS3GetMIOLists MInfraIS3Lists { get { return this; } }
        public ValmeRen.MInfraIS3IFProxy.IMInfraIS3Control MInfraIS3Control { get { return this; } }
        public MInfraIS3IF.Info.MIO_Memory[] GetMIO_MemoryList() { return new MInfraIS3IF.Info.MIO_Memory[0]; }
        public MInfraIS3IF.Info.MIO_Processor[] GetMIO_ProcessorList() { return new MInfraIS3IF.Info.MIO_Processor[0]; }
        public MInfraIS3IF.Info.MIO_PhysDiskPerformance[] GetMIO_PhysDiskPerformanceList() { return new MInfraIS3IF.Info.MIO_PhysDiskPerformance[0]; }
        public MInfraIS3IF.Info.MIO_PhysDisk[] GetMIO_PhysDiskList() { return new MInfraIS3IF.Info.MIO_PhysDisk[0]; }
        public MInfraIS3IF.Info.MIO_UPnPRtr[] GetMIO_UPnPRtrList() { return IGDs; }
        public void Register() { }
        public void SelectMask(MInfraIS3IF.MIObjectMask mask) { }
        public void StartScan(int prio, MInfraIS3IF.StartScanParams startParams) { }
        public void StopScan() { }
        public void Unregister() { }
        public void Command(MInfraIS3IF.ServiceCmd cmd, string param1, string param2) { }
        public void IsAlive() { }
    }
}
