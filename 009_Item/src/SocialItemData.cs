/*
 * Holds the bindable state of the social item: the browser adaptor wrapped in MViewType and a
 * state image. Both stay in step with the adaptor's notification type through its StateChanged
 * event.
 */
using System;
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// container for data on which the control is acting, i.e. you want your control to be
    /// opertable for property changes  from outside, for Binding among many other reasons
    /// </summary>
    [Serializable]
    public sealed class SocialItemData : BaseItemData
    {
        public SocialItemData(ISocialBrowserAdaptor facebookAdaptor)
        {
            StateImage = new MViewType<ImagesEnum>(ImagesEnum.Missing);
            FacebookAdaptor = new MViewType<ISocialBrowserAdaptor>(facebookAdaptor);
            // A null adaptor is still wrapped but not subscribed to, so StateImage stays Missing.
            if (null != facebookAdaptor)

                FacebookAdaptor.Value.StateChanged += OnXingAdaptor_StateChanged;
        }

        public MViewType<ImagesEnum> StateImage { get; set; }

        public MViewType<ISocialBrowserAdaptor> FacebookAdaptor { get; set; }

       /// <summary>
       /// The unbraced if governs the whole switch and the else belongs to it, so a null adaptor
       /// value resets the overlay and image. None and unknown values give a hidden overlay and
       /// Missing, GetASiNotified gives info and RelayMessage, and ClickMe gives attention and
       /// PostMessage.
       /// </summary>
       private void OnXingAdaptor_StateChanged(object sender, EventArgs e)
        {
            if (null != FacebookAdaptor.Value)
            switch (this.FacebookAdaptor.Value.GetNotification())
            {
                case SocialBrowserNotificationType.None:
                    SetHiddenOverlayHidden();
                    StateImage.Value = ImagesEnum.Missing;
                    break;
                case SocialBrowserNotificationType.GetASiNotified:
                    SetHiddenOverlayInfo();
                    StateImage.Value = ImagesEnum.RelayMessage;
                    break;
                case SocialBrowserNotificationType.ClickMe:
                    SetHiddenOverlayAttention();
                    StateImage.Value = ImagesEnum.PostMessage;
                    break;
                default:
                    SetHiddenOverlayHidden();
                    StateImage.Value = ImagesEnum.Missing;
                    break;
            }
            else
            {
                SetHiddenOverlayHidden();
                StateImage.Value = ImagesEnum.Missing;
            }
        }
    }
}
