/*
 * List-row view for a weather item that exposes its data and forwards the pin and show-content
 * commands to the owning item.
 */
using Utilities;
using ViewHelper;
using Interfaces;
using Fendavel.CommonUtils;

namespace Item
{
    public sealed class WetterList : ViewItem
    {
        #region Local Variables
        private WetterItem wetterItem;
        #endregion

		#region local Constructor & member
		/// <param name="layer">layer for layer stack</param>
		/// <param name="ID">ID identifying list, content and header</param>
		public WetterList(WetterItem mainItem, int layer, long ID, ISettings settings) :
			base(layer, mainItem, ID, settings, SubContentType.Subwindow)
		{
			wetterItem = mainItem;

			RegisterHandler(Commands.Pin, delegate { wetterItem.Pin();});
			// The row passes itself as the source of the show-content request.
			RegisterHandler(Commands.ShowContent, delegate { wetterItem.ShowSocialContent(this); });

		}

		public WetterItemData Data
		{
			get { return wetterItem.Data; }
		}

        public  BaseItemData BaseItemData 
        {
			get { return wetterItem.Data; }
		}
        #endregion
    }
}
