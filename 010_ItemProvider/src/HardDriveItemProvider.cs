using System;
using System.Collections.Generic;
using System.Linq;
using HardDiskInformationSource;
using Interfaces;
using Fendavel.CommonUtils;
using MInfraIS3IF.Info;
using Ninject;
using Item.Header;
using Item;

namespace ItemProvider
{
    /// <summary>
    /// Provides a list of harddrive items.
    /// It should not filter the drives that are not really hard drives.
    /// </summary>
    public sealed class HardDriveItemProvider : ItemProvider
    {
        private readonly DoWithLambdaCatch _try;
        private readonly Item.Header.HardDriveOverviewItem _anchorItem;
        private readonly IHardDiskInformationSource _hardDiskInfo;
        private readonly IPersistence _persistence;
        private readonly IControlStateDependendActionsFactory _stateDependendFactory;
        private readonly ILicenseInformation _licenseStateMachine;
        private readonly string _hardDriveSettingsFileName = "HardDriveItemProvider XML";
        private readonly IItemProvider _driveItemProvider;
        private readonly Guid _headItemGuid;
        /// <summary>
        /// Both dictionaries are keyed by disk ID. Every item must have an entry in _information,
        /// because SaveItems looks up each pinned item there.
        /// </summary>
        private Dictionary<Guid, HardDriveItem> _items;
        private Dictionary<Guid, HardDiskInformation> _information;
        private readonly IViewContext _listViewContext;

        public HardDriveItemProvider(IInteraction interaction,
                                     IPinning pinning,
                                     ICommandFactory commandFactory,
                                     IAsyncService service,
                                     [Named("listViewContext")] IViewContext listViewContext,
                                     [Named("contentViewContext")] IViewContext contentViewContext,
                                     IUtilities utils,
                                     ITraceFactory tFactory,
                                     ISettings settings,
                                     IHardDiskInformationSource hardDiskInfo,
                                     IPersistence persistence,
                                     IItemProviderPersistence itemProvPersistence,
                                     [Named("driveItem")] IItemProvider driveItemProvider,
                                     IControlStateDependendActionsFactory stateDependendFactory,
                                     ILicenseInformation licenseStateMachine)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            _tracer = _tFactory.GetDebugTracer("HardDriveItemProvider");
            _try = LambdaCatchCreator.CreateTraceCatcher(_tracer);
            _hardDiskInfo = hardDiskInfo;
            _persistence = persistence;
            _listViewContext = listViewContext;
            _stateDependendFactory = stateDependendFactory;
            _licenseStateMachine = licenseStateMachine;

            _driveItemProvider = driveItemProvider;
            // The overview item gets a fixed ID, so its pin survives restarts and GetItem can
            // resolve it.
            _headItemGuid = GenerateGuid(ItemIdentifier.MenuItem_Festplatten);
            _anchorItem = new HardDriveOverviewItem(pinning,
                                            interaction,
                                            utils,
                                            tFactory,
                                            settings,
                                            this,
                                            _listViewContext,
                                            hardDiskInfo,
                                            _headItemGuid,
                                            _stateDependendFactory,
                                            _licenseStateMachine);

            // Both item types this provider creates are registered, so pinned disks and the
            // overview can be restored from the pinning file.
            itemProvPersistence.RegisterForItemType(this, typeof(HardDriveItem));
            itemProvPersistence.RegisterForItemType(this, typeof(HardDriveOverviewItem));

            // Items are built from saved information before the events are subscribed, so the
            // first live update merges into a list that already holds the stored disks.
            CreateItemList();
            _hardDiskInfo.HardDiskInformationChanged += new System.EventHandler(OnHardDiskInformationChanged);
            // Any pinning change triggers a full rebuild through the same path as a hardware
            // change. That way a disk that is unpinned while missing is dropped.
            _pinning.PinningChanged += new EventHandler<PinningChangedEventArgs>(OnPinning_PinningChanged);
        }

        private void CreateItemList()
        {
            _items = new Dictionary<Guid, HardDriveItem>();
            _information = new Dictionary<Guid, HardDiskInformation>();
            _try.Invoke(InitializeList);
        }

        private HardDriveItem GenerateNewItem(HardDiskInformation information)
        {
            return new HardDriveItem(_pinning,
                                      _interaction,
                                      _listViewContext,
                                      _commandfactory,
                                      information.ID,
                                      _utils,
                                      _tFactory,
                                      _settings,
                                      _hardDiskInfo,
                                      this._driveItemProvider,
                                      this,
                                      new HardDriveItemData(information, _utils),
                                      _stateDependendFactory,
                                      _licenseStateMachine);
        }

        /// <summary>
        /// Gets all HardDrive Items
        /// </summary>
        /// <returns>List with all HardDriveItems</returns>
        public override List<IItem> GetItems()
        {
            return _items.Select(kvp => (IItem)kvp.Value).ToList();
        }

