/*
 * ServiceControl wraps a ClientInfoClient proxy for one client. It keeps the client's Guid, type,
 * interface version and user name, and sends that Guid with every service call. The usual order
 * is: construct the object, call Register, then issue scan, command and settings calls.
 * CreateInitializedServiceControl does the first two steps at once. Most call failures are
 * rethrown as ServiceCommandException with a resource message, while Register and SelectMask also
 * turn non-OK return codes into exceptions. ClientInfoCallbackSplitter forwards each callback from
 * the service to two receivers, always left first, then right.
 */
using System;
using System.Collections.Generic;
using Fendavel.MInfraIS2;
using Fendavel.MSystemHlp.Container;
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2.Info;

namespace CarrierServiceInterface
{
    #region Names
    /*
     * Inhalt der Datei:
     *      ServiceControl                (public)
     *      ClientInfoCallbackSplitter    (public)
     */
    #endregion


    #region ServiceControl
    /// <summary>
    /// Stellt Services für den 8Silence-Service zur Verfügung.
    /// </summary>
    public sealed class ServiceControl : CompareIdentifier, IServiceControl, IDisposable
    {
        private const int version = 1;
        #region Constructor
        /// <summary>
        /// Erzeugt ein ServiceControl-Objekt.
        /// </summary>
        /// <param name="tracer">ITrace</param>
        public ServiceControl(Fendavel.CommonUtils.ITrace tracer, MCommon.MInfraIS2.ClientInfoClient info, Guid id, Fendavel.MInfraIS2.ClientType clientType, Fendavel.MInfraIS2.IFVersion interfaceVersion, String userName)
            : base(id)
        {
            // The argument check runs before any field is set. If it throws, the finalizer still
            // runs on the half-built object, and its null check on info makes it return without
            // calling the service.
            ParameterTester.TestObjectArgumentsOnNull(info, id, clientType, interfaceVersion, userName, tracer);

            // info and client refer to the same object. info is the IClientInfo used for service
            // calls, and client is the ClientInfoClient released by Dispose.
            this.info = info;
            this.client = info;
            this.id = id;
            this.clientType = clientType;
            this.interfaceVersion = interfaceVersion;
            this.userName = userName;

            this.tracer = tracer;
        }
        #endregion


        #region IDisposable-Support
        /// <summary>
        /// True bedeutet, dass die Ressourcen bereits freigegeben sind,
        /// und nicht noch einmal freigegeben werden dürfen
        /// </summary>
        private volatile Boolean disposed = false;

        /// <summary>
        /// Freigeben der Ressourcen
        /// </summary>
        public void Dispose()
        {
            // The volatile flag makes repeated Dispose calls skip the client release after the
            // first one.
            if (disposed) return;
            disposed = true;
            client.Dispose();
            // Suppressing finalization also skips the finalizer's StopScan. A caller that disposes
            // should stop the scan first if it needs it stopped.
            System.GC.SuppressFinalize(this);
        }
        #endregion

        #region Felder
        private MCommon.MInfraIS2.ClientInfoClient client;
        private Guid id = Guid.Empty;
        private Fendavel.MInfraIS2.IClientInfo info;
        private Fendavel.MInfraIS2.ClientType clientType;
        private Fendavel.MInfraIS2.IFVersion interfaceVersion;
        private String userName = String.Empty;

        private ITrace tracer;

        #endregion


        #region Eigenschaften
        /// <summary>
        /// ID des Servicecontrols.
        /// </summary>
        public override Guid guid
        {
            // Returns the same Guid that was passed to the base constructor and that is sent with
            // every call to the service.
            get { return id; }
        }
        #endregion

