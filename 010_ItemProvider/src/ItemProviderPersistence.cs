using System;
using System.Collections.Generic;
using System.Linq;
using Fendavel.CommonUtils;
using Interfaces;

namespace ItemProvider
{
    /// <summary>
    /// Maps each item type to the provider that can rebuild items of that type, so pinned items can
    /// be restored from a saved ID and type.
    /// </summary>
    public sealed class ItemProviderPersistence : IItemProviderPersistence
    {
        private readonly ITraceFactory _tFactory;
        private readonly ITrace _tracer;
        private readonly IUtilities _utils;
        private readonly IPersistence _persistence;
        string _pinningSaveFile = "PinnedItems.xml";
        private readonly Dictionary<Type, IItemProvider> _providers;

        public ItemProviderPersistence(ITraceFactory tFactory, IUtilities utils, IPersistence persistence)
        {
            _tFactory = tFactory;
            _tracer = tFactory.GetDebugTracer("ItemProviderPersistence");
            _persistence = persistence;
            _utils = utils;
            _providers = new Dictionary<Type, IItemProvider>(10);
        }

        public void RegisterForItemType(IItemProvider providerToRegister, Type typeOfItems)
        {
            ParameterTester.TestObjectArgumentsOnNull(providerToRegister, typeOfItems);
            // Registering the same provider twice for a type is allowed and ignored; only a
            // different provider for an already registered type throws.
            if (_providers.ContainsKey(typeOfItems))
            {
                if (_providers[typeOfItems] != providerToRegister)
                    throw new ApplicationException("two providers with different IDs registered");

                return;
            }
            _providers.Add(typeOfItems, providerToRegister);
        }

        private IItem GetItem(Type type, Guid ID)
        {
            if (!_providers.ContainsKey(type)) throw new System.ArgumentException(string.Format("Provider with type '{0}'is not registered", type.Name));
            return _providers[type].GetItem(ID);
        }

        public void SavePinned(List<IItem> items)
        {
            ParameterTester.TestObjectArgumentsOnNull(items);
            try
            {
                // Keyed by ID, so two items with the same ID make Add throw; the exception is
                // traced and nothing is written for that call.
                var pinnedGuidsWithTypes = new Dictionary<Guid, Type>(items.Count);
                foreach (var item in items)
                    pinnedGuidsWithTypes.Add(item.GetID(), item.GetType());
                _persistence.Serialize(_pinningSaveFile, pinnedGuidsWithTypes);
            }
            catch (Exception ex)
            {
                _tracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Gets the Items pinnings, stored by this provider (contain all providers information)
        /// </summary>
        /// <returns>Pinned Guids</returns>
        public List<Guid> GetPinnedIDs()
        {
            List<Guid> pinnedGuids = new List<Guid>();
            try
            {
                // If reading fails, the exception is traced and an empty list is returned.
                Dictionary<Guid, Type> pinnedGuidsWithTypes = _persistence.DeSerialize<Dictionary<Guid, Type>>(_pinningSaveFile);
                pinnedGuids = pinnedGuidsWithTypes.Select(kvp => kvp.Key).ToList();
            }
            catch (Exception ex)
            {
                _tracer.TraceException(ex);
            }
            return pinnedGuids;
        }

        /// <summary>
        /// Gets the Pinned Items. If one of the ItemsProvider is unknown or does not give the item, it is not returned.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IItem> GetPinnedItems()
        {
            // If reading fails (no file before the first pin), the exception is traced and nothing
            // is returned. The method is an iterator, so nothing runs until the result is
            // enumerated.
            Dictionary<Guid, Type> pinnedGuidsWithTypes = new Dictionary<Guid, Type>();
            try
            {
                pinnedGuidsWithTypes = _persistence.DeSerialize<Dictionary<Guid, Type>>(_pinningSaveFile);
            }
            catch (Exception ex)
            {
                _tracer.TraceException(ex);
            }
            foreach (var kvp in pinnedGuidsWithTypes)
            {
                IItem pinnedItem = null;
                try
                {
                    // An unregistered type throws here and is traced, so that entry is skipped
                    // without ending the loop.
                    pinnedItem = GetItem(kvp.Value, kvp.Key);
                }
                catch (Exception ex)
                {
                    _tracer.TraceException(ex);
                }

                // A provider that does not know the ID returns null, and that entry is skipped as
                // well.
                if (pinnedItem == null)
                    continue;
                yield return pinnedItem;
            }
        }

    }
}