        private void OnHardDiskInformationChanged(object sender, EventArgs e)
        {
            _try.Invoke(PushNewInformation);
        }

        private HardDriveItem CreateItemFromInformation(HardDiskInformation information)
        {
            return new HardDriveItem(_pinning,
                        _interaction,
                        _listViewContext,
                        _commandfactory,
                        information.ID,
                        _utils,
                        _tFactory,
                        _settings,
                        _hardDiskInfo,
                        this._driveItemProvider,
                        this,
                        CreateDataObjectFromInformation(information),
                        _stateDependendFactory,
                        _licenseStateMachine);
        }

        /// <summary>
        /// Derives a stable ID from the disk instance name, so the same disk gets the same GUID in
        /// every session.
        /// </summary>
        private Guid CreateGUIDFromInstanceName(MIO_PhysDiskPerformance hardDisk)
        {
            return _utils.GenerateGuid(string.Format("InstanceName{0}", hardDisk.InstanceName));
        }

        private HardDriveItemData CreateDataObjectFromInformation(HardDiskInformation fromInformation)
        {
            return new HardDriveItemData(fromInformation, _utils);
        }

        public override IItem GetHeaderItem()
        {
            return _anchorItem;
        }

        public override IItem GetAnchorItem()
        {
            return _anchorItem;
        }

        /// <summary>
        /// Disk items are checked first, then the overview ID; any other ID returns null, which the
        /// persistence skips.
        /// </summary>
        public override IItem GetItem(Guid guid)
        {
            if (_items.ContainsKey(guid))
                return _items[guid];
            else if (guid == _headItemGuid)
                return _anchorItem;
            else
                return null;
        }

        public override void SaveItems()
        {
            try
            {
                // Only pinned disks are saved, using their last known information rather than the
                // item state.
                var toSave = _items.Values.Where(i => _pinning.IsPinned(i)).Select(item => _information[item.GetID()]).ToList();
                _persistence.Serialize(_hardDriveSettingsFileName, toSave);
            }
            catch (Exception e)
            {
                // A save failure is only traced, so Dispose never throws because of it.
                _tracer.AssertAndWriteLine("error during save: {0}", e.Message);
            }
        }
        
        public override bool ListIsOrdered
        {
            get { return false; }
        }

        // save the pinned hard drive information on dispose
        public override void Dispose()
        {
            // Disposing writes the pinned disks so they can be shown after the next start even
            // when absent.
            SaveItems();
        }

        void OnPinning_PinningChanged(object sender, PinningChangedEventArgs e)
        {
            OnHardDiskInformationChanged(this, EventArgs.Empty);
        }
        

        /// <summary>
        /// Creates the items for the stored hard drive information.
        /// </summary>
        private void InitializeList()
        {
            // Saved disks start as Uninitialized items until the first live update shows whether
            // they are present.
            var hardDisksInformation = _persistence.DeSerialize<List<HardDiskInformation>>(_hardDriveSettingsFileName);
            foreach (var information in hardDisksInformation)
            {
                _information[information.ID] = information;
                var newItem = GenerateNewItem(information);
                newItem.SetDetectionState(ItemDetectionState.Uninitialized);
                _items.Add(information.ID, newItem);
            }
        }

        private void PushNewInformation()
        {
            // Updates run on the GUI dispatcher because they replace items bound to the WPF view.
            _utils.DoOnGuiDispatcher(UpdateItems);
        }

        private void UpdateItems()
        {
            Dictionary<Guid, HardDriveItem> newList = new Dictionary<Guid, HardDriveItem>();
            // newList.Add throws on a duplicate disk ID; _try traces it and the whole update is
            // abandoned.
            foreach (HardDiskInformation newInformation in _hardDiskInfo.GetAllHardDiskInformation())
            {
                newList.Add(newInformation.ID, CreateItemFromInformation(newInformation));
                _information[newInformation.ID] = newInformation;
            }
            var somethingChanged = _utils.Merge(newList, _items,
                delegate(HardDriveItem oldItem, HardDriveItem newItem)
                {
                    // A disk that is still present keeps its existing item, refreshed with the new
                    // data.
                    HardDriveItem provisional = newItem.FillFrom(oldItem);
                    return true;
                },
                delegate(HardDriveItem oldItem)
                {
                    // if the drive is pinned, the information is kept.
                    if (this._pinning.IsPinned(oldItem))
                    {
                        oldItem.SetDetectionState(ItemDetectionState.NotDetected);
                        oldItem.DisableFeatures();
                        return false;
                    }
                    // An unpinned missing disk is removed along with its information, so the two
                    // dictionaries stay in step.
                    _information.Remove(oldItem.GetID());
                    return true;
                },
                delegate(HardDriveItem newItem)
                {
                    newItem.EnableFeatures();
                });

            // Raised after every update, even when the merge found no change.
            RaiseItemsCollectionChanged();
        }
    }
}
