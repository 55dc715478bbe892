/*
 * Two view-side classes live here, one for a main tile and one for its bindable state. MainKachel
 * wraps a MainItem and registers named handlers that forward to the item. It starts the item's
 * line graph when it is constructed and stops it when it is disposed. Its Data, BaseItemData and
 * Context properties read through to the item on every access instead of caching. MainItemData
 * creates every bindable wrapper with a starting value in its constructor, so each wrapper object
 * exists before any view reads it.
 */
namespace Item
{
    using System;
    using Interfaces;
    using Fendavel.CommonUtils;
    using ViewHelper;
    using View.Controls;

    #region MainKachel
    /// <summary>
    /// MainKachel -ViewItem.
    /// </summary>
    public sealed class MainKachel : ViewItem, IViewItemNotDragable
    {
        #region local fields
        /// <summary>
        /// Every registered handler and every read-through property depends on this reference.
        /// </summary>
        MainItem mMainItem;
        #endregion

        public MainKachel(MainItem mainItem, int layer, long ID, ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.Subwindow)
        {
            mMainItem = mainItem;
            // Handlers are registered under string names. ShowCommandList passes this view to the
            // item so the item knows which view asked for the command list.
            RegisterHandler("ShowCommandList", () => ShowCommandList());
            RegisterHandler("PrepareContextMenu", () => mMainItem.PrepareContextMenu());
            // Paired with stopLineGraph in Dispose.
            mMainItem.StartLineGraph("");
        }
        /// <summary>
        /// Data and BaseItemData return the same object, exposed under two types for binding.
        /// </summary>
        public MainItemData Data { get { return mMainItem.Data; } }
        public BaseItemData BaseItemData { get { return mMainItem.Data; } }
        /// <summary>
        /// The context menu wrapper belongs to the item, so every view of the same item sees the
        /// same menu.
        /// </summary>
        public MViewType<System.Windows.Controls.ContextMenu> Context { get { return mMainItem.ContextMenu; } }

        #region First communication visualisation
        public override void Dispose()
        {
            // The line graph is stopped before the base view is disposed.
            mMainItem.stopLineGraph("");
            base.Dispose();
        }

        private void DataBinding_Updated(object sender, EventArgs e)
        {           
            RaisePropertyChanged("LineChartBindingContent");
            RaisePropertyChanged("StateImage");
        }
        #endregion
        private void ShowCommandList()
        {
            // This view itself is handed over as the starting point for the content command.
            mMainItem.ShowContentCommand(this);
        }

       
    }
    #endregion MainKachel

    #region MainItemData
    public sealed class MainItemData : BaseItemData
    {

        public MainItemData()
        {
            // The wrapper exists, but its value starts as null until something assigns text.
            KachelContent = new MViewType<string>(null);
            // The image wrappers start with placeholder states that mean no communication or an
            // undefined type.
            OnlineImage = new MViewType<ImagesEnum>(ImagesEnum.OnlineNoCommunication);
            OnlineNetworkTypeImage = new MViewType<ImagesEnum>(ImagesEnum.OnlineNetworkTypeUndefined);
            StateImage = new MViewType<ImagesEnum>(ImagesEnum.iUndefined);
            // The chart binding is created eagerly, so LineChartBinding is non-null unless a
            // caller replaces it.
            LineChartBinding = new LineChartCtrlBinding();
        }

        #region Members

        private MViewType<string> _kachelContent;
        public MViewType<string> KachelContent
        {
            get
            {
                return _kachelContent;
            }
            set
            {
                // Replacing the wrapper does not update holders of the old wrapper object;
                // changing .Value on the existing wrapper does.
                _kachelContent = value;
            }
        }

        private MViewType<ImagesEnum> _onlineImage;
        /// <summary>
        /// Binding member for the image like Phone or antenna for the online  is available network type.
        /// </summary>
        public MViewType<ImagesEnum> OnlineImage
        {
            get
            {
                return _onlineImage;
            }
            set
            {
                _onlineImage = value;
            }
        }

        private MViewType<ImagesEnum> _onlineNetworkTypeImage;

        /// <summary>
        /// Binding member for the image of the network type (like LAN or GPRS)
        /// </summary>
        public MViewType<ImagesEnum> OnlineNetworkTypeImage
        {
            get
            {
                return _onlineNetworkTypeImage;
            }
            set
            {
                _onlineNetworkTypeImage = value;
            }
        }
        private MViewType<ImagesEnum> _stateImage;
        /// <summary>
        /// Binding member for image background, which shows the state. 
        /// </summary>
        public MViewType<ImagesEnum> StateImage
        {
            get
            {
                return _stateImage;
            }
            set
            {
                _stateImage = value;
            }
        }
        
       private LineChartCtrlBinding lineChartBinding;
       public LineChartCtrlBinding LineChartBinding
        {
            get { return lineChartBinding; }
            set { lineChartBinding = value; }
        }
        #endregion Members
    }
    #endregion MainItemData
}
