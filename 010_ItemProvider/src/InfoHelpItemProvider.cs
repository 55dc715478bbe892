using System;
using System.Collections.Generic;
using System.Linq;
using Interfaces;
using Fendavel.CommonUtils;
using Item;
using Ninject;

namespace ItemProvider
{
    /// <summary>
    /// Lists one help document entry for each help content description, under an info header that
    /// also acts as the anchor.
    /// </summary>
    public sealed class InfoHelpItemProvider : ItemProvider
    {
        /// <summary>
        /// The infoHelp items.
        /// </summary>
        Dictionary<Guid, IItem> _helpContentsItems;

        /// <summary>
        /// The header item.
        /// </summary>
        InfoItem _headerItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoHelpItemProvider"/> class.
        /// </summary>
        /// <param name="interaction">The interaction.</param>
        /// <param name="contentViewContext">Content view of the right view.</param>
        public InfoHelpItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service, IUtilities utils, ISettings settings, ITraceFactory tFactory, [Named("listViewContext")] IViewContext listViewContext, [Named("contentViewContext")] IViewContext contentViewContext, IItemProviderPersistence itemProviderPersistence, ILicenseInformationStateMachine licenseStateMachine, IConnectionInformation connInformation, IHelpContent helpContent, ILicensingCombinedOverlay combinedOverlay, INotificationSystem nsPush, IUpdateManager updateManager)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            this._helpContentsItems = new Dictionary<Guid, IItem>();

            itemProviderPersistence.RegisterForItemType(this, typeof(InfoHelpItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(InfoItem));

            // The descriptions are read once when the provider is built; later changes to the help
            // content are not picked up.
            IList<HelpContentDescription> helpdescr = helpContent.GetDescriptions();

            foreach (HelpContentDescription item in helpdescr)
            {
                // The GUID is derived from the description key, so two descriptions with the same
                // key make Add throw ArgumentException.
                var guid = GenerateGuid(item.Key);
                IItem infoHelpItem = new InfoHelpItem(_pinning, _interaction, _commandfactory, guid, _settings, utils, _tFactory, contentViewContext, this, item.Description, ImagesEnum.pdf, helpContent, item.Key);
                this._helpContentsItems.Add(guid, infoHelpItem);
            }

            this._headerItem = new InfoItem(pinning, interaction, commandFactory, base.GenerateGuid(ItemIdentifier.MenuItem_Hilfe), settings, utils, _tFactory, this, listViewContext, licenseStateMachine, connInformation, combinedOverlay, updateManager);
        }

        /// <summary>
        /// Returns the items of this view.
        /// </summary>
        /// <returns>List of items.</returns>
        public override List<IItem> GetItems()
        {
            // Dictionary order is not guaranteed, so the order of the help entries should not be
            // relied on.
            var result = this._helpContentsItems.Select(pair => pair.Value).ToList();
            return result;
        }

        public override IItem GetItem(Guid id)
        {
            // The header is checked first, then the help entries; an unknown ID returns null.
            return this._headerItem.GetID().Equals(id) ? this._headerItem : this._helpContentsItems.ContainsKey(id) ? this._helpContentsItems[id] : null;
        }

        /// <summary>
        /// Gets the header item.
        /// </summary>
        /// <returns>The header item.</returns>
        public override IItem GetHeaderItem()
        {
            return this._headerItem;
        }

        public override IItem GetAnchorItem()
        {
            return _headerItem;
        }

        public override void SaveItems()
        {
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Delegates to the utilities so that IDs come from the same generator as the one the
        /// pinning and persistence use.
        /// </summary>
        public override Guid GenerateGuid(object ItemIdentifier)
        {
            return _utils.GenerateGuid(ItemIdentifier);
        }
    }
}
