/*
 * Gathers lookup and classification helpers over network inventory records: connections, adapters,
 * remote-access entries, wireless cells, UPnP devices, routers and IP/MAC entries. Most methods
 * take one record, or an array of records, and either pick a match, turn a status or code into
 * display text, or classify a connection as a local or wide area type. Device-model checks answer
 * per IP/MAC entry.
 */
using Fendavel.CommonUtils;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.Transferrate;
using MInfraIS3IF.Info;
using System;
using System.Collections.Generic;

namespace Interfaces
{
    public interface ICMIOBHelper
    {
        CMIOB_TR64Router GetTR64Router4SerialNumber(string routerKey);
        CMIOB_WLanBssid GetWLanBssid(Guid guid, string ssid);
        CMIOB_RASEntry GetRASEntry(Guid guid, bool detected_only);
        CMIOB_Connection FindFirstConnectionWithPredicate(Predicate<CMIOB_Connection> predicate);
        /// <summary>
        /// Same signature as FindFirstConnectionWithPredicate, so callers choose between the two by
        /// how they want a case with no match handled.
        /// </summary>
        CMIOB_Connection FindFirstConnectionOrDefaultWithPredicate(Predicate<CMIOB_Connection> predicate);

        CMIOB_Adapter GetAdapterForWANConnection(CMIOB_Connection wan_conn);


        string FindIPAddressForWANConnection(string key);
        WideAreaNetworkType ExtractWideConnectionType(CMIOB_TR64Router router);

        string TR64RouterUptime2String(long lTR64Uptime);
        TR64ProvisioningCodeAccessCode GetTR64ProvAccessCode(string provisioningCode);
        string TR64RouterConnectionStatus2String(RTR_CONNECTION_STATUS status);
        string IGDRouterConnectionStatus2String(MInfraIS3IF.Info.ConnectionStatus status);
        bool GetDeviceDetails(UPnP_Ref upnpIGDRef, out string name, out ImagesEnum image);
        /// <summary>
        /// Extends the two-output overload with the router type; in both, the bool result comes
        /// alongside the out values.
        /// </summary>
        bool GetDeviceDetails(UPnP_Ref upnpIGDRef, out string name, out ImagesEnum image, out NWIGDRouterType typ);
        string GetFriendlyNameOfRootDevice(CMIOB_UPnPDevice upnp);

        string TR64WLANBeacon2Encryption(string beacon);


        bool ContainsMediaDevice(List<CMIOB_UPnPDevice> upnps);
        /// <summary>
        /// Returns a list, since one IP/MAC entry can match several devices, unlike
        /// GetAssociatedUPnP, which returns a single device for a reference.
        /// </summary>
        List<CMIOB_UPnPDevice> GetAssociatedUPnPs(CMIOB_IPMac ipmac, CMIOB_UPnPDevice[] upnps);
        CMIOB_UPnPDevice GetAssociatedUPnP(UPnP_Ref upnpIGDRef, CMIOB_UPnPDevice[] upnps);
        UPnP_Ref GetUPnPIGDRef(UPnP_RefList uPnP_RefList);
        IEnumerable<ShareData> GetShareFrom(CMIOB_IPMac ipmac, IUtilities utils);
        CMIOB_TR64Router GetAssociatedRouter(CMIOB_IPMac eachIPMac, CMIOB_TR64Router[] routers);
        MIO_UPnPRtr GetAssociatedIGDInfo(CMIOB_IPMac eachIPMac, MIO_UPnPRtr[] igdInfos);
        CMIOB_Connection GetBestRouteConnection(CMIOB_Connection[] connections);

        bool UserDataIsSet(CMIOB_IPMac ipmac);

        ItemDetectionState DetermineDetectionState(CMIOB_IPMac ipmac);
        int GetCountOfLocalShares();
        CMIOB_Adapter FindFirstOrDefaultAdapterForConnection(CMIOB_Connection defaultRouteConnection);
        bool IsBestProxySet(CMIOB_Connection[] cMIOB_Connection);


        /// <summary>
        /// Through params, callers may pass any number of types, including none; the method returns
        /// void, so its outcome shows only through side effects or exceptions.
        /// </summary>
        void CheckOnConnectionType(CMIOB_Connection cmiob, params ConnectionType[] types);
        CMIOB_RASEntry FindRASEntryForCMIOB(CMIOB_Connection cmiob);
        bool IsHotspotConnection(CMIOB_Connection cmiob);
        WideAreaNetworkType GetWideForRAS(CMIOB_RASEntry entry);
        LocalAreaNetworkType DetermineLocalType(CMIOB_Connection cmiob);
        WideAreaNetworkType DetermineWideType(CMIOB_Connection cmiob);
        string GetConnectionName(CMIOB_Connection cmiob);
        string GetHomeplugName(CMIOB_IPMac ipmac);


        /// <summary>
        /// The bridge checks come in families, each with one check for the whole device and one for
        /// each of its two sides.
        /// </summary>
        bool IsSpeedportW100Bridge(CMIOB_IPMac ipmac);
        bool IsSpeedportW100Bridge_RouterAdapter(CMIOB_IPMac ipmac);
        bool IsSpeedportW100Bridge_MediaReceiverAdapter(CMIOB_IPMac ipmac);

        bool IsSpeedportW102Bridge(CMIOB_IPMac ipmac);
        bool IsSpeedportW102Bridge_Basisstation(CMIOB_IPMac ipmac);
        bool IsSpeedportW102Bridge_WLANAdapter(CMIOB_IPMac ipmac);

        bool IsFritzBox(CMIOB_IPMac ipmac);
    }
}
