namespace Item
{
  using System.ComponentModel;
  using System.Windows;
  using HardDiskInformationSource;
  using Interfaces;
  using ViewHelper;
  using View.Controls;

  /// <summary>
  /// Tile view of a router item; starts updates under its own key and forwards the item's data
  /// changes as its own property change.
  /// </summary>
  public sealed class RouterNWDKachel : ViewItem
  {
    #region fields

    private RouterItem _item;

    #endregion fields

    #region constructor

    public RouterNWDKachel(RouterItem routerItem, int layer, long ID, ISettings settings)
      : base(layer, routerItem, ID, settings, SubContentType.Subwindow)
    {
      this._item = routerItem;
      // Started before the handlers are registered, unlike the header, and paired with StopUpdate
      // under the same key in Dispose.
      _item.StartUpdate("RouterNWDKachel");
      this.RegisterHandler("show content", ()=> this.ShowContentCommand());
      this.RegisterHandler("prepare context menu", ()=> this.PrepareContextMenu());
      _item.DataPropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.item_PropertyChanged);
    }

    #endregion constructor

    #region public methods

    public RouterNWDData Data
    {
      get { return this._item.Data; }
    }

    public BaseItemData BaseItemData
    {
      get { return this._item.Data; }
    }

    public LineChartCtrlBinding LineChartBinding
    { get { return this._item.LineChartBindingKachel; } }
    public MViewType<System.Windows.Controls.ContextMenu> Context
    {
      get { return _item.ContextMenu; }
    }
    #endregion
    #region event handler

    /// <summary>
    /// Forwards a data change of the item as a PropertyChanged event of this view item.
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">property changed event args</param>
    private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Always raised under the name "RouterNWDKachel" whatever property of the item changed, so
      // bindings must listen to that name.
      this.RaisePropertyChanged("RouterNWDKachel");
    }

    #endregion event handler
    #region override

    /// <summary>
    /// stops the item's updates for this tile, detaches from its data changes and disposes the view item.
    /// </summary>
    public override void Dispose()
    {
      this._item.StopUpdate("RouterNWDKachel");
      // Detaching uses a new delegate over the same target and method, which is equal to the one
      // attached and so removes it.
      this._item.DataPropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.item_PropertyChanged);
      base.Dispose();
    }

    #endregion override

    private void ShowContentCommand()
    {
      this._item.ShowContentCommand(this);
    }

    private void PrepareContextMenu()
    {
      this._item.PrepareContextMenu();
    }
  }
}
