/*
 * Declares the commands a client sends to the service. These cover registration, mask selection,
 * starting, stopping and triggering scans, requests for adapter and router data, a firmware
 * upgrade, and setters for proxy, online-check, RAS phonebook and hotspot SSID settings. Because
 * the interface extends IDisposable, every implementation must be disposable.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Fendavel.MSystemHlp.Container;
using Fendavel.MSystemHlp.Web;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;


namespace CarrierServiceInterface
{
    /// <summary>
    /// IServiceControl-Interface
    /// </summary>
    public interface IServiceControl : IIdentifier, IDisposable
    {
        void Register();
        void SelectMask(CMIOBObjectMask mask);

        void StartScan(int prio, StartScanParams startParams);

        /// <summary>
        /// This overload takes every scan setting as an argument, while the parameterless overload
        /// takes none. OnlineCheckInterval is an int?, so a caller can leave the interval unset
        /// here.
        /// </summary>
        StartScanParams CreateStartScanParams(string ClientDataRootPath, Dictionary<string, List<string>> HotspotSsidsManual, Dictionary<string, List<string>> HotspotSsidsWhispr, int? OnlineCheckInterval, string OnlineCheckURI, string RasUserPhonebook, string UserName, InternetProxySettings UserProxySettings);
        StartScanParams CreateStartScanParams();

        void StopScan();
        void SetUserInfos(Guid baseObjID, CMIOBObjectType type, UserInfo info);
        void Command(ServiceCmd cmd, string Param1, string Param2);

        void ForceAdapterActionMode(string DeviceID, AdapterActionModeParams Params);

        void ForceRtrExtData(string adapterId);
        void ForceRtrDeviceInfoData(string adapterId);

        void TriggerScan();

		void StartLEASpeedportFWUpgrade(MACAddress plcMac, MACAddress ethernetMac, string FWPath);

        #region long und shortterm-Checks
        void SetUserProxy(InternetProxySettings UserProxySettings);
        /// <summary>
        /// Unlike in CreateStartScanParams, the interval is a plain int here, so a value must
        /// always be passed.
        /// </summary>
        void SetOnlineCheckParams(string onlineCheckURI, int onlineCheckInterval);
        ServiceState GetServiceState();
        #endregion

        #region Autoscan
        void AutoScan(bool On);
        #endregion

        #region SetterFromRegistry
        void SetUserRasPhonebook(string User, string PhoneBookPath);
        /// <summary>
        /// The Whispr dictionary comes first here, which is the reverse of the order in
        /// CreateStartScanParams, so check the argument order when moving calls between the two.
        /// </summary>
        void SetHotspotSsids(Dictionary<string, List<string>> HotspotSsidsWhispr, Dictionary<string, List<string>> HotspotSsidsManual);
        #endregion

    }
}
