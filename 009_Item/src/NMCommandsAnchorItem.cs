/*
 * An NM commands anchor is shown here as three views that share one state object.
 * NMCommandsAnchorItem creates a tile, a list entry and a header view. Each view reaches the same
 * NMInteractionState through the item's Data and refreshes it when the view is built.
 * NMInteractionState listens to both the update manager and the process-availability event. It
 * sends every change through one routine that sets image, text and overlay from the process
 * availability, after which a pending update can override the image and overlay. ShowList
 * refreshes that state and then asks the interaction to open the commands list. The tile also
 * refreshes the state each time its Context is read.
 */
namespace Item
{
    using System;
    using Interfaces;
    using Fendavel.CommonUtils;
    using Ninject;
    using NMRemoteCommand;
    using System.Windows;
    using System.Windows.Input;
    using ViewHelper;
    using System.Windows.Controls;
    using Item.Header;

    public sealed class NMCommandsAnchor_Header:HeaderViewItem,ICommand
    {

        /// <summary>
        /// The anchor item that owns the shared state and the commands provider.
        /// </summary>
        NMCommandsAnchorItem mItem;

        public NMCommandsAnchor_Header(NMCommandsAnchorItem anchorItem, int layer, long ID, ISettings settings)
            : base(anchorItem, layer, ID, settings, SubContentType.Subwindow)
        {
            mItem = anchorItem;
            // Refreshes the shared state so the header shows the current availability as soon as
            // it exists.
            Data.Update();
        }
        public NMInteractionState Data { get { return mItem.Data; } }
        public override void Dispose()
        {
            base.Dispose();
        }
    }

    public sealed class NMCommandsAnchor_List : ViewItem, ICommand
    {
        NMCommandsAnchorItem mItem;

        public NMCommandsAnchor_List(NMCommandsAnchorItem anchorItem, int layer, long ID, ISettings settings)
            : base(layer, anchorItem, ID, settings, SubContentType.Subwindow)
        {
            mItem = anchorItem;
            Data.Update();
            // The list entry exposes two actions. Pin goes to the item, and OpenList passes this
            // view as the list starter.
            RegisterHandler("Pin", () => mItem.Pin());
            RegisterHandler("OpenList", () => mItem.ShowList(this));
        }
        public NMInteractionState Data { get { return mItem.Data; } }
        public override void Dispose()
        {
            base.Dispose();
        }
    }

    public sealed class NMCommandsAnchor_Kachel : ViewItem,ICommand
    {
        NMCommandsAnchorItem mItem;

        public NMCommandsAnchor_Kachel(NMCommandsAnchorItem anchorItem, int layer, long ID, ISettings settings)
            : base(layer, anchorItem, ID, settings,SubContentType.Subwindow)
        {
            this.mItem = anchorItem;
            Data.Update();
            // The tile's actions forward to the item. OpenList passes this view, so the list opens
            // from the tile.
            this.RegisterHandler("OpenList", () => mItem.ShowList(this));
            this.RegisterHandler("PrepareContextMenu", () => mItem.PrepareContextMenu());
            this.RegisterHandler("UnPin", () => mItem.UnPin());
        }

        public NMInteractionState Data { get { return mItem.Data; } }
        public BaseItemData BaseItemData { get { return mItem.Data; } }
        public override void Dispose()
        {
           
            base.Dispose();
        }
        /// <summary>
        /// Reading this property has a side effect: it recomputes the shared overlay before
        /// returning the item's context menu.
        /// </summary>
        public MViewType<ContextMenu> Context { get { Data.Update();  return mItem.ContextMenu; } }
    }


    /// <summary>
    /// Bindable NM state built from two sources, the interaction's process availability and the
    /// update manager's check state. Its wrappers are created once and then only their values
    /// change.
    /// </summary>
    public sealed class NMInteractionState:BaseItemData
    {
        private INMInteraction mNmInteraction;
        private INMUpdateManager mNMUpdateManager;

        public NMInteractionState(INMInteraction interaction, INMUpdateManager nmUpdateManager)
        {
            mNmInteraction = interaction;
            mNMUpdateManager = nmUpdateManager;
            // The update-check handler is attached before any wrapper exists.
            mNMUpdateManager.UpdateCheckStateChanged += NMUpdateCheckStateChanged;
            
            // The starting image and text are derived from availability here, then recomputed by
            // the overlay routine below.
            StateImage=new MViewType<ImagesEnum>(getImageIdFromNMAvailability(mNmInteraction.GetNMProcessAvailability()));
            StateImageVisibility=new MViewType<Visibility>(Visibility.Visible);

            StateText = new MViewType<string>(getTextFromNMAvailability(mNmInteraction.GetNMProcessAvailability()));
            // The update indicator starts visible; setNMUpdateAvailable collapses it when the
            // manager reports no update.
            NMUpdatAvailableVisibility=new MViewType<Visibility>(Visibility.Visible);
            // Runs once every value it writes exists.
            setOverlayFromNMAvailablity(mNmInteraction.GetNMProcessAvailability());
            // Availability events are subscribed only after the first full overlay pass, so every
            // later event finds all wrappers in place.
            mNmInteraction.NMProcessAvailabilityChecked += nmProcessAvailabilityChanged;
            setNMUpdateAvailable(isNmUpdateAvailable());
        }
      
