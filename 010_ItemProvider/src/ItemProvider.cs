using System;
using System.Collections.Generic;
using System.Linq;
using Interfaces;
using Fendavel.CommonUtils;

namespace ItemProvider
{
    /// <summary>
    /// Base of every item provider: holds the services the providers share, derives item IDs,
    /// raises ItemCollectionChanged and builds the narrowed views (FilterItemProvider).
    /// </summary>
    public abstract class ItemProvider : IItemProvider
    {
        protected readonly IInteraction _interaction;
        protected readonly IPinning _pinning;
        protected readonly ICommandFactory _commandfactory;
        protected readonly IAsyncService _service;
        protected readonly IUtilities _utils;
        protected readonly ITraceFactory _tFactory;
        protected readonly ISettings _settings;
        protected ITrace _tracer;

        protected ItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service, IUtilities utils, ITraceFactory tFactory, ISettings settings)
        {
            _interaction = interaction;
            _pinning = pinning;
            _commandfactory = commandFactory;
            _service = service;
            _utils = utils;
            _tFactory = tFactory;
            _settings = settings;
            _tracer = tFactory.GetDebugTracer("ItemProvider");
        }

        public event EventHandler ItemCollectionChanged;

        public virtual Guid GenerateGuid(object ItemIdentifier)
        {
            return _utils.GenerateGuid(ItemIdentifier);
        }

        public abstract List<IItem> GetItems();
        public abstract IItem GetItem(Guid id);
        public abstract void SaveItems();
        public abstract void Dispose();

        public virtual IItem GetHeaderItem()
        {
            return null;
        }

        public virtual IItem GetAnchorItem()
        {
            return null;
        }

        /// <summary>
        /// Called by a list window that is closed; providers holding nothing for it do nothing.
        /// </summary>
        public virtual void CanDoCleanUp()
        {
        }

        public virtual bool ListIsOrdered
        {
            get { return true; }
        }

        /// <summary>
        /// The place of the item in GetItems; -1 when the provider does not list it.
        /// </summary>
        public virtual int GetOrder(IItem item)
        {
            return GetItems().IndexOf(item);
        }

        public IItemProvider NarrowTo(params IItem[] item)
        {
            return new FilterItemProvider(_interaction, _pinning, _commandfactory, _service, this, _utils, _tFactory, x => item.Contains(x), GetHeaderItem(), _settings);
        }

        public IItemProvider NarrowToWithoutHeader(params IItem[] items)
        {
            return new FilterItemProvider(_interaction, _pinning, _commandfactory, _service, this, _utils, _tFactory, x => items.Contains(x), null, _settings);
        }

        public IItemProvider NarrowTo(Predicate<IItem> predicate)
        {
            return new FilterItemProvider(_interaction, _pinning, _commandfactory, _service, this, _utils, _tFactory, predicate, GetHeaderItem(), _settings);
        }

        public IItemProvider NarrowToWithNewHeader(Predicate<IItem> predicate, IItem headerItem)
        {
            return new FilterItemProvider(_interaction, _pinning, _commandfactory, _service, this, _utils, _tFactory, predicate, headerItem, _settings);
        }

        protected void RaiseItemsCollectionChanged()
        {
            RaiseItemsCollectionChanged(EventArgs.Empty);
        }

        protected void RaiseItemsCollectionChanged(EventArgs e)
        {
            EventHandler handler = ItemCollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Merges a fresh item set into the shown one; pinned items that are gone are kept.
        /// </summary>
        protected void Merge<T>(Dictionary<Guid, T> mergeFrom, Dictionary<Guid, T> mergeTo) where T : IItem
        {
            _utils.Merge(mergeFrom, mergeTo, _pinning);
        }
    }
}
