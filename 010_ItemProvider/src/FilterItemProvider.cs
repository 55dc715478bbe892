/*
 * Presents a filtered view of another item provider: the list is the wrapped provider's items
 * passed through a predicate, while lookups by id, the anchor item, ordering and saving are handed
 * straight to the wrapped provider. Only the header item belongs to this provider. Change events
 * from the wrapped provider are forwarded as this provider's own until cleanup removes the
 * handler, drops the predicate, cleans up the wrapped provider and sets the dispose flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Interfaces;
using Fendavel.CommonUtils;

namespace ItemProvider
{
    public sealed class FilterItemProvider : ItemProvider
    {
        private readonly IItemProvider m_anchorItem_FromOriginalProvider;
        private readonly IItem m_filterHeaderItem;
        private Predicate<IItem> m_filter;

        /// <summary>
        /// Set once cleanup has run; volatile so GetItems on another thread sees the latest value.
        /// </summary>
        private volatile bool dispose;

        public FilterItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service, 
            IItemProvider itemprovider, IUtilities utils, ITraceFactory tFactory, Predicate<IItem> filter, IItem headerItem, ISettings settings)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            m_anchorItem_FromOriginalProvider = itemprovider;
            m_filter = filter;
            m_filterHeaderItem = headerItem;

            // Every change in the wrapped list raises this provider's change event until
            // CanDoCleanUp removes the handler.
            itemprovider.ItemCollectionChanged += OnItemCollectionChanged;
        }
        public override List<IItem> GetItems()
        {
            // After cleanup the filter is gone and the view lists nothing.
            if (dispose)
            {
                return new List<IItem>();
            }
            // Where applies the predicate lazily and ToList materialises it, so each call reflects
            // the wrapped provider's current items.
            var allitems = m_anchorItem_FromOriginalProvider.GetItems();
            var filterResult = allitems.Where(ItemFilterWithPredicate);
            return filterResult.ToList();
        }

        public override IItem GetItem(Guid id)
        {
            // Not filtered: an item the predicate rejects is still found by its id.
            return m_anchorItem_FromOriginalProvider.GetItem(id);
        }

        public override IItem GetAnchorItem()
        {
            return m_anchorItem_FromOriginalProvider.GetAnchorItem();
        }

        public override IItem GetHeaderItem()
        {
            return m_filterHeaderItem;
        }

        public override void SaveItems()
        {
            m_anchorItem_FromOriginalProvider.SaveItems();
        }
        public override bool ListIsOrdered
        {
            get { return m_anchorItem_FromOriginalProvider.ListIsOrdered; }
        }
        private void OnItemCollectionChanged(object sender, EventArgs e)
        {
            RaiseItemsCollectionChanged(e);
        }
        public override void Dispose()
        {
            CanDoCleanUp();
        }
        public override void CanDoCleanUp()
        {
            // The flag guard means a second call neither unsubscribes again nor cleans up the
            // wrapped provider twice.
            if (dispose)
            {
                return;
            }
            m_anchorItem_FromOriginalProvider.ItemCollectionChanged -= OnItemCollectionChanged;
            m_filter = null;
            m_anchorItem_FromOriginalProvider.CanDoCleanUp();
            dispose = true;
        }
        private bool ItemFilterWithPredicate(IItem item)
        {
            return m_filter(item);
        }
    } 

}
