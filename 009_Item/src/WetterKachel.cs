/*
 * Tile view for a weather item: it exposes the item's data and context menu, unpins the item on
 * the UnPin command and shows its social content on the show-content command.
 */
using ViewHelper;
using Utilities;

using System.Windows.Controls;
using Interfaces;
using System.Windows;
using Fendavel.CommonUtils;

namespace Item
{
	public sealed class WetterKachel : ViewItem
	{
		#region Local Variables
		private WetterItem wetter;
		#endregion

		public WetterKachel(WetterItem wetterItem, int layer, long ID, ISettings settings)
			: base(layer, wetterItem, ID, settings, SubContentType.Subwindow)
		{
			wetter = wetterItem;
			// This command is registered by a string literal, while show-content uses a Commands
			// constant.
			RegisterHandler("UnPin", () => sink_UnPin());
			RegisterHandler(Commands.ShowContent, () => outerItemPinned());
		}

		#region local Constructor & member

		public WetterItemData Data
		{
			get { return wetter.Data; }
		}

        public BaseItemData BaseItemData 
        {
			get { return wetter.Data; }
		}

		public MViewType<System.Windows.Controls.ContextMenu> Context 
        { 
			get { return wetter.ContextMenu; }
		}
		#endregion

		private void sink_UnPin()
		{
			wetter.UnPin();
		}

		void outerItemPinned()
		{
			wetter.ShowSocialContent(this);
		}
	}
}
