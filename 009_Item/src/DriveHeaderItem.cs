/*
 * Provides a header-only item for a hard drive. DriveHeaderItem keeps a HardDriveItemData it
 * receives in its constructor, and GetHeader wraps the item in a DriveHeaderItem_Header. That
 * header reads Data back through the item instead of keeping its own copy.
 */
using System;
using Interfaces;
using Fendavel.CommonUtils;
using Ninject;
using System.Windows;
using System.Windows.Input;

namespace Item
{
  public sealed class DriveHeaderItem_Header : Item.Header.HeaderViewItem, ICommand
  {
    /// <summary>
    /// This back-reference to the owning item is what Data reads through, so the header shows
    /// whatever data object the item holds.
    /// </summary>
    private DriveHeaderItem _driveHeaderItem;

    /// <summary>
    /// The layer and ID come from GetHeader, and Subwindow is passed on to the base view item.
    /// </summary>
    public DriveHeaderItem_Header(DriveHeaderItem driveHeaderItem, int layer, long ID, ISettings settings)
        : base(driveHeaderItem, layer, ID, settings, SubContentType.Subwindow) {

      _driveHeaderItem = driveHeaderItem;
    }

    public HardDriveItemData Data {
      get {
        return _driveHeaderItem.Data;
      }
    }
  }

  /// <summary>
  /// This item supplies only a header view. Tile, content and list views and FillFrom throw,
  /// so callers must request only GetHeader.
  /// </summary>
  public sealed class DriveHeaderItem : BaseItem
  {
    /// <summary>
    /// The setter is private, so this is assigned once in the constructor.
    /// </summary>
    private HardDriveItemData _data;
    
    public DriveHeaderItem(IPinning manager, IInteraction interaction, IUtilities utils, ITraceFactory tFactory, ISettings settings, HardDriveItemData data) :
        base(manager, interaction, utils, tFactory, settings, ItemType.HardDriveHeaderItem) {
      Data = data;
      _tracer = _tFactory.GetDebugTracer("Item.DriveHeaderItem");
    }
    
    public HardDriveItemData Data {
      get { return _data; }
      private set { _data = value; }
    }

    public override IViewItem GetKachel(int layer) {
      throw new NotImplementedException();
    }

    public override IViewItem GetContent(int layer) {
      throw new NotImplementedException();
    }

    public override IViewItem GetList(int layer) {
      throw new NotImplementedException();
    }

    public override IViewItem GetHeader(int layer) {
      // Each call builds a new header view with a fresh value from GetNextUniqueValue, so repeated
      // calls give distinct views over the same item.
      return new DriveHeaderItem_Header(this, layer, _utils.GetNextUniqueValue(), _settings);
    }

    public override IItem FillFrom(IItem item) {
      throw new NotImplementedException();
    }

    public override Guid GetID() {
      return _myID;
    }
    /// <summary>
    /// Created once when the object is built, so GetID is stable per instance but differs between
    /// two items made from the same data.
    /// </summary>
    Guid _myID = Guid.NewGuid();
    
    internal void ShowList(Interfaces.IViewItem viewItem) {
    }
  }
}
