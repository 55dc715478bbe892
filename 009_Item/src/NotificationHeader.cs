using Interfaces;
using System.Windows.Input;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// Header for the notification item; "DoAction" is forwarded to DoHeader.
    /// </summary>
    public sealed class NotificationHeader : Header.HeaderViewItem, ICommand
    {
        NotificationItem _NotificationItem;
        public NotificationHeader(NotificationItem InfoItem, int layer, long ID, ISettings settings)
            : base(InfoItem, layer, ID, settings, SubContentType.Subwindow)
        {
            _NotificationItem = InfoItem;
            RegisterHandler("DoAction", () => { Do(); });
            // Unsubscribed in Dispose, like the tile.
            _NotificationItem.NotificationChangedCallback += Item_Hide;
        }

        public ImagesEnum Image
        {
            get { return ImagesEnum.UserGroup; }
        }

        /// <summary>
        /// Property called Data  will offer access to type NotificationItem as Data,
        /// whilst if CFG is using the variable _Item is  null wont work.
        /// this property is needed in order to allow  XAML  bindings of data models to
        /// the UserControl.
        /// </summary>
        public NotificationItem Data
        {
            get { return this._NotificationItem; }
        }

        private void Do()
        {
            _NotificationItem.OpenFendavel(this);
        }

        /// <summary>
        /// Closes the windows stacked above this header.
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
