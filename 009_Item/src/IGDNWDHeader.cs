namespace Item
{
  using System.Windows.Input;
  using Interfaces;
  using View.Controls;

  /// <summary>
  /// Header view of an internet gateway device; its chart runs while the header exists.
  /// </summary>
  public sealed class IGDNWDHeader : ViewItem, ICommand
  {
    private IGDItem _item;

    public IGDNWDHeader(IGDItem igdItem, int layer, long ID, ISettings settings)
      : base(layer, igdItem, ID, settings, SubContentType.Subwindow)
    {
      this._item = igdItem;
      this.RegisterHandler(NW.Commands.ShowContent, () => this._item.ShowDetailContentCommand(this));
      this.RegisterHandler(NW.Commands.OpenShares, () => this._item.OpenShares(this));
      this.RegisterHandler(NW.Commands.OpenMedia, () => this._item.OpenMedia(this));
      this.RegisterHandler(NW.Commands.OpenWeb, () => this._item.OpenWebinterface(this));
      this._item.StartUpdate(FeatureNames.BoxLog);
    }

    public IGDNWDData Data
    {
      get { return this._item.IGDDataContainer; }
    }

    public LineChartCtrlBinding LineChartBinding
    {
      get { return this._item.LineChartBindingHeader; }
    }

    public override void Dispose()
    {
      this._item.StopUpdate(FeatureNames.BoxLog);
      base.Dispose();
    }
  }
}
