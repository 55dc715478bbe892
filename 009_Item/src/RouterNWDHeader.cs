/*
 * Header view of a router item, built as a Subwindow view, that exposes the item's data and header
 * chart binding and maps four command names to calls on the item. Creating it starts the item's
 * updates under its own key, and Dispose stops them under the same key before base cleanup.
 */
namespace Item
{
  using HardDiskInformationSource;
  using Interfaces;
  using ViewHelper;
  using View.Controls;
    
  public sealed class RouterNWDHeader : ViewItem 
  {
    #region fields

    private RouterItem _item;

    #endregion fields

    #region constructor

    public RouterNWDHeader(RouterItem routerItem, int layer, long ID, ISettings settings)
      : base(layer, routerItem, ID, settings, SubContentType.Subwindow)
    {
      this._item = routerItem;
      // Each command forwards to the router item and passes this view, so the item knows which
      // view asked.
      this.RegisterHandler("show content", () => this.ShowDetailContentCommand());
      this.RegisterHandler("open shares", () => this.OpenShares());
      this.RegisterHandler("open media", () => this.OpenMedia());
      this.RegisterHandler("open webinterface", () => this.OpenWebinterface());
     
      // The key must match the one passed to StopUpdate in Dispose, or this header's update
      // request is never released.
      this._item.StartUpdate("RouterNWDHeader");
    }

    #endregion constructor
    
    #region public methods

    public RouterNWDData Data
    {
      get { return this._item.Data; }
    }

    public LineChartCtrlBinding LineChartBinding
    { get { return this._item.LineChartBindingHeader; } }

    /// <summary>
    /// stops the item's updates for this header and disposes the view item.
    /// </summary>
    public override void Dispose()
    {
      // Stops updates before base.Dispose, which clears the registered commands and settings
      // subscription.
      this._item.StopUpdate("RouterNWDHeader");
      base.Dispose();
    }

    private void ShowDetailContentCommand()
    {
      this._item.ShowDetailContentCommand(this);
    }

    private void OpenShares()
    {
      this._item.OpenShares(this);
    }

    private void OpenMedia()
    {
      this._item.OpenMedia(this);
    }

    private void OpenWebinterface()
    {
      this._item.OpenWebinterface(this);
    }

    #endregion override
  }
}
