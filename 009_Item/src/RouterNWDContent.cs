/*
 * Content-layer view of a router item exposing its data for binding; type None turns hover off and
 * hides arrow images.
 */
namespace Item
{
  using Interfaces;

  public sealed class RouterNWDContent : ViewItem
  {
    private RouterItem _item;
    public RouterNWDContent(RouterItem routerItem, int layer, long ID, ISettings settings)
      : base(layer, routerItem, ID, settings, SubContentType.None)
    {
      this._item = routerItem;
    }
    public RouterNWDData Data
    {
      get { return this._item.Data; }
    }
  }
}
