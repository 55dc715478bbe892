/*
 * Holds a weather item's bindable values: the browser adaptor, the CEF adapter and a state image.
 * When the adaptor raises StateChanged, the handler reads its current notification and sets the
 * hidden overlay and the image to match.
 */
using System;
using Interfaces;
using ViewHelper;

namespace Item
{
    public sealed class WetterItemData : BaseItemData
    {	
		private MViewType<ISocialBrowserAdaptor> _wetterAdaptor;
		private MViewType<ICefSharpAdapter> _cefSharpAdapter;
		private MViewType<ImagesEnum> _StateImage;

		public WetterItemData(ISocialBrowserAdaptor wetterAdaptor, ICefSharpAdapter cefSharpAdapter)
		{
			StateImage = new MViewType<ImagesEnum>(ImagesEnum.i942_Wetter);
			WetterAdaptor = new MViewType<ISocialBrowserAdaptor> (wetterAdaptor);
            // Subscribed once at construction; until the first change, the image stays the default
            // weather image set above.
            WetterAdaptor.Value.StateChanged += OnStateChanged;
			CefSharpAdapter = new MViewType<ICefSharpAdapter> (cefSharpAdapter);
        }

		public MViewType<ISocialBrowserAdaptor> WetterAdaptor
        {
			get { return _wetterAdaptor; }
			set { _wetterAdaptor = value; }
		}

		public MViewType<ICefSharpAdapter> CefSharpAdapter
		{
			get { return _cefSharpAdapter; }
			set { _cefSharpAdapter = value; }
		}


        public MViewType<ImagesEnum> StateImage
        {
			get { return _StateImage; }
			set { _StateImage = value; }
		}

		private void OnStateChanged(object sender, EventArgs e)
		{
			// Each notification type sets an overlay and an image together, so the two never
			// disagree.
			switch(WetterAdaptor.Value.GetNotification())
			{
				case SocialBrowserNotificationType.Information:
					this.SetHiddenOverlayHidden();
					StateImage.Value = ImagesEnum.i942_Wetter;
					break;
				case SocialBrowserNotificationType.NewsInformation:
					this.SetHiddenOverlayInfo();
					StateImage.Value = ImagesEnum.WetterNeuinformation;
					break;
				case SocialBrowserNotificationType.Attention:
					this.SetHiddenOverlayAttention();
					StateImage.Value = ImagesEnum.WetterAttention;
					break;
				// Unrecognised notification types fall back to the same hidden overlay and default
				// image as Information.
				default:
					this.SetHiddenOverlayHidden();
					StateImage.Value = ImagesEnum.i942_Wetter;
					break;
			}
		}
    }
}
