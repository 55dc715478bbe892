using System;
using System.Collections.Generic;
using Item;
using Interfaces;
using Ninject;
using Fendavel.CommonUtils;

namespace ItemProvider
{
    /// <summary>
    /// This class provides the cpu items for the view model.
    /// </summary>
    public sealed class CPUItemProvider : ItemProvider
    {
        /// <summary>
        /// The only item; it serves as the list entry, the anchor and the result of every lookup.
        /// </summary>
        private readonly CPUItem _cpuItem;

        public CPUItemProvider(IInteraction interaction,
                                IPinning pinning,
                                ICommandFactory commandFactory,
                                IAsyncService service,
                                [Named("listViewContext")] IViewContext listViewContext,
                                [Named("contentViewContext")] IViewContext contentViewContext,
                                IUtilities utils,
                                ITraceFactory tFactory,
                                ISettings settings,
                                ICPUAdaptor cpuAdaptor,
                                IItemProviderPersistence itemProviderPersistence,
                                IControlStateDependendActionsFactory stateDependendFactory,
                                ILicenseInformation licenseStateMachine)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            // Registered before the item exists; registration stores only the provider, so the
            // order does not matter for lookups made after construction.
            itemProviderPersistence.RegisterForItemType(this, typeof(CPUItem));
            this._cpuItem = new CPUItem(pinning,
                                        interaction,
                                        contentViewContext,
                                        commandFactory,
                                        GenerateGuid(ItemIdentifier.ComputerItem_Prozessor),
                                        utils,
                                        tFactory,
                                        settings,
                                        service,
                                        cpuAdaptor,
                                        this,
                                        stateDependendFactory,
                                        licenseStateMachine);
        }
        /// <summary>
        /// This method creates a list with all the providers CPU items
        /// </summary>
        /// <returns>List with all CPU items</returns>
        public override List<IItem> GetItems()
        {
            List<IItem> providingCPUItems = new List<IItem>();
            providingCPUItems.Add(this._cpuItem);
            return providingCPUItems;
        }
        /// <summary>
        /// This method returns the item which represents the content of the overview page.
        /// </summary>
        /// <returns>null, since the CPU does not have an overview page</returns>
        public override IItem GetHeaderItem()
        {
            // Callers must handle null, since this provider has no overview entry.
            return null;
        }
        /// <summary>
        /// Gets the anchor item for the selected provider.
        /// </summary>
        /// <returns>The anchor item for the CPU</returns>
        public override IItem GetAnchorItem()
        {
            return _cpuItem;
        }

        /// <summary>
        /// Gets the item with the given id. Every id is unique for the cpu.
        /// </summary>
        /// <param name="id">Ignored since there is only one cpu item.</param>
        /// <returns>The CPU item.</returns>
        public override IItem GetItem(Guid id)
        {
            // Every ID returns the CPU item, including IDs of other providers' items. For this
            // reason the persistence resolves by registered type before asking a provider.
            return this._cpuItem;
        }

        /// <summary>
        /// The cpu item has nothing to save.
        /// </summary>
        public override void SaveItems()
        {
        }

        public override void Dispose()
        {
        }
    }
}
