/*
 * Represents a gateway network device that plots its router's upload and download transfer rates
 * on two line charts, one for the tile and one for the header, and gates them on license and
 * detection state. A shared state record in stateDependendActions holds the license state, a
 * detected flag and the required feature flags; license events and EnableFeatures/DisableFeatures
 * change it. When the first view item is built, the bindings are created and the LineCharts and
 * BoxLog features are registered with callbacks that set up or tear down the transfer-rate feed in
 * boxLog. View items call StartUpdate and StopUpdate per feature, and Dispose removes the feed,
 * the registrations and the license subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ViewHelper;
using View.Controls;
using Interfaces;
using Utilities;
using Fendavel.CommonUtils;
using System.Windows;
using System.Net.Sockets;
using System.Windows.Media;

namespace Item
{
    public sealed class IGDItem : NetworkDeviceItem
    {
		#region declarations
		private ILicenseInformation licenseStateMachine;
        /// <summary>
        /// Fans each incoming TransferRate out to recipients keyed by feature name, each owning its
        /// own LineChartNormalizer, so both charts receive the same samples.
        /// </summary>
        private OneSourceMultipleRecipients<string, LineChartNormalizer, TransferRate> boxLog;
		private Interfaces.IIPMacAdaptor ipmacAdaptor;
		private IControlStateDependActions<FeatureStateNLicFeat> stateDependendActions;
		private volatile bool disposed;
		/// <summary>
		/// The tile binding is fed by the LineCharts recipient and the header binding by the BoxLog
		/// recipient (see mapBoxLog).
		/// </summary>
		private LineChartCtrlBinding lineChartBindingKachel;
		public LineChartCtrlBinding LineChartBindingKachel 
		{ 
			get{ return lineChartBindingKachel; }
			set{ lineChartBindingKachel = value; }
		}

		private LineChartCtrlBinding lineChartBindingHeader;
		public LineChartCtrlBinding LineChartBindingHeader 
		{ 
			get{ return lineChartBindingHeader; }
			set{ lineChartBindingHeader = value; }
		}

		public IGDNWDData IGDDataContainer
		{
			get { return (IGDNWDData)_dataContainer; }
		}

		#endregion

		#region Constructor & member

		public IGDItem(Interfaces.IPinning manager, Interfaces.IInteraction interaction, IViewContext listViewContext,
			IViewContext contentViewContext, IItemProvider contentItemProvider,ICommandFactory commandFactory,
            IGDNWDData dataContainer, IUtilities utils, ITraceFactory tFactory, IIPMacAdaptor ipmacAdaptor, ISettings settings,
			IItemProvider networkDeviceShareItemProvider, IControlStateDependendActionsFactory stateDependendFactory, ILicenseInformation licenseStateMachine)
			: base(manager, interaction, listViewContext, contentViewContext, contentItemProvider, commandFactory,
            dataContainer, utils, tFactory, settings, networkDeviceShareItemProvider,  ItemType.NetworkDeviceItem)
        {
			this.ipmacAdaptor = ipmacAdaptor;
			this.licenseStateMachine = licenseStateMachine;
			this._tracer = this._tFactory.GetDebugTracer(MethodBase.GetCurrentMethod().DeclaringType.Name);
			boxLog = new OneSourceMultipleRecipients<string, LineChartNormalizer,TransferRate>(this._tFactory);
			// The initial state has the item undetected, the license state Undefined, and both
			// LineCharts and InternetAccess as required flags, so the predicates can only pass
			// after detection and a real license state arrive.
			stateDependendActions = stateDependendFactory.Create<FeatureStateNLicFeat>(new FeatureStateNLicFeat() {
				ItemDetected = false,
				LicenseState = LicState.Undefined,
				LicenseFeatures = LicenseFeatures.LineCharts | LicenseFeatures.InternetAccess
			});
			// Deferred to the first view item; init must run first because the feature callbacks
			// and the license hint handlers write to the bindings it creates.
			_doWhenFirstViewItemIsConstructed += delegate {
				init ();
				ForCreateFeatureEnterDependendStates();
			};
        }

		private void init ()
		{
			LineChartBindingKachel = new LineChartCtrlBinding ();
			LineChartBindingHeader = new LineChartCtrlBinding ();
			LineChartBindingHeader.Description.Value = "DL/UL (MBit/Sek)";
			LineChartBindingHeader.ScaleMin.Value = "10";
		}

		/// <summary>
		/// Full view requires all three: the license state is one of the default-activated states,
		/// the item is detected, and the license grants the required feature flags; any missing
		/// condition yields false.
		/// </summary>
		private bool FullviewWithLicenseFeatures(FeatureStateNLicFeat s)
		{
			if (licenseStateMachine.DefaultActivatedStates.Contains (s.LicenseState)) 
			{
				if (s.ItemDetected) 
				{
					return licenseStateMachine.HasFeature(s.LicenseFeatures);
				}
			}
			return false;
		}


		private void enableFeaturesOnLicenseStateChanged(object sender, GenericEventArgs<LicState> GenericEventArgs)
		{
			_tracer.Writeline("lic state change: {0}", GenericEventArgs.Value.ToString());
			// Only LicenseState is replaced; ItemDetected and the required flags carry over
			// unchanged.
			stateDependendActions.ChangeState((state) =>
				{
					state.LicenseState = GenericEventArgs.Value;
					return state;
				});
		}

		/// <summary>
		/// The handler is subscribed before the current state is read, so a license change in
		/// between is still delivered rather than lost; the read seeds the state because the event
		/// only reports later changes.
		/// </summary>
		private void ForCreateFeatureEnterDependendStates()
		{ 
			SetupFeatureDependendState (FeatureNames.LineCharts);
			SetupFeatureDependendState (FeatureNames.BoxLog);

			licenseStateMachine.StateChanged += enableFeaturesOnLicenseStateChanged;
			stateDependendActions.ChangeState((s)=>{
				s.LicenseState = licenseStateMachine.GetLicState();
				return s;
			});

			// Hint handlers: a valid state hides the license hint on both charts, an invalid one
			// shows it; unlike FullviewWithLicenseFeatures this predicate ignores ItemDetected, so
			// the hint reflects the license alone.
			stateDependendActions.DoWhenValidOrNot (FeatureNames.LicenseHintAndValidatoin, 
				hideSurrogates, showSurrogates,
				(s)=>{
					return licenseStateMachine.IsDefaultActivatedState(s.LicenseState) ? licenseStateMachine.HasFeature(s.LicenseFeatures) : false;
				}
			);
		}

		/// <summary>
		/// Identity mapping, so registration, activation, deactivation and deregistration all use
		/// the raw feature name.
		/// </summary>
		private string NetworkDeviceStateFeatureMapper(string input)
		{
			return input;
		}

		/// <summary>
		/// On activation both features pass the same device ID key to SetupIfNecessary and
		/// TearDownIfPossible, so the feed built by mapBoxLog is shared by LineCharts and BoxLog.
		/// On deactivation the chart history is reset only for the Disabled type; the feature's
		/// updates are always stopped and a teardown is always attempted.
		/// </summary>
		private void SetupFeatureDependendState(string featureName)
		{
			stateDependendActions.RegisterStateDependendFeature (NetworkDeviceStateFeatureMapper (featureName),
				() => {
					boxLog.SetupIfNecessary (DataContainer.ID.Value.ToString(),mapBoxLog);
					boxLog.StartUpdateFor(featureName);
				},
				(type) => {
					if(type == FeatureDeactivationType.Disabled)
					{
						resetLineChartNormalizer();
					}
					boxLog.StopUpdateFor(featureName);
					//in any case
					boxLog.TearDownIfPossible(DataContainer.ID.Value.ToString(), tearDownBoxLog);
				},
				(s)=>{
					return FullviewWithLicenseFeatures(s);
				}
			);
		}

		private void showSurrogates()
		{
			LineChartBindingHeader.ShowLicenseHint.Value = true;
			LineChartBindingKachel.ShowLicenseHint.Value = true;
		}

		private void hideSurrogates()
		{
			LineChartBindingHeader.ShowLicenseHint.Value = false;
			LineChartBindingKachel.ShowLicenseHint.Value = false;
		}

		private void resetLineChartNormalizer()
		{
			boxLog.DoOnAllContexts (n => n.Reset());
		}

		private void tearDownFeatureDependendState (string featureName)
		{
			stateDependendActions.DeregisterStateDependendFeature (NetworkDeviceStateFeatureMapper (featureName));
		}



		/// <summary>
		/// Runs only if a view item was shown, which is the same condition under which the features
		/// and the license subscription were registered.
		/// </summary>
		private void tearDownSelf()
		{
			DoOnlyIfViewItemShown(() => {
				tearDownFeatureDependendState(FeatureNames.LineCharts);
				tearDownFeatureDependendState(FeatureNames.BoxLog);
				licenseStateMachine.StateChanged -= enableFeaturesOnLicenseStateChanged;
				stateDependendActions.DeregisterDoWhenValidOrNot(FeatureNames.LicenseHintAndValidatoin);
			});
		}

		/// <summary>
		/// The finalizer queues Dispose onto the GUI dispatcher rather than running it on the
		/// finalizer thread; the volatile flag makes repeated calls return early.
		/// </summary>
		~IGDItem()
		{
		 	if (_utils != null)
		 		_utils.DoOnGuiDispatcher(Dispose);
		}
        #endregion

		#region BoxLog

		/// <summary>
		/// Both recipients use two lines coloured Upload then Download; each sample becomes the
		/// entry [Up, Down], matching the order of lines returned by returnCachedLineChartEntries.
		/// The device ID subscription and the reset handler are undone in tearDownBoxLog.
		/// </summary>
		private void mapBoxLog()
		{
			boxLog.AddRecipient(FeatureNames.LineCharts, LineChartNormalizer.CreateNormalizerForLines(lineChartBindingKachel,
				new List<System.Windows.Media.Color>() {LinechartCtrlColors.Upload, LinechartCtrlColors.Download},
				returnCachedLineChartEntries, this._tFactory, this._utils), 
				(pA, item) => {
					pA.AddEntry(new [] {item.Up, item.Down});
				});
			boxLog.AddRecipient(FeatureNames.BoxLog, LineChartNormalizer.CreateNormalizerForLines(lineChartBindingHeader,
				new List<System.Windows.Media.Color>() {LinechartCtrlColors.Upload, LinechartCtrlColors.Download},
				returnCachedLineChartEntries, this._tFactory, this._utils), 
				(pA, item) => {
					pA.AddEntry(new [] {item.Up, item.Down});
				});

			ipmacAdaptor.RegisterForRouterTransferrate(AddLineChartNormalizerItem, this.DataContainer.ID.Value);
			ipmacAdaptor.SourceResetted += onSourceResetted;
		}

		private void onSourceResetted(object sender, EventArgs e)
		{
			resetLineChartNormalizer();
		}

		/// <summary>
		/// Splits the cached rates into two parallel lists, uploads at index 0 and downloads at
		/// index 1. For example, cached rates (1, 5) and (2, 6) give [[1, 2], [5, 6]], and an empty
		/// cache gives two empty lists.
		/// </summary>
		private List<List<double>> returnCachedLineChartEntries()
		{
			List<TransferRate> cachedEntries = ipmacAdaptor.GetCachedRouterTransferRateEntries(IGDDataContainer.ID.Value);
			return cachedEntries.Aggregate(new List<List<double>>() { new List<double>(), new List<double>() },
				(lines, rate) => {
					lines[0].Add(rate.Up);
					lines[1].Add(rate.Down);
					return lines;
				});
		}

		/// <summary>
		/// Reverses mapBoxLog: it unsubscribes the reset handler and the rate callback, then
		/// removes both recipients.
		/// </summary>
		private void tearDownBoxLog()
		{
			ipmacAdaptor.SourceResetted -= onSourceResetted;
			ipmacAdaptor.Unregister (this.DataContainer.ID.Value, AddLineChartNormalizerItem);
			boxLog.RemoveRecipient(FeatureNames.BoxLog);
			boxLog.RemoveRecipient(FeatureNames.LineCharts);
		}

		/// <summary>
		/// Called by view items; the activation callback registered in SetupFeatureDependendState
		/// runs under control of that feature's state predicate.
		/// </summary>
		public void StartUpdate(string feature)
		{
			stateDependendActions.ActivateStateDependendFeature(NetworkDeviceStateFeatureMapper(feature));
		}

		public void StopUpdate(string feature)
		{
			stateDependendActions.DeactivateStateDependendFeature(NetworkDeviceStateFeatureMapper(feature));
		}

		private void tearDownBoxLogIfNecessary()
		{
			boxLog.TearDownIfPossible(this.IGDDataContainer.ID.Value.ToString(), tearDownBoxLog);
		}
		/// <summary>
		/// Rate callback registered with the adaptor; every sample goes to all current recipients.
		/// </summary>
		private void AddLineChartNormalizerItem(double up, double down)
		{
			boxLog.NewData(new TransferRate(up, down));
		}
		#endregion
		/// <summary>
		/// The flag makes repeated calls, including the one the finalizer queues, return early. The
		/// feed is torn down before the feature registrations and the license subscription are
		/// removed.
		/// </summary>
		public override void Dispose()
        {
			if(disposed)
				return;
			
			boxLog.TearDownIfPossible(this.IGDDataContainer.ID.Value.ToString(), tearDownBoxLog);
			tearDownSelf ();
			disposed = true;
            base.Dispose(); 
        }

		#region view item creation
		/// <summary>
		/// Each view item kind gets a fresh unique ID from the utilities.
		/// </summary>
		public override IViewItem GetList(int layer)
        {
            return new IGDNWDList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetHeader(int layer)
        {
            return new IGDNWDHeader(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new IGDNWDContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetKachel(int layer)
        {
            return new IGDNWDKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }
		#endregion
        public override void SetDetectionState(ItemDetectionState state)
        {
            this.DataContainer.SetDetectionState(state);
        }

		/// <summary>
		/// Forbidden is judged on the feature flags alone, whatever the license state or detection.
		/// </summary>
		public override bool IsItemLicenseFeatureForbidden()
		{
			FeatureStateNLicFeat state = stateDependendActions.GetState ();
			bool result = !licenseStateMachine.HasFeature (state.LicenseFeatures);

			return result;
		}
		/// <summary>
		/// The out value is set to zero first, so it is assigned even on the early return; the item
		/// counts as blocked only when the license reports a positive escalation time.
		/// </summary>
		public override bool IsItemLicenseFeatureBlocked(out int escalationSeconds)
		{   
			escalationSeconds = 0;
			if (null == stateDependendActions) { return false; }
			FeatureStateNLicFeat state = stateDependendActions.GetState ();

			escalationSeconds = licenseStateMachine
				.EscalationSecondsFromFeature (state.LicenseFeatures);
			return escalationSeconds > 0;
		}

        /// <summary>
        /// Detection is one of the conditions in FullviewWithLicenseFeatures; DisableFeatures
        /// clears it again.
        /// </summary>
        public override void EnableFeatures()
        {
			stateDependendActions.ChangeState ((s) => {
				s.ItemDetected = true; 
				return s;
			});
        }

        public override void DisableFeatures()
        {
			stateDependendActions.ChangeState ((s) => {
				s.ItemDetected = false; 
				return s;
			});
        }
    }
}
