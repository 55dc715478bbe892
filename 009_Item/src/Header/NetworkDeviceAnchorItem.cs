namespace Item.Header
{
    using Interfaces;
    using Fendavel.CommonUtils;
    using NMRemoteCommand;
	using System;
    using System.Threading;
    using System.Windows;
    using ViewHelper;

    /// <summary>
    /// NetworkDeviceAnchorItem Item
    /// </summary>
    /// <seealso cref="BaseItem" />
    public sealed class NetworkDeviceAnchorItem : BaseItem
	{
        /// <summary>
        /// Milliseconds the button stays in its animating state after a click: 30000 ms is 30
        /// seconds.
        /// </summary>
        private readonly long displayActionIconDelay = 30000;
		private Action refreshViewAction;
		private IViewContext listViewContext;

		private IItemProvider networkItemProvider;

		private Guid id;

		private INMInteraction networkManagementInteraction;

		private Timer buttonAnimationDelayTimer;

		public NetworkDeviceAnchorItem(IPinning manager, IInteraction interaction, IUtilities utils, ITraceFactory tFactory, ISettings settings, Action refreshViewAction, IItemProvider networkItemProvider, IViewContext listViewContext, Guid ID, INMInteraction nmInteraction)
			  : base(manager, interaction, utils, tFactory, settings, ItemType.NetworkDeviceAnchorItem)
		{
			this.refreshViewAction = refreshViewAction;
			this.listViewContext = listViewContext;
			this.networkItemProvider = networkItemProvider;
			id = ID;
			_tracer = tFactory.GetDebugTracer(@"NetworkDeviceAnchorItem");
			networkManagementInteraction = nmInteraction;

			// Starts with the attention overlay and "not installed" until the check below sets the
			// real state.
			Data = new NetworkDeviceAnchorItemData();
			IsNMInstalled = new MViewType<bool>(false);
			IsNMWrongVersion = new MViewType<bool>(false);
			Data.SetHiddenOverlayAttention();

			IsButtonAnimating = new MViewType<bool>(value: false);

			// Must run after IsNMInstalled, IsNMWrongVersion and Data are created, since it writes
			// to all three.
			CheckNMInstallation();
		}

	    /// <summary>
	    /// Gets the status of network management component installation.
	    /// </summary>
	    public MViewType<bool> IsNMInstalled { get; set; }

	    public MViewType<bool> IsNMWrongVersion { get; set; }

        /// <summary>
        /// Gets a value indicating whether the user action button is in animation for the given time or not.
        /// </summary>
        public MViewType<bool> IsButtonAnimating { get; set; }

		/// <summary>
		/// Gets or sets the Data
		/// </summary>
		public NetworkDeviceAnchorItemData Data { get; private set; }

        /// <summary>
		/// The IsItemLicenseFeatureForbidden
		/// </summary>
		public override bool IsItemLicenseFeatureForbidden()
        {
            return base.IsItemLicenseFeatureForbidden();
        }

		/// <summary>
		/// The GetHeader
		/// </summary>
		/// <param name="layer">The <see cref="int" /></param>
		/// <returns>The <see cref="IViewItem" /></returns>
		public override IViewItem GetHeader(int layer)
		{
			return new Header.NetworkDeviceAnchorItem_Header(this, layer, _utils.GetNextUniqueValue(), _settings);
		}

        /// <summary>
        /// The GetKachel
        /// </summary>
        /// <param name="layer">The <see cref="int"/></param>
        /// <returns>The <see cref="IViewItem"/></returns>
        public override IViewItem GetKachel(int layer)
		{
			return new Header.NetworkDeviceAnchorItem_Kachel(this, layer, _utils.GetNextUniqueValue(), _settings);
		}

		/// <summary>
		/// The GetContent
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <returns>The <see cref="IViewItem"/></returns>
		public override IViewItem GetContent(int layer)
		{
			throw new NotSupportedException();
		}

		

		/// <summary>
		/// The GetList
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <returns>The <see cref="IViewItem"/></returns>
		public override IViewItem GetList(int layer)
		{
			return new Header.NetworkDeviceAnchorItem_Anchor(this, layer, _utils.GetNextUniqueValue(), _settings);
		}

		/// <summary>
		/// The FillFrom
		/// </summary>
		/// <param name="item">The <see cref="IItem"/></param>
		/// <returns>The <see cref="IItem"/></returns>
		public override IItem FillFrom(IItem item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The GetID
		/// </summary>
		/// <returns>The <see cref="Guid"/></returns>
		public override Guid GetID()
		{
			return id;
		}

		private void CallRefreshViewAction(HeaderViewItem hv)
		{
		    try
		    {
                // The refresh action is optional and is cleared to null on Dispose.
                if(refreshViewAction != null)
                    refreshViewAction();
		    }
		    catch (NullReferenceException nre)
		    {
		        _tracer.TraceException(nre);
		        return;
		    }
        }

        internal void ButtonActionStart(HeaderViewItem hv)
        {
            // Set before the refresh so the refreshed view already shows the animation.
            IsButtonAnimating.Value = true;
            CallRefreshViewAction(hv);
            // One-shot timer: fires once after the delay, never repeats. Each click disposes the
            // previous timer before replacing it.
            if (this.buttonAnimationDelayTimer != null)
                this.buttonAnimationDelayTimer.Dispose();
            this.buttonAnimationDelayTimer = new Timer(ButtonActionStop, null, displayActionIconDelay, Timeout.Infinite);
        }

        internal void OpenNetworkList(ViewItem viewItem)
		{
			_interaction.ShowList(viewItem,
				this.networkItemProvider,
				this.listViewContext,
                _settings.NWDMinVisibleItemsInList);
		}

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public override void Dispose()
        {
            // Clearing the action first stops a late refresh from reaching a disposed view.
            refreshViewAction = null;
            // The timer only exists once the button has been clicked.
            if (this.buttonAnimationDelayTimer != null)
            {
                this.buttonAnimationDelayTimer.Dispose();
                this.buttonAnimationDelayTimer = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Check Network Managment installation status and fill related fields.
        /// </summary>
        internal void CheckNMInstallation()
        {
            var status = networkManagementInteraction.GetNMProcessAvailability();
            // Any status other than NotInstalled counts as installed, including WrongVersion.
            this.IsNMInstalled.Value = status != NMProcessAvailability.NotInstalled;
            this.IsNMWrongVersion.Value = status == NMProcessAvailability.WrongVersion;

            // Only an installed component in the right version hides the attention overlay.
            if (this.IsNMInstalled.Value && !this.IsNMWrongVersion.Value)
            {
                Data.SetHiddenOverlayHidden();
            }
            else
            {
                Data.SetHiddenOverlayAttention();
            }
        }

        /// <summary>
        /// Runs on a thread pool thread, not the UI thread.
        /// </summary>
        private void ButtonActionStop(object state)
        {
            IsButtonAnimating.Value = false;
        }
    }
}
