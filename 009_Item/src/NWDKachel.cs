namespace Item
{
  using Interfaces;
  using ViewHelper;

  /// <summary>
  /// Tile view of a network device; forwards the item's data changes as its own property change.
  /// </summary>
  public sealed class NWDKachel : ViewItem
  {
    private NetworkDeviceItem _item;

    public NWDKachel(NetworkDeviceItem networkDeviceItem, int layer, long ID, ISettings settings)
      : base(layer, networkDeviceItem, ID, settings, SubContentType.Subwindow)
    {
      this._item = networkDeviceItem;
      this.RegisterHandler(NW.Commands.ShowContent, () => this._item.ShowContentCommand(this));
      this.RegisterHandler(NW.Commands.ContextMenuPreparation, () => this._item.PrepareContextMenu());
      _item.DataPropertyChanged += this.item_PropertyChanged;
    }

    public NWDData Data
    {
      get { return this._item.DataContainer; }
    }

    public BaseItemData BaseItemData
    {
      get { return this._item.DataContainer; }
    }

    public MViewType<System.Windows.Controls.ContextMenu> Context
    {
      get { return _item.ContextMenu; }
    }

    private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      this.RaisePropertyChanged("NWDKachel");
    }

    public override void Dispose()
    {
      _item.DataPropertyChanged -= this.item_PropertyChanged;
      base.Dispose();
    }
  }
}
