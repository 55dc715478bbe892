/*
 * List-row view of a router item, built as a Subwindow view, that maps five command names to calls
 * on the item and sorts by the router's name. Unlike the header and tile views it starts no item
 * updates, so its Dispose needs no override.
 */
namespace Item
{
  using HardDiskInformationSource;
  using Interfaces;
  using ViewHelper;
  using View.Controls;

  public sealed class RouterNWDList : ViewItem
  {
    #region fields

    private RouterItem _item;

    #endregion fields

    #region constructor

    public RouterNWDList(RouterItem routerItem, int layer, long ID, ISettings settings)
      : base(layer, routerItem, ID, settings, SubContentType.Subwindow)
    {
      this._item = routerItem;
      // "pin" calls the item's parameterless Pin, which pins through the pinning manager with
      // pinToTop false.
      this.RegisterHandler("pin", () => this.Pin());
      this.RegisterHandler("show content", () => this.ShowContentCommand());
      this.RegisterHandler("open shares", () => this.OpenShares());
      this.RegisterHandler("open media", () => this.OpenMedia());
      this.RegisterHandler("open webinterface", () => this.OpenWebinterface());
    }

    #endregion constructor
    #region public methods

    public RouterNWDData Data
    {
      get { return this._item.Data; }
    }
    
    /// <summary>
    /// The router name replaces the empty default, so list rows order by name.
    /// </summary>
    public override string SortDiscription
    {
      get { return this.Data.Name.Value; }
    }

    private void Pin()
    {
      this._item.Pin(); 
    }

    private void ShowContentCommand()
    {
      this._item.ShowContentCommand(this);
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
