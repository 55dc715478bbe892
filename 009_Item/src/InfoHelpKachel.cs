using System.Windows.Controls;
using System.Windows.Input;
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// Tile of a help document; a click opens the document.
    /// </summary>
    public sealed class InfoHelpKachel : ViewItem, ICommand
    {
        private InfoHelpItem _myItem;

        public InfoHelpKachel(InfoHelpItem infoHelpItem, int layer, long ID, ISettings settings)
            : base(layer, infoHelpItem, ID, settings, SubContentType.Subwindow)
        {
            _myItem = infoHelpItem;
            RegisterHandler("DoAction", () => _myItem.ShowContent(this));
            RegisterHandler("PrepareContextMenu", () => _myItem.PrepareContextMenu());
            RegisterHandler("UnPin", () => _myItem.UnPin());
        }

        public string Caption { get { return _myItem.Name; } }

        public ImagesEnum Image { get { return _myItem.Image; } }

        public MViewType<ContextMenu> Context { get { return _myItem.ContextMenu; } }
    }
}
