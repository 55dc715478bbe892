/*
 * Defines the drive item and its click delegates. DriveItem wraps a DriveItemData and builds tile,
 * content and list views of itself, each with a fresh unique value from the utilities. Actions
 * from those views come back to the item, which hands them to the interaction service: ShowList
 * narrows the drive item provider to this drive, and OpenShares runs an open-in-explorer command.
 * CheckDriveAvailability checks the drive directory on a background worker and applies the
 * visibility change on the GUI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Interfaces;
using Fendavel.CommonUtils;
using Ninject;
using ViewHelper;

namespace Item {
  public delegate void SettingsItemClicked(bool IsChecked);

  public delegate void InfoHelpItemClicked(bool IsChecked);

  /// <summary>
  /// This is passed to view item base constructors, and the view items in these files all pass
  /// Subwindow.
  /// </summary>
  public enum SubContentType {
    None,
    Subwindow
  }
  
  public sealed class DriveItem : BaseItem {
  
    protected Interfaces.ICommandFactory _commandFactory;

    protected IViewContext _listViewContext;

    private Guid _id;

    private HardDiskInformationSource.IHardDiskInformationSource _hardDiskSource;

    private IItemProvider _driveItemProvider;
    
    private IViewContext _contentViewContext;
    
    private Dispatcher _originalDispatcher;

    private DriveItemData _data;
    
    public DriveItem(IPinning manager, IInteraction interaction, IViewContext listViewContext, IViewContext contentViewContext, ICommandFactory commandFactory, Guid ID, IUtilities utils, ITraceFactory tFactory, ISettings settings, HardDiskInformationSource.IHardDiskInformationSource hardDiskSource, IItemProvider driveItemProvider, DriveItemData data) : base(manager, interaction, utils, tFactory, settings, Interfaces.ItemType.Drive) {
      _driveItemProvider = driveItemProvider;
      _contentViewContext = contentViewContext;
      _commandFactory = commandFactory;
      _listViewContext = listViewContext;
      // The caller supplies the ID, so GetID returns a value chosen by whoever builds the item.
      _id = ID;
      _hardDiskSource = hardDiskSource;
      _tracer = _tFactory.GetDebugTracer("Item.DriveItem");
      Data = data;
      _originalDispatcher = Dispatcher.CurrentDispatcher;
    }
    
    public DriveItemData Data {
      get {
        return _data;
      }
      set {
        _data = value;
      }
    }
    
    public override Interfaces.IViewItem GetKachel(int layer) {
      return new Drive_Kachel(this, layer, _utils.GetNextUniqueValue(), _settings);
    }
    
    public override Interfaces.IViewItem GetContent(int layer) {
      return new Drive_Content(this, layer, _utils.GetNextUniqueValue(), _settings, _utils);
    }

    public override Interfaces.IViewItem GetList(int layer) {
      return new Drive_List(this, layer, _utils.GetNextUniqueValue(), _settings);
    }
    
    public override IItem FillFrom(IItem item) {
      // The cast throws InvalidCastException for any item that is not a DriveItem.
      return FillFrom((DriveItem)item);
    }
    
    public DriveItem FillFrom(DriveItem item)  {
      // Copies the other item's data into this item's existing Data object, so views bound to Data
      // keep their reference; this item, not the argument, is returned.
      bool result = Data.FillFrom(item.Data);
      return this;
    }

    public override Guid GetID() {
      return _id;
    }
    
    internal void ShowList(Interfaces.IViewItem viewItem) {
      // NarrowTo(this) restricts the provider to this drive, and the list opens in the content
      // view context with the hard drive minimum visible count from settings.
      _interaction.ShowList(viewItem, _driveItemProvider.NarrowTo(this), _contentViewContext, _settings.HardDriveMinVisibleItemsInList);
    }

    public void OpenShares(IViewItem viewItem) {
      // DriveLetterForExplorer.Value is the path opened, and ExecuteAndClose runs the command and
      // then closes viewItem.
      _interaction.ExecuteAndClose(_commandFactory.OpenInExplorer(Data.DriveLetterForExplorer.Value), viewItem);
    }
    
    public override void SetDetectionState(Interfaces.ItemDetectionState state) {
      base.SetDetectionState(state);
      // Both the base item and Data receive the state, so views bound to Data reflect detection.
      Data.SetDetectionState(state);
    }

    public void CheckDriveAvailability() {
      // The directory check runs on a background worker. Visibility is set only when the directory
      // exists, and this happens on the GUI dispatcher because Data is bound to views. A missing
      // directory leaves DetailsAvailable as it was, and exceptions are caught and dropped.
      _utils.DoOnBackgroundWorker(
          () => {
            if (System.IO.Directory.Exists(Data.DriveLetterForExplorer.Value)) {
              _utils.DoOnGuiDispatcher(() => Data.DetailsAvailable.Value = Visibility.Visible);
            }
          }, 
          (Exception e) => {});
    }
  }
}
