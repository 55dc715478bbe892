using System;
using System.Collections.Generic;
using System.Linq;
using Interfaces;
using Fendavel.CommonUtils;

namespace ItemProvider
{
    /// <summary>
    /// The menu the main tile opens: the notifications, the info and help documents and the
    /// settings. Each entry is the anchor (or the single item) of its own provider.
    /// </summary>
    public sealed class MenuItemProvider : ItemProvider
    {
        private readonly List<IItemProvider> _subProviders;

        public MenuItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service,
            IUtilities utils, ITraceFactory tFactory, ISettings settings,
            NotificationItemProvider notificationItemProvider, InfoHelpItemProvider infoHelpItemProvider, SettingsItemProvider settingsItemProvider)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            _subProviders = new List<IItemProvider> { notificationItemProvider, infoHelpItemProvider, settingsItemProvider };
        }

        public override List<IItem> GetItems()
        {
            List<IItem> items = new List<IItem>();
            foreach (IItemProvider provider in _subProviders)
            {
                IItem anchor = provider.GetAnchorItem();
                if (anchor != null)
                {
                    items.Add(anchor);
                }
                else
                {
                    items.AddRange(provider.GetItems());
                }
            }
            return items;
        }

        public override IItem GetItem(Guid id)
        {
            return GetItems().FirstOrDefault(i => i.GetID() == id);
        }

        public override void SaveItems()
        {
            _subProviders.ForEach(p => p.SaveItems());
        }

        public override void Dispose()
        {
            _subProviders.ForEach(p => p.Dispose());
        }
    }
}
