using System;
using System.Collections.Generic;
using Interfaces;
using Item;
using Fendavel.CommonUtils;
using Ninject;

namespace ItemProvider
{
    /// <summary>
    /// The toolbar's tiles: the main connection tile first, then the pinned items in their order.
    /// Clicking the main tile opens the menu.
    /// </summary>
    public sealed class ToolbarItemProvider : ItemProvider
    {
        private readonly IItemProvider _pinnedItemProvider;
        private readonly MainItem _mainItem;

        public ToolbarItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service,
            IUtilities utils, ITraceFactory tFactory, ISettings settings,
            [Named("GuiDispatcher")] IItemProvider pinnedItemProvider,
            [Named("menuItem")] IItemProvider menuItemProvider,
            [Named("listViewContext")] IViewContext listViewContext,
            IRegisterForTransferRateWithCache transferRate,
            IConnectionInformationStateMachine connInformationStateMachine,
            ILicensingCombinedOverlay combinedOverlay,
            IGatewayInformationSource gateWaySource,
            IControlStateDependendActionsFactory stateDependendFactory,
            ILicenseInformation licenseStateMachine,
            INMUpdateManager nmUpdateManager)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            _tracer = tFactory.GetDebugTracer("ToolbarItemProvider");
            _pinnedItemProvider = pinnedItemProvider;
            _mainItem = new MainItem(pinning, interaction, listViewContext, menuItemProvider, commandFactory, utils, tFactory, transferRate, settings,
                                     connInformationStateMachine, combinedOverlay, gateWaySource, stateDependendFactory, licenseStateMachine, nmUpdateManager);
            _pinnedItemProvider.ItemCollectionChanged += OnPinnedItemsChanged;
        }

        private void OnPinnedItemsChanged(object sender, EventArgs e)
        {
            RaiseItemsCollectionChanged(e);
        }

        public override List<IItem> GetItems()
        {
            List<IItem> items = new List<IItem>();
            items.Add(_mainItem);
            items.AddRange(_pinnedItemProvider.GetItems());
            return items;
        }

        public override IItem GetItem(Guid id)
        {
            if (_mainItem.GetID() == id)
            {
                return _mainItem;
            }
            return _pinnedItemProvider.GetItem(id);
        }

        /// <summary>
        /// The main tile stays first; pinned items follow in their pinned order.
        /// </summary>
        public override int GetOrder(IItem item)
        {
            if (item == _mainItem)
            {
                return 0;
            }
            return _pinnedItemProvider.GetOrder(item) + 1;
        }

        public override IItem GetAnchorItem()
        {
            return _mainItem;
        }

        public override void SaveItems()
        {
            _pinnedItemProvider.SaveItems();
        }

        public override void Dispose()
        {
            _pinnedItemProvider.ItemCollectionChanged -= OnPinnedItemsChanged;
            _mainItem.Dispose();
        }
    }
}
