using System.Windows.Controls;
using System.Windows.Input;
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    ///Control kachel
    /// </summary>
    public sealed class SocialKachel : ViewItem, ICommand
    {
        /// <summary>
        /// Tile for the grouping social item; it opens the list of social items.
        /// </summary>
        SocialItem _SocialItem;
        public SocialKachel(SocialItem SocialItem, int layer, long ID, ISettings settings) :
                        base(layer, SocialItem, ID, settings, SubContentType.Subwindow)
        {
            _SocialItem = SocialItem;
            // This tile registers "Remove", which unpins, while the list views use "RemovePin",
            // which pins.
            RegisterHandler("Remove", () => { Remove(); });

            RegisterHandler("DoAction", () => { Do(); });

            RegisterHandler("PrepareContextMenu", () => { PrepareContextMenu(); });

        }

        /// <summary>
        /// A fixed icon, independent of the notification state.
        /// </summary>
        public ImagesEnum Image
        {
            get { return ImagesEnum.UserGroup; }
        }

        /// <summary>
        ///  Property called Data  will offer access to type SocialItemData as Data,
        /// whilst if CFG is using the variable _Item is  null wont work.
        /// this property is needed in order to allow  XAML  bindings of data models to
        /// the UserControl.
        /// </summary>
        public SocialItemData Data
        {
            get { return _SocialItem.Data; }
        }

        public BaseItemData BaseItemData
        {
            get { return this._SocialItem.Data; }
        }

        public MViewType<ContextMenu> Context
        {
            get { return this._SocialItem.ContextMenu; }
        }

        private void Remove()
        {
            _SocialItem.UnPin();
        }

        /// <summary>
        /// Opens the list of social items anchored at this tile.
        /// </summary>
        private void Do()
        {
            _SocialItem.ShowList(this);
        }

        private void PrepareContextMenu()
        {
            _SocialItem.PrepareContextMenu();
        }


    }
}