        #region CreateXXXXXXXX
        /// <summary>
        /// Erstellet Startparameters
        /// </summary>
        public StartScanParams CreateStartScanParams()
        {
            Fendavel.MSystemHlp.Web.InternetProxySettings proxy;

            Fendavel.MSystemHlp.OS.SystemErrorCodes ec = Fendavel.MSystemHlp.Web.IpRoutingHelper.GetProxySettings(out proxy);
            // If the proxy settings cannot be read, a default-constructed InternetProxySettings is
            // used in their place.
            if (ec != Fendavel.MSystemHlp.OS.SystemErrorCodes.NoError)
            {
                proxy = new Fendavel.MSystemHlp.Web.InternetProxySettings();
            }

            String rasUserPhonebook = Fendavel.MSystemHlp.Ras.RasHelper.RasGetUserPhonebook();

            Dictionary<String, List<String>> hotspotSSIDListWhispr;
            Fendavel.MSystemHlp.OS.SystemErrorCodes ec1 =
                Fendavel.MSystemHlp.HSDB.HotspotDB.SSIDList.Search(Fendavel.MSystemHlp.HSDB.HotspotDB.HotspotAuthenticationProtocol.Whispr,
                    out hotspotSSIDListWhispr);

            Dictionary<String, List<String>> hotspotSSIDListManual;
            Fendavel.MSystemHlp.OS.SystemErrorCodes ec2 =
            Fendavel.MSystemHlp.HSDB.HotspotDB.SSIDList.Search(Fendavel.MSystemHlp.HSDB.HotspotDB.HotspotAuthenticationProtocol.Manual,
                out hotspotSSIDListManual);

            StartScanParams startParams = new StartScanParams();
            startParams.RasUserPhonebook = rasUserPhonebook;
            // Uses the account of the current process, not the userName given to the constructor.
            startParams.UserName = System.Environment.UserName;
            startParams.UserProxySettings = proxy;
            startParams.HotspotSsidsWhispr = hotspotSSIDListWhispr;
            startParams.HotspotSsidsManual = hotspotSSIDListManual;
            // OnlineCheckInterval and OnlineCheckURI keep whatever values StartScanParams starts
            // with.
            startParams.ClientDataRootPath = String.Empty;

            return startParams;
        }
        /// <summary>
        /// Erstellet Startparameters
        /// </summary>
        public StartScanParams CreateStartScanParams(String ClientDataRootPath, Dictionary<String, List<String>> HotspotSsidsManual, Dictionary<String, List<String>> HotspotSsidsWhispr, int? OnlineCheckInterval, String OnlineCheckURI, String RasUserPhonebook, String UserName, Fendavel.MSystemHlp.Web.InternetProxySettings UserProxySettings)
        {
            // Always queries the machine settings first, even when every argument is given. It
            // then overrides only the fields whose argument is non-null, and a null int? for the
            // interval keeps the default. Example: passing only UserName and nulls for the rest
            // yields the detected proxy, phonebook and SSID lists together with that user name.
            StartScanParams result = CreateStartScanParams();
            result.ClientDataRootPath = ClientDataRootPath != null ? ClientDataRootPath :  result.ClientDataRootPath;
            result.HotspotSsidsManual = HotspotSsidsManual != null ? HotspotSsidsManual : result.HotspotSsidsManual;
            result.HotspotSsidsWhispr = HotspotSsidsWhispr != null ? HotspotSsidsWhispr : result.HotspotSsidsWhispr;
            result.OnlineCheckInterval = OnlineCheckInterval != null ? OnlineCheckInterval.Value : result.OnlineCheckInterval;
            result.OnlineCheckURI = OnlineCheckURI != null ? OnlineCheckURI : result.OnlineCheckURI;
            result.RasUserPhonebook = RasUserPhonebook != null ? RasUserPhonebook : result.RasUserPhonebook;
            result.UserName = UserName != null ? UserName : result.UserName;
            result.UserProxySettings = UserProxySettings != null ? UserProxySettings : result.UserProxySettings;
            return result;
        }

        /// <summary>
        /// Statische Fabrikmethode zur Erzeugung einer ServiceControl-Instanz.
        /// </summary>

