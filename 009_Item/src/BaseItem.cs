namespace Item
{
  using System;
  using System.Windows;
  using Interfaces;
  using Fendavel.CommonUtils;
  using ViewHelper;
  using System.Windows.Controls;
  using System.Collections.Generic;
  using View.Controls;

  /// <summary>
  /// Abstract item base class equipped with base implementation of essential item features
  /// </summary>
  public abstract class BaseItem : IItem
  {
    #region fields

    protected IInteraction _interaction;
    protected IPinning _pinningManager;
    protected IUtilities _utils;
    protected ITrace _tracer;
    protected ITraceFactory _tFactory;
    protected ISettings _settings;
    private readonly ItemType _itemType;

    private EventHandler _propertyChanged;
    private volatile bool _disposed = false;
    /// <summary>
    /// Volatile because the pending first-view actions can be replaced while another thread reads
    /// them.
    /// </summary>
    protected volatile Action 
      _doWhenFirstViewItemIsConstructed;
    private MViewType<ContextMenu> _contextMenu;
    private bool _hasChanged = false;
    private bool _firstViewItemSetupDone = false;
    /// <summary>
    /// Stores the current accessibility state of an item
    /// </summary>
    protected ItemDetectionState _detectState = ItemDetectionState.Undefined;
    /// <summary>
    /// Lock object shared by FirstViewItemConstructed and DoOnlyIfViewItemShown, so an action can
    /// never run while the first-view flag is half set.
    /// </summary>
    private object _changeObserver = new object();

    #endregion fields
    #region constructor

    /// <summary>
    /// Constructor for instantiating a base item and assigning needed objects to the private members
    /// </summary>
    /// <param name="manager">the pinning manager</param>
    /// <param name="interaction">instance of IInteraction providing interaction access to e.g. the mainwindow content services</param>
    /// <param name="utils">instance of IUtilities providing low level access to IOResources (gui resources e.g.), ...</param>
    /// <param name="tFactory">instance fo a trace factory in order to create loggers intended to be used on item level</param>
    /// <param name="settings">instance of settings for accessing persitent user depended data</param>
    /// <param name="itemType">the item type which is specifically set down within the inherited type constructors</param>
    public BaseItem(IPinning manager, IInteraction interaction, IUtilities utils, ITraceFactory tFactory, ISettings settings, ItemType itemType)
    {
      this._interaction = interaction;
      this._pinningManager = manager;
      this._utils = utils;
      this._tFactory = tFactory;
      this._settings = settings;
      this._doWhenFirstViewItemIsConstructed = () => { };
      this.ContextMenu = new MViewType<ContextMenu>(new ContextMenu());
      this._itemType = itemType;
      // The factory must be non-null here or construction throws.
      _tracer = _tFactory.GetDebugTracer("> LOG.BasicProps.BaseItem::Constructor <");
    }
    #endregion constructor
    #region abstract methods

    public abstract IViewItem GetKachel(int layer);
    public abstract IViewItem GetContent(int layer);
    public abstract IViewItem GetList(int layer);
    public abstract IItem FillFrom(IItem item);
    public abstract Guid GetID();

    #endregion abstract methods
    #region protected methods
    /// <summary>
    /// Method called by a view item once it was created for this item
    /// </summary>
    /// <remarks>
    /// Executes the attached first-view actions, sets the 'first time view item is constructed' flag 
    /// and clears the attached actions afterwards.
    /// </remarks>
    public void FirstViewItemConstructed()
    {
      // Runs the pending actions, sets the flag and clears the actions in one locked step; later
      // calls only run the empty action again.
      lock (this._changeObserver)
      {
        //Execute all attached action methods that are intended to be evaluated once as soon as the first view is loaded
        _doWhenFirstViewItemIsConstructed();

        //Turn on the first view item constructed flag from now on.
        this._firstViewItemSetupDone = true;
        
        //Remove the attached action methods, they are executed only once.
        this._doWhenFirstViewItemIsConstructed = () => { };
      }
    }

    /// <summary>
    /// Executes the 'act' parameter only if the first viewitem (kachel, nwd, ...) of this object has already been constructed.
    /// </summary>
    /// <param name="act">method to be executed if the first viewitem has already been constructed.</param>
    protected void DoOnlyIfViewItemShown(Action act)
    {
      // Actions requested before the first view item exists are dropped, not queued.
      lock (this._changeObserver)
      {
         if( this._firstViewItemSetupDone == false)  return;
         act();
      }
    }

    #endregion protected methods
    #region public methods

    /// <summary>
    /// Property for accessing the item's context menu
    /// </summary>
    public virtual MViewType<ContextMenu> ContextMenu
    {
      get { return _contextMenu; }
      set { _contextMenu = value; }
    }
    /// <summary>
    /// Method for regenerating the context menu of an item and let it be assigned to this item context menu property
    /// </summary>
    public void PrepareContextMenu()
    {
      // An open menu is closed and replaced by a new instance, with a forced update so bindings
      // pick up the new object before it is filled.
      if (ContextMenu.Value.IsOpen)
      {
        ContextMenu.Value.IsOpen = false;
        this.ContextMenu.Value = new ContextMenu();
        this.ContextMenu.ForcePropertyUpdate();
      }
      // The menu is filled in place, whether it is the old closed menu or the new one.
      _interaction.GetContextMenuForItem(this, this.ContextMenu.Value);
    }
    /// <summary>
    /// Property for letting us know if an item has been changed since last action.
    /// </summary>
    public virtual bool HasChanged
    {
      get
      {
        return this._hasChanged;
      }
      protected set
      {
        this._hasChanged = value;
      }
    }
    /// <summary>
    /// Returns whether the item has changed since the last call and resets the changed flag.
    /// </summary>
    /// <returns>true, if the item had changed, else false</returns>
    public virtual bool ResetHasChanged()
    {
      if (this.HasChanged)
      {
        this.HasChanged = false;
        return true;
      }
      return false;
    }
    /// <summary>
    /// virtual method for pinning the item
    /// </summary>
    public virtual void Pin()
    {
      this.Pin(false);
    }
    /// <summary>
    /// virtual method for pinning the item
    /// </summary>
    public virtual void Pin(bool pinToTop)
    {
      this._pinningManager.Pin(this, pinToTop);
    }
    /// <summary>
    /// virtual method for unpinning the item
    /// </summary>
    public virtual void UnPin()
    {
      this._pinningManager.UnPin(this);
    }
    /// <summary>
    /// virtual method for getting a header viewitem for the current item, relies
    /// on the presented layer.
    /// </summary>
    /// <param name="layer">the layer to present a header item for.</param>
    /// <returns>a viewitem representing the header layer, null if not supported by the implementing item</returns>
    public virtual IViewItem GetHeader(int layer)
    {
      return null;
    }
    /// <summary>
    /// Retrieves the item type from a private readonly member
    /// </summary>
    /// <returns>readonly item type</returns>
    public ItemType GetItemType()
    {
      return this._itemType;
    }

    /// <summary>
    /// virtual property for this item's detection state
    /// </summary>
    public virtual ItemDetectionState DetectionState
    {
      get
      {
        return _detectState;
      }
    }
    

    #endregion IIdItem implementation

    #region IComandRef implementation

    /// <summary>
    /// event invoked when properties of item have changed
    /// </summary>
    public event EventHandler PropertyChanged
    {
      // Same lock-free CompareExchange pattern as in ViewItem, so handlers can be added and
      // removed from several threads.
      add
      {
        EventHandler prevHandler;
        EventHandler newHandler;
        do
        {
          prevHandler = this._propertyChanged;
          newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
        } while (System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, newHandler, prevHandler) != prevHandler);
      }
      remove
      {
        EventHandler prevHandler;
        EventHandler newHandler;
        do
        {
          prevHandler = this._propertyChanged;
          newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
        } while (System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, newHandler, prevHandler) != prevHandler);
      }
    }

    /// <summary>
    /// protected method to trigger a property change to be send to all linked data observers
    /// </summary>
    protected void RaisePropertyChanged()
    {
      // Observers receive null event args and must not read a property name.
      EventHandler handler = this._propertyChanged;
      if (handler != null)
        handler(this, null);
    }

    #endregion IComandRef implementation
    #region public methods

    /// <summary>
    /// method to dispose an item.
    /// </summary>
    public virtual void Dispose()
    {
      // A second call returns at once; only the first call sets the disposed flag.
      if (this._disposed)
        return;
      GC.SuppressFinalize(this);
      this._disposed = true;
    }
    /// <summary>
    /// virtual method to set the detection state of an item.
    /// </summary>
    /// <param name="detectState">the new detection stage.</param>
    public virtual void SetDetectionState(ItemDetectionState detectState)
    {
      this._detectState = detectState;
    }
    /// <summary>
    /// Method that describes the tasks to undertake when the envirnment state changes to acceptable.
    /// </summary>
    public virtual void EnableFeatures()
    {
    }
    /// <summary>
    /// Method that describes the tasks to undertake when the envirnment state changes to unacceptable.
    /// </summary>
    public virtual void DisableFeatures()
    { }

    /// <summary>
    /// virtual method to let it be overridden by objects representing assets (ie router or drive) in order to check the license state.
    /// </summary>
    /// <returns>true, if the item's license feature is blocked, else false</returns>
    public virtual bool IsItemLicenseFeatureBlocked(out int escalationSeconds)
    {
      escalationSeconds = 0;
      return false;
    }
    /// <summary>
    /// The default sets escalationSeconds to 5, unlike IsItemLicenseFeatureBlocked which sets 0,
    /// and returns false with preventBlocking false.
    /// </summary>
    public virtual bool HasItemOverride4InvalidLicenseState( out bool preventBlocking, out int escalationSeconds)
    {
      preventBlocking = false;
      escalationSeconds = 5;
      return false;
    }
    /// <summary>
    /// virtual method to let it be overridden by objects representing assets (ie router or drive) in order to check the license state.
    /// </summary>
    /// <returns>true, if the item's license feature is forbidden, else false</returns>
    public virtual bool IsItemLicenseFeatureForbidden()
    {
      return false;
    }

    /// <summary>
    /// Returns whether this item is hidden before its initialization.
    /// </summary>
    /// <returns>true, if this object is hidden, else false</returns>
    public virtual bool IsItemHiddenPreInitializing()
    { return false; }
    /// <summary>
    /// Method that returns a boolean whether advertising related information may be shown when the license feature is missing
    /// </summary>
    /// <returns>true, allows to visualize advertising related information</returns>
    public virtual bool ShowAdvertisingOnNoLicFeature()
    {
      return true;
    }
    #endregion IComandRef implementation
  }
}
