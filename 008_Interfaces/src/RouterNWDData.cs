/*
 * Builds the view entry for a gateway router from TR64 detection results. The constructor creates
 * all view fields and fills the adapter id, name, provisioning code and device image. If the
 * router object reports Detected, it also fills WAN figures, WLAN, the phone number lists and a
 * status overlay; otherwise it collapses the router-specific sections and may show a setup help
 * overlay. The status overlay comes from AnalyzeTR64Router, which reduces router, IP/MAC record
 * and best route to flags, and from Initialize_OverlayInfo, which turns the first matching flag
 * into one message. Neither overlay path runs when an overlay image is already set.
 */
using Fendavel.MInfraIS2.Info;
using Fendavel.Transferrate;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ViewHelper;
using System.Collections.Generic;
using System.Windows;
using Visibility = System.Windows.Visibility;

namespace Interfaces
{
    [Serializable]
    public sealed class RouterNWDData : BaseRouterNWDData
    {
        /// <summary>
        /// Leaves every view property null; only the public constructor calls Init.
        /// </summary>
        private RouterNWDData()
        {

        }

        public RouterNWDData(
            bool hasUserData,
            bool isNetworkGateway,
            ItemDetectionState detectState,
            CMIOB_IPMac ipmac,
            CMIOB_TR64Router tr64Router,
            CMIOB_Connection bestRoute,
            List<CMIOB_UPnPDevice> allDetectedAssociatedUPnPs,
            IUtilities utils,
            ICMIOBHelper cmiobHelper,
            WANState wanState)
            : base(hasUserData, isNetworkGateway, detectState, ipmac, allDetectedAssociatedUPnPs, ImagesEnum.i14_ModemRouter, cmiobHelper)
        {
            // Init must come first, because every later step writes into the MViewType fields and
            // collections it creates.
            Init();

            // This runs before the null checks below and reads ipmac's adapter list, so ipmac must
            // not be null.
            AdapterID.Value = GetAdapterId_DSLForGateway(ipmac);

            // Without a router object or helper, the entry keeps only the adapter id and base
            // values: no visibility flag of this class is set and no overlay is chosen.
            if (tr64Router == null)
                return;

            if (cmiobHelper == null)
                return;

            DoRouterConversions(tr64Router);

            ConvertFirmwareVersion(tr64Router);

            // Only a router reported as Detected gets its data filled; its overlay then comes from
            // the analysed flags, and the help overlay is never considered.
            if (tr64Router.Visibility == Fendavel.MInfraIS2.Info.Visibility.Detected)
            {
                FillExistingInformations(ipmac, tr64Router, bestRoute, cmiobHelper);

                FillWLAN(tr64Router.StatusExtData, cmiobHelper);
                FillVoipNumbers(tr64Router.StatusExtData);
                FillFestnetzNumbers(tr64Router.StatusExtData);

                Initialize_OverlayInfo(ipmac, tr64Router, bestRoute, cmiobHelper, wanState);
                return;
            }

            // An undetected router hides the phone, firmware and WLAN sections, and it shows the
            // setup help only when no overlay image was set earlier.
            VisibilityVoipNumbers.Value = Visibility.Collapsed;
            VisibilityFestnetzNumbers.Value = Visibility.Collapsed;
            VisibilityFirmwareVersion.Value = Visibility.Collapsed;
            VisibilityWLAN.Value = Visibility.Collapsed;

            if (OverlayImage.Value == ImagesEnum.iNone)
                Initialize_OverlayHelp();
        }
        /// <summary>
        /// Creates each view field with a fresh instance; the collections start empty, which the
        /// Fill methods rely on because they only append.
        /// </summary>
        private void Init()
        {
            ProvisioningCode = new MViewType<string>();
            DownstreamBitRate = new MViewType<string>();
            UpstreamBitRate = new MViewType<string>();
            WLANState = new MViewType<string>();
            WLANSSID = new MViewType<string>();
            WLANEncryption = new MViewType<string>();
            WLANBSSID = new MViewType<string>();
            FirmwareVersion = new MViewType<string>();
            VisibilityVoipNumbers = new MViewType<Visibility>();
            VisibilityFestnetzNumbers = new MViewType<Visibility>();
            VisibilityWLAN = new MViewType<Visibility>();
            VisibilityFirmwareVersion = new MViewType<Visibility>();
            VoipNumbers = new ObservableCollection<string>();
            FestnetzNumbers = new ObservableCollection<string>();
            AdapterID = new MViewType<string>();
        }

