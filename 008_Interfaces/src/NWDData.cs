using Common;
using Fendavel.MInfraIS2.Info;
using System.Collections.Generic;
using System.Linq;
using ViewHelper;
using System.Windows;
using System;
using Visibility = System.Windows.Visibility;
namespace Interfaces
{
    #region Data classes and messages ----------------------------------------

    #region Common data classes ----------------------------------

    /// <summary>
    /// Encapsulates data concerning the possible detecation of
    /// media servers and shares for an IPMacWrapper object.
    /// </summary>
    [Serializable]
    public class NWDData : BaseItemData
    {
        #region Constructors ---------------------------------------

        /// <summary>
        /// Prevents a default instance of the <see cref="NWDData"/> class from being created.
        /// </summary>
        protected NWDData()
        {
            
        }

        /// <summary>
        /// Creates an instance of the <see cref="NWDData"/> class.
        /// </summary>
        /// <param name="hasUserData">States if the network device has user info data.</param>
        /// <param name="isNetworkGateWay">States if the network device is the network gateway.</param>
        /// <param name="detectState">The detection state.</param>
        /// <param name="ipmac">The CMIOB_IPMac object representing the network device.</param>
        /// <param name="upnps">The UPnP devices of the network device.</param>
        /// <param name="image">The image type of the device.</param>
        /// <param name="cmiobHelper">A reference to the CMIOBHelper.</param>
        /// <param name="bestRoute">The best route.</param>
        /// <param name="wanstate">Shows if the WAN is UP or DOWN.</param>
        public NWDData(
            bool hasUserData,
            Boolean isNetworkGateWay, 
            ItemDetectionState detectState,
            CMIOB_IPMac ipmac,
            List<CMIOB_UPnPDevice> upnps, 
            ImagesEnum image,
            ICMIOBHelper cmiobHelper,
            CMIOB_Connection bestRoute,
            WANState wanstate)
        {
            // DetectionState is created before CreateViewableData because that method does not
            // create it, and SetOverlay below depends on the state passed in.
            this.DetectionState = new MViewType<ItemDetectionState>(detectState);

            this.HasUserData = hasUserData;

            // Must come before any .Value assignment below, because every other MViewType property
            // is null until this runs.
            CreateViewableData();
            this.IsNetworkGateway.Value = isNetworkGateWay;

            ID.Value = ipmac.ID;
            
            IP.Value = ipmac.IPAddress;

            // A missing UserInfo and an empty description both give an empty string rather than
            // null, which CreateViewableDescription checks for.
            if (ipmac.UserInfo != null && !String.IsNullOrEmpty(ipmac.UserInfo.Description))
            {
                UserInfoDescription.Value = String.Format(
                    "User: {0}", ipmac.UserInfo.Description);
            }
            else
            {
                UserInfoDescription.Value = "";
            }

            if (ipmac.NodeTyp == IPMacType.LocalMachine_LocalHost)
            {
                Description.Value = "Local Machine";
            }
            else if (this.IsNetworkGateway.Value)
            {
                Description.Value = "Network Gateway";
            }
            else
            {
                Description.Value = "Network device";
            }

            Name.Value = ipmac.NBName;
            // Name candidates are checked in order and a later match overrides an earlier one: the
            // NetBIOS name, then the Fritz!Box check, then the homeplug name, then the Speedport
            // checks.
            if (cmiobHelper.IsFritzBox(ipmac))
                Name.Value = "Fritz!Box";

            string fpname = cmiobHelper.GetHomeplugName(ipmac);
            if (!String.IsNullOrEmpty(fpname))
                Name.Value = fpname;

            if (cmiobHelper.IsSpeedportW100Bridge_RouterAdapter(ipmac))
                Name.Value = "Speedport W100";
            else if (cmiobHelper.IsSpeedportW100Bridge_MediaReceiverAdapter(ipmac))
                Name.Value = "Router Powerline";
            else if (cmiobHelper.IsSpeedportW100Bridge(ipmac))
                Name.Value = "Powerline";

            // The fallbacks below apply only while the name is still empty: the UPnP root device
            // name first, then DNS, then IP, then MAC.
            if (String.IsNullOrEmpty(Name.Value))
            {
                string upnall = null;
                if (upnps != null)
                {
                    // Only the first UPnP device is used to supply the friendly name.
                    if (upnps.Count > 0)
                    {
                        upnall = cmiobHelper.GetFriendlyNameOfRootDevice(upnps[0]);
                        Name.Value = upnall;
                    }
                    
                }
            }

            if (String.IsNullOrEmpty(Name.Value))
                Name.Value = ipmac.DNSName;

            if (String.IsNullOrEmpty(Name.Value))
                Name.Value = ipmac.IPAddress;

            // Use mac address if any other name not successfull
            if (String.IsNullOrEmpty(Name.Value))
                Name.Value = ipmac.MacAddress.ToString();
            
            
            Mac.Value = ipmac.MacAddress.ToString();
            
            Image.Value = image;

            // Determine if device is good and set overlay according to this...
            SetOverlay(detectState, ipmac, bestRoute, wanstate);

            // Show if any data are collected or not
            SetShowHideValues(ipmac, upnps, cmiobHelper);

            // Runs last because it reads UserInfoDescription and Description, which are set above.
            CreateViewableDescription();
        }
        #endregion


