/*
 * Base for the views built over an item: it maps string command names to actions so the object
 * itself can serve as a WPF ICommand, and it holds the hover and arrow state a view binds to. The
 * constructor subscribes to settings, computes hover and arrow state, and only then tells the item
 * that a view exists. Subclasses register commands in their constructors, Execute dispatches by
 * name, and Dispose clears the commands and detaches from settings; the router views call
 * base.Dispose after their own cleanup.
 */
namespace Item
{
  using Interfaces;
  using Fendavel.CommonUtils;
  using System;
  using System.Windows;
  using ViewHelper;
  using System.Collections.Generic;
  using System.ComponentModel;
  using View.Controls;
  using HardDiskInformationSource;

  public abstract class ViewItem : IViewItem, System.Windows.Input.ICommand
  {
    #region fields

    private int _layer;
    private IItem _item;
    private long _id;
    protected ISettings _settings;

    /// <summary>
    /// Command name to action map filled by RegisterHandler; lookups are case-sensitive and each
    /// name is unique, since Dictionary.Add throws on a repeated name.
    /// </summary>
    private Dictionary<string, Action> _cmdHandler;
    private EventHandler _canExecuteChanged;
    private PropertyChangedEventHandler _propertyChanged;
    private MViewType<bool> _isHoverActivated;
    private MViewType<ImagesEnum> _arrowImageLeft;
    private MViewType<ImagesEnum> _arrowImageRight;
    private MViewType<Visibility> _arrowVisibilityLeft;
    private MViewType<Visibility> _arrowVisibilityRight;
    protected SubContentType _subContentType;
    /// <summary>
    /// Cached so SetArrowImages need not query settings; refreshed when a "ToolBarPosition" change
    /// arrives.
    /// </summary>
    protected ToolBarPosition _toolbarPos = ToolBarPosition.Top;

    #endregion fields

    #region constructor

    public ViewItem(int layer, BaseItem item, long ID, ISettings settings, SubContentType subContentType)
    {
      _layer = layer;
      _item = item;
      _id = ID;
      _cmdHandler = new Dictionary<string, Action>();
      _settings = settings;
      // Dispose removes this handler; without that, settings would keep the view reachable and
      // still updating it.
      _settings.PropertyChanged += new PropertyChangedEventHandler(this.SettingsChanged);
      _toolbarPos = _settings.ToolbarDockingPosition;
      // Hover starts on and is switched off for any non-Subwindow view or when mouse-over is
      // disabled, e.g. a content view built with None stays false even with hover enabled in
      // settings.
      this.IsHoverActivated = new MViewType<bool>(true);

      if (subContentType != Item.SubContentType.Subwindow || settings.IsMouseOverDisabled)
      {
        this.IsHoverActivated.Value = false;
      }
      _subContentType = subContentType;

      // The holders must exist before ResetSubContentState, which writes their Value properties.
      this.ArrowImageLeft = new MViewType<ImagesEnum>(ImagesEnum.Invisible);
      this.ArrowImageRight = new MViewType<ImagesEnum>(ImagesEnum.Invisible);
      this.ArrowVisibilityLeft = new MViewType<Visibility>(Visibility.Collapsed);
      this.ArrowVisibilityRight = new MViewType<Visibility>(Visibility.Collapsed);
      this.ResetSubContentState();

      // Called after this view's own state is set up; it runs the item's queued first-view actions
      // once and sets the flag that lets later DoOnlyIfViewItemShown calls on the item proceed. A
      // null item skips this.
      if (item != null)
      {
        item.FirstViewItemConstructed();
      }
    }

    #endregion constructor

    #region ViewItem properties

    public MViewType<bool> IsHoverActivated
    {
      get { return _isHoverActivated; }
      protected set { _isHoverActivated = value; }
    }
    public MViewType<ImagesEnum> ArrowImageLeft
    {
      get { return this._arrowImageLeft; }
      protected set { _arrowImageLeft = value; }
    }
    public MViewType<ImagesEnum> ArrowImageRight
    {
      get { return this._arrowImageRight; }
      protected set { _arrowImageRight = value; }
    }
    public MViewType<Visibility> ArrowVisibilityLeft
    {
      get { return this._arrowVisibilityLeft; }
      protected set { _arrowVisibilityLeft = value; }
    }
    public MViewType<Visibility> ArrowVisibilityRight
    {
      get { return this._arrowVisibilityRight; }
      protected set { _arrowVisibilityRight = value; }
    }

    #endregion ViewItem properties