        #region Viewmodel Properties

        public MViewType<string> ProvisioningCode { get; set; }

        public MViewType<string> DownstreamBitRate { get; set; }

        public MViewType<string> UpstreamBitRate { get; set; }

        public MViewType<string> WLANState { get; set; }

        public MViewType<string> WLANSSID { get; set; }

        public MViewType<string> WLANEncryption { get; set; }

        public MViewType<string> WLANBSSID { get; set; }

        public MViewType<string> FirmwareVersion { get; set; }

        public MViewType<Visibility> VisibilityVoipNumbers { get; set; }

        public MViewType<Visibility> VisibilityFestnetzNumbers { get; set; }

        public MViewType<Visibility> VisibilityWLAN { get; set; }

        public MViewType<Visibility> VisibilityFirmwareVersion { get; set; }

        public ObservableCollection<string> VoipNumbers { get; set; }

        public ObservableCollection<string> FestnetzNumbers { get; set; }

        public MViewType<string> AdapterID { get; set; }

        #endregion
        /// <summary>
        /// Takes the first non-null adapter reference on which this IP/MAC entry was detected and
        /// returns that reference's last-seen device id, or an empty string when none qualifies;
        /// adapter order decides between several matches.
        /// </summary>
        private string GetAdapterId_DSLForGateway(CMIOB_IPMac IpMac)
        {
            var adapterRefs = IpMac.Adapter_RefList.adapters;

            var gw_dsl_Ref = adapterRefs.FirstOrDefault(a => a != null && a.IPMacVisibilityOnAdapter == Fendavel.MInfraIS2.Info.Visibility.Detected);
            if (gw_dsl_Ref != null)
                return gw_dsl_Ref.DeviceIDAdapterLastSeen_Ref;

            return string.Empty;
        }

        /// <summary>
        /// Reduces the router state to seven flags for Initialize_OverlayInfo. All outputs are set
        /// to false first, so each one has a defined value on every path, including when the
        /// provisioning lookup throws.
        /// </summary>
        private void AnalyzeTR64Router(CMIOB_TR64Router Router, CMIOB_IPMac IpMac, CMIOB_Connection BestRoute,
            out bool IsConnected, out bool IsBestProxyRoute, out bool HasAuthenticationError, out bool ProvisioningCodePrevOut, out bool ProvisioningCodePrevInProg, out bool HasLimitedBuffers, out bool TR64Faulty, ICMIOBHelper helper)
        {
            IsConnected = false;
            IsBestProxyRoute = false;
            HasAuthenticationError = false;
            ProvisioningCodePrevOut = false;
            ProvisioningCodePrevInProg = false;
            HasLimitedBuffers = false;
            TR64Faulty = false;

            if (BestRoute == null)
            {
                IsBestProxyRoute = false;
            }
            else
            {
                // An adapter counts only if it was initially processed, was last seen on the best
                // route's device, and its last-seen gateway MAC equals this entry's MAC as text.
                // The first such adapter ends the loop; with no match, IsBestProxyRoute stays
                // false.
                foreach (var entry in IpMac.Adapter_RefList.adapters)
                {
                    if (entry == null || !entry.WasInitialDetectProcessed)
                    {
                        continue;
                    }
                    if (entry.DeviceIDAdapterLastSeen_Ref != BestRoute.WLANorRtrDeviceID)
                    {
                        continue;
                    }
                    if (entry.GatewayMacAddressLastSeen_Ref != IpMac.MacAddress.ToString())
                    {
                        continue;
                    }
                    IsBestProxyRoute = true;
                    break;
                }
            }

            if (Router.IsWANConnected)
                IsConnected = true;

            // An exact comparison with one fixed message; any other text, including null, leaves
            // the flag false.
            if (Router.LastAuthErrorInfo == "Authentifizierungsfehler")
                HasAuthenticationError = true;

            // Both rates at zero count as limited buffers: 0 down and 0 up sets the flag, while 0
            // down and 1000 up does not.
            if (Router.DownstreamBitRate == 0 && Router.UpstreamBitRate == 0)
                HasLimitedBuffers = true;

            // A provisioning code sets at most one of the two provisioning flags. If the helper
            // throws ArgumentException, the exception is swallowed, both flags stay false and the
            // analysis continues.
            try
            {
                if (!string.IsNullOrEmpty(Router.ProvisioningCode))
                {
                    var prov = helper.GetTR64ProvAccessCode(Router.ProvisioningCode);
                    if (prov == TR64ProvisioningCodeAccessCode.ACCESS_CODE_ONLY_ALLOWED_FOR_PROVIDER_IN_PREVOUT_OR_FOOL_DEVICE)
                    {
                        ProvisioningCodePrevOut = true;
                    }
                    else if (prov == TR64ProvisioningCodeAccessCode.TR69_CONFIGURATION_ERROR_OR_REDIRECT_ACTIVE)
                    {
                        ProvisioningCodePrevInProg = true;
                    }
                }
            }
            catch (ArgumentException)
            {
                //Provisioning Code switch failed
            }

            // TR64Faulty is true only when the helper classifies the WAN type as DSL;
            // Initialize_OverlayInfo shows nothing when it is false.
            var wanType = helper.ExtractWideConnectionType(Router);

            if (wanType == WideAreaNetworkType.DSL)
                TR64Faulty = true;
        }

