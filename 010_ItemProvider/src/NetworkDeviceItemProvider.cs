namespace ItemProvider
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using A;
    using CarrierServiceInterface;
    using Interfaces;
    using Item;
    using Item.Header;
    using Fendavel.CommonUtils;
    using Ninject;
    using NMRemoteCommand;

    /// <summary>
    /// An item provider for network device items.
    /// </summary>
    public sealed partial class NetworkDeviceItemProvider : ItemProvider
    {
        /// <summary>
        /// The anchor item for the device tree.
        /// </summary>
        private IItem _anchorItem;

        /// <summary>
        /// The route network devices.
        /// </summary>
        private Dictionary<Guid, NetworkDeviceItem> _networkDevices;

        /// <summary>
        /// Provides a display context for list items.
        /// </summary>
        private IViewContext _listViewContext;

        /// <summary>
        /// Provides a display context for content items.
        /// </summary>
        private IViewContext _contentViewContext;

        /// <summary>
        /// Takes care of handling the recovery of persistent objects.
        /// </summary>
        private IItemProviderPersistence _itemProvPersistence;

        /// <summary>
        /// Is used to request information from the network discovery.
        /// </summary>
        private IItemProvider _netDevShareItemProv;

        /// <summary>
        /// The persistence implementation.
        /// </summary>
        private IPersistence _persistence;

        /// <summary>
        /// The name to identify nodes for serializing.
        /// </summary>
        private string _computerKeyWord = KL.A(2389);

        /// <summary>
        /// The name to identify nodes for serializing.
        /// </summary>
        private string _routerKeyWord = KL.A(2434);

        /// <summary>
        /// The name to identify nodes for serializing.
        /// </summary>
        private string _igdKeyWord = KL.A(2461);

        /// <summary>
        /// Provides a livedit interface.
        /// </summary>
        private ILiveEdit _liveEdit;

        /// <summary>
        /// Used to checki., for admin-rights and whether the router is xp-support compatible.
        /// </summary>
        private IControlStateDependendActionsFactory _controlStateDependendFactory;

        /// <summary>
        /// Provides info., about if a time period is expired.
        /// </summary>
        private ILicenseInformation _licenseStateMachine;

        /// <summary>
        /// Wraps around a try-catch and reports any non-critical situation.
        /// </summary>
        private DoWithLambdaCatch _nonCriticalCatcher;

        /// <summary>
        /// The IPMacAdaptor communication component.
        /// </summary>
        private IIPMacAdaptor _ipmacAdaptor;

        /// <summary>
        /// The special command item to install the network manager.
        /// </summary>
        private IItem _cmdItem_pppoeNmSrvz;

        /// <summary>
        /// Provides the process state of the network manager.
        /// </summary>
        private INMInteraction _nmInteraction;

        /// <summary>
        /// Initializes a new instance of the NetworkDeviceItemProvider class.
        /// </summary>
        /// <param name="interaction">Provides interaction utilities.</param>
        /// <param name="listViewContext">Provides a display context for list items.</param>
        /// <param name="contentViewContext">Provides a display context for content items.</param>
        /// <param name="itemProviderPersistence">Is used to de-/serialize the provider items.</param>
        /// <param name="persistence">The persistence implementation.</param>
        /// <param name="pinning">Provides pinning utilities..</param>
        /// <param name="commandfactory">Provides command utilities.</param>
        /// <param name="service">Provides live communication utilities.</param>
        /// <param name="utils">Provides a collection of helper functions.</param>
        /// <param name="settings">Provide access to settings.</param>
        /// <param name="tFactory">Is used to generate trace components.</param>
        /// <param name="networkDeviceShareItemProvider">The network device share item provider.</param>
        /// <param name="ipmacAdaptor">The IPMacAdaptor communication component.</param>
        /// <param name="liveEdit">Provides live edit functionality..</param>
        /// <param name="nmInteraction">Provides ActionState for Network-Manager.</param>
        /// <param name="stateDependendFactory">Provides checks for admin-rights and XP-Support to control configurationinterface.</param>
        /// <param name="licenseStateMachine">Provides the time limit for using features of control.</param>
        public NetworkDeviceItemProvider(IInteraction interaction, [Named("listViewContext")] IViewContext listViewContext, [Named("contentViewContext")] IViewContext contentViewContext, IItemProviderPersistence itemProviderPersistence, IPersistence persistence, IPinning pinning, ICommandFactory commandfactory, IAsyncService service, IUtilities utils, ISettings settings, ITraceFactory tFactory, [Named("networkDeviceShare")] IItemProvider networkDeviceShareItemProvider, IIPMacAdaptor ipmacAdaptor, ILiveEdit liveEdit, INMInteraction nmInteraction, IControlStateDependendActionsFactory stateDependendFactory, ILicenseInformation licenseStateMachine)
            : base(interaction, pinning, commandfactory, service, utils, tFactory, settings)
        {
            // The persistence layer is told to route these four item types to this provider when
            // restoring items.
            itemProviderPersistence.RegisterForItemType(this, typeof(NetworkDeviceItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(RouterItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(IGDItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(NetworkDeviceAnchorItem));

            _ipmacAdaptor = ipmacAdaptor;
            _liveEdit = liveEdit;

            _nmInteraction = nmInteraction;
            _licenseStateMachine = licenseStateMachine;

            _controlStateDependendFactory = stateDependendFactory;

            // The anchor gets a fixed id derived from the menu identifier, so GetItem and the
            // header lookups can match it on every run.
            _anchorItem = new NetworkDeviceAnchorItem(pinning, interaction, utils, tFactory, settings, InstallMenuItemClickAction, this, listViewContext, GenerateGuid(ItemIdentifier.MenuItem_Heimnetzwerk), _nmInteraction);

            _itemProvPersistence = itemProviderPersistence;
            _netDevShareItemProv = networkDeviceShareItemProvider;
            _persistence = persistence;

            _tracer = tFactory.GetDebugTracer(KL.A(2486));
            _nonCriticalCatcher = LambdaCatchCreator.CreateTraceCatcher(_tracer);

            _listViewContext = listViewContext;
            _contentViewContext = contentViewContext;

            // Recovery must run before the event handlers are attached below, so _networkDevices
            // already exists when the first rebuild merges into it.
            Rebuild();
            // The install command item must exist before GetItems or GetItem can be called,
            // because both read it without a null check.
            PerformInstallNMItemCreation();

            // wir registrieren uns auf settings changes, insbesondere der network device generation ist wichtig
            _settings.PropertyChanged += TriggerNWDListRebuild;

            // The adaptor's data event resolves to the EventArgs overload and rebuilds the whole
            // list. The settings event above resolves to the PropertyChangedEventArgs overload and
            // only refreshes the view.
            _ipmacAdaptor.Data_Changed += TriggerNWDListRebuild;

            // CreateDataForLiveEdit is registered as the callback for these three live-edit keys.
            // They are the same keys used for the edits in RebuildNWDList.
            _liveEdit.Register(CreateDataForLiveEdit, KL.A(2192), KL.A(2171), KL.A(2136));
        }

        /// <summary>
        /// Represents an InstallNM item.
        /// </summary>
        private void PerformInstallNMItemCreation()
        {
            _cmdItem_pppoeNmSrvz = new NMSpecialCommandItem(_pinning, _interaction, InstallNM, GenerateGuid(ItemIdentifier.NMCommand_InstallNM), KL.A(713), ImagesEnum.i12_Computer, _utils, _tFactory, _settings, ItemType.SpecialCommand);
        }

        /// <summary>
        /// Aggregates data snapshots from different sources and merges them into a device item collection.
        /// </summary>
        private void RebuildNWDList()
        {
            // Each discovery snapshot passes through live edit under its own key before items are
            // built, so edited data replaces the raw adaptor data.
            List<NWDData> snapshotOfAllDataPaketsOfActualNWDsNeverDisconnects = _liveEdit.Edit(KL.A(2136), _ipmacAdaptor.GetNWDData());
            List<RouterNWDData> lastDataPaketsOfPreviousNWDsRouterTypeForSuccessivePINGs = _liveEdit.Edit(KL.A(2171), _ipmacAdaptor.GetRouterNWDData());
            List<IGDNWDData> lastDataPaketsOfPreviousNWDsIGDTypeForSuccessivePINGs = _liveEdit.Edit(KL.A(2192), _ipmacAdaptor.GetIGDNWDData());

            // A fresh dictionary is filled each time and then merged. Items dropped from discovery
            // vanish unless the merge keeps them.
            Dictionary<Guid, NetworkDeviceItem> networkDevs = new Dictionary<Guid, NetworkDeviceItem>();

            // wir erzeugen neue router item eintr
            foreach (var r in lastDataPaketsOfPreviousNWDsRouterTypeForSuccessivePINGs)
            {
                var i = new RouterItem(_pinning, _interaction,
                    _listViewContext, this._contentViewContext, this, _commandfactory, r,
                    _utils, _tFactory, _settings, _ipmacAdaptor, _netDevShareItemProv,
                    _controlStateDependendFactory, _licenseStateMachine);

                // Routers, plain devices and IGDs share one dictionary; an ID that appears twice
                // keeps the entry seen last. A null ID throws when Value is read.
                networkDevs[r.ID.Value] = i;
            }

            // wir erzeugen neue eintr.
            foreach (var networkAccessDevicePackage in snapshotOfAllDataPaketsOfActualNWDsNeverDisconnects)
            {
                var i = new NetworkDeviceItem(_pinning, _interaction, this._listViewContext,
                    this._contentViewContext, this, _commandfactory, networkAccessDevicePackage,
                    _utils, _tFactory, _settings, _netDevShareItemProv, ItemType.NetworkDeviceItem);

                networkDevs[networkAccessDevicePackage.ID.Value] = i;
            }

            foreach (var igd in lastDataPaketsOfPreviousNWDsIGDTypeForSuccessivePINGs)
            {
                var i = new IGDItem(_pinning, _interaction,
                    _listViewContext, this._contentViewContext, this, _commandfactory, igd,
                    _utils, _tFactory, _ipmacAdaptor, _settings, _netDevShareItemProv,
                    _controlStateDependendFactory, _licenseStateMachine);

                networkDevs[igd.ID.Value] = i;
            }

            // _merge - wir preservieren gepinnte elemente.
            this.Merge<NetworkDeviceItem>(networkDevs, this._networkDevices);

            RaiseItemsCollectionChanged();
        }

        /// <summary>
        /// Executes whenever the wrapped ip-mac-adaptor calls its data changed handler.
        /// Then this functions normally updates the control and shows the actual network devices.
        /// </summary>
        /// <param name="sender">The instance that sent the event.</param>
        /// <param name="e">Additional event arguments.</param>
        private void TriggerNWDListRebuild(object sender, EventArgs e)
        {
            RebuildNWDList();
        }

        /// <summary>
        /// Creates actual objects and recovers snapshot-savings.
        /// </summary>
        private void Rebuild()
        {
            // The dictionary is replaced before recovery, so if recovery fails the provider starts
            // with an empty list instead of null.
            _networkDevices = new Dictionary<Guid, NetworkDeviceItem>();
            // All three kinds are recovered inside one catch. An exception in an earlier kind
            // skips the later ones, and items already added stay in place.
            _nonCriticalCatcher.Invoke(RecoverSnapshots);
        }

        /// <summary>
        /// Recovers the actual device snapshots.
        /// </summary>
        /// <typeparam name="DataType">The node-data-types</typeparam>
        /// <typeparam name="ConcreteItemType">The concrete item-types</typeparam>
        /// <param name="eid">The element-id in the settings-xml file.</param>
        /// <param name="factoryMethod">Creates actual objects from preserved objects.</param>
        private void recoverSnapshots<DataType, ConcreteItemType>(string eid, Func<DataType, ConcreteItemType> factoryMethod)
            where DataType : NWDData
            where ConcreteItemType : NetworkDeviceItem
        {
            // If nothing was saved under this key, nothing is recovered and no error is raised.
            if (!_persistence.Exists(eid))
            {
                return;
            }

            List<DataType> recoveredSnapshots = _persistence.DeSerialize<List<DataType>>(eid);

            foreach (var r in recoveredSnapshots)
            {
                // Restored items start as disconnected until discovery reports them again.
                r.SetDetectionState(ItemDetectionState.Disconnected);
                var i = factoryMethod(r);

                // A duplicate ID across the saved lists keeps the entry recovered last.
                _networkDevices[r.ID.Value] = i;
            }
        }

        /// <summary>
        /// Creates the data collector for serialization purposes.
        /// </summary>
        /// <typeparam name="ConcreteItemType">The concrete item-types</typeparam>
        /// <typeparam name="DataType">The node-data-types</typeparam>
        /// <param name="fileKeyWord">The element-id in the settings-xml file.</param>
        /// <param name="selectorFunc">Extracts the data-container from the item.</param>
        private void CreateDataForLiveEdit<ConcreteItemType, DataType>(string fileKeyWord, Func<ConcreteItemType, DataType> selectorFunc)
        {
            // Only pinned items of exactly ConcreteItemType are written. An exact type match keeps
            // a RouterItem out of the plain device list, even though it is also a
            // NetworkDeviceItem.
            List<DataType> tmp_deviceList = new List<DataType>(from f in _networkDevices.Values.Where(ItemPinnedAndTypeOk<DataType, ConcreteItemType>).Cast<ConcreteItemType>() select selectorFunc(f));
            // The list is written even when it is empty, which replaces whatever was saved under
            // this key before.
            this._persistence.Serialize(fileKeyWord, tmp_deviceList);
        }

        /// <summary>
        /// Overwrites the save-served-data method.
        /// </summary>
        public override void SaveItems()
        {
            // The three kinds are saved in order. An exception in one skips the kinds after it and
            // is only traced.
            try
            {
                string fileKeyWord = _computerKeyWord;
                CreateDataForLiveEdit<NetworkDeviceItem, NWDData>(fileKeyWord, DeserializeNWDData);

                fileKeyWord = _routerKeyWord;
                CreateDataForLiveEdit<RouterItem, RouterNWDData>(fileKeyWord, DeserializeRouterNWDData);

                fileKeyWord = _igdKeyWord;
                CreateDataForLiveEdit<IGDItem, IGDNWDData>(fileKeyWord, DeserializeIGDNWDData);
            }
            catch (Exception e)
            {
                _tracer.AssertAndWriteLine(KL.A(2207), e.Message);
            }
        }

        /// <summary>
        /// Filters out items that are not detected, depending on the display setting.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>True if item should be displayed.</returns>
        private bool ItemRelevantForDisplay(NetworkDeviceItem item)
        {
            if (!this._settings.ShowOnlyDetectedNWDinNWDList)
            {
                return item.DetectionState == ItemDetectionState.Detected;
            }

            return true;
        }

        /// <inheritDoc/>
        public override bool ListIsOrdered
        {
            get
            {
                return false;
            }
        }

        /// <inheritDoc/>
        public override List<IItem> GetItems()
        {
            // While the network manager is not running or is stopped, only the install command is
            // listed and the discovered devices are hidden.
            switch (this._nmInteraction.GetNMProcessAvailability())
            {
                case NMProcessAvailability.NoProcessRunning:
                case NMProcessAvailability.ProcessIsStopped:

                    List<IItem> lst = new List<IItem>();
                    lst.Add(_cmdItem_pppoeNmSrvz);
                    return lst;

                case NMProcessAvailability.ProcessIsReady:
                default:

                    // The values are copied first, so the returned list stays valid when a rebuild
                    // replaces entries later.
                    return new List<NetworkDeviceItem>(_networkDevices.Values)
                            .Where(ItemRelevantForDisplay)
                            .Cast<IItem>()
                            .ToList();
            }
        }

        /// <inheritDoc/>
        public override IItem GetItem(Guid id)
        {
            // we have to give out the anchor item
            if (_anchorItem.GetID().Equals(id))
            {
                return _anchorItem;
            }

            // The fixed items are checked before the device dictionary. An unknown id returns null
            // rather than throwing.
            if (_cmdItem_pppoeNmSrvz.GetID().Equals(id))
            {
                return _cmdItem_pppoeNmSrvz;
            }

            // has no device with this id
            if (!_networkDevices.ContainsKey(id))
            {
                return null;
            }

            return _networkDevices[id];
        }

        /// <inheritDoc/>
        public override IItem GetHeaderItem()
        {
            return _anchorItem;
        }

        /// <inheritDoc/>
        public override IItem GetAnchorItem()
        {
            return _anchorItem;
        }

        /// <inheritDoc/>
        public override void Dispose()
        {
            // Disposing persists the pinned devices, so they can be restored in the next session.
            SaveItems();
        }

        /// <summary>
        /// Forces an update on the provider for the item list if MInfraIS3IF is available.
        /// </summary>
        private void InstallMenuItemClickAction()
        {
            // A scan is requested only when the service connection is initialized. Otherwise the
            // click has no effect.
            this._service.DoOnlyIfMInfraIS2IsInitialized(TriggerControlScan);
        }

        /// <summary>
        /// Executes when a setting changed to re-evaluate which items are shown.
        /// </summary>
        /// <param name="sender">The instance that sent the event.</param>
        /// <param name="e">Additional event arguments.</param>
        private void TriggerNWDListRebuild(object sender, PropertyChangedEventArgs e)
        {
            // Only this one setting triggers a refresh. It re-raises the change event and does not
            // rebuild the items.
            if (string.Equals(e.PropertyName, KL.A(2332)))
            {
                this.RaiseItemsCollectionChanged();
            }
        }

        /// <summary>
        /// Forces re-evaluating the view when interface configuration changed.
        /// </summary>
        private void CreateDataForLiveEdit()
        {
            // The rebuild is marshalled to the GUI dispatcher because it raises collection changes
            // that the view consumes.
            this._utils.DoOnGuiDispatcher(this.RebuildNWDList);
        }

        /// <summary>
        /// Sends a request to trigger a scan.
        /// </summary>
        /// <param name="iServiceInterface">The communication channel.</param>
        private static void TriggerControlScan(IServiceInterface iServiceInterface)
        {
            iServiceInterface.Control.TriggerScan();
        }

        /// <summary>
        /// Execute special command.
        /// </summary>
        /// <param name="viewitem">The specialCmd. line item.</param>
        private void InstallNM(IViewItem viewitem)
        {
            this._interaction.ExecuteAndClose(this._commandfactory.InstallNetzManager(), viewitem);
        }

        /// <summary>
        /// Selects the dictionary keys.
        /// </summary>
        /// <typeparam name="T">The type to select from.</typeparam>
        /// <param name="elem">The element to select the key from.</param>
        /// <returns>The key of the respective element.</returns>
        private static Guid AnySelf<T>(KeyValuePair<Guid, T> elem) where T : IItem
        {
            return elem.Key;
        }

        /// <summary>
        /// Recover previously saved snapshots.
        /// </summary>
        private void RecoverSnapshots()
        {
            this.recoverSnapshots<NWDData, NetworkDeviceItem>(_computerKeyWord, CreateNww);
            this.recoverSnapshots<RouterNWDData, RouterItem>(_routerKeyWord, CreateRouterNww);
            this.recoverSnapshots<IGDNWDData, IGDItem>(_igdKeyWord, CreateIGDNww);
        }

        /// <summary>
        /// Handles matching of the saved object (de-serialization).
        /// </summary>
        /// <param name="data">The data container to rebuild.</param>
        /// <returns>The item of the container.</returns>
        private NetworkDeviceItem CreateNww(NWDData data)
        {
            return new NetworkDeviceItem(_pinning, _interaction, this._listViewContext, this._contentViewContext, this, _commandfactory, data, _utils, _tFactory, _settings, _netDevShareItemProv, ItemType.NetworkDeviceItem);
        }

        /// <summary>
        /// Handles matching of the saved object (de-serialization).
        /// </summary>
        /// <param name="data">The data container to rebuild.</param>
        /// <returns>The item of the container.</returns>
        private RouterItem CreateRouterNww(RouterNWDData data)
        {
            return new RouterItem(_pinning, _interaction, this._listViewContext, this._contentViewContext, this, _commandfactory, data, _utils, _tFactory, _settings, _ipmacAdaptor, _netDevShareItemProv, _controlStateDependendFactory, _licenseStateMachine);
        }

        /// <summary>
        /// Handles matching of the saved object (de-serialization).
        /// </summary>
        /// <param name="data">The data container to rebuild.</param>
        /// <returns>The item of the container.</returns>
        private IGDItem CreateIGDNww(IGDNWDData data)
        {
            return new IGDItem(_pinning, _interaction, this._listViewContext, this._contentViewContext, this, _commandfactory, data, _utils, _tFactory, _ipmacAdaptor, _settings, _netDevShareItemProv, _controlStateDependendFactory, _licenseStateMachine);
        }

        /// <summary>
        /// Checks whether the given item is supposed to be kept.
        /// </summary>
        /// <typeparam name="A">The data type of the item.</typeparam>
        /// <typeparam name="B">The concrete class type of the item.</typeparam>
        /// <param name="elem">The item to check.</param>
        /// <returns>True if the item is supposed to be kept.</returns>
        private bool ItemPinnedAndTypeOk<A, B>(NetworkDeviceItem elem)
        {
            // Unpinned items are never saved, whatever their type.
            if (_pinning.IsPinned(elem))
            {
                // The type must match exactly, so subclasses do not match.
                return elem.GetType() == typeof(B);
            }

            return false;
        }

        #region SerializersForTheWin

        /// <summary>
        /// Selects the data container to serialize.
        /// </summary>
        /// <param name="i">The item to select the data from.</param>
        /// <returns>The data container of the item.</returns>
        private static NWDData DeserializeNWDData(NetworkDeviceItem i)
        {
            return i.DataContainer;
        }

        /// <summary>
        /// Selects the data container to serialize.
        /// </summary>
        /// <param name="i">The item to select the data from.</param>
        /// <returns>The data container of the item.</returns>
        private static RouterNWDData DeserializeRouterNWDData(RouterItem i)
        {
            return i.Data;
        }

        /// <summary>
        /// Selects the data container to serialize.
        /// </summary>
        /// <param name="i">The item to select the data from.</param>
        /// <returns>The data container of the item.</returns>
        private static IGDNWDData DeserializeIGDNWDData(IGDItem i)
        {
            return i.IGDDataContainer;
        }
        #endregion
    }
}
