/*
 * Builds display data for a router item from detection results. The constructor hands shared data
 * to the base, sets the name and icon, fills ViewHelper values from the router info, and then
 * chooses an overlay. CheckOverlayInfos reduces the router info to six flags. SetCorrectOverlays
 * turns those flags into at most one overlay, in a fixed order, and only for DSL WAN. No overlay
 * is changed once the base or an earlier step has set one.
 */
using System;
using System.Collections.Generic;
using Fendavel.MInfraIS2.Info;
using ViewHelper;
using System.Windows;
using Visibility = System.Windows.Visibility;
using MInfraIS3IF.Info;

namespace Interfaces
{
    [Serializable]
    public sealed class IGDNWDData : BaseRouterNWDData
    {
        /// <summary>
        /// Instances from outside come only through the public constructor.
        /// </summary>
        private IGDNWDData() { }
        public IGDNWDData(
            bool hasUserData,
            bool isNetworkGateway,
            ItemDetectionState detectState,

            CMIOB_IPMac ipmac,
            UPnP_Ref upnpIGDRef,
            MIO_UPnPRtr igdInfo,

            CMIOB_UPnPDevice associatedIGDUPnP,
            List<CMIOB_UPnPDevice> allDetectedAssociatedUPnPs,

            CMIOB_Connection bestRoute,
            IUtilities utils,
            ICMIOBHelper cmiobHelper,
            WANState wanState)
            : base(hasUserData, isNetworkGateway, detectState, ipmac, allDetectedAssociatedUPnPs, ImagesEnum.i14_ModemRouter, cmiobHelper)
        {
            // With no UPnP reference, only the base initialization applies: name, rates and
            // overlays keep whatever the base set.
            if (upnpIGDRef == null) { return; }

            SetNameAndIcon(upnpIGDRef, associatedIGDUPnP, cmiobHelper);


            #region ViewHelper
            if (igdInfo != null)
            {
                // A null external address is shown as an empty string rather than null.
                ExternalIPAddress.Value = igdInfo.ExternalIPAddress ?? "";

                ConnectionStatus.Value = cmiobHelper.IGDRouterConnectionStatus2String(igdInfo.ConnectionStatus);
                Uptime.Value = cmiobHelper.TR64RouterUptime2String(igdInfo.Uptime);

                // The rates are interpolated as plain numbers, with no unit conversion or
                // formatting.
                DownloadRate.Value = $"{igdInfo.ByteReceiveRate}";
                UploadRate.Value = $"{igdInfo.ByteSendRate}";

                // SetCorrectOverlays returns at once if the base already set an overlay.
                SetCorrectOverlays(igdInfo, ipmac, bestRoute, wanState);
            }
            else
            {
                // Without router info, the no-router overlay is applied only when nothing else is
                // showing.
                if (OverlayImage.Value == ImagesEnum.iNone)
                    SetOverlay_NoRouterDetected();
            }
            #endregion
        }



        #region Set NameAndIcon
        private void SetNameAndIcon(UPnP_Ref R, CMIOB_UPnPDevice detectedU, ICMIOBHelper cmiobHelper)
        {
            ImagesEnum imgToUse = ImagesEnum.iNone;
            string nameToUse = null;
            
            // When the helper knows the device, both name and image come from it and the UPnP
            // fallback is skipped.
            if (cmiobHelper.GetDeviceDetails(R, out nameToUse, out imgToUse))
            {
                Name.Value = nameToUse;
                Image.Value = imgToUse;
                return;
            }

            // The fallback changes only Name, leaving the base image in place. An empty friendly
            // name leaves Name unchanged.
            if (detectedU != null)
            {
                string nameToUse2 = cmiobHelper.GetFriendlyNameOfRootDevice(detectedU);
                if (!string.IsNullOrEmpty(nameToUse2))
                    Name.Value = nameToUse2;
            }
        }
        #endregion



