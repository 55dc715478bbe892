/*
 * List-row view for a gateway device item: it sorts by device name and forwards the pin,
 * show-content, shares, media and web-interface commands to the owning item, passing this row
 * where the item needs a source.
 */
using System.Windows.Input;
using Utilities;
using View.Controls;
using ViewHelper;
using Interfaces;

namespace Item
{  
    public sealed class IGDNWDList : ViewItem, ICommand
    {
        private IGDItem igdItem;

		public Interfaces.IGDNWDData Data 
		{
			get { return igdItem.IGDDataContainer; }
		}

		/// <summary>
		/// The sort key is read on each access, so it always reflects the device's current name
		/// value.
		/// </summary>
		public override string SortDiscription 
		{
			get { return Data.Name.Value; }
		}

		public IGDNWDList(IGDItem IGDItem, int layer, long ID, ISettings settings) :
			base(layer, IGDItem, ID, settings, SubContentType.Subwindow)
		{
            this.igdItem = IGDItem;
			RegisterHandler (NW.Commands.Pin, delegate { igdItem.Pin(); });
			RegisterHandler (NW.Commands.ShowContent, delegate { igdItem.ShowContentCommand(this); });
			RegisterHandler (NW.Commands.OpenShares, delegate { igdItem.OpenShares(this); });
			RegisterHandler (NW.Commands.OpenMedia, delegate { igdItem.OpenMedia(this); });
			RegisterHandler (NW.Commands.OpenWeb, delegate { igdItem.OpenWebinterface(this); });
        }
    }
}