        /// <summary>
        /// Chooses at most one status overlay. It does nothing when an overlay image is already
        /// present or the router is null, and only routers with TR64Faulty set go further. The
        /// branches are tried in order, so the earliest true one wins.
        /// </summary>
        private void Initialize_OverlayInfo(CMIOB_IPMac IpMac, CMIOB_TR64Router Router, CMIOB_Connection BestRoute, ICMIOBHelper helper, WANState wanState)
        {
            if (OverlayImage.Value != ImagesEnum.iNone)
                return;

            if (Router == null)
                return;

            bool IsBestProxyRoute, IsConnected, HasAuthenticationError, ProvisioningCodePrevOut, ProvisioningCodePrevInProg, HasLimitedBuffers, TR64Faulty;

            AnalyzeTR64Router(Router, IpMac, BestRoute, out IsConnected, out IsBestProxyRoute, out HasAuthenticationError, out ProvisioningCodePrevOut, out ProvisioningCodePrevInProg, out HasLimitedBuffers, out TR64Faulty, helper);

            if (!TR64Faulty)
                return;

            // This is set before the branches, so the DSL section shows even when no message
            // applies.
            VisibilityUsesDSLWan.Value = Visibility.Visible;

            // IsBestProxyRoute can only be true when BestRoute was non-null, so the first operand
            // guards the BestRoute dereference. Example: connected, route matched,
            // BestRoute.IsBestProxyRoute true and wanState DOWN gives the no-internet message;
            // with any wanState other than DOWN or UNKNOWN, the next branch shows the
            // internet-capable message.
            if (IsBestProxyRoute && IsConnected && BestRoute.IsBestProxyRoute
                && ((wanState == WANState.DOWN) || (wanState == WANState.UNKNOWN)))
            {
                Initialize_OverlayInfo_NoInternet();
                VisibilityWANConnection.Value = Visibility.Visible;
            }

            else if (IsBestProxyRoute && IsConnected)
            {
                Initialize_OverlayInfo_InternetCapable();
                VisibilityWANConnection.Value = Visibility.Visible;
            }

            else if (IsConnected && !IsBestProxyRoute)
            {
                // Connected over a route other than this router's gives a warning; only the three
                // connected branches reveal the WAN connection section.
                Initialize_OverlayInfo_InternetNotAvailable();
                VisibilityWANConnection.Value = Visibility.Visible;
            }

            else if (HasLimitedBuffers)
            {
                // The first three branches cover every connected router, so from here on the
                // router is not WAN-connected. Limited buffers outrank provisioning in progress,
                // authentication error and provider-only provisioning; when none holds, no overlay
                // is set.
                Initialize_OverlayInfo_LimitedBuffers();
            }

            else if (ProvisioningCodePrevInProg)
            {
                Initialize_OverlayInfo_ProvCodePrevIsActive();
            }

            else if (HasAuthenticationError)
            {
                Initialize_OverlayInfo_AuthenticationError();
            }

            else if (ProvisioningCodePrevOut)
            {
                Initialize_OverlayInfo_ProvCodeOutIsActive();
            }
        }

