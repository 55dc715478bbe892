using System.Windows.Controls;
using System.Windows.Input;
using Interfaces;
using ViewHelper;

namespace Item
{
    /// <summary>
    ///Control kachel
    /// </summary>
    public sealed class NotificationKachel : ViewItem, ICommand
    {
        NotificationItem _NotificationItem;
        public NotificationKachel(NotificationItem InfoItem, int layer, long ID, ISettings settings)
            : base(layer, InfoItem, ID, settings, SubContentType.Subwindow)
        {
            _NotificationItem = InfoItem;

            RegisterHandler("DoAction", () => { Do(); });

            RegisterHandler("PrepareContextMenu", () => { PrepareContextMenu(); });

            // Unsubscribed in Dispose, so the item does not keep a disposed tile alive.
            _NotificationItem.NotificationChangedCallback += Item_Hide;
        }

        /// <summary>
        /// A fixed icon, shared with the social views.
        /// </summary>
        public ImagesEnum Image
        {
            get { return ImagesEnum.UserGroup; }
        }

        /// <summary>
        ///  Property called Data  will offer access to type NotificationItem as Data,
        /// whilst if CFG is using the variable _Item is  null wont work.
        /// this property is needed in order to allow  XAML  bindings of data models to
        /// the UserControl.
        /// </summary>
        public NotificationItem Data
        {
            get { return _NotificationItem; }
        }

        public BaseItemData BaseItemData
        {
            get { return this._NotificationItem.Data; }
        }

        public MViewType<ContextMenu> Context
        {
            get { return this._NotificationItem.ContextMenu; }
        }

        private void Do()
        {
            _NotificationItem.OpenSharesFolder(this);
        }

        private void PrepareContextMenu()
        {
            _NotificationItem.PrepareContextMenu();
        }

        /// <summary>
        /// Closes the windows stacked above this tile.
        /// </summary>
        void Item_Hide(IInteraction interaction)
        {
            interaction.CloseDownToThis(this);
        }

        public override void Dispose()
        {
            _NotificationItem.NotificationChangedCallback -= Item_Hide;
            base.Dispose();
        }
    }
}
