/*
 * Content view for a weather item that forwards the pin command and exposes the item's data under
 * both its concrete and its base type.
 */
using ViewHelper;
using Utilities;
using Interfaces;
using Fendavel.CommonUtils;

namespace Item
{
    public sealed class WetterContent : ViewItem
    {
        #region Local Variables
        private WetterItem wetterItem;
        #endregion


        #region local Constructor & member
		public WetterContent(WetterItem mainItem, int layer, long ID, ISettings settings) :
			base(layer, mainItem, ID, settings, SubContentType.None)
		{
			wetterItem = mainItem;

			RegisterHandler (Commands.Pin, delegate { wetterItem.Pin(); });
			// Each content view constructed triggers the item's browser initialization, after the
			// pin handler has been registered.
			wetterItem.CefInitialize();
		}

		public WetterItemData Data
        {
			get { return wetterItem.Data; }
		}

        public BaseItemData BaseItemData 
        {
			get { return wetterItem.Data; }
		}
        #endregion


    }
}
