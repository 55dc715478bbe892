/*
 * Wraps a network device's data record as a view item: it builds the tile, list and header views,
 * opens list and detail views narrowed to this device, and launches explorer, media player or
 * browser commands against the device's IP. The record in _dataContainer is the shared state that
 * GetID, DetectionState and ToString read. FillFrom merges another item's record into it and
 * raises DataPropertyChanged when the merge reports a change. Subscribers to that event are kept
 * in a delegate that is updated lock-free with compare-and-swap.
 */
namespace Item
{
  using System;
  using System.ComponentModel;
  using System.Threading;
  using Interfaces;
  using Utilities;
  using Fendavel.CommonUtils;

  /// <summary>
  /// Network Device Item base class.
  /// </summary>
  public class NetworkDeviceItem : BaseItem
  {
    /// <summary>
    /// Narrowed in ShowDetailContentCommand to a list holding only this item, shown without a
    /// header.
    /// </summary>
    private IItemProvider            _detailContentItemProvider;
    private ICommandFactory          _commandFactory;
    /// <summary>
    /// Share items; ShowContentCommand filters them down to shares whose data points at this
    /// device's ID.
    /// </summary>
    private IItemProvider            _networkDeviceShareItemProvider;
    private IViewContext             _shareListViewContext;
    private IViewContext             _contentViewContext;
    /// <summary>
    /// The device record, protected so subclasses can cast it to their own data type, as RouterItem
    /// does through its Data property.
    /// </summary>
    protected NWDData                _dataContainer;

    public NetworkDeviceItem(IPinning              manager,
                             IInteraction          interaction,
                             IViewContext          listViewContext,
                             IViewContext          contentViewContext,
                             IItemProvider         contentItemProvider,
                             ICommandFactory       commandFactory,
                             NWDData               dataContainer,
                             IUtilities            utils,
                             ITraceFactory         tFactory,
                             ISettings             settings,
                             IItemProvider         networkDeviceShareItemProvider,
                             ItemType              itemType)
                             : base(manager, interaction, utils, tFactory, settings, itemType)
    {
      _commandFactory     = commandFactory;
      _pinningManager     = manager;

      _detailContentItemProvider       = contentItemProvider;
      _shareListViewContext            = listViewContext;
      _contentViewContext              = contentViewContext;

      _dataContainer      = dataContainer;
      _utils              = utils;
      // Trace output from this item is tagged with this class name; RouterItem overwrites this
      // tracer with its own afterwards.
      _tracer             = tFactory.GetDebugTracer("NetworkDeviceItem");

      _networkDeviceShareItemProvider = networkDeviceShareItemProvider;
      // A new item starts out marked as changed, and stays so until FillFrom recomputes the flag
      // from a merge.
      HasChanged = true;
    }

    public NWDData DataContainer
    {
      get { return _dataContainer; }
    }

    private PropertyChangedEventHandler   _onDataPropertyChanged = null;

    public event PropertyChangedEventHandler DataPropertyChanged
    {
      add
      {
        // Lock-free add: take a snapshot, combine it with the new handler, and publish only if the
        // field still holds the snapshot. CompareExchange returns the value it found, and the loop
        // retries with that value until the swap succeeds.
        PropertyChangedEventHandler notifyHandler = _onDataPropertyChanged;
        PropertyChangedEventHandler invokeOnDataPropertyChangedOrNot;
        do
        {
          invokeOnDataPropertyChangedOrNot = notifyHandler;
          PropertyChangedEventHandler invokeHandler =
              (PropertyChangedEventHandler)Delegate.Combine(invokeOnDataPropertyChangedOrNot, value);
          notifyHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(
                  ref _onDataPropertyChanged, invokeHandler, invokeOnDataPropertyChangedOrNot);
        } while( notifyHandler != invokeOnDataPropertyChangedOrNot);
      }

      remove {
        // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler that is
        // not subscribed leaves the list as it is, and removing the last one leaves null in the
        // field.
        PropertyChangedEventHandler notifyHandler = _onDataPropertyChanged;
        while (true)
        {
          PropertyChangedEventHandler invokeOnDataPropertyChangedOrNot = notifyHandler;
          PropertyChangedEventHandler invokeHandler =
              (PropertyChangedEventHandler)Delegate.Remove(invokeOnDataPropertyChangedOrNot, value);
          notifyHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(
                  ref _onDataPropertyChanged, invokeHandler, invokeOnDataPropertyChangedOrNot);
          if( notifyHandler == invokeOnDataPropertyChangedOrNot)
            break;
        }
      }
    }

