/*
 * Holds items keyed by Guid, with an order, a header item and an anchor item. The NarrowTo
 * variants derive another provider over a subset, chosen by item list or by predicate, with,
 * without, or with a new header.
 */
using System;
using System.Collections.Generic;

namespace Interfaces
{
    public interface IItemProvider : IDisposable
    {
        Guid GenerateGuid(Object ItemIdentifier);

        List<IItem> GetItems();
        IItem GetItem(Guid id);
        int GetOrder(IItem item);
        IItemProvider NarrowTo(params IItem[] item);
        IItemProvider NarrowToWithoutHeader(params IItem[] items);
        IItemProvider NarrowTo(Predicate<IItem> predicate);
        IItemProvider NarrowToWithNewHeader(Predicate<IItem> predicate, IItem headerItem);
        event EventHandler ItemCollectionChanged;

        void SaveItems();

        IItem GetHeaderItem();
        IItem GetAnchorItem();

        void CanDoCleanUp();
        bool ListIsOrdered { get; }
    }
}
