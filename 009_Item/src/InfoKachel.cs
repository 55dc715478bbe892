using System.Windows.Controls;
using System.Windows.Input;
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// Tile of the info item; a click opens the information list.
    /// </summary>
    public sealed class InfoKachel : ViewItem, ICommand
    {
        InfoItem _InfoItem;
        public InfoKachel(InfoItem InfoItem, int layer, long ID, ISettings settings)
            : base(layer, InfoItem, ID, settings, SubContentType.Subwindow)
        {
            _InfoItem = InfoItem;
            RegisterHandler("DoAction", () => { _InfoItem.ShowApplicationInformationList(this); });
            RegisterHandler("PrepareContextMenu", () => { _InfoItem.PrepareContextMenu(); });
        }

        public InfoItem Data
        {
            get { return _InfoItem; }
        }

        public BaseItemData BaseItemData
        {
            get { return _InfoItem.Data; }
        }

        public MViewType<ContextMenu> Context
        {
            get { return _InfoItem.ContextMenu; }
        }
    }
}
