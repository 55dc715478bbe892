/*
 * Holds the bindable state of the Xing item: the Xing browser adaptor, the CEF adapter and a state
 * image, each wrapped in MViewType. Every StateChanged event from the adaptor maps its
 * notification type to an overlay level and an image.
 */
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// container for data on which the control is acting, i.e. you want your control to be
    /// opertable for property changes  from outside, for Binding among many other reasons
    /// </summary>
    public sealed class XingItemData : BaseItemData
    {
        /// <summary>
        /// xingAdaptor must not be null, because its StateChanged event is subscribed right here;
        /// the CEF adapter is only wrapped.
        /// </summary>
        public XingItemData(ISocialBrowserAdaptor xingAdaptor, ICefSharpAdapter cefSharpAdapter)
        {
            StateImage = new MViewType<ImagesEnum>(ImagesEnum.Missing);
            XingAdaptor = new MViewType<ISocialBrowserAdaptor>(xingAdaptor);
            XingAdaptor.Value.StateChanged += OnXingAdaptor_StateChanged;
            CefSharpAdapter = new MViewType<ICefSharpAdapter>(cefSharpAdapter);
        }


        private MViewType<ISocialBrowserAdaptor> _xingAdaptor;

        public MViewType<ISocialBrowserAdaptor> XingAdaptor
        {
            get
            {
                    return this._xingAdaptor;
            }
            set { this._xingAdaptor = value; }
        }

        private MViewType<ICefSharpAdapter> _cefSharpAdapter;

        public MViewType<ICefSharpAdapter> CefSharpAdapter
        {
            get
            {
                    return this._cefSharpAdapter;
            }
            set { this._cefSharpAdapter = value; }
        }

        private MViewType<ImagesEnum> _stateImage;

        public MViewType<ImagesEnum> StateImage
        {
            get
            {
                    return this._stateImage;
            }
            set { this._stateImage = value; }
        }
        /// <summary>
        /// Reads XingAdaptor.Value on each event, so replacing that property changes which adaptor
        /// is queried, while the subscription stays on the constructor's adaptor. None and unknown
        /// values hide the overlay with Missing, GetASiNotified shows info with RelayMessage, and
        /// ClickMe shows attention with PostMessage.
        /// </summary>
        private void OnXingAdaptor_StateChanged(object sender, System.EventArgs e)
        {
            switch (this.XingAdaptor.Value.GetNotification())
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

        }
    }
}
