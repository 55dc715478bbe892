/*
 * TwitterItemData holds what the Twitter views bind to: wrappers around the social browser
 * adaptor, the CefSharp adapter and a state image. The constructor subscribes to the adaptor's
 * StateChanged event. On each event it reads the adaptor's current notification and sets a
 * matching overlay and image.
 */
using System;
using Interfaces;
using ViewHelper;

namespace Item
{
    public sealed class TwitterItemData : BaseItemData
    {
        public TwitterItemData(ISocialBrowserAdaptor twitterAdaptor, ICefSharpAdapter cefSharpAdapter) : base()
        {
            StateImage = new MViewType<ImagesEnum>(ImagesEnum.iNone);

            TwitterAdaptor = new MViewType<ISocialBrowserAdaptor>(twitterAdaptor);
            // A null twitterAdaptor throws here. The handler stays attached to the adaptor passed
            // in, so replacing TwitterAdaptor later through the setter does not move the
            // subscription.
            TwitterAdaptor.Value.StateChanged += OnSocialStateChanged;
            CefSharpAdapter = new MViewType<ICefSharpAdapter>(cefSharpAdapter);
        }

        MViewType<ISocialBrowserAdaptor> _twitterAdaptor;
        public MViewType<ISocialBrowserAdaptor> TwitterAdaptor
        {
            get { return _twitterAdaptor; }
            set { _twitterAdaptor = value; }
        }

        MViewType<ICefSharpAdapter> _cefSharpAdapter;
        public MViewType<ICefSharpAdapter> CefSharpAdapter
        {
            get { return _cefSharpAdapter; }
            set { _cefSharpAdapter = value; }
        }

        MViewType<ImagesEnum> _stateImage;
        public MViewType<ImagesEnum> StateImage
        {
            get { return _stateImage; }
            set { _stateImage = value; }
        }

        private void OnSocialStateChanged(object sender, EventArgs e)
        {
            // The notification is pulled from the adaptor rather than from the event arguments, so
            // sender and e are not read.
            SocialBrowserNotificationType socialState = TwitterAdaptor.Value.GetNotification();

            // Hidden and any unlisted value clear the image and hide the overlay. Info shows
            // ButtonHelp with the info overlay, and Attention shows ButtonWarning with the
            // attention overlay.
            switch (socialState)
            {
                case SocialBrowserNotificationType.Hidden:
                    {
                        SetHiddenOverlayHidden();
                        StateImage.Value = ImagesEnum.iNone;
                        break;
                    }
                case SocialBrowserNotificationType.Info:
                    {
                        SetHiddenOverlayInfo();
                        StateImage.Value = ImagesEnum.ButtonHelp;
                        break;
                    }
                case SocialBrowserNotificationType.Attention:
                    {
                        SetHiddenOverlayAttention();
                        StateImage.Value = ImagesEnum.ButtonWarning;
                        break;
                    }
                default:
                    {
                        SetHiddenOverlayHidden();
                        StateImage.Value = ImagesEnum.iNone;
                        break;
                    }
            }
        }
    }
}