        #region Properties ----------------------------------------------

        /// <summary>
        /// Gets or sets the ID of the represented network device.
        /// </summary>
        public MViewType<Guid> ID { get; set; }

        /// <summary>
        /// Gets / privately sets the IP address of the represented network device.
        /// </summary>
        public MViewType<string> IP { get; set; }

        /// <summary>
        /// Gets or sets the name of the represented network device.
        /// </summary>
        public MViewType<string> Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the represented network device.
        /// </summary>
        public MViewType<string> Description { get; set; }


        /// <summary>
        /// Gets or sets the user info description of the represented network device.
        /// </summary>
        public MViewType<string> UserInfoDescription { get; set; }

        /// <summary>
        /// Gets or sets the description that is to be shown.
        /// </summary>
        public MViewType<string> DescriptionViewable { get; set; }

        /// <summary>
        /// Gets or sets the Mac address of the represented network device.
        /// </summary>
        public MViewType<string> Mac { get; set; }

        /// <summary>
        /// Gets or sets the detection state of the represented network device.
        /// </summary>
        public MViewType<ItemDetectionState> DetectionState { get; set; }

        /// <summary>
        /// Gets / privately sets the type of the represented network device.
        /// </summary>
        public MViewType<ImagesEnum> Image { get; set; }

        /// <summary>
        /// Gets / privately sets the image representing the overlay of the represented network device.
        /// </summary>
        public MViewType<ImagesEnum> OverlayImage { get; set; }

        /// <summary>
        /// The text for the overlay textbox.
        /// </summary>
        public MViewType<string> OverlayText { get; set; }

        /// <summary>
        /// Gets / privately sets the visibility of the overlay of the represented network device.
        /// </summary>
        public MViewType<Visibility> OverlayVisibility { get; set; }
        
        /// <summary>
        /// Gets / privately sets if the represented network device has at least one media server.
        /// </summary>
        public MViewType<bool> IsMediaServer { get; set; }

        /// <summary>
        /// Gets / privately sets if the represented network device
        /// has a webserver running or not.
        /// </summary>
        public MViewType<bool> IsWebServer { get; set; }

        /// <summary>
        /// Gets / privately sets the count of the shares of the represented network device.
        /// </summary>
        public MViewType<int> ShareCount { get; set; }

        /// <summary>
        /// Gets / privately sets the visibility of the shares detection label
        /// of the represented network device.
        /// </summary>
        public MViewType<Visibility> VisiblityShares { get; set; }

        /// <summary>
        /// Gets / privately sets the visibility of the media detection label
        /// of the represented network device.
        /// </summary>
        public MViewType<Visibility> VisiblityMedia { get; set; }

        /// <summary>
        /// Gets / privately sets the visibility of the webserver detection label
        /// of the represented network device.
        /// </summary>
        public MViewType<Visibility> VisibilityWebServer { get; set; }

