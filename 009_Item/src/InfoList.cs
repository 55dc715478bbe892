using System.Windows.Input;
using Interfaces;

namespace Item
{
    /// <summary>
    /// List view of the info item.
    /// </summary>
    public sealed class InfoList : ViewItem, ICommand
    {
        InfoItem _InfoItem;
        public InfoList(InfoItem InfoItem, int layer, long ID, ISettings settings)
            : base(layer, InfoItem, ID, settings, SubContentType.Subwindow)
        {
            _InfoItem = InfoItem;
            RegisterHandler("RemovePin", () => { _InfoItem.Pin(); });
            RegisterHandler("DoAction", () => { _InfoItem.ShowApplicationInformationList(this); });
        }

        public InfoItem Data
        {
            get { return _InfoItem; }
        }
    }
}
