/*
 * Content view for a gateway device item that keeps the owning IGDItem and exposes its typed data
 * container for binding.
 */
using System.Windows.Input;
using Utilities;
using ViewHelper;
using Interfaces;

namespace Item
{
	public sealed class IGDNWDContent : ViewItem, ICommand
	{
		private IGDItem Item;

        public Interfaces.IGDNWDData Data 
        {
			get { return Item.IGDDataContainer; }
		}

		public IGDNWDContent(IGDItem IGDItem, int layer, long ID, Interfaces.ISettings settings) : 
			base(layer, IGDItem, ID, settings, SubContentType.None)
		{
			Item = IGDItem;
		}
	}
}