    /// <summary>
    /// Restores the idle arrow look: visibility from the toolbar position, then gray arrows for
    /// Subwindow views or Invisible images otherwise. EnableSubContentState switches to white and
    /// this undoes it.
    /// </summary>
    public void ResetSubContentState()
    {
      this.SetArrowImages();

      if (_subContentType == Item.SubContentType.Subwindow)
      {
        this.ArrowImageLeft.Value = ImagesEnum.IconArrowLeftGray;
        this.ArrowImageRight.Value = ImagesEnum.IconArrowRightGray;
      }
      else
      {
        this.ArrowImageLeft.Value = ImagesEnum.Invisible;
        this.ArrowImageRight.Value = ImagesEnum.Invisible;
      }
    }
    /// <summary>
    /// Only one arrow side is visible at a time: Top shows the left arrow, any other position shows
    /// the right one.
    /// </summary>
    private void SetArrowImages()
    {
      if (_toolbarPos == ToolBarPosition.Top)
      {
        this.ArrowVisibilityRight.Value = Visibility.Collapsed;
        this.ArrowVisibilityLeft.Value = Visibility.Visible;
      }
      else
      {
        this.ArrowVisibilityLeft.Value = Visibility.Collapsed;
        this.ArrowVisibilityRight.Value = Visibility.Visible;
      }
    }
    public void EnableSubContentState()
    {
      this.ArrowImageLeft.Value = ImagesEnum.IconArrowLeftWhite;
      this.ArrowImageRight.Value = ImagesEnum.IconArrowRightWhite;
    }
    /// <summary>
    /// Reacts to two setting names only; hover is re-evaluated just for Subwindow views, so other
    /// views keep the false value set in the constructor.
    /// </summary>
    private void SettingsChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "ToolBarPosition")
      {
        _toolbarPos = _settings.ToolbarDockingPosition;
        this.SetArrowImages();
      }
      if (e.PropertyName == "DisableHover")
        if (_subContentType == Item.SubContentType.Subwindow)
        {
          this.IsHoverActivated.Value = !_settings.IsMouseOverDisabled;
          SetArrowImages();
        }
    }

    #region IViewItem implementation

    public int GetLayer()
    {
      return this._layer;
    }

    public IItem GetItem()
    {
      return this._item;
    }

    /// <summary>
    /// Both arguments are checked before the action is stored; registering the same name twice
    /// makes Add throw, so each subclass registers each name once.
    /// </summary>
    protected void RegisterHandler(string command, Action act)
    {
      ParameterTester.TestObjectArgumentsOnNull(act);
      ParameterTester.TestStringArgumentsOnNullOrEmpty(command);
      this._cmdHandler.Add(command, act);
    }

    protected void UnregisterAllHandlers()
    {
      this._cmdHandler.Clear();
    }

    /// <summary>
    /// Unknown names are ignored without error, which also covers calls made after Dispose cleared
    /// the map.
    /// </summary>
    protected void ExecuteCommand(string command)
    {
      if (this._cmdHandler.ContainsKey(command))
        this._cmdHandler[command]();
    }

    /// <summary>
    /// Every command is always executable, and this class never raises CanExecuteChanged.
    /// </summary>
    public bool CanExecute(object parameter)
    {
      return true;
    }
 
    public event EventHandler CanExecuteChanged
    {
      add
      {
        // Lock-free add: recomputes the combined delegate and retries until no other thread
        // replaced the field between the read and the CompareExchange.
        EventHandler prevHandler;
        EventHandler newHandler;
        do
        {
          prevHandler = _canExecuteChanged;
          newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
        } while (System.Threading.Interlocked.CompareExchange(ref _canExecuteChanged, newHandler, prevHandler) != prevHandler);
      }
      remove
      {
        EventHandler prevHandler;
        EventHandler newHandler;
        do
        {
          prevHandler = _canExecuteChanged;
          newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
        } while (System.Threading.Interlocked.CompareExchange(ref _canExecuteChanged, newHandler, prevHandler) != prevHandler);
      }
    }

    /// <summary>
    /// WPF passes the CommandParameter here; only a string selects a command, e.g. "show content"
    /// runs the action registered under that name, and any other parameter is ignored.
    /// </summary>
    public void Execute(object parameter)
    {
      if (parameter is string)
        ExecuteCommand((string)parameter);
    }

    public long GetID()
    { return this._id; }

    #endregion IViewItem implementation
    #region IViewItem IComandRef implementation

    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        PropertyChangedEventHandler prevHandler;
        PropertyChangedEventHandler newHandler;
        do
        {
          prevHandler = _propertyChanged;
          newHandler = (PropertyChangedEventHandler)Delegate.Combine(prevHandler, value);
        } while (System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, prevHandler) != prevHandler);
      }
      remove
      {
        PropertyChangedEventHandler prevHandler;
        PropertyChangedEventHandler newHandler;
        do
        {
          prevHandler = _propertyChanged;
          newHandler = (PropertyChangedEventHandler)Delegate.Remove(prevHandler, value);
        } while (System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newHandler, prevHandler) != prevHandler);
      }
    }
    protected void RaisePropertyChanged(string propertyName)
    {
      if (_propertyChanged != null)
        _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Re-raises another object's change with this view as sender but the original args, so the
    /// property name is kept.
    /// </summary>
    protected void RaisePropertyChangedProxy(object sender, PropertyChangedEventArgs e)
    {
      if( _propertyChanged != null)
        _propertyChanged(this, e);
    }
    #endregion IViewItem IComandRef implementation

    /// <summary>
    /// Clearing handlers makes later Execute calls no-ops; removing the settings handler works with
    /// a new delegate because delegates compare by target and method.
    /// </summary>
    public virtual void Dispose()
    {
      this.UnregisterAllHandlers();
      if (_settings != null)_settings.PropertyChanged -= new PropertyChangedEventHandler(this.SettingsChanged);
    }
    /// <summary>
    /// Empty by default; list views override it with the text to sort by.
    /// </summary>
    public virtual string SortDiscription
    {
      get
      {
        return String.Empty;
      }
    }
  }
}
