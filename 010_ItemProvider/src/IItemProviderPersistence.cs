using System.Collections.Generic;
using Interfaces;
using System;
using System.Collections.Generic;

namespace ItemProvider
{
    /// <summary>
    /// Links item types to the providers that own them and stores which items are pinned.
    /// </summary>
    public interface IItemProviderPersistence
    {
        void RegisterForItemType(IItemProvider providerToRegister, Type typeOfItems);
        IEnumerable<IItem> GetPinnedItems();
        void SavePinned(List<IItem> items);
        List<Guid> GetPinnedIDs();
    }
}
