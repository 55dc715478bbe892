namespace Item
{
  using Interfaces;

  /// <summary>
  /// Header view of a network device: the commands of the device.
  /// </summary>
  public sealed class NWDHeader : ViewItem
  {
    private NetworkDeviceItem _item;

    public NWDHeader(NetworkDeviceItem networkDeviceItem, int layer, long ID, ISettings settings)
      : base(layer, networkDeviceItem, ID, settings, SubContentType.Subwindow)
    {
      this._item = networkDeviceItem;
      this.RegisterHandler(NW.Commands.ShowContent, () => this._item.ShowDetailContentCommand(this));
      this.RegisterHandler(NW.Commands.OpenShares, () => this._item.OpenShares(this));
      this.RegisterHandler(NW.Commands.OpenMedia, () => this._item.OpenMedia(this));
      this.RegisterHandler(NW.Commands.OpenWeb, () => this._item.OpenWebinterface(this));
    }

    public NWDData Data
    {
      get { return this._item.DataContainer; }
    }
  }
}
