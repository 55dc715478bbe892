using System;
using System.Collections.Generic;
using System.Linq;
using Interfaces;
using Fendavel.CommonUtils;

namespace ItemProvider
{
    /// <summary>
    /// The pinned items in the order the toolbar shows them (bound as "GuiDispatcher"; pinning
    /// events and drops reach it on the GUI dispatcher). Every change is saved to the pinning
    /// file, which is read back at the next start.
    /// </summary>
    public sealed class PinnedItemProvider : ItemProvider, IPinningOrder
    {
        private readonly IItemProviderPersistence _itemProvPersistence;
        private List<IItem> _items;

        public PinnedItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service,
            IUtilities utils, ITraceFactory tFactory, ISettings settings, IItemProviderPersistence itemProviderPersistence)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            _tracer = tFactory.GetDebugTracer("PinnedItemProvider");
            _itemProvPersistence = itemProviderPersistence;
            _pinning.PinningChanged += OnPinningChanged;
        }

        /// <summary>
        /// Restored on first use: the providers that rebuild the pinned items register with the
        /// persistence only as they are built, after this one.
        /// </summary>
        private List<IItem> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = _itemProvPersistence.GetPinnedItems().ToList();
                }
                return _items;
            }
        }

        private int IndexOf(IItem item)
        {
            Guid id = item.GetID();
            return Items.FindIndex(i => i.GetID() == id);
        }

        private void OnPinningChanged(object sender, PinningChangedEventArgs e)
        {
            _tracer.Writeline("OnPinningChanged(item={0}, action={1})", e.Item.GetID(), e.Action);
            switch (e.Action)
            {
                case PinningChangedEventArgs.PinningAction.pin:
                    if (IndexOf(e.Item) < 0)
                    {
                        Items.Add(e.Item);
                    }
                    break;
                case PinningChangedEventArgs.PinningAction.pin_header:
                    if (IndexOf(e.Item) < 0)
                    {
                        Items.Insert(0, e.Item);
                    }
                    break;
                case PinningChangedEventArgs.PinningAction.unpin:
                    int index = IndexOf(e.Item);
                    if (index >= 0)
                    {
                        Items.RemoveAt(index);
                    }
                    break;
                case PinningChangedEventArgs.PinningAction.exchange:
                    int oldIndex = IndexOf(e.OldItem);
                    if (oldIndex >= 0)
                    {
                        Items[oldIndex] = e.Item;
                    }
                    else if (IndexOf(e.Item) < 0)
                    {
                        Items.Add(e.Item);
                    }
                    break;
            }
            SaveItems();
            RaiseItemsCollectionChanged();
        }

        /// <summary>
        /// Moves the item to the place of the item it was dropped on (to the end without one). An
        /// item dropped from a list is pinned after this call, so it is placed here already.
        /// </summary>
        public void ReorderPinnedItem(IItem item, IItem targetItem)
        {
            int from = IndexOf(item);
            int to = targetItem == null ? -1 : IndexOf(targetItem);
            if (from >= 0)
            {
                if (from == to)
                {
                    return;
                }
                Items.RemoveAt(from);
            }
            if (to < 0 || to > Items.Count)
            {
                to = Items.Count;
            }
            Items.Insert(to, item);
            SaveItems();
            RaiseItemsCollectionChanged();
        }

        public bool IsFirstItem(IItem item)
        {
            return IndexOf(item) == 0;
        }

        public bool IsLastItem(IItem item)
        {
            int index = IndexOf(item);
            return index >= 0 && index == Items.Count - 1;
        }

        public override List<IItem> GetItems()
        {
            return new List<IItem>(Items);
        }

        public override IItem GetItem(Guid id)
        {
            return Items.FirstOrDefault(i => i.GetID() == id);
        }

        public override int GetOrder(IItem item)
        {
            return IndexOf(item);
        }

        public override void SaveItems()
        {
            _itemProvPersistence.SavePinned(Items);
        }

        public override void Dispose()
        {
            _pinning.PinningChanged -= OnPinningChanged;
            SaveItems();
        }
    }
}
