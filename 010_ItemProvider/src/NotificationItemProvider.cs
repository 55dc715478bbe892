/*
 * Exposes a single notification item as both the anchor and the header of its section, with no
 * list entries. The constructor registers the provider for the notification item type and builds
 * the item with a Guid from its menu identifier. It hands the item the list view context, the
 * license state machine, the connection information and the notification system. GetItems always
 * returns a new empty list, and GetItem returns the notification item whatever id is asked for.
 * Saving and disposal do nothing.
 */
using System.Collections.Generic;
using Interfaces;
using Item;
using Fendavel.CommonUtils;
using Ninject;
using ViewHelper;

namespace ItemProvider
{
    public sealed class NotificationItemProvider:ItemProvider
    {
        #region member

        private readonly NotificationItem m_notification_Notification;

        #endregion

        #region construction

        public NotificationItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service,
                                       IUtilities utils, ISettings settings, ITraceFactory tFactory, 
                                       [Named("listViewContext")] IViewContext listViewContext, 
                                       [Named("contentViewContext")] IViewContext contentViewContext,
                                       IItemProviderPersistence itemProviderPersistence, 
                                       ILicenseInformationStateMachine licenseStateMachine, 
                                       IConnectionInformation connInformation, 
                                       IHelpContent helpContent,
                                       INotificationSystem nsPush,
                                       IUpdateManager updateManager)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            itemProviderPersistence.RegisterForItemType(this, typeof(NotificationItem));
            m_notification_Notification = new NotificationItem(pinning, interaction, commandFactory, GenerateGuid(ItemIdentifier.MenuItem_Notification), 
                                                              settings, utils, _tFactory, this, listViewContext, licenseStateMachine, connInformation, nsPush);
        }

        #endregion

        #region inherited methods

        public override List<IItem> GetItems()
        {
            var lst = new List<IItem>();
            // A new empty list on each call, so a caller that adds to it leaves the provider
            // unchanged.
            return lst;
        }

        public override IItem GetItem(System.Guid id)
        {
            // The id is never compared: any Guid, including one that belongs to another provider,
            // yields the notification item.
            return m_notification_Notification;
        }

        public override IItem GetHeaderItem()
        {
            // Header and anchor are the same object, so a change made through one is visible
            // through the other.
            return m_notification_Notification;
        }

        public override IItem GetAnchorItem()
        {
            return m_notification_Notification;
        }

        public override void SaveItems()
        {}

        public override void Dispose()
        {  }

        #endregion

    }
}