        /// <summary>
        /// Gets of protected sets a indicator if the network device is the network gateway.
        /// </summary>
        public MViewType<bool> IsNetworkGateway { get; set; }

        /// <summary>
        /// Gets or sets an indicator if the device has user data.
        /// </summary>
        public bool HasUserData { get; set; }
        #endregion

        /// <summary>
        /// Creates the viewable description.
        /// </summary>
        protected void CreateViewableDescription()
        {
            // The user info, when present, is put directly in front of the description with no
            // separator, for example "User: Anna" followed by "Local Machine" gives "User:
            // AnnaLocal Machine".
            bool hasUserInfo = false;
            hasUserInfo = !string.IsNullOrEmpty(this.UserInfoDescription.Value);

            if (hasUserInfo)
            {
                this.DescriptionViewable.Value = String.Format(
                    "{0}{1}",
                    this.UserInfoDescription.Value,
                    this.Description.Value);
            }
            else
            {
                this.DescriptionViewable.Value = String.Format(
                    "{0}",
                    this.Description.Value);
            }
        }

        #region Methods ----------------------------------------------

        /// <summary>
        /// Sets the values accoring to the detected values to show
        /// or hide labels etc.
        /// </summary>
        /// <param name="ipmac">The CMIOB_IPMac object representing the network device.</param>
        /// <param name="upnps">List of UPnP devices available.</param>
        /// <param name="cmiobHelper">Access to a CMIOBHelper object.</param>
        private void SetShowHideValues(CMIOB_IPMac ipmac, List<CMIOB_UPnPDevice> upnps, ICMIOBHelper cmiobHelper)
        {
            // When the device is not signaled or not visible, the counts and labels keep their
            // defaults from CreateViewableData: zero shares and all labels collapsed.
            if (ipmac.isSignaled == false)
                return;

            if (ipmac.Visibility != Fendavel.MInfraIS2.Info.Visibility.Detected)
                return;

            // The local machine gets its share count from the helper; other devices count only
            // shares marked IsSeen, and a missing share list keeps the count at zero.
            if (ipmac.NodeTyp == IPMacType.LocalMachine_LocalHost)
            {
                ShareCount.Value = cmiobHelper.GetCountOfLocalShares();
                if (ShareCount.Value > 0)
                    VisiblityShares.Value = Visibility.Visible;
            }
            else
            {
                if (ipmac.NBShareList != null)
                {
                    if (ipmac.NBShareList.SharesEx != null)
                    {
                        ShareCount.Value = ipmac.NBShareList.SharesEx.Count(share => share.IsSeen == true);
                        if (ShareCount.Value > 0)
                        {
                            VisiblityShares.Value = Visibility.Visible;
                        }
                    }
                }
            }

            if (cmiobHelper.ContainsMediaDevice(upnps))
            {
                IsMediaServer.Value = true;
                VisiblityMedia.Value = Visibility.Visible;
            }

            if (ipmac.HttpInfo != null)
            {
                IsWebServer.Value = true;
                VisibilityWebServer.Value = Visibility.Visible;
            }
        }

        #endregion
        #region Methods ------------------------------------------------

        /// <summary>
        /// Creates the View-able MViewTypes.
        /// </summary>
        private void CreateViewableData()
        {
            // DetectionState is not created here; the constructor creates it first.
            ID = new MViewType<Guid>();
            IP = new MViewType<string>();
            Name = new MViewType<string>();
            Description = new MViewType<string>();
            UserInfoDescription = new MViewType<string>();
            this.DescriptionViewable = new MViewType<string>();
            Mac = new MViewType<string>();
            Image = new MViewType<ImagesEnum>();
            OverlayImage = new MViewType<ImagesEnum>();
            OverlayText = new MViewType<string>();
            OverlayVisibility = new MViewType<System.Windows.Visibility>(System.Windows.Visibility.Collapsed);
            SetHiddenOverlayHidden();
            IsMediaServer = new MViewType<bool>(false);
            IsWebServer = new MViewType<bool>(false);
            ShareCount = new MViewType<int>(0);
            VisiblityShares = new MViewType<Visibility>(Visibility.Collapsed);
            VisiblityMedia = new MViewType<Visibility>(Visibility.Collapsed);
            VisibilityWebServer = new MViewType<Visibility>(Visibility.Collapsed);
            // IsNetworkGateway starts as false, the default of bool.
            IsNetworkGateway = new MViewType<bool>();
        }

