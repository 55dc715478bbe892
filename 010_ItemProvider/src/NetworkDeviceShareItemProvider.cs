namespace ItemProvider
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using A;
    using Interfaces;
    using Item;
    using Fendavel.CommonUtils;
    using Ninject;

    /// <summary>
    /// This class cares about creating items for network devices which have shares.
    /// </summary>
    public sealed class NetworkDeviceShareItemProvider : ItemProvider
    {
        #region TagsForSerializing

        /// <summary>
        /// The commont-settings-base tag for the serialized list.
        /// </summary>
        private string _tag = KL.A(2507);

        #endregion

        /// <summary>
        /// The items.
        /// </summary>
        private Dictionary<Guid, NetworkDeviceShareItem> _items;
        
        /// <summary>
        /// Holds the network discovery implementation.
        /// </summary>
        private IIPMacAdaptor _ipmacStuff;

        /// <summary>
        /// Provides the content view context for network share items.
        /// </summary>
        private IViewContext _viewContext;

        /// <summary>
        /// Handles saving/serializing of object data.
        /// </summary>
        private IPersistence _persistence;

        /// <summary>
        /// The item creator wrapped in an second exception handler catch-ring.
        /// </summary>
        private DoWithLambdaCatch _nonCriticalDoWithLambdaCatch;

        /// <summary>
        /// Initializes a new instance of the NetworkDeviceShareItemProvider class.
        /// </summary>
        /// <param name="interaction">Provides interaction utilities.</param>
        /// <param name="pinning">Provides pinning utilities..</param>
        /// <param name="commandFactory">Provides command utilities.</param>
        /// <param name="service">Provides live communication utilities.</param>
        /// <param name="listViewContext">Provides a list display context.</param>
        /// <param name="contentViewContext">Provides a content display context.</param>
        /// <param name="utils">Provides a collection of helper functions.</param>
        /// <param name="tFactory">Is used to generate trace components.</param>
        /// <param name="settings">Provide access to settings.</param>
        /// <param name="ipmacStuff">The IP-MAC-Adaptor implementation.</param>
        /// <param name="persistence">The serialization implementation.</param>
        /// <param name="itemProvPersistence">The serialization provider to nominate the provider for recovering.</param>
        public NetworkDeviceShareItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service, [Named("listViewContext")] IViewContext listViewContext, [Named("contentViewContext")] IViewContext contentViewContext, IUtilities utils, ITraceFactory tFactory, ISettings settings, IIPMacAdaptor ipmacStuff, IPersistence persistence, IItemProviderPersistence itemProvPersistence)
                                : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            _ipmacStuff = ipmacStuff;
            _viewContext = contentViewContext;
            _persistence = persistence;

            itemProvPersistence.RegisterForItemType(this, typeof(NetworkDeviceShareItem));

            _tracer = tFactory.GetDebugTracer(KL.A(2554));
            _nonCriticalDoWithLambdaCatch = LambdaCatchCreator.CreateTraceCatcher(_tracer);

            this.RecoverShareData();

            // wir reagieren auf change events !
            _ipmacStuff.Data_Changed += TriggerNWDListRebuild;
        }

        /// <summary>
        /// Rebuilds the data structure and recovers snapshot data.
        /// </summary>
        private void RecoverShareData()
        {
            _items = new Dictionary<Guid, NetworkDeviceShareItem>();
            // Recovery errors are traced and swallowed, which leaves the share list empty or
            // partly filled.
            _nonCriticalDoWithLambdaCatch(RecoverFromSerializedData);
        }

        /// <summary>
        /// Creates an item for given ShareData for last session.
        /// </summary>
        /// <param name="data">The previous session's snapshot to recover.</param>
        /// <returns>Returns the item rebuild from persistence.</returns>
        private NetworkDeviceShareItem RebuildItemFromShareData(ShareData data)
        {
            return new NetworkDeviceShareItem(_pinning, _interaction, data.ID, _utils, _tFactory, _settings, _viewContext, data, _commandfactory, this);
        }

        /// <summary>
        /// Executes when lower level internals have a new data container set.
        /// </summary>
        /// <param name="sender">The instance that sent the event.</param>
        /// <param name="e">Additional event arguments.</param>
        private void TriggerNWDListRebuild(object sender, EventArgs e)
        {
            RebuildItemsSet();
        }

        /// <summary>
        /// Builds the item set including about everything expect custom-treebuilds for para-item-providers.
        /// </summary>
        private void RebuildItemsSet()
        {
            List<ShareData> esp = _ipmacStuff.GetShareData();

            var tmp = new Dictionary<Guid, NetworkDeviceShareItem>();

            // wir generieren die items aus der aktuellen lokalen int liste neu.
            foreach (var item in esp)
            {
                // A share ID reported twice by the adaptor keeps the entry seen last.
                tmp[item.ID] = (new NetworkDeviceShareItem(
                                        _pinning, _interaction,
                                        item.ID, _utils,
                                        _tFactory, _settings,
                                        _viewContext, item,
                                        _commandfactory, this));
            }

            // damit "pinning" von netzwerkdevices erhalten bleibt.
            _utils.Merge(tmp, _items, _pinning);

            this.RaiseItemsCollectionChanged();
        }

        /// <summary>
        /// Fetches all items.
        /// </summary>
        /// <returns>All items managed by this item-provider.</returns>
        public override List<IItem> GetItems()
        {
            // The result is a new list, so callers can keep it while _items changes.
            return _items.Select(SelectDataItem).Cast<IItem>().ToList();
        }

        /// <summary>
        /// Requests the item specified through its ID.
        /// </summary>
        /// <param name="id">The ID of the item.</param>
        /// <returns>The item specified through its ID.</returns>
        public override IItem GetItem(Guid id)
        {
            if (!_items.ContainsKey(id))
            {
                return null;
            }

            return _items[id];
        }

        /// <summary>
        /// Gives information about whether get items creates a custom order.
        /// </summary>
        public override bool ListIsOrdered
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the items to file.
        /// </summary>
        public override void SaveItems()
        {
            try
            {
                // Only pinned shares are saved. Errors are traced and leave the previous saved
                // data as it was.
                List<ShareData> items = new List<ShareData>(from f in _items.Values.Where(BelongsToConfiguration) select SelectData(f));
                _persistence.Serialize(_tag, items);
            }
            catch (Exception e)
            {
                _tracer.AssertAndWriteLine(KL.A(2207), e.Message);
            }
        }

        /// <summary>
        /// Cleans up and persts snapshot data.
        /// </summary>
        public override void Dispose()
        {
            SaveItems();
        }

        /// <summary>
        /// Recover previously saved snapshots.
        /// </summary>
        private void RecoverFromSerializedData()
        {
            // When nothing was saved, no shares are restored.
            if (!_persistence.Exists(_tag))
            {
                return;
            }
            List<ShareData> recoveredSnapshots = _persistence.DeSerialize<List<ShareData>>(_tag);

            // first create all data element from scratch.
            foreach (var r in recoveredSnapshots)
            {
                // Restored shares stay marked as not detected until discovery reports them again.
                r.SetToNotDetected();

                var i = RebuildItemFromShareData(r);

                // A duplicate saved ID keeps the entry recovered last.
                _items[r.ID] = i;
            }
        }

        /// <summary>
        /// Selects the item to serialize (wrapper to operate in a linq query).
        /// </summary>
        /// <param name="pair">The pair containing the item as data-part.</param>
        /// <returns>The selected item.</returns>
        private static NetworkDeviceShareItem SelectDataItem(KeyValuePair<Guid, NetworkDeviceShareItem> pair)
        {
            return pair.Value;
        }

        /// <summary>
        /// Checks simply whether the given item is pinned.
        /// </summary>
        /// <param name="item">The element to check.</param>
        /// <returns>True if the element is pinned.</returns>
        private bool BelongsToConfiguration(NetworkDeviceShareItem item)
        {
            return _pinning.IsPinned(item);
        }

        /// <summary>
        /// Selects the data of the model item.
        /// </summary>
        /// <param name="item">The item to return the data from.</param>
        /// <returns>The data from the data container model.</returns>
        private static ShareData SelectData(NetworkDeviceShareItem item)
        {
            return item.Data;
        }
    }
}