        #region Members
        private MViewType<ImagesEnum> mStateImage;
        public MViewType<ImagesEnum> StateImage
        {
            get { return mStateImage; }
            // Private setters keep each wrapper object fixed after construction; views only see
            // their Value change.
            private set { mStateImage = value; }
        }
        private MViewType<string> mStateText;

        public MViewType<string> StateText
        {
            get { return mStateText; }
            private set { mStateText = value; }
        }

        private MViewType<Visibility> mNmUpdatAvailableVisibility;

        public MViewType<Visibility> NMUpdatAvailableVisibility
        {
            get { return mNmUpdatAvailableVisibility; }
            private set { mNmUpdatAvailableVisibility = value; }
        }

        private MViewType<Visibility> mStateImageVisibility;

        public MViewType<Visibility> StateImageVisibility
        {
            get { return mStateImageVisibility; }
            private set { mStateImageVisibility = value; }
        }
        #endregion Members

        #region Methods
        private void NMUpdateCheckStateChanged(object sender, GenericEventArgs<INMUpdateCheckState> e)
        {
            // Events with null arguments or a null check state are ignored and leave the current
            // display untouched.
            if (null == e || null == e.Value)
                return;
            Update(e.Value.UpdateAvailable);
        }

        /// <summary>
        /// Recomputes everything from the interaction's current availability and the manager's
        /// current check state, the same as the parameterless overload.
        /// </summary>
        public void Update(bool isNmUpdateAvailable)
        {
            setOverlayFromNMAvailablity(mNmInteraction.GetNMProcessAvailability());
        }

        public void Update()
        {
            setOverlayFromNMAvailablity(mNmInteraction.GetNMProcessAvailability());
        }

        /// <summary>
        /// The order matters. Availability sets image, text and overlay first, then a pending
        /// update may overwrite the image, hide it and switch to the attention overlay. For
        /// example, NotAvailable with an update pending ends with AttentionOverlay and a collapsed
        /// state image, while the text stays the NotAvailable text.
        /// </summary>
        private void setOverlayFromNMAvailablity(NMProcessAvailability processAvail)
        {
            // Visibility is reset on every pass because an earlier pass with a pending update may
            // have collapsed it.
            StateImageVisibility.Value = Visibility.Visible;
            StateImage.Value = getImageIdFromNMAvailability(processAvail);
            StateText.Value = getTextFromNMAvailability(processAvail);
            setHiddenOverlayFromAvailability(processAvail);
            setNMUpdateAvailable(isNmUpdateAvailable());
        }
        private void setNMUpdateAvailable(bool isAvailable)
        {
            // With no update, only the update indicator is collapsed; the values derived from
            // availability stay as they are.
            if (!isAvailable)
            {
                NMUpdatAvailableVisibility.Value = Visibility.Collapsed;
                return;
            }

            // set Icon
            StateImage.Value = ImagesEnum.AttentionOverlay;
            // The state image is hidden while the update indicator is shown in its place.
            StateImageVisibility.Value = Visibility.Collapsed;
            //Set update visibility
            NMUpdatAvailableVisibility.Value = Visibility.Visible;
            SetHiddenOverlayAttention();
            return;
        }
        private bool isNmUpdateAvailable()
        {
            // The manager is asked on each call instead of relying on a cached value.
            var updateCheckState = mNMUpdateManager.GetUpdateCheckState();
            return updateCheckState.UpdateAvailable;
        }
        private String getTextFromNMAvailability(NMProcessAvailability nMProcessAvailability)
        {
            // Maps each availability to a fixed display string. Undefiend and any unlisted value
            // share the fallback text.
            switch (nMProcessAvailability)
            {
                case NMProcessAvailability.RunningWithProgressMessage:
                    return "Verarbeitet laufenden Vorgang";
                case NMProcessAvailability.RunningWithSessionTimeoutMessage:
                    return "Hat gerade Zeit gefunden auf die externe Anwendung zu reagieren";
                case NMProcessAvailability.NotAvailable:
                    return "Ist gerade nicht auf die externe Anwendung konzentriert";
                case NMProcessAvailability.NotRunning:
                    return "Ist derzeit nicht mit der externen Anwendung verbunden";
                case NMProcessAvailability.Undefiend:
                default:
                    return "Status zur Zeit unbekannt";
            }
        }
        private ImagesEnum getImageIdFromNMAvailability(NMProcessAvailability nMProcessAvailability)
        {
            // Undefiend and both running states map to AttentionOverlay, NotAvailable maps to
            // ClosedOverlay, and NotRunning or any other value maps to iUndefined.
            switch (nMProcessAvailability)
            {
                case NMProcessAvailability.Undefiend:
                case NMProcessAvailability.RunningWithProgressMessage:
                case NMProcessAvailability.RunningWithSessionTimeoutMessage:
                    return ImagesEnum.AttentionOverlay;
                case NMProcessAvailability.NotAvailable:
                    return ImagesEnum.ClosedOverlay;
                case NMProcessAvailability.NotRunning:
                default:
                    return ImagesEnum.iUndefined;
            }
        }