        /// <summary>
        /// Copies only the data that can be changed from one 
        /// object to another,
        /// to be optically correct.
        /// </summary>
        /// <param name="data">The <see cref="NWDData"/> to copy properties from.</param>
        /// <returns>True if any property has been changed.</returns>
        public virtual bool FillFrom(NWDData data, IUtilities utils, Action<String> RaisePropertyChanged)
        {
            // Each merge can only set hasChanged, never clear it, so the result tells if any
            // property has changed.
            bool hasChanged = false;

            DetectionState.Merge(data.DetectionState.Value, ref hasChanged);
            bool hasIDChanged = ID.Merge(data.ID.Value, ref hasChanged);
            bool hasIPChanged = IP.Merge(data.IP.Value, ref hasChanged);
            bool hasNameChanged = Name.Merge(data.Name.Value, ref hasChanged);
            Mac.Merge(data.Mac.Value, ref hasChanged);
            OverlayImage.Merge(data.OverlayImage.Value, ref hasChanged);
            OverlayText.Merge(data.OverlayText.Value, ref hasChanged);
            bool hasOverlayVisibilityChanged = OverlayVisibility.Merge(data.OverlayVisibility.Value, ref hasChanged);
            bool hasIsMediaServer = IsMediaServer.Merge(data.IsMediaServer.Value, ref hasChanged);
            bool hasIsWebServer = IsWebServer.Merge(data.IsWebServer.Value, ref hasChanged);
            bool hasShareCount = ShareCount.Merge(data.ShareCount.Value, ref hasChanged);
            VisiblityShares.Merge(data.VisiblityShares.Value, ref hasChanged);
            bool hasVisiblityMedia = VisiblityMedia.Merge(data.VisiblityMedia.Value, ref hasChanged);
            bool hasVisiblityWeb = VisibilityWebServer.Merge(data.VisibilityWebServer.Value, ref hasChanged);
            this.DescriptionViewable.Merge(data.DescriptionViewable.Value, ref hasChanged);
            bool bUserInfoChanged = this.UserInfoDescription.Merge(data.UserInfoDescription.Value, ref hasChanged);
            // Once a device has been marked as the gateway, its gateway flag, image and
            // description are frozen and later data cannot clear them.
            if (this.IsNetworkGateway.Value != true)
            {
                this.IsNetworkGateway.Merge(data.IsNetworkGateway.Value, ref hasChanged);
                Image.Merge(data.Image.Value, ref hasChanged);
                bool hasDescriptionChanged = this.Description.Merge(data.Description.Value, ref hasChanged);
            }
            
            FillFrom(data, ref hasChanged);

            return hasChanged;
        }

