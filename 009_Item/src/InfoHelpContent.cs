using System.Windows.Documents;
using System.Windows.Input;
using Interfaces;

namespace Item
{
    /// <summary>
    /// Content view of a help document: the document itself.
    /// </summary>
    public sealed class InfoHelpContent : ViewItem, IViewItemNotDragable, ICommand
    {
        private InfoHelpItem _myItem;

        public InfoHelpContent(InfoHelpItem infoHelpItem, int layer, long ID, ISettings settings)
            : base(layer, infoHelpItem, ID, settings, SubContentType.None)
        {
            _myItem = infoHelpItem;
        }

        public string Caption { get { return _myItem.Name; } }

        public FlowDocument Document { get { return _myItem.Document; } }
    }
}
