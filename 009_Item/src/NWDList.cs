namespace Item
{
  using Interfaces;

  /// <summary>
  /// List view of a network device: pinning and the commands of the device.
  /// </summary>
  public sealed class NWDList : ViewItem
  {
    private NetworkDeviceItem _item;

    public NWDList(NetworkDeviceItem networkDeviceItem, int layer, long ID, ISettings settings)
      : base(layer, networkDeviceItem, ID, settings, SubContentType.Subwindow)
    {
      this._item = networkDeviceItem;
      this.RegisterHandler(NW.Commands.Pin, () => this._item.Pin());
      this.RegisterHandler(NW.Commands.ShowContent, () => this._item.ShowContentCommand(this));
      this.RegisterHandler(NW.Commands.OpenShares, () => this._item.OpenShares(this));
      this.RegisterHandler(NW.Commands.OpenMedia, () => this._item.OpenMedia(this));
      this.RegisterHandler(NW.Commands.OpenWeb, () => this._item.OpenWebinterface(this));
    }

    public NWDData Data
    {
      get { return this._item.DataContainer; }
    }

    /// <summary>
    /// Sorts by the device name.
    /// </summary>
    public override string SortDiscription
    {
      get { return this.Data.Name.Value; }
    }
  }
}
