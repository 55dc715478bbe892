/*
 * A list row for the social item: DoAction reopens the item's list, and RemovePin pins the item,
 * unlike the tile's Remove, which unpins it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Interfaces;
using ViewHelper;

namespace Item
{
    public sealed class SocialList : ViewItem, ICommand
    {
        SocialItem _SocialItem;
        public SocialList(SocialItem SocialItem, int layer, long ID, ISettings settings)
            : base(layer, SocialItem, ID, settings, SubContentType.Subwindow)
        {
            _SocialItem = SocialItem;
            RegisterHandler("RemovePin", () => { Remove(); });

            RegisterHandler("DoAction", () => { Do(); });
        }

        public SocialItemData Data
        {
            get { return _SocialItem.Data; }
        }

        private void Remove()
        {
            _SocialItem.Pin();
        }

        private void Do()
        {
            _SocialItem.ShowList(this);
        }
    }
}
