using System.Windows.Input;
using Interfaces;

namespace Item
{
    /// <summary>
    /// List row of a help document; a click opens the document.
    /// </summary>
    public sealed class InfoHelpList : ViewItem, ICommand
    {
        private InfoHelpItem _myItem;

        public InfoHelpList(InfoHelpItem infoHelpItem, int layer, long ID, ISettings settings)
            : base(layer, infoHelpItem, ID, settings, SubContentType.Subwindow)
        {
            _myItem = infoHelpItem;
            RegisterHandler("DoAction", () => _myItem.ShowContent(this));
            RegisterHandler("RemovePin", () => _myItem.Pin());
        }

        public string Caption { get { return _myItem.Name; } }

        public ImagesEnum Image { get { return _myItem.Image; } }
    }
}