        /// <summary>
        /// The info messages pair the info image with SetHiddenOverlayInfo, and the warning
        /// messages below pair the attention image with SetHiddenOverlayAttention. Each one sets
        /// text, image and visibility before that call.
        /// </summary>
        private void Initialize_OverlayInfo_InternetCapable()
        {
            OverlayText.Value = "Ihr DSL-Anschluss ist erfolgreich im Kommunikationsweg vorhanden.";
            OverlayImage.Value = ImagesEnum.i07_Infos;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayInfo();
        }

        private void Initialize_OverlayInfo_NoInternet()
        {
            OverlayText.Value = "Der DSL-Anschluss ist im Kommunikationsweg vorhanden, wird aber derzeit nicht zur Anbindung ans Internet genutzt.";
            OverlayImage.Value = ImagesEnum.i07_Infos;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayInfo();
        }

        private void Initialize_OverlayInfo_InternetNotAvailable()
        {
            OverlayText.Value = "Der DSL-Anschluss kann Störungen beim lokalen Internet-Zugriff über den aktiven Zugang verursachen.\r\n" +
                                "Nutzen Sie den aktiven Internetzugang ohne den DSL-Anschluss.";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
        }

        private void Initialize_OverlayInfo_AuthenticationError()
        {
            OverlayText.Value = "Bitte aktualisieren Sie die WAN/DSL-Schnittstelle, um die neuen Zugangsdaten zu übernehmen.";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
        }

        private void Initialize_OverlayInfo_ProvCodePrevIsActive()
        {
            OverlayText.Value = "Ihr DSL-Anschluss wird zur Zeit umkonfiguriert.";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
        }

        private void Initialize_OverlayInfo_ProvCodeOutIsActive()
        {
            OverlayText.Value = "Achtung: Ihr DSL-Anschluss sollte nicht von Ihnen selbst umkonfiguriert werden.";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
        }

        private void Initialize_OverlayInfo_LimitedBuffers()
        {
            OverlayText.Value = "Ihr DSL-Anschluss kann neue Informationen oder Aufträge derzeit nicht schnell genug speichern. Bitte warten Sie ein wenig und aktualisieren Sie dann nochmals das Netzwerk Ihrer Maschine.";
            OverlayImage.Value = ImagesEnum.i91_Achtung;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
        }

        /// <summary>
        /// Only the constructor's undetected path calls this; it pairs the help image with
        /// SetHiddenOverlayHelp.
        /// </summary>
        private void Initialize_OverlayHelp()
        {
            OverlayText.Value = "Ihr DSL-Anschluss ist noch nicht eingerichtet. Dies können Sie über den DSL-Installationshelfer vornehmen.";
            OverlayImage.Value = ImagesEnum.i08_Hilfe;
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayHelp();
        }