    private void NotifyDataPropertyChanged(string propertyName)
    {
      // With no subscribers, no event args object is allocated.
      if (_onDataPropertyChanged == null)
        return;
      _onDataPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Exact type match: an instance of a subclass of TData also throws, because the types are
    /// compared for equality rather than assignability.
    /// </summary>
    protected void CheckDataContainerType<TData>(NWDData container) where TData : NWDData
    {
      if (container.GetType() != typeof(TData))
        throw new InvalidOperationException();
    }

    public string Name { get; set; }

    public void ShowContentCommand(IViewItem viewItem)
    {
      // The ID is copied into a local, so the filter compares each share against one fixed Guid
      // instead of reading DataContainer for every share.
      Guid deviceId = DataContainer.ID.Value;
      // Shares without Data are excluded by the filter, and this item becomes the header of the
      // new list.
      _interaction.ShowList(viewItem,
        _networkDeviceShareItemProvider.NarrowToWithNewHeader(
                                         n => ((NetworkDeviceShareItem)n).Data != null &&
                                              ((NetworkDeviceShareItem)n).Data.NetworkDeviceID == deviceId,
                                        (IItem)this),
                                         _shareListViewContext,
                                         _settings.NWDShareMinVisibleItemsInList);
    }

    public void ShowDetailContentCommand(IViewItem viewItem)
    {
      _interaction.ShowList(viewItem,
                            _detailContentItemProvider.NarrowToWithoutHeader(new IItem[] { this }),
                            _contentViewContext,
                            _settings.DefaultMinVisibleItemsInList);
    }

    public void OpenShares(IViewItem viewItem)
    {
      _interaction.ExecuteAndClose(
        _commandFactory.OpenInExplorer("\\\\" + _dataContainer.IP.Value), viewItem);
    }
    public void OpenMedia(IViewItem viewItem)
    {
      _interaction.ExecuteAndClose(
        _commandFactory.OpenInMediaPlayer(_dataContainer.IP.Value), viewItem);
    }
    public void OpenWebinterface(IViewItem viewItem)
    {
      _interaction.ExecuteAndClose(
        _commandFactory.OpenDefaultBrowser(_dataContainer.IP.Value), viewItem);
    }
    public override IViewItem GetKachel(int layer)
    {
      // Each view item is given a new value from GetNextUniqueValue.
      return new NWDKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
    }
    public override IViewItem GetContent(int layer)
    {
      // A plain network device has no content view, so this returns null; RouterItem overrides it
      // with a real view.
      return null;
    }
    public override IViewItem GetList(int layer)
    {
      return new NWDList(this, layer, _utils.GetNextUniqueValue(), _settings);
    }
    public override IViewItem GetHeader(int layer)
    {
      return new NWDHeader(this, layer, _utils.GetNextUniqueValue(), _settings);
    }
    public override Guid GetID()
    {
      return _dataContainer.ID.Value;
    }

    /// <summary>
    /// HasChanged takes the result of the data merge, so an item filled with identical data reads
    /// as unchanged; a change is reported once through DataPropertyChanged, not per property.
    /// </summary>
    public NetworkDeviceItem FillFrom(NetworkDeviceItem item)
    {
      HasChanged = _dataContainer.FillFrom(
                                     item.DataContainer,
                                     _utils, (dataPropName) => { });
      if (HasChanged)
        NotifyDataPropertyChanged("DataContainer");
      // Returns this instance, not the argument, so callers keep the existing item, which now
      // holds the merged data.
      return this;
    }
    public override IItem FillFrom(IItem item)
    {
      // The cast throws InvalidCastException when the item passed in is not a NetworkDeviceItem.
      return FillFrom((NetworkDeviceItem)item);
    }
    public override ItemDetectionState DetectionState
    {
      get { return _dataContainer.DetectionState.Value; }
    }

    public override void SetDetectionState(ItemDetectionState detectState)
    {
      _dataContainer.SetDetectionState(detectState);
    }

    public override string ToString()
    {
      // Falls back to the base text when no data record was supplied.
      if (_dataContainer == null) return base.ToString();
      return _dataContainer.Name.Value;
    }

  }
}
