/*
 * A list row for a notification item: DoAction opens the shares folder, RemovePin pins the item,
 * and a change notification from the item closes the view down to this row.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Interfaces;
using ViewHelper;

namespace Item
{
    public sealed class NotificationList : ViewItem, ICommand
    {
        NotificationItem _NotificationItem;
        public NotificationList(NotificationItem InfoItem, int layer, long ID, ISettings settings)
            : base(layer, InfoItem, ID, settings, SubContentType.Subwindow)
        {
            _NotificationItem = InfoItem;
            RegisterHandler("RemovePin", () => { Remove(); });

            RegisterHandler("DoAction", () => { Do(); });
            // Unsubscribed in Dispose, so a disposed row is no longer closed by later
            // notifications.
            _NotificationItem.NotificationChangedCallback += Item_Hide;
        }

        public NotificationItem Data
        {
            get { return _NotificationItem; }
        }

        private void Remove()
        {
            _NotificationItem.Pin();
        }

        private void Do()
        {
            _NotificationItem.OpenSharesFolder(this);
        }
        /// <summary>
        /// Called by the item with an IInteraction, which closes the view stack down to this row.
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