        private void setHiddenOverlayFromAvailability(NMProcessAvailability availability)
        {
            // Uses the same grouping as the image mapping: attention, then info, then hidden.
            switch (availability)
            {
                case NMProcessAvailability.Undefiend:
                case NMProcessAvailability.RunningWithProgressMessage:
                case NMProcessAvailability.RunningWithSessionTimeoutMessage:
                    SetHiddenOverlayAttention();
                    return;
                case NMProcessAvailability.NotAvailable:
                    SetHiddenOverlayInfo();
                    return;
                case NMProcessAvailability.NotRunning:
                default:
                    SetHiddenOverlayHidden();
                    return;
            }
        }

        private void nmProcessAvailabilityChanged(object sender, NMProcessAvailabilityChangedArgs e)
        {
            // Uses the availability carried by the event instead of querying again; the update
            // state is still read fresh from the manager.
            setOverlayFromNMAvailablity(e.Availability);
        }

        #endregion Methods
    }

    /// <summary>
    /// Anchor item for the NM commands. It owns one NMInteractionState that every view it creates
    /// shares.
    /// </summary>
    public sealed class NMCommandsAnchorItem:BaseItem
    {

        #region privateMembers
        private IViewContext _listViewContext;
        private INMInteraction _mNmInteraction;
        private IItemProvider _CommandsProvider;
        /// <summary>
        /// Supplied by the caller and returned unchanged by GetID.
        /// </summary>
        private Guid _ID;
        private NMInteractionState _data;

        #endregion

        #region Constructors

        /// <summary>
        /// The listViewContext parameter carries a Ninject Named attribute, so when the container
        /// builds this item the binding registered under that name supplies the list's view
        /// context.
        /// </summary>
        public NMCommandsAnchorItem(IPinning manager,
            IInteraction interaction,
            IUtilities utils,
            ITraceFactory tFactory,
            ISettings settings,
            INMInteraction nmInteraction,
            IItemProvider nmCommandItemProvider,
            INMUpdateManager nmUpdateManager,
            [Named("listViewContext")]IViewContext listViewContext,
            Guid ID)
            : base(manager, interaction, utils, tFactory, settings, ItemType.NMCommandsAnchor)
        {
            _tracer = _tFactory.GetDebugTracer("NMCommandsItem ctor");
            _ID = ID;
            _mNmInteraction = nmInteraction;
            _listViewContext = listViewContext;
            _CommandsProvider = nmCommandItemProvider;
            // Created once per item, so all tiles, list entries and headers bind to the same
            // wrappers.
            Data = new NMInteractionState(this._mNmInteraction, nmUpdateManager);
        }

        #region Properties

        public NMInteractionState Data { get { return _data; }  private set { _data = value; } }
        #endregion
        #endregion

        public override IViewItem GetKachel(int layer)
        {
            // Each call builds a new tile with the next unique value from the utilities.
            return new NMCommandsAnchor_Kachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            throw new NotImplementedException();
        }

        public override IViewItem GetList(int layer)
        {
            return new NMCommandsAnchor_List(this, layer, _utils.GetNextUniqueValue(), _settings);
        }
        public override IViewItem GetHeader(int layer)
        {
            return new NMCommandsAnchor_Header(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IItem  FillFrom(IItem item)
        {
            throw new NotImplementedException();
        }

        public override Guid GetID()
        {
            return _ID;
        }
        internal void ShowList(IViewItem listStarter)
        {
            // Refreshes first so the state matches current availability when the list opens.
            Data.Update();
            // The minimum number of visible list entries comes from the NM-specific setting.
            this._interaction.ShowList(listStarter, _CommandsProvider, _listViewContext, _settings.NMCommandsMinVisibleItemsInList);
        }
       

    }
}
