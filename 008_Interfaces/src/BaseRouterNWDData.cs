/*
 * Holds the view state that router entries share on top of the general NWDData item: WAN text
 * fields and three visibility flags. The public constructor creates every field, sets the
 * description and then builds the viewable description. SetDetectionState lets the base handle the
 * state first and then picks one of three overlay setters; derived classes may override these, and
 * each ends by calling the base version. FillFrom copies another router entry's values into this
 * one and returns the combined change result.
 */
using Fendavel.MInfraIS2.Info;
using System;
using ViewHelper;
using System.Collections.Generic;
using System.Windows;
using Visibility = System.Windows.Visibility;

namespace Interfaces
{
    [Serializable]
    public abstract class BaseRouterNWDData : NWDData
    {
        /// <summary>
        /// Leaves every view property of this class null; only the public constructor creates them,
        /// and FillFrom and the overlay setters dereference them.
        /// </summary>
        protected BaseRouterNWDData()
        {
            
        }

        public BaseRouterNWDData(
            bool hasUserData,
            bool isNetworkData,
            ItemDetectionState detectState,
            CMIOB_IPMac ipmac,
            List<CMIOB_UPnPDevice> upnps,
            ImagesEnum image,
            ICMIOBHelper cmiobHelper)
            : base(hasUserData, isNetworkData, detectState, ipmac, upnps, image, cmiobHelper, null, WANState.UNKNOWN)
        {

            ConnectionStatus = new MViewType<string>();
            ExternalIPAddress = new MViewType<string>();
            DownloadRate = new MViewType<string>();
            UploadRate = new MViewType<string>();
            Uptime = new MViewType<string>();
            // Both WAN sections start collapsed and the detection section starts visible, until
            // detection results or FillFrom change them.
            VisibilityWANConnection = new MViewType<Visibility>(Visibility.Collapsed);
            VisibilityUsesDSLWan = new MViewType<Visibility>(Visibility.Collapsed);
            VisibilityDetection = new MViewType<Visibility>(Visibility.Visible);
            

            // The description is filled before CreateViewableDescription runs on the next line.
            Description.Value = "Modem/Router";

            CreateViewableDescription();
        }

        public MViewType<string> ConnectionStatus { get; set; }

        public MViewType<string> ExternalIPAddress { get; set; }

        public MViewType<string> DownloadRate { get; set; }

        public MViewType<string> UploadRate { get; set; }

        public MViewType<string> Uptime { get; set; }

        public MViewType<Visibility> VisibilityWANConnection { get; set; }

        public MViewType<Visibility> VisibilityUsesDSLWan { get; set; }

        public MViewType<Visibility> VisibilityDetection { get; set; }

        protected virtual void SetOverlay_NotDetected()
        {
            // A device that was not found gets a visible overlay and a hidden detection section;
            // the base version runs last.
            OverlayText.Value = "Gerät nicht im Netzwerk gefunden";
            OverlayVisibility.Value = Visibility.Visible;
            VisibilityDetection.Value = Visibility.Collapsed;

            base.SetOverlay_NotDetected();
        }


        protected virtual void SetOverlay_InDetection()
        {
            // The same overlay-on, detection-off pattern as the not-detected case, with the
            // detection-error text.
            OverlayText.Value = "Das Gerät wurde im Netzwerk erkannt. Bei der Detektierung gab es aber einen Fehler und es wurden nicht alle erwarteten Daten zurückgeliefert.";
            OverlayVisibility.Value = Visibility.Visible;
            VisibilityDetection.Value = Visibility.Collapsed;

            base.SetOverlay_InDetection();
        }

        protected virtual void SetOverlay_Detected()
        {
            // Only brings the detection section back; this version leaves the overlay text and
            // visibility untouched.
            VisibilityDetection.Value = Visibility.Visible;
            base.SetOverlay_Detected();
        }

        public override bool FillFrom(NWDData data, IUtilities utils, Action<string> RaisePropertyChanged)
        {
            // The explicit cast throws InvalidCastException when data is some other NWDData type,
            // so callers must pass a router entry.
            var source = (BaseRouterNWDData)data;
            var hasChanges = false;

            // The base result seeds hasChanges, and that variable is then passed by reference to
            // each Merge below.
            hasChanges = base.FillFrom(data, utils, RaisePropertyChanged);

            ConnectionStatus.Merge(source.ConnectionStatus.Value, ref hasChanges);
            ExternalIPAddress.Merge(source.ExternalIPAddress.Value, ref hasChanges);
            Uptime.Merge(source.Uptime.Value, ref hasChanges);
            VisibilityWANConnection.Merge(source.VisibilityWANConnection.Value, ref hasChanges);
            VisibilityUsesDSLWan.Merge(source.VisibilityUsesDSLWan.Value, ref hasChanges);
            VisibilityDetection.Merge(source.VisibilityDetection.Value, ref hasChanges);
                         
            return hasChanges;
        }

        public override void SetDetectionState(ItemDetectionState state)
        {
            // Base handling runs first, then the overlay matching the new state is applied.
            base.SetDetectionState(state);

            switch (state)
            {
                case ItemDetectionState.DetectionInProgress:
                    SetOverlay_InDetection();
                    break;

                case ItemDetectionState.Detected:
                    SetOverlay_Detected();
                    break;

                // NotDetected and any value not named above both lead to the not-detected overlay.
                case ItemDetectionState.NotDetected:
                default:
                    SetOverlay_NotDetected();
                    break;
            }
        }
    }
}