        /// <summary>
        /// Sets the detection state of this object.
        /// </summary>
        public virtual void SetDetectionState(ItemDetectionState state)
        {
            DetectionState.Value = state;
            // ipmac and bestRoute are passed as null, so IsNWDInetGateway returns false and a
            // Detected state always gets the plain detected overlay, even for the internet
            // gateway.
            SetOverlay(state, null, null, WANState.UNKNOWN);
            // Any state other than Detected hides the shares, media and web labels; a return to
            // Detected does not show them again.
            if (state != ItemDetectionState.Detected)
            {
                VisiblityShares.Value = Visibility.Collapsed;
                VisiblityMedia.Value = Visibility.Collapsed;
                VisibilityWebServer.Value = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the overlay according to the detection state.
        /// </summary>
        /// <param name="state">The detection state to evaluate and signal.</param>
        /// <param name="ipmac">The ipmac object concerned.</param>
        /// <param name="bestRoute">The best route.</param>
        /// <param name="wanState">Shows if the WAN is UP or DOWN.</param>
        protected virtual void SetOverlay(ItemDetectionState state, CMIOB_IPMac ipmac, CMIOB_Connection bestRoute, WANState wanState)
        {
            switch (state)
            {
                case ItemDetectionState.DetectionInProgress:
                    SetOverlay_InDetection();
                    break;

                case ItemDetectionState.NotDetected:
                    SetOverlay_NotDetected();
                    break;

                case ItemDetectionState.Detected:
                    if (this.IsNWDInetGateway(ipmac, bestRoute, wanState))
                    {
                        this.SetOverlay_NWD_is_Internet_Gateway();
                    }
                    else
                    {
                        SetOverlay_Detected();
                    }
                    break;

                default:
                    // States not listed above are shown as not detected.
                    SetOverlay_NotDetected();
                    break;
            }
        }

        /// <summary>
        /// States that the The NWD is the internet gateway.
        /// </summary>
        private void SetOverlay_NWD_is_Internet_Gateway()
        {
            this.OverlayText.Value = "This Device is the Internet Gateway";
            this.OverlayImage.Value = ImagesEnum.i07_Infos;
            this.OverlayVisibility.Value = Visibility.Visible;
            this.SetHiddenOverlayInfo();
        }

        /// <summary>
        /// Sets the overlay to 'detected'.
        /// </summary>
        protected virtual void SetOverlay_Detected()
        {
            // OverlayText and OverlayVisibility are left unchanged here, so text and visibility
            // from an earlier error or progress overlay stay in place.
            this.OverlayImage.Value = ImagesEnum.iNone;
            SetHiddenOverlayHidden();
        }

        /// <summary>
        /// Sets the overlay to 'in detection'.
        /// </summary>
        protected virtual void SetOverlay_InDetection()
        {
            OverlayImage.Value = ImagesEnum.i08_Hilfe;
            OverlayText.Value = "Detection in progress!";
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayHelp();
        }

        /// <summary>
        /// Sets teh overlay to 'not detected'.
        /// </summary>
        protected virtual void SetOverlay_NotDetected()
        {
            OverlayImage.Value = ImagesEnum.i92_Fehler;
            OverlayText.Value = "This device couldn't be detected!";
            OverlayVisibility.Value = Visibility.Visible;
            SetHiddenOverlayError();
        }

        /// <summary>
        /// States if the network device is the internet gateway.
        /// </summary>
        /// <param name="ipmac">The CMIOB_IPMac object representing the network device.</param>
        /// <param name="bestRoute">The best route.</param>
        /// <param name="wanState">Shows if the WAN is UP or DOWN.</param>
        /// <returns>True if the network device is the internet gateway -> otherwise false.</returns>
        protected bool IsNWDInetGateway(CMIOB_IPMac ipmac, CMIOB_Connection bestRoute, WANState wanState)
        {
            // Returning false whenever ipmac or bestRoute is null is what lets SetDetectionState
            // pass nulls.
            if ((ipmac == null) || (bestRoute == null))
                return false;
            
            switch (wanState)
            {
                case WANState.UP_FULL_INFO:
                case WANState.UP:
                    // The device is the gateway only if at least one processed adapter last saw
                    // the best route's device ID and reported this device's MAC as its gateway;
                    // adapters not yet processed are skipped.
                    foreach (Adapter_Ref a in ipmac.Adapter_RefList.adapters)
                    {
                        if (!a.WasInitialDetectProcessed)
                            continue;

                        if (a.DeviceIDAdapterLastSeen_Ref != bestRoute.WLANorRtrDeviceID)
                            continue;

                        if (a.GatewayMacAddressLastSeen_Ref != ipmac.MacAddress.ToString())   // Yes this attribute can be none valid in several situations....
                            continue;

                        return true;
                    }
                    return false;

                case WANState.DOWN:
                case WANState.UNKNOWN:
                default:
                    return false;
            }
        }
        #endregion


    }
    #endregion
    #endregion
}
