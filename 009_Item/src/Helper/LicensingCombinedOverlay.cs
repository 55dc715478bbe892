/*
 * Combines license state, reduced WAN state, update availability and the presence of a push
 * notification into a single overlay icon. Any change event from the four sources triggers a
 * recompute: fresh values are pulled from each source and passed through GetOverlay. The stored
 * overlay is replaced, and OverlayChanged raised, only when the result differs from the stored
 * value. No state is computed in the constructor, so _Overlay keeps the enum's zero value until
 * the first source event arrives.
 */
using Interfaces;

namespace Item.Helper
{
    public sealed class LicensingCombinedOverlay : ILicensingCombinedOverlay
    {
        /// <summary>
        /// This field holds the last overlay reported. It is only compared and replaced inside
        /// UpdateStates.
        /// </summary>
        private Overlay _Overlay = 0;
        private INotificationSystem _nsPush;
        private ILicenseInformationStateMachine _ilicStateMachine;
        private IConnectionInformation _connInformation;
        private IUpdateManager _updateManager;

        public LicensingCombinedOverlay(ILicenseInformationStateMachine licenseInformationStateMachine, IConnectionInformation connInformation, INotificationSystem nsPush, IUpdateManager updateManager)
        {
            _nsPush = nsPush;
            _updateManager = updateManager;
            _ilicStateMachine = licenseInformationStateMachine;
            _connInformation = connInformation;
            // All four subscriptions use the same recompute, so the order in which events arrive
            // does not change the result.
            _ilicStateMachine.StateChanged += (s, e) => UpdateStates();
            _connInformation.WANStateChanged += (s, e) => UpdateStates();
            _nsPush.NotificationChanged += (s, e) => UpdateStates();
            _updateManager.UpdateCheckStateChanged += (s, e) => UpdateStates();
        }

        /// <summary>
        /// The notification flag is only a null check on GetNotification. The notification's
        /// content does not matter here.
        /// </summary>
        private void UpdateStates()
        {
            var ilic = _ilicStateMachine.GetILicenseInformation();
            UpdateStates(
                ilic.GetLicState(),
                _connInformation.GetReducedWANState(),
                _updateManager.GetUpdateCheckState().UpdateAvailable,
                (_nsPush.GetNotification() != null));
        }

        private void UpdateStates(LicState LicState, ReducedWanState WANState, bool updateAviable, bool notificationState)
        {
            var notification = notificationState;
            var newOverlay = GetOverlay(LicState, WANState, updateAviable, notificationState, out notification);

            var newImage = OverlayToImage(newOverlay);

            // Only the overlay is compared. If the notification flag changes but the overlay stays
            // the same, no event is raised.
            if (newOverlay == _Overlay)
            {
                return;
            }

            _Overlay = newOverlay;
            OnOverlayChanged(newOverlay, newImage, notification);
        }

        /// <summary>
        /// The result starts at None. If an update or a notification is present, it is raised to
        /// notification, and the notification output mirrors notificationState. Locked or
        /// data-error licenses are then raised toward iconLocked. Valid or missing-user-data
        /// licenses while offline or in an unknown WAN state leave the result unchanged. Every
        /// other case raises it to notification. For example, LicValid with an online WAN and no
        /// update or notification gives the notification overlay with the notification output
        /// false.
        /// </summary>
        private Overlay GetOverlay(LicState LicState, ReducedWanState WANState, bool updateAviable, bool notificationState, out bool notification)
        {
            var overlay = Overlay.None;
            notification = false;
            if (updateAviable || notificationState)
            {
				notification = notificationState;
                if (updateAviable)
                {
                    notificationState = false;
                }
				overlay = GetHigherOverlay(overlay, Overlay.notification);
            }
            if (LicState == LicState.UserLocked || LicState == LicState.UserDataError)
            {
                overlay = GetHigherOverlay(overlay, Overlay.iconLocked);
            }
            else if (LicState == LicState.noUserData && (WANState == ReducedWanState.Offline || WANState == ReducedWanState.Unknown))
            {
                overlay = GetHigherOverlay(overlay, Overlay.None);
                return overlay;
            }
            else if (LicState == LicState.LicValid && (WANState == ReducedWanState.Offline || WANState == ReducedWanState.Unknown))
            {
                overlay = GetHigherOverlay(overlay, Overlay.None);
                return overlay;
            }
            else
            {
                overlay = GetHigherOverlay(overlay, Overlay.notification);
            }
            return overlay;
        }

        #region OverlayEvenArgs-Regiion

		public event System.EventHandler<OverlayEventArgs> OverlayChanged;

        private void OnOverlayChanged(Overlay newOverlay, ImagesEnum newImage, bool newNotificationState)
        {
            if (this.OverlayChanged != null)
                this.OverlayChanged(this, new OverlayEventArgs(newOverlay, newImage, newNotificationState));
        }

        #endregion


        public ImagesEnum GetOverlayImage()
        {
            return OverlayToImage(_Overlay);
        }

        public Overlay GetOverlay()
        {
            return _Overlay;
        }

        /// <summary>
        /// The comparison uses the enums' underlying numeric values. Which overlay wins therefore
        /// depends on the order in which Overlay's members are numbered, and ties keep oldOverlay.
        /// </summary>
        public Overlay GetHigherOverlay(Overlay oldOverlay, Overlay newOverlay)
        {
            if (newOverlay > oldOverlay)
            {
                return newOverlay;
            }
            else
            {
                return oldOverlay;
            }
        }

        /// <summary>
        /// Any overlay value that is not listed falls back to iNone, just as None does.
        /// </summary>
        public ImagesEnum OverlayToImage(Overlay overlay)
        {
            switch (overlay)
            {
                case Overlay.None:
                    return ImagesEnum.iNone;
                case Overlay.iconLocked:
                    return ImagesEnum.overlay_locked;
                case Overlay.noConnection:
                    return ImagesEnum.overlay_nowan;
                case Overlay.notification:
                    return ImagesEnum.overlay_notification;
                default:
                    return ImagesEnum.iNone;
            }
        }
    }
}