        public static IServiceControl CreateServiceControl(Fendavel.CommonUtils.ITrace tracer, MCommon.MInfraIS2.ClientInfoClient info, Guid id, Fendavel.MInfraIS2.ClientType clientType, Fendavel.MInfraIS2.IFVersion interfaceVersion, String userName)
        {
            // Register is not called here; CreateInitializedServiceControl does that.
            return new ServiceControl(tracer, info, id, clientType, interfaceVersion, userName);
        }

        public static IServiceControl CreateInitializedServiceControl(Fendavel.CommonUtils.ITrace tracer, MCommon.MInfraIS2.ClientInfoClient info, Guid id, Fendavel.MInfraIS2.ClientType clientType, Fendavel.MInfraIS2.IFVersion interfaceVersion, String userName)
        {
            ServiceControl result = new ServiceControl(tracer, info, id, clientType, interfaceVersion, userName);
           // If Register throws, the new object is never returned. It is left to the finalizer,
           // which calls StopScan for this Guid.
           result.Register();
            return result;
        }
        #endregion

        /// <summary>
        /// Runs only when Dispose was not called. It stops any scan for this Guid, and a missing
        /// info or tracer makes it return early. Exceptions are traced and swallowed because an
        /// exception escaping a finalizer ends the process.
        /// </summary>
        ~ServiceControl()
        {
            try
            {
                if (info == null || tracer == null) return;
                info.StopScan(id); // Stoppt den Scanvorgang. Falls das nicht vorher schon gemacht wurde.
            }
            catch (Exception e)
            {
                tracer.TraceException(e);
            }
        }

        #region IServiceControl

        /// <summary>
        /// Registriert den Client im Service.
        /// </summary>
        /// <exception cref="ClientRegisterException">falls es zu Problemen beim Registrieren mit dem Service gekommen ist</exception>
        public void Register()
        {
            // This initial value only satisfies definite assignment. Every path out of the try
            // that does not assign ret throws.
            ClientRegisterReturn ret = ClientRegisterReturn.InvalidCall;
            try
            {
                // The interface version is sent in its string form.
                ret = info.Register(id, clientType, interfaceVersion.ToString(), userName);
            }
            catch (System.ServiceModel.EndpointNotFoundException e)
            {
                // An unreachable endpoint becomes a ClientRegisterException with InvalidCall and
                // no inner exception. Any other failure is wrapped in an ApplicationException that
                // keeps the original as its inner exception.
                throw new ClientRegisterException(ClientRegisterReturn.InvalidCall, Fendavel.ServiceIF._Service_.DataResources.ServiceNotFound);
            }
            catch (Exception e)
            {
                throw new ApplicationException(Fendavel.ServiceIF._Service_.DataResources.ExceptionDuringRegister, e);
            }
            // OK and AlreadyRegistered both count as success, so a repeat Register that gets
            // AlreadyRegistered does not throw. Any other code is thrown with that code attached.
            switch (ret)
            {
                case ClientRegisterReturn.OK:
                case ClientRegisterReturn.AlreadyRegistered:
                    return;
                default:
                    throw new ClientRegisterException(ret, Fendavel.ServiceIF._Service_.DataResources.ClientRejected);
            }
        }

        /// <summary>
        /// Setzt eine neue Maske für den Datenaustausch.
        /// </summary>
        /// <param name="mask">Einzusetzende Maske</param>
        /// <exception cref="ServiceCommandException">falls es zu Problemen beim Selektieren der neuen Maske gekommen ist</exception>
        public void SelectMask(CMIOBObjectMask mask)
        {
            // Clients below interface version V101 get NotSupportedException before any call is
            // made.
            if (interfaceVersion < IFVersion.V101)
                throw new NotSupportedException();

            CommonReturn ret = CommonReturn.InvalidCall;
            try
            {
                ret = info.SelectMask(id, mask);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SelectMaskException, e);
            }
            // A call that completes but returns anything other than OK raises a
            // GeneralServiceException that carries the code.
            if (ret != CommonReturn.OK)
                throw new GeneralServiceException(ret, Fendavel.ServiceIF._Service_.DataResources.SelectMaskNotSatisfied);
        }
        