        #region SetOverlayInfo based on Router settings
        private void CheckOverlayInfos(MIO_UPnPRtr igdInfo,
            CMIOB_IPMac ipmac, CMIOB_Connection bestRoute,
            out bool connected, out bool isSameRouter, out bool connectionError, out bool loginIncompatible, out bool MntcRequest, out bool isDSLwan)
        {
            // Every flag starts false, so each flag that no branch below sets reports false.
            connected = false;
            isSameRouter = false;
            connectionError = false;
            loginIncompatible = false;
            MntcRequest = false;
            isDSLwan = false;

            // Without a best route, isSameRouter stays false. SetCorrectOverlays relies on this
            // when it reads bestRoute.
            if (bestRoute == null)
                isSameRouter = false;
            else
            {
                // The router counts as the same one when any processed adapter was last seen on
                // the route's device ID and behind a gateway with this item's MAC address. The
                // first match ends the search.
                foreach (var adapterRef in ipmac.Adapter_RefList.adapters)
                {
                    if (adapterRef.WasInitialDetectProcessed==true &&
                        adapterRef.DeviceIDAdapterLastSeen_Ref == bestRoute.WLANorRtrDeviceID && 
                        adapterRef.GatewayMacAddressLastSeen_Ref == ipmac.MacAddress.ToString()
                        )
                    {
                        isSameRouter = true;
                        break;
                    }
                }
            }


            // Connected and Unconfigured are distinct statuses, so connected and loginIncompatible
            // are never both true.
            if (igdInfo.ConnectionStatus == MInfraIS3IF.Info.ConnectionStatus.Connected)
                connected = true;

            if (igdInfo.ConnectionStatus == MInfraIS3IF.Info.ConnectionStatus.Unconfigured)
                loginIncompatible = true;

            // Only these four last-error codes count as a connection error; any other code leaves
            // connectionError false.
            if (igdInfo.LastConnectionError == LastConnectionError.ERROR_ROUTER_RESTART ||
                 igdInfo.LastConnectionError == LastConnectionError.ERROR_RECONNECT_INPROGRESS ||
                 igdInfo.LastConnectionError == LastConnectionError.ERROR_COOLDOWN_NOT_PASSED ||
                 igdInfo.LastConnectionError == LastConnectionError.ERROR_INTERNET_BLACKLIST
                )
                connectionError = true;

            // A maintenance request is raised only for DSL access whose physical link is not Up.
            if (igdInfo.WANAccessType == WANAccessType.DSL)
            {
                if (igdInfo.PhysicalLinkStatus != PhysicalLinkStatus.Up)
                    MntcRequest = true;
            }
            // isDSLwan depends on the access type alone, whatever the link status.
            if (igdInfo.WANAccessType == WANAccessType.DSL)
                isDSLwan = true;
        }
        private void SetCorrectOverlays(MIO_UPnPRtr igdInfo,
            CMIOB_IPMac ipmac, CMIOB_Connection bestRoute, WANState wanState)
        {
            // An overlay set earlier by the base always wins; this method never replaces it.
            if (OverlayImage.Value != ImagesEnum.iNone)//nothing to do
                return;

            if (igdInfo == null)//nothing to do
                return;

            bool connected = false, isSameRouter = false, connectionError = false, 
                loginIncompatible = false, MntcRequest = false, isDSLwan = false;
            CheckOverlayInfos(igdInfo, ipmac, bestRoute,
                out connected, out isSameRouter, out connectionError, 
                out loginIncompatible, out MntcRequest, out isDSLwan);

            // For non-DSL access no overlay is chosen and VisibilityUsesDSLWan keeps its current
            // value.
            if (isDSLwan == false)
                return;


            // Set before the branches, so it is visible for DSL even when no branch below matches.
            VisibilityUsesDSLWan.Value = Visibility.Visible;
            // The first matching branch wins. bestRoute is non-null here because isSameRouter can
            // only be true when a best route was given. Example: connected, same router, best
            // proxy route and WAN DOWN gives the no-WAN overlay. The same case with WAN UP falls
            // through to the next branch.
            if (connected == true && isSameRouter == true && bestRoute.IsBestProxyRoute == true && (wanState == WANState.DOWN || wanState == WANState.UNKNOWN))
            {
                SetOverlay_NoWANConnection();
                VisibilityWANConnection.Value = Visibility.Visible;
            }
            else if (connected == true && isSameRouter == true)
            {
                SetOverlay_lookLikeare();
                VisibilityWANConnection.Value = Visibility.Visible;
            }
            else if (connected == true && isSameRouter != true)
            {
                SetOverlay_isNotDirectlyConnected();
                VisibilityWANConnection.Value = Visibility.Visible;
            }
            else if (MntcRequest == true)
            {
                SetOverlay_InitialSetupRequired();
            }
            else if (loginIncompatible == true)
            {
                SetOverlay_LoginIncompatibility();
            }
            else if (connectionError == true)
            {
                SetOverlay_ConnectionError();
            }
        }
        /// <summary>
        /// Each of these helpers sets a fixed text key, an icon, visible overlay and one hidden
        /// overlay kind. The attention icon pairs with SetHiddenOverlayAttention and the info icon
        /// with SetHiddenOverlayInfo.
        /// </summary>
        private void SetOverlay_isNotDirectlyConnected()
        {
            OverlayText.Value = "_TR64DeviceIsNoUsedDSLDevice";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
        }
        private void SetOverlay_lookLikeare()
        {
            OverlayText.Value = "_TR64DeviceIsPossibleCorrect_lookLike";
            OverlayImage.Value = ImagesEnum.i07_Infos;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayInfo();
        }
        private void SetOverlay_NoWANConnection()
        {
            OverlayText.Value = "_TR64DeviceIsPossibleCorrect_noWAN";
            OverlayImage.Value = ImagesEnum.i07_Infos;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayInfo();
        }
        private void SetOverlay_InitialSetupRequired()
        {
            OverlayText.Value = "__TR64Router_offlineNeedMtnc";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
        }
        private void SetOverlay_ConnectionError()
        {
            OverlayText.Value = "__TR64Router_doesConnectingError";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
        }
        private void SetOverlay_LoginIncompatibility()
        {
            OverlayText.Value = "__TR64Router_cmplLoginIncompatible";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;

            SetHiddenOverlayAttention();
        }
        /// <summary>
        /// The only helper using the help icon and SetHiddenOverlayHelp; it is called from the
        /// constructor, not from SetCorrectOverlays.
        /// </summary>
        private void SetOverlay_NoRouterDetected()
        {
            OverlayText.Value = "__NWD_NoRouterDetectedSyssearch";
            OverlayImage.Value = ImagesEnum.i08_Hilfe;
            OverlayVisibility.Value = Visibility.Visible;

            SetHiddenOverlayHelp();
        }
        #endregion



        #region Implement Filling and setting Overlays
        /// <summary>
        /// These overrides only call the base, so detection overlays behave exactly as in the base
        /// class.
        /// </summary>
        protected override void SetOverlay_NotDetected()
        {
            base.SetOverlay_NotDetected();
        }
        protected override void SetOverlay_InDetection()
        {
            base.SetOverlay_InDetection();
        }
        protected override void SetOverlay_Detected()
        {
            base.SetOverlay_Detected();
        }
        #endregion



        #region Merge Data
        /// <summary>
        /// Merging is left entirely to the base; nothing specific to this router type is merged
        /// here.
        /// </summary>
        public override bool FillFrom(NWDData data, IUtilities utils, Action<string> RaisePropertyChanged)
        {
            return base.FillFrom(data, utils, RaisePropertyChanged);
        }
        #endregion
    }
}
