/*
 * Caption and description text for a header view is kept here and pushed to it. DefaultHeaderItem
 * stores both strings and raises a change notification whenever either is set. GetHeader is its
 * only view factory that returns a view rather than throwing; it wraps the item in a
 * DefaultHeaderItem_List. That view copies both strings into its own bindable wrappers and listens
 * to the item, so later changes reach it until Dispose unsubscribes. The two longer constructors
 * take optional callbacks that decide license-forbidden status and advertising.
 */
namespace Item.Header
{
    using System;
    using System.Windows.Input;
    using Interfaces;
    using Fendavel.CommonUtils;
    using ViewHelper;

    public sealed class DefaultHeaderItem_List : HeaderViewItem, IViewItemNotDragable, ICommand
    {
        /// <summary>
        /// Kept so the change handler can read fresh values and so Dispose can detach from the same
        /// instance it subscribed to.
        /// </summary>
        DefaultHeaderItem mDefaultHeaderItem;

        public DefaultHeaderItem_List(DefaultHeaderItem defaultHeaderItem,int layer, long ID, ISettings settings) : base(defaultHeaderItem,layer, ID,settings,SubContentType.Subwindow)
        {
            this.mDefaultHeaderItem = defaultHeaderItem;
            // These are only the starting values; every later change comes through the handler
            // subscribed below.
            this.Caption = new MViewType<string>(mDefaultHeaderItem.Caption);
            this.Description=new MViewType<string>(mDefaultHeaderItem.Description);
            // The item now holds a reference to this view, so it keeps the view reachable and
            // keeps updating it until Dispose removes the handler.
            mDefaultHeaderItem.PropertyChanged += mDefaultHeaderItem_PropertyChanged;
        }
        
        private MViewType<string> mCaption;
        public MViewType<String> Caption{ get { return mCaption;}  set { mCaption = value;} }
        private MViewType<string> mDescription;
        public MViewType<String> Description{ get { return mDescription;}  set { mDescription = value;} }

        void mDefaultHeaderItem_PropertyChanged(object sender, EventArgs e)
        {
            // The handler ignores which property changed and re-copies both values. For example,
            // setting only Caption also reassigns Description.Value to its unchanged text.
            this.Caption.Value = mDefaultHeaderItem.Caption;
            this.Description.Value = mDefaultHeaderItem.Description;
        }
        public override void Dispose()
        {
            base.Dispose();
            // Detaching after base disposal means the handler can no longer reach this view once
            // it is disposed.
            if (null != mDefaultHeaderItem)
                mDefaultHeaderItem.PropertyChanged -= mDefaultHeaderItem_PropertyChanged;
        }
    }

    public sealed class DefaultHeaderItem:BaseItem
    {
        private ShowAdvertisingOnNoLicFeatureAction _showAdvertisingOnNoLicFeature;
        /// <summary>
        /// Optional license callback. It stays null when the first constructor is used.
        /// </summary>
        private IsFeatureForbiddenAction IsFeatureForbidden;
        private string _caption;
        private string _description;

        /// <summary>
        /// With no callbacks, IsItemLicenseFeatureForbidden returns false and
        /// ShowAdvertisingOnNoLicFeature defers to the base class.
        /// </summary>
        public DefaultHeaderItem(IPinning manager,
            IInteraction interaction,           
            IUtilities utils,
            ITraceFactory tFactory,
            ISettings settings,
            string caption,
            string description):base (manager,interaction,utils,tFactory,settings,ItemType.DefaultHeader)
	    {
            _tracer = _tFactory.GetDebugTracer("DefaultHeaderItem ctor");
            // Setting through the property raises a notification during construction, but no view
            // can be subscribed yet.
            Caption = caption;
            Description = description;
	    }

        public DefaultHeaderItem(IPinning manager,
            IInteraction interaction,
            IUtilities utils,
            ITraceFactory tFactory,
            ISettings settings,
            string caption,
            string description,
            IsFeatureForbiddenAction IsFeatureForbidden)
            : base(manager, interaction, utils, tFactory, settings, ItemType.DefaultHeader)
        {
            _tracer = _tFactory.GetDebugTracer("DefaultHeaderItem W/ Callback ctor");
            Caption = caption;
            Description = description;
            this.IsFeatureForbidden = IsFeatureForbidden;
        }

        public DefaultHeaderItem(IPinning manager,
            IInteraction interaction,
            IUtilities utils,
            ITraceFactory tFactory,
            ISettings settings,
            string caption,
            string description,
            IsFeatureForbiddenAction IsFeatureForbidden,
            ShowAdvertisingOnNoLicFeatureAction ShowAdvertisingOnNoLicFeature)
            : base(manager, interaction, utils, tFactory, settings, ItemType.DefaultHeader)
        {
            _tracer = _tFactory.GetDebugTracer("DefaultHeaderItem W/ Callback ctor");
            Caption = caption;
            Description = description;
            this.IsFeatureForbidden = IsFeatureForbidden;
            this._showAdvertisingOnNoLicFeature = ShowAdvertisingOnNoLicFeature;
        }

        public override bool IsItemLicenseFeatureForbidden()
        {
            // Defaults to not forbidden; only a supplied callback can turn the result to true.
            bool forbidden = false;
            if (null != IsFeatureForbidden)
                forbidden = IsFeatureForbidden();
            return forbidden;
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;
                // The notification fires on every set, even when the text is unchanged, and each
                // listening view then re-copies both strings.
                RaisePropertyChanged();
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged();
            }
        }
        #region IItem implementation

        public override IViewItem GetKachel(int layer)
        {
            throw new System.NotImplementedException();
        }

        public override IViewItem GetContent(int layer)
        {
            throw new System.NotImplementedException();
        }

        public override IViewItem GetList(int layer)
        {
            throw new System.NotImplementedException();
        }
        public override IViewItem GetHeader(int layer)
        {
            // Each call builds a new view with the next unique value from the utilities, and each
            // such view subscribes to this item.
            return new DefaultHeaderItem_List(this, layer, _utils.GetNextUniqueValue(), _settings);

        }
       
        public override IItem  FillFrom(IItem item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the unique ID of this item; fixed for the lifetime of the instance.
        /// </summary>
        /// <returns></returns>
        public override Guid GetID()
        {
            return _myID;
        }
        Guid _myID = Guid.NewGuid();

        public override bool ShowAdvertisingOnNoLicFeature()
        {
            // A supplied callback fully replaces the base decision; without one, the base result
            // is returned.
            if (null != _showAdvertisingOnNoLicFeature)
                return _showAdvertisingOnNoLicFeature();
            return base.ShowAdvertisingOnNoLicFeature();
        }

        #endregion
        

        #region pinning member
        internal void UnPin(IViewItem iViewItem)
        {
            throw new NotImplementedException();
        }
#endregion
    }
}