        /// <summary>
        /// Startet einen neuen Scanvorgang.
        /// </summary>
        /// <param name="prio">Priorität des neuen ScanJobs</param>
        /// <exception cref="ServiceCommandException">wird bei Fehler ausgeworfen</exception>
        public void StartScan(int prio, StartScanParams startParams)
        {
            try
            {
                // SetStarter is called on the proxy before every StartScan. A failure in either
                // call is wrapped in the same exception.
                info.SetStarter();
                info.StartScan(id, prio, startParams);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.StartScanException, e);
            }
        }

        /// <summary>
        /// Stoppt den Scanvorgang.
        /// </summary>
        /// <exception cref="ServiceCommandException">wird bei Fehler ausgeworfen</exception>
        public void StopScan()
        {
            try
            {
                info.StopScan(id);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.StopScanException, e);
            }
        }

        /// <summary>
        /// Gibt die MAC-Adresse des Endgeräts auf der UZone an. Z.B. um diese in Fritzboxen einzutragen.
        /// </summary>
        /// <param name="baseObjID">Endgerät</param>
        /// <param name="info">UserInfo die gesetzt werden sollen</param>
        /// throws ServiceCommandException
        public void SetUserInfos(Guid baseObjID, CMIOBObjectType type, Fendavel.MInfraIS2.Info.UserInfo info)
        {
            try
            {
                // The field needs this. because the info parameter shadows it.
                this.info.SetUserInfos(id, baseObjID, type, info);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SetMacFilterException, e);
            }
        }


        /// <summary>
        /// Command
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="Param1">Parameters</param>
        /// <param name="Param2">Parameters</param>
        public void Command(ServiceCmd cmd, String Param1, String Param2)
        {
            try
            {
                // ForceAdapterActionMode, ForceRtrExtData and ForceRtrDeviceInfoData all go
                // through this method, so their failures carry this method's resource message.
                info.Command(id, cmd, Param1,Param2);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SendRestartCommandException, e);
            }
        }

        /// <summary>
        /// Erzwingt einen bestimmen Betriebsmodus für einen Adapter.
        /// </summary>
        /// <param name="DeviceID">ID des Adapters</param>
        public void ForceAdapterActionMode(String DeviceID, AdapterActionModeParams Params)
        {
            // Params is sent in its ToString form. A null Params throws NullReferenceException
            // here, before Command and its exception wrapping are reached.
            Command(ServiceCmd.ForceAdapterActionMode, DeviceID, Params.ToString());
        }


        /// <summary>
        /// Bewirkt eine sofortige Abfrage der Endgeräte-Daten via SNMP oder HTTP.
        /// </summary>
        /// <param name="adapterId">Adapter MAC</param>
        public void ForceRtrExtData(String adapterId)
        {
            // Sends null as the second command parameter.
            Command(ServiceCmd.ForceRouterAcquireExtData, adapterId, null);
        }

        /// <summary>
        /// Bewirkt eine sofortige Abfrage des Gerätetyps der Endgeräte via SNMP oder HTTP.
        /// </summary>
        /// <param name="adapterId">Adapter MAC</param>
        public void ForceRtrDeviceInfoData(String adapterId)
        {
            Command(ServiceCmd.ForceRouterAcquireDeviceInfoData, adapterId, null);
        }


        public void StartLEASpeedportFWUpgrade(MACAddress plcMac, MACAddress ethernetMac, String FWPath)
        {
            try
            {
                info.StartLEASpeedportFWUpgrade(id, plcMac, ethernetMac, FWPath);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.LEAUpgrade, e);
            }
        }


        /// <summary>
        /// Setzt die Senderadresse und das Intervall für den regelmäßigen Online-Check.
        /// </summary>
        /// <param name="onlineCheckURI">Absolute Adresse einer im Internet erreichbaren Datei</param>
        /// <param name="onlineCheckInterval"> Intervall des Online-Checks. Einheit Sekunden</param>
        public void SetOnlineCheckParams(String onlineCheckURI, int onlineCheckInterval)
        {
            try
            {
                info.SetOnlineCheckParams(id, onlineCheckURI, onlineCheckInterval);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.OnlineCheck, e);
            }
        }

        /// <summary>
        /// This setter and the ones below, up to TriggerScan, all wrap failures with the same
        /// restart-command resource message.
        /// </summary>
        public void SetUserProxy(Fendavel.MSystemHlp.Web.InternetProxySettings UserProxySettings)
        {
            try
            {
                info.SetUserProxy(id, UserProxySettings);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SendRestartCommandException, e);
            }
        }

        public ServiceState GetServiceState()
        {
            try
            {
                // Returns this client's ServiceState. TriggerScan also relies on this state to
                // pick the scan mode.
                return info.GetServiceState(id);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SendRestartCommandException, e);
            }
        }
        /// <summary>
        /// Setzt den AutoScan auf On oder Off
        /// </summary>
        /// <param name="On">true = AutoScan An</param>
        public void AutoScan(Boolean On)
        {
            try
            {
                info.AutoScan(id, On);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SendRestartCommandException, e);
            }
        }

        public void SetUserRasPhonebook(String User, String PhoneBookPath)
        {
            try
            {
                info.SetUserRasPhonebook(id, User, PhoneBookPath);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SendRestartCommandException, e);
            }
        }
        public void SetHotspotSsids(Dictionary<String, List<String>> HotspotSsidsWhispr, Dictionary<String, List<String>> HotspotSsidsManual)
        {
            try
            {
                // Both SSID maps are sent in the same call.
                info.SetHotspotSsids(id, HotspotSsidsWhispr, HotspotSsidsManual);
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SendRestartCommandException, e);
            }
        }


        public void TriggerScan()
        {
            try
            {
                // Reads the current scan mode and sends it back through ForceScanningMode with a
                // second parameter of Convert.ToString(true). Example: if the state reports mode
                // M, the command sent is (ForceScanningMode, "M", "True"). If any part of the
                // state chain is null, the NullReferenceException is wrapped like other failures.
                ServiceState serviceState = info.GetServiceState(id);
                info.Command(id, ServiceCmd.ForceScanningMode, serviceState.ScanningState.ScanModeParams.ScanMode.ToString(),
                    Convert.ToString(true));
            }
            catch (Exception e)
            {
                throw new ServiceCommandException(Fendavel.ServiceIF._Service_.DataResources.SendRestartCommandException, e);
            }
        }

        #endregion
    }
    #endregion

    #region ClientInfoCallbackSplitter
    /// <summary>
    /// Forwards each callback with identical arguments, first to left and then to right. If left
    /// throws, right is not called for that event.
    /// </summary>
    public sealed class ClientInfoCallbackSplitter : CompareIdentifier, IClientInfoCallback
    {
        private IClientInfoCallback left = null;
        private IClientInfoCallback right = null;

        public ClientInfoCallbackSplitter(Guid g, IClientInfoCallback left, IClientInfoCallback right)
            : base(g)
        {
            ParameterTester.TestObjectArgumentsOnNull(g, left, right);
            this.left = left;
            this.right = right;
        }

        #region IClientInfoCallback-Implementierung
        public void ClientCommand(Guid guid, ClientCommand cmd, String param1, String param2)
        {
            left.ClientCommand(guid, cmd, param1, param2);
            right.ClientCommand(guid, cmd, param1, param2);
        }

        public void InfoCMIOB_Adapter(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_Adapter cMIOB_Adapter)
        {
            left.InfoCMIOB_Adapter(typ, cMIOB_Adapter);
            right.InfoCMIOB_Adapter(typ, cMIOB_Adapter);
        }

        public void InfoCMIOB_ComputerExtended(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_ComputerExtended cMIOB_ComputerExtended)
        {
            left.InfoCMIOB_ComputerExtended(typ, cMIOB_ComputerExtended);
            right.InfoCMIOB_ComputerExtended(typ, cMIOB_ComputerExtended);
        }

        public void InfoCMIOB_Connection(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_Connection cMIOB_Connection)
        {
            left.InfoCMIOB_Connection(typ, cMIOB_Connection);
            right.InfoCMIOB_Connection(typ, cMIOB_Connection);
        }

        public void InfoCMIOB_IPMac(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_IPMac cMIOB_IPMac)
        {
            left.InfoCMIOB_IPMac(typ, cMIOB_IPMac);
            right.InfoCMIOB_IPMac(typ, cMIOB_IPMac);
        }

        public void InfoCMIOB_MedienCenter(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_MedienCenter cMIOB_MedienCenter)
        {
            left.InfoCMIOB_MedienCenter(typ, cMIOB_MedienCenter);
            right.InfoCMIOB_MedienCenter(typ, cMIOB_MedienCenter);
        }

        public void InfoCMIOB_RASEntry(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_RASEntry cMIOB_RASEntry)
        {
            left.InfoCMIOB_RASEntry(typ, cMIOB_RASEntry);
            right.InfoCMIOB_RASEntry(typ, cMIOB_RASEntry);
        }

        public void InfoCMIOB_TR64Router(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_TR64Router cMIOB_TR64Router)
        {
            left.InfoCMIOB_TR64Router(typ, cMIOB_TR64Router);
            right.InfoCMIOB_TR64Router(typ, cMIOB_TR64Router);
        }

        public void InfoCMIOB_UPnPDevice(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_UPnPDevice cMIOB_UPnPDevice)
        {
            left.InfoCMIOB_UPnPDevice(typ, cMIOB_UPnPDevice);
            right.InfoCMIOB_UPnPDevice(typ, cMIOB_UPnPDevice);
        }

        public void InfoCMIOB_WLanBssid(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_WLanBssid cMIOB_WLanBssid)
        {
            left.InfoCMIOB_WLanBssid(typ, cMIOB_WLanBssid);
            right.InfoCMIOB_WLanBssid(typ, cMIOB_WLanBssid);
        }

        public void InfoCMIOB_WLanProfile(SignalTyp typ, Fendavel.MInfraIS2.Info.CMIOB_WLanProfile cMIOB_WLanProfile)
        {
            left.InfoCMIOB_WLanProfile(typ, cMIOB_WLanProfile);
            right.InfoCMIOB_WLanProfile(typ, cMIOB_WLanProfile);
        }
        public void InfoServiceState(SignalTyp typ, ServiceState serviceState)
        {
            left.InfoServiceState(typ, serviceState);
            right.InfoServiceState(typ, serviceState);
        }

        public void LEASpeedportFWUpgrade(Fendavel.MSystemHlp.SELROLIA.Firmware.HomeplugUpgradeProgress progress, Fendavel.MSystemHlp.OS.SystemErrorCodes ec, Fendavel.MSystemHlp.SELROLIA.Firmware.LEAUpgradeResult res, MACAddress mac)
        {
            left.LEASpeedportFWUpgrade(progress, ec, res, mac);
            right.LEASpeedportFWUpgrade(progress, ec, res, mac);
        }

        /// <summary>
        /// Wird beim verbinden des Service empfangen.
        /// Als Status wird der neuste Zustand des CarrierServiceObjektes übergeben.
        /// Empfangen beim Verbinden zum Service.
        /// </summary>
        /// <param name="newServiceState">beschreibt den CarrierService-Zustands</param>

        public void RequestAlive(ServiceState newServiceState)
        {
            // Both receivers get the same ServiceState instance, so a change one makes to it is
            // visible to the other.
            left.RequestAlive(newServiceState);
            right.RequestAlive(newServiceState);
        }
        #endregion
    }
    #endregion
}
