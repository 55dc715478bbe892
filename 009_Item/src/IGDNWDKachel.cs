/*
 * Tile view for a gateway device item: it exposes the item's data and the tile chart binding, and
 * routes the show-content and context-menu commands to the item.
 */
using System.Windows;
using System.Windows.Input;
using ViewHelper;
using View.Controls;
using Interfaces;
using System.Windows.Controls;

namespace Item
{   
    public sealed class IGDNWDKachel : ViewItem, ICommand
    {
		private IGDItem di;

		public Interfaces.IGDNWDData Data 
		{
			get { return di.IGDDataContainer; }
		}

        public ViewHelper.BaseItemData BaseItemData 
        {
			get { return di.IGDDataContainer; }
		}
        
		public LineChartCtrlBinding LineChartBinding 
        {
			get { return di.LineChartBindingKachel; }
		}

		public IGDNWDKachel(IGDItem IGDItem, int layer, long ID, ISettings settings) : 
			base(layer, IGDItem, ID, settings, SubContentType.Subwindow)
		{
			di = IGDItem;
			RegisterHandler (NW.Commands.ShowContent, delegate { di.ShowContentCommand(this); });
			RegisterHandler (NW.Commands.ContextMenuPreparation, delegate { di.PrepareContextMenu(); });
			// Paired with StopUpdate in Dispose, so this tile requests the LineCharts feature only
			// for its own lifetime.
			di.StartUpdate(NW.FeatureNames.LineCharts);
		}

		public override void Dispose()
		{
			di.StopUpdate(NW.FeatureNames.LineCharts);
			base.Dispose();
		}

		public MViewType<System.Windows.Controls.ContextMenu> Context 
        {
			get { return di.ContextMenu; }
		}
    }
}
