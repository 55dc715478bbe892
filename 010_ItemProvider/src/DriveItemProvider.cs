using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HardDiskInformationSource;
using Interfaces;
using Item;
using Fendavel.CommonUtils;
using Ninject;

namespace ItemProvider
{
    /// <summary>
    /// The drives (drive letters) of the hard disks: size and free space read from the drive.
    /// Pinned drives are saved and shown after the next start until the disks are reported.
    /// </summary>
    public sealed class DriveItemProvider : ItemProvider
    {
        private readonly string _driveSettingsFileName = "DriveItemProvider XML";
        private readonly DoWithLambdaCatch _try;
        private readonly IHardDiskInformationSource _hardDiskInfo;
        private readonly IPersistence _persistence;
        private readonly IViewContext _listViewContext;
        private readonly IViewContext _contentViewContext;
        private readonly Dictionary<Guid, DriveItem> _items;

        public DriveItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service,
                                 [Named("listViewContext")] IViewContext listViewContext,
                                 [Named("contentViewContext")] IViewContext contentViewContext,
                                 IUtilities utils, ITraceFactory tFactory, ISettings settings,
                                 IHardDiskInformationSource hardDiskInfo, IPersistence persistence, IItemProviderPersistence itemProvPersistence)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            _tracer = _tFactory.GetDebugTracer("DriveItemProvider");
            _try = LambdaCatchCreator.CreateTraceCatcher(_tracer);
            _hardDiskInfo = hardDiskInfo;
            _persistence = persistence;
            _listViewContext = listViewContext;
            _contentViewContext = contentViewContext;
            _items = new Dictionary<Guid, DriveItem>();

            itemProvPersistence.RegisterForItemType(this, typeof(DriveItem));
            _try.Invoke(RecoverPinnedDrives);
            _hardDiskInfo.HardDiskInformationChanged += OnHardDiskInformationChanged;
        }

        private DriveItem CreateItem(DriveItemData data)
        {
            return new DriveItem(_pinning, _interaction, _listViewContext, _contentViewContext, _commandfactory, data.ID.Value,
                                 _utils, _tFactory, _settings, _hardDiskInfo, this, data);
        }

        private void RecoverPinnedDrives()
        {
            if (!_persistence.Exists(_driveSettingsFileName))
            {
                return;
            }
            foreach (DriveItemData data in _persistence.DeSerialize<List<DriveItemData>>(_driveSettingsFileName))
            {
                data.SetDetectionState(ItemDetectionState.NotDetected);
                _items[data.ID.Value] = CreateItem(data);
            }
        }

        private void OnHardDiskInformationChanged(object sender, EventArgs e)
        {
            _utils.DoOnGuiDispatcher(() => _try.Invoke(UpdateItems));
        }

        private void UpdateItems()
        {
            Dictionary<Guid, DriveItem> newList = new Dictionary<Guid, DriveItem>();
            foreach (HardDiskInformation information in _hardDiskInfo.GetAllHardDiskInformation())
            {
                foreach (string letter in information.DriveLetters)
                {
                    DriveInfo drive = new DriveInfo(letter);
                    bool ready = drive.IsReady;
                    Guid id = GenerateGuid(string.Format("DriveLetter{0}", letter));
                    DriveItemData data = new DriveItemData(_utils, id, information.ID, ready ? drive.VolumeLabel : letter, letter,
                                                           ready ? drive.TotalSize : 0, ready ? drive.TotalFreeSpace : 0,
                                                           ready ? drive.TotalSize - drive.TotalFreeSpace : 0,
                                                           ready ? ItemDetectionState.DriveAvailable : ItemDetectionState.NotDetected);
                    newList[id] = CreateItem(data);
                }
            }
            Merge(newList, _items);
            RaiseItemsCollectionChanged();
        }

        public override List<IItem> GetItems()
        {
            return _items.Values.Cast<IItem>().ToList();
        }

        public override IItem GetItem(Guid id)
        {
            DriveItem item;
            return _items.TryGetValue(id, out item) ? item : null;
        }

        public override void SaveItems()
        {
            try
            {
                List<DriveItemData> toSave = _items.Values.Where(i => _pinning.IsPinned(i)).Select(i => i.Data).ToList();
                _persistence.Serialize(_driveSettingsFileName, toSave);
            }
            catch (Exception e)
            {
                _tracer.AssertAndWriteLine("error during save: {0}", e.Message);
            }
        }

        public override void Dispose()
        {
            _hardDiskInfo.HardDiskInformationChanged -= OnHardDiskInformationChanged;
            SaveItems();
        }
    }
}
