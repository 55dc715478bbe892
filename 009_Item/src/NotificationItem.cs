namespace Item
{
	using Interfaces;
	using Fendavel.CommonUtils;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using ViewHelper;

	/// <summary>
	/// Defines the <see cref="NotificationItem" />
	/// </summary>
	/// <seealso cref="BaseItem" />
	public sealed class NotificationItem : BaseItem
	{
		#region private
		/// <summary>
		/// Defines the id
		/// </summary>
		private Guid id;

		/// <summary>
		/// Defines the _commandFactory
		/// </summary>
		protected ICommandFactory _commandFactory;

		/// <summary>
		/// Defines the excludedDrives
		/// </summary>
		private IItemProvider excludedDrives;

		/// <summary>
		/// Defines the listViewContext
		/// </summary>
		private IViewContext listViewContext;

		/// <summary>
		/// Defines the licenseInformationStateMachine
		/// </summary>
		private ILicenseInformationStateMachine licenseInformationStateMachine;

		/// <summary>
		/// Defines the connInformation
		/// </summary>
		private IConnectionInformation connInformation;

		/// <summary>
		/// Defines the notificationStore
		/// </summary>
		private INotificationSystem notificationStore;

		/// <summary>
		/// Defines the overlay
		/// </summary>
		private Overlay overlay;

		/// <summary>
		/// Defines the NotificationChanged
		/// </summary>
		internal delegate void NotificationChanged(IInteraction interaction);

		/// <summary>
		/// Raised with the interaction when the store reports no notification, so listeners can
		/// react to the tile becoming empty.
		/// </summary>
		internal event NotificationChanged NotificationChangedCallback;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="NotificationItem" /> class.
		/// </summary>
		public NotificationItem(IPinning manager, IInteraction interaction, ICommandFactory commandFactory, Guid ID, ISettings settings, IUtilities utils, ITraceFactory tFactory, IItemProvider notificationItemProvider, IViewContext listViewContext, ILicenseInformationStateMachine licenseInformationStateMachine, IConnectionInformation connInformation, INotificationSystem nsPush)
		: base(manager, interaction, utils, tFactory, settings, ItemType.MenuItem_Notification)
		{
			// The store is kept so the close action built in FillNotification can report which
			// notification was dismissed.
			notificationStore = nsPush;
			this.excludedDrives = notificationItemProvider;
			this.listViewContext = listViewContext;
			this._commandFactory = commandFactory;
			this.id = ID;
			_tracer = tFactory.GetDebugTracer("NotificationItem");
			this.licenseInformationStateMachine = licenseInformationStateMachine;
			this.connInformation = connInformation;

			// Data must exist before FillNotification runs below, because a non-null notification
			// writes the overlay into it.
			Data = new NotificationItemData();
			OverlayImage = new MViewType<ImagesEnum>(ImagesEnum.Transparent);
			Data.SetHiddenOverlay(Overlay.Transparent);

			// PushNotification must be created before the initial fill, which assigns its Value.
			PushNotification = new MViewType<NotificationCtrlData>();

			// Subscribe before reading the current notification so a change arriving in between is
			// still delivered; the handler stays attached for the item's lifetime.
			nsPush.NotificationChanged += NsPush_NotificationChanged;
			FillNotification(notificationStore.GetNotification(), PushNotification, notificationStore);
		}

		/// <summary>
		/// Gets or sets the Data
		/// </summary>
		public NotificationItemData Data { get; private set; }

		/// <summary>
		/// Gets or sets the overlay image.
		/// </summary>
		public MViewType<ImagesEnum> OverlayImage { get; set; }

		/// <summary>
		/// Gets or sets the push notification.
		/// </summary>
		public MViewType<NotificationCtrlData> PushNotification { get; set; }

		/// <summary>
		// Gets a value indicating whether this item allows overriding the visibility in case of lacking
		// license state validity.
		/// Note: if 'HasItemOverride4InvalidLicenseState" returns false, the values in the
		/// referenced parameters are undefined.
		/// </summary>
		public override bool HasItemOverride4InvalidLicenseState(out bool preventBlocking, out int escalationSeconds)
		{
			// This item stays visible and unblocked whatever the license state, so both out values
			// are always set even though the contract only requires them on true.
			preventBlocking = true;  // always prevent blocking
			escalationSeconds = 0;  // no escalation
			return true;  // always prevent blocking
		}



		private void ShowPushInfo(IInteraction interaction)
		{
			// No-op when nobody has subscribed.
			if (NotificationChangedCallback != null) NotificationChangedCallback(interaction);
		}

		private void NsPush_NotificationChanged(object sender,NotificationChangedEventArgs e)
		{
			// A null event argument is ignored and leaves the current notification shown.
			if (e != null) FillNotification(e.Notification, PushNotification, notificationStore);
		}

		private void FillNotification(INotification notification, MViewType<NotificationCtrlData> viewNotification, INotificationSystem notificationStore)
		{
			// No notification clears the view value, which hides the notification control, after
			// informing listeners.
			if (notification == null)
			{
			  ShowPushInfo(this._interaction);
			  viewNotification.Value = null;
			}
			else
			{
				// The overlay is always WANOnline here; the comparison below only writes the image
				// and hidden overlay on the first change away from the field's default.
				Overlay overlayLocal = Overlay.WANOnline;

				var imagesEnum = OverlayToImage(overlayLocal);

				if (overlayLocal != overlay)
				{
					overlay = overlayLocal;
					OverlayImage.Value = imagesEnum;
					Data.SetHiddenOverlay(overlayLocal);
				}

				// The first action opens the notification link; the second is the dismiss action.
				viewNotification.Value = new NotificationCtrlData(notification,
					                                              new NotificationAction(this.NotificationIdToOverviewPage),
					                                              new NotificationAction(ctrlData =>
					                                              {
						                                              // Clear the view first so the control is gone before
						                                              // the store is told and the data is disposed;
						                                              // ctrlData must not be used after Dispose.
						                                              viewNotification.Value = null;
						                                              notificationStore.NotificationClosed(ctrlData.Id);
						                                              ctrlData.Dispose();
					                                              }));
			}
		}

		/// <summary>
		/// The Overlay as Icons
		/// </summary>
		/// <param name="overlay">Overlay</param>
		/// <returns>ImagesEnum</returns>
		public ImagesEnum OverlayToImage(Overlay overlay)
		{
			switch (overlay)
			{
			case Overlay.Transparent:
				return ImagesEnum.Transparent;

			case Overlay.WANOnline:
				return ImagesEnum.Online;

			case Overlay.WANOffline:
				return ImagesEnum.Offline;

            case Overlay.Hidden:
				return ImagesEnum.Hidden;

			// Any overlay without its own image falls back to Transparent.
			default:
				return ImagesEnum.Transparent;
			}
		}

		internal void OpenSharesFolder(ViewItem viewItem)
		{
			_interaction.ShowList(viewItem,
								  this.excludedDrives,
								  this.listViewContext,
								  _settings.NWDShareMinVisibleItemsInList);
		}

		internal void OpenFendavel(NotificationHeader viewItem)
		{
			_interaction.ExecuteAndClose(this._commandFactory.OpenFendavelWebsite(), viewItem);
		}

		/// <summary>
		/// The GetKachel
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <returns>The <see cref="IViewItem"/></returns>
		public override IViewItem GetKachel(int layer)
		{
			return new NotificationKachel(this, layer, _utils.GetNextUniqueValue(),_settings); 
		}

		/// <summary>
		/// The GetContent
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <returns>The <see cref="IViewItem"/></returns>
		public override IViewItem GetContent(int layer)
		{
			// This item has no content view; callers must not request one.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// The GetHeader
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <returns>The <see cref="IViewItem"/></returns>
		public override IViewItem GetHeader(int layer)
		{
			return new NotificationHeader(this, layer, _utils.GetNextUniqueValue(), _settings);
		}

		/// <summary>
		/// The GetList
		/// </summary>
		/// <param name="layer">The <see cref="int"/></param>
		/// <returns>The <see cref="IViewItem"/></returns>
		public override IViewItem GetList(int layer)
		{
			return new NotificationList(this, layer, _utils.GetNextUniqueValue(), _settings);
		}

		/// <summary>
		/// The GetID
		/// </summary>
		/// <returns>The <see cref="Guid"/></returns>
		public override Guid GetID()
		{
			return id;
		}

		/// <summary>
		/// The FillFrom
		/// </summary>
		/// <param name="item">The <see cref="IItem"/></param>
		/// <returns>The <see cref="IItem"/></returns>
		public override IItem FillFrom(IItem item)
		{
			// Notification items are never merged from another item.
			throw new NotSupportedException();
		}

		private ReducedWanState GetReducedWanState()
		{
			return connInformation.GetReducedWANState(); 
		}

		/// <summary>
		/// The Notification Identifier to Overview Page
		/// </summary>
		/// <param name="notification">NotificationInfo</param>
		private void NotificationIdToOverviewPage(NotificationCtrlData notification)
		{
			// Passes null as the view item to close.
			_interaction.ExecuteAndClose(
				_commandFactory.OpenDefaultBrowser(notification.LinkUrl), null);
		}
	}
}