        protected override void SetOverlay_NotDetected()
        {
            OverlayVisibility.Value = Visibility.Collapsed;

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

        /// <summary>
        /// The model name and provisioning code are copied as reported, even for a router not
        /// reported as Detected.
        /// </summary>
        private void DoRouterConversions(CMIOB_TR64Router Router)
        {
            Name.Value = Router.Modelname;
            ProvisioningCode.Value = Router.ProvisioningCode;
        }

        /// <summary>
        /// Appends to VoipNumbers without clearing, so it relies on the empty collection from Init
        /// and on being called once. Missing data hides the section; a null or empty list adds the
        /// single placeholder "unbekannt"; otherwise each entry is added through ToString, so two
        /// entries give two lines.
        /// </summary>
        private void FillVoipNumbers(RouterStatusExtData Data)
        {
            if (Data == null)
            {
                VisibilityVoipNumbers.Value = Visibility.Collapsed;
                return;
            }
            if (Data.VoIPEntries == null || Data.VoIPEntries.Count <= 0)
                VoipNumbers.Add("unbekannt");

            else
                foreach (Object entry in Data.VoIPEntries)
                {
                    VoipNumbers.Add(entry.ToString());
                }
        }

        /// <summary>
        /// Follows the same rules as FillVoipNumbers, applied to NotVoIPEntries and
        /// FestnetzNumbers.
        /// </summary>
        private void FillFestnetzNumbers(RouterStatusExtData Data)
        {
            if (Data == null)
            {
                VisibilityFestnetzNumbers.Value = Visibility.Collapsed;
                return;
            }
            if (Data.NotVoIPEntries == null || Data.NotVoIPEntries.Count <= 0)
                FestnetzNumbers.Add("unbekannt");

            else
                foreach (Object entry in Data.NotVoIPEntries)
                {
                    FestnetzNumbers.Add(entry.ToString());
                }
        }

        /// <summary>
        /// Missing data hides the WLAN section and leaves its fields empty. Otherwise the enabled
        /// flag becomes "an" or "aus", and the helper turns the beacon value into the encryption
        /// text.
        /// </summary>
        private void FillWLAN(RouterStatusExtData Data, ICMIOBHelper helper)
        {
            if (Data == null)
            {
                VisibilityWLAN.Value = Visibility.Collapsed;
                return;
            }
            if (Data.WLANEnabled)
                WLANState.Value = "an";
            else
                WLANState.Value = "aus";

            WLANSSID.Value = Data.WLANSSID;
            WLANBSSID.Value = Data.WLANBSSID;
            WLANEncryption.Value = helper.TR64WLANBeacon2Encryption(Data.WLANBeacon);
        }

        /// <summary>
        /// Rates are the raw numbers with a unit suffix, so a DownstreamBitRate of 16000 shows as
        /// "16000 kbit/s"; the helper formats uptime and connection status.
        /// </summary>
        private void FillExistingInformations(CMIOB_IPMac IpMac, CMIOB_TR64Router Router, CMIOB_Connection BestRoute, ICMIOBHelper helper)
        {
            Uptime.Value = helper.TR64RouterUptime2String(Router.WANUpTime);
            DownstreamBitRate.Value = Router.DownstreamBitRate.ToString() + " kbit/s";
            UpstreamBitRate.Value = Router.UpstreamBitRate.ToString() + " kbit/s";
            FirmwareVersion.Value = Router.Firmwareversion;

            // The firmware section is only switched on here, never off; an empty version leaves
            // the flag at its Init value.
            if (!string.IsNullOrEmpty(FirmwareVersion.Value))
            {
                VisibilityFirmwareVersion.Value = Visibility.Visible;
            }

            ExternalIPAddress.Value = Router.WANIpAddr;
            ConnectionStatus.Value = helper.TR64RouterConnectionStatus2String(Router.Connection_Status);
        }

        /// <summary>
        /// Chooses the device image from the router type. Most listed types map to one of two
        /// images, one type maps to a third and RouterUnknown to a fourth; any type not listed
        /// leaves Image unchanged.
        /// </summary>
        private void ConvertFirmwareVersion(CMIOB_TR64Router Router)
        {
            switch (Router.RouterType)
            {
                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBox5490:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBox5390:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBox5590:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBox5591:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFonEidech5490:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFonEidech5390:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFonEidech5590:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFonEidech5591:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzX6D1:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.CxPx:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzDville:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFonec7570:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFonec7570_7530:
                    Image.Value = ImagesEnum.iW920;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFoneC7530:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFoneC7520:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFoneC7510:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFoneC7410:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFoneC7412:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxHomeserverHome7:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzAvmRouter:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.Fritz2AvmRouter:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzSomewhereElse:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzCableAvmRouter:
                    Image.Value = ImagesEnum.iW900;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFoneC6160:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFoneC4400:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxFoneC4300:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxLabWlH22:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxLabWlH22Nswc:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxLabWlH22Dsl4:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.FritzBoxLabWlH22Dsl4Nswc:
                    Image.Value = ImagesEnum.iW504;
                    break;

                case Fendavel.MInfraIS2.Info.InfoRouterType.RouterUnknown:
                    Image.Value = ImagesEnum.iW921;
                    break;
            }

        }

        /// <summary>
        /// Replaces the target's contents with the source's items in order. Passing the same
        /// collection as both empties it, because Clear runs before the loop reads source.Count.
        /// </summary>
        private void MergeCollections<T>(ObservableCollection<T> source, ObservableCollection<T> target)
        {
            target.Clear();

            for (int i = 0; i < source.Count; i++)
            {
                target.Add(source[i]);
            }
        }
    }
}
