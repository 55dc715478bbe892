/*
 * Turns connection-state, license, overlay and update-check events into values on MainItemData,
 * which the tile view from GetKachel receives. The status image is the highest of three overlays:
 * the combined license overlay, a connection overlay set by the online-state handlers, and Success
 * when an update is available. The line chart is a license-gated feature in a feature state
 * machine. Its activation sets up a normalizer recipient and registers for transfer-rate samples,
 * and deactivation stops and tears these down. New connections, lost signal and no-cache
 * deactivation clear the rate cache and reset the chart.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Media;

using Interfaces;
using View.Controls;
using Utilities;
using View.Helper;
using Fendavel.Transferrate;
using Fendavel.CommonUtils;

namespace Item
{
    public sealed class MainItem : BaseItem
    {
        #region fields

        // Actions
        IItemProvider _cLContentItemProvider;
        ICommandFactory _commandFactory;
        MainItemData _innerData;
        IViewContext _clContext;

        // Connections
        IRegisterForTransferRateWithCache _transferRate;
        Dispatcher _uiDispatcher;
        ConnectionTypeImageSelector urConnectionTypeImageSelector;
        /// <summary>
        /// Fans TransferRate samples out to normalizers. Setup and teardown use the key "MainItem",
        /// and the chart recipient uses the key "LineChart".
        /// </summary>
        OneSourceMultipleRecipients<string, LineChartNormalizer, TransferRate> _lineChartLinker;

        // Information sources
        ILicensingCombinedOverlay _combinedOverlay;
        /// <summary>
        /// Last overlay chosen by an online-state handler. It is stored so later license or update
        /// events merge the current connection overlay.
        /// </summary>
        Overlay _connectionOverlay;
        IGatewayInformationSource _gateWaySource;

        // State
        IControlStateDependActions<FeatureStateNLicFeat> _featureStateMachine;
        ILicenseInformation _licenseStateMachine;
        INMUpdateManager _updateManager;

        #endregion

        #region constructor / destructor

        public MainItem(IPinning manager,
                        IInteraction interaction,
                        IViewContext listViewContext,
                        IItemProvider contentItemProvider,
                        ICommandFactory commandFactory,
                        IUtilities utilities,
                        ITraceFactory tFactory,
                        IRegisterForTransferRateWithCache transferRate,
                        ISettings settings,
                        IConnectionInformationStateMachine connInformationStateMachine,
                        ILicensingCombinedOverlay combinedOverlay,
                        IGatewayInformationSource gateWaySource,
                        IControlStateDependendActionsFactory stateDependendFactory,
                        ILicenseInformation licenseStateMachine,
                        INMUpdateManager nmUpdateManager)
            : base(manager, interaction, utilities, tFactory, settings, ItemType.Main)
        {
            // Overlays
            _combinedOverlay = combinedOverlay;

            // helper
            urConnectionTypeImageSelector = new ConnectionTypeImageSelector();

			// Actions
			_commandFactory = commandFactory;
            _cLContentItemProvider = contentItemProvider;

            // Information sources
            _gateWaySource = gateWaySource;

            // Context
            _clContext = listViewContext;

            // Connections
            _tracer = tFactory.GetDebugTracer("ERROR: MainItem: ");
            _transferRate = transferRate;
            _uiDispatcher = Dispatcher.CurrentDispatcher;

            // State
            _featureStateMachine = stateDependendFactory.Create<FeatureStateNLicFeat>(new FeatureStateNLicFeat()
                { ItemDetected = false, LicenseState = LicState.Waiting, LicenseFeatures = LicenseFeatures.LineChart }
            );
            _licenseStateMachine = licenseStateMachine;
            _updateManager = nmUpdateManager;

            // Model + decoupling
            Data = new MainItemData();

            // default values
            Data.KachelContent.Value = "no data";
            Data.OnlineImage.Value = ImagesEnum.C99;
            Data.OnlineNetworkTypeImage.Value = ImagesEnum.Blank;
            Data.StateImage.Value = ImagesEnum.B33;
            Data.SetHiddenOverlayInfo();

            // Subscribed once Data exists, so an event raised now finds it.
            _combinedOverlay.OverlayChanged += new EventHandler<OverlayEventArgs>(combinedOverlay_OverlayChanged);
            _updateManager.UpdateCheckStateChanged += new EventHandler<GenericEventArgs<INMUpdateCheckState>>(_updateManager_UpdateCheckStateChanged);

            // get connection information after everything else
            IConnectionInformation conInfo = connInformationStateMachine.GetConnectionInformation();
            conInfo.SignalUpWithFullInformation += new EventHandler<ConnectionSignalEventArgs>(conInfo_SignalUpWithFullInformation);
            conInfo.SignalUp += new EventHandler<ConnectionSignalEventArgs>(conInfo_SignalUp);
            // Signal loss and missing information share one path, which resets the chart and falls
            // back to the default route for the network-type image.
            conInfo.SignalDown += delegate { setConnectionNoInformation(); };
            conInfo.SignalNoInformation += delegate { setConnectionNoInformation(); };

            // initial connection information
            connInformationStateMachine.StateUnknown += delegate { setOnlineStateUnknown(); };
            connInformationStateMachine.StateServiceUnavailable += delegate { setOnlineStateNotWorking(); };
            connInformationStateMachine.StateOfflineNMAvailable += delegate { setOnlineStateOffline(); };
            connInformationStateMachine.StateOfflineNMUnavailable += delegate { setOnlineStateOffline(); };
            connInformationStateMachine.StateOnline += setOnlineStateOnline;
            connInformationStateMachine.StateOnlineFullInformation += setOnlineStateOnlineFullInformation;

            // Line Chart binding array
            _lineChartLinker = new OneSourceMultipleRecipients<string, LineChartNormalizer, TransferRate>(_tFactory);

            // The binding must exist before the feature registration, because the licensed and
            // unlicensed reactions write into Data.LineChartBinding.
            createLineChartBinding();
            createLineChartLicenseHintBinding();

            // state dependend reaction
            _featureStateMachine.DoWhenValidOrNot(FeatureOwner.LineChart.ToString(), delegate { setLineChartLicensed(); }, delegate { setLineChartUnlicensed(); }, isItemValid);
        }

        #endregion

        #region properties

        public MainItemData Data
        {
            get { return _innerData; }
            set { _innerData = value; }
        }

        #endregion

        #region methods

        #region event handling

        /// <summary>
        /// Takes the update flag from the event instead of querying the manager. A null event or
        /// value is ignored.
        /// </summary>
        void _updateManager_UpdateCheckStateChanged(object sender, GenericEventArgs<INMUpdateCheckState> e)
        {
            if (e == null || e.Value == null) return;
            updateMainItemOverlay(_combinedOverlay.GetOverlay(), _connectionOverlay, e.Value.UpdateAvailable);
        }

        /// <summary>
        /// Uses the overlay carried by the event, but queries the manager for the update flag.
        /// </summary>
        void combinedOverlay_OverlayChanged(object sender, OverlayEventArgs e)
        {
            INMUpdateCheckState updateState = _updateManager.GetUpdateCheckState();
            updateMainItemOverlay(e.Overlay, _connectionOverlay, updateState.UpdateAvailable);
        }

        void updateMainItemOverlay(Overlay combinedOverlay, Overlay connectionOverlay)
        {
            INMUpdateCheckState updateState = _updateManager.GetUpdateCheckState();
            updateMainItemOverlay(combinedOverlay, connectionOverlay, updateState.UpdateAvailable);
        }

        /// <summary>
        /// Merges the combined and connection overlays first, then the update overlay, keeping
        /// whichever GetHigherOverlay ranks higher each time. The image and the hidden overlay are
        /// set from the same result, so they agree.
        /// </summary>
        void updateMainItemOverlay(Overlay combinedOverlay, Overlay connectionOverlay, bool updateAvailable)
        {
            Overlay updateOverlay = updateAvailable ? Overlay.Success : Overlay.None;
            Overlay higherOverlay = _combinedOverlay.GetHigherOverlay(combinedOverlay, connectionOverlay);

            higherOverlay = _combinedOverlay.GetHigherOverlay(higherOverlay, updateOverlay);

            Data.StateImage.Value = _combinedOverlay.OverlayToImage(higherOverlay);
            Data.SetHiddenOverlay(higherOverlay);
        }

        /// <summary>
        /// Each state handler stores its connection overlay before merging, so later overlay or
        /// update events reuse it.
        /// </summary>
        void setOnlineStateUnknown()
        {
            _connectionOverlay = Overlay.Error;
            updateMainItemOverlay(_combinedOverlay.GetOverlay(), _connectionOverlay);
            Data.OnlineImage.Value = ImagesEnum.C99;
            setOnlineNetworkTypeImageBlank();
        }

        /// <summary>
        /// Leaves the network-type image alone, because the SignalUp handlers set it.
        /// </summary>
        void setOnlineStateOnline(object sender, EventArgs e)
        {
            _connectionOverlay = Overlay.None;
            updateMainItemOverlay(_combinedOverlay.GetOverlay(), _connectionOverlay);
            Data.OnlineImage.Value = ImagesEnum.C96;
        }

        void setOnlineStateOnlineFullInformation(object sender, EventArgs e)
        {
            // The transfer rate handler is registered by createNormalizerForLineChart alone.
            _connectionOverlay = Overlay.None;
            updateMainItemOverlay(_combinedOverlay.GetOverlay(), _connectionOverlay);
            Data.OnlineImage.Value = ImagesEnum.C96;
        }

        /// <summary>
        /// Offline uses a Success connection overlay, not Error.
        /// </summary>
        void setOnlineStateOffline()
        {
            _connectionOverlay = Overlay.Success;
            updateMainItemOverlay(_combinedOverlay.GetOverlay(), _connectionOverlay);
            Data.OnlineImage.Value = ImagesEnum.C98;
            setOnlineNetworkTypeImageBlank();
        }

        void setOnlineStateNotWorking()
        {
            _connectionOverlay = Overlay.Error;
            updateMainItemOverlay(_combinedOverlay.GetOverlay(), _connectionOverlay);
            Data.OnlineImage.Value = ImagesEnum.C97;
            setOnlineNetworkTypeImageBlank();
        }
        #endregion

        #region control creation

        void createLineChartBinding()
        {
            Data.LineChartBinding = new LineChartCtrlBinding();
        }

        #endregion

        #region ItemInterface

        /// <summary>
        /// Checks only whether the license contains the requested feature. isItemValid also
        /// requires a default-activated license state.
        /// </summary>
        public override bool IsItemLicenseFeatureForbidden()
        {
            FeatureStateNLicFeat state = _featureStateMachine.GetState();
            return !_licenseStateMachine.HasFeature(state.LicenseFeatures);
        }

        /// <summary>
        /// Always claims an override, with blocking not prevented and an escalation of 5 seconds.
        /// The caller interprets these values.
        /// </summary>
        public override bool HasItemOverride4InvalidLicenseState(out bool preventBlocking, out int escalationSeconds)
        {
            preventBlocking = false;
            escalationSeconds = 5;
            return true;
        }

        #endregion

        #region content / statemachine

        /// <summary>
        /// Subscribes to license changes and seeds the feature state with the current license
        /// state. It then registers the LineChart feature, with start and release callbacks gated
        /// by isItemValid.
        /// </summary>
        void createLineChartLicenseHintBinding()
        {
            _licenseStateMachine.StateChanged += new EventHandler<GenericEventArgs<LicState>>(_licenseStateMachine_StateChanged);
            _featureStateMachine.ChangeState((state) => { state.LicenseState = _licenseStateMachine.GetLicState(); return state; });
            _featureStateMachine.RegisterStateDependendFeature(FeatureOwner.LineChart.ToString(),
                                                               delegate { this.StartResourceAllocation(); },
                                                               (preDeactivation) => { this.releaseRessources(preDeactivation); },
                                                               isItemValid);
        }

        /// <summary>
        /// Valid only when the license state is default-activated and the feature is licensed. An
        /// activated state that lacks LineChart gives false, as does any non-activated state.
        /// </summary>
        bool isItemValid(FeatureStateNLicFeat state)
        {
            if (_licenseStateMachine.IsDefaultActivatedState(state.LicenseState))
                return _licenseStateMachine.HasFeature(state.LicenseFeatures);
            return false;
        }

        /// <summary>
        /// Copies each license change into the feature state, so later validity checks see it.
        /// </summary>
        void _licenseStateMachine_StateChanged(object sender, GenericEventArgs<LicState> e)
        {
            _tracer.Writeline("LineChart _licenseStateMachine_StateChanged -> {0} ", e.Value.ToString());
            _featureStateMachine.ChangeState(x => { x.LicenseState = e.Value; return x; });
        }

        /// <summary>
        /// Reverses createLineChartLicenseHintBinding: it deregisters the feature and its hint
        /// reaction, then unsubscribes from license changes.
        /// </summary>
        void destroyLineChartLicenseHintBinding()
        {
            _featureStateMachine.DeregisterStateDependendFeature(FeatureOwner.LineChart.ToString());
            _featureStateMachine.DeregisterDoWhenValidOrNot(FeatureOwner.LineChart.ToString());
            _licenseStateMachine.StateChanged -= _licenseStateMachine_StateChanged;
        }

        private void setLineChartLicensed()
        {
            Data.LineChartBinding.ShowLicenseHint.Value = false;
        }

        private void setLineChartUnlicensed()
        {
            Data.LineChartBinding.ShowLicenseHint.Value = true;
        }

        /// <summary>
        /// Only asks the state machine to activate. Allocation happens in StartResourceAllocation
        /// when the registered start callback runs.
        /// </summary>
        public void StartLineGraph(string which)
        {
            _featureStateMachine.ActivateStateDependendFeature(FeatureOwner.LineChart.ToString());
        }

        internal void stopLineGraph(string which)
        {
            _featureStateMachine.DeactivateStateDependendFeature(FeatureOwner.LineChart.ToString());
        }

        /// <summary>
        /// createNormalizerForLineChart runs only if the "MainItem" setup is not already in place.
        /// Updates for the chart recipient start either way.
        /// </summary>
        private void StartResourceAllocation()
        {
            _lineChartLinker.SetupIfNecessary("MainItem", createNormalizerForLineChart);
            _lineChartLinker.StartUpdateFor("LineChart");
        }

        /// <summary>
        /// A NoCache deactivation clears cached rates and resets normalizers first, so a later
        /// start begins empty. Other deactivation types keep the cache.
        /// </summary>
        private void releaseRessources(FeatureDeactivationType type)
        {
            if (type == FeatureDeactivationType.NoCache)
                restartLineChart();
            _lineChartLinker.StopUpdateFor("LineChart");
            _lineChartLinker.TearDownIfPossible("MainItem", destroyLineCharSetup);
        }

        /// <summary>
        /// Seeds the chart from cached rates: list 0 collects Up and list 1 collects Down, in cache
        /// order. For example, cached (1,4),(2,5) gives [[1,2],[4,5]]. An empty cache gives two
        /// empty lists.
        /// </summary>
        private List<List<double>> emptyLists()
        {
            List<TransferRate> transferRates = _transferRate.GetCachedRates();
            return transferRates.Aggregate(new List<List<double>>() { new List<double>(), new List<double>() }, (x, trans) => { x[0].Add(trans.Up); x[1].Add(trans.Down); return x; });
        }

        /// <summary>
        /// The colors follow the same upload-then-download order as emptyLists. Each TransferRate
        /// becomes one AddEntry(up, down).
        /// </summary>
        private void createNormalizerForLineChart()
        {
            _lineChartLinker.AddRecipient("LineChart",
                                          LineChartNormalizer.CreateNormalizerForLines(Data.LineChartBinding,
                                                                                       new List<System.Windows.Media.Color>()
                                                                                        {
                                                                                            LinechartCtrlColors.Upload,
                                                                                            LinechartCtrlColors.Download
                                                                                        }, emptyLists,
                                                                                       _tFactory, _utils),
                                        (linechart, info) => { linechart.AddEntry(info.Up, info.Down); });

            // Setup Data Transfer
            _transferRate.RegisterWithSource(new BwInfoHandler(dataFromTransferRate), _tracer, error, "MainItem");
        }

        /// <summary>
        /// Passed as the error callback to RegisterWithSource.
        /// </summary>
        static void error(Exception e)
        {
        }

        /// <summary>
        /// Clears the cache before resetting, so normalizers that reseed from emptyLists start
        /// empty.
        /// </summary>
        private void restartLineChart()
        {
            _transferRate.ClearCache();

            _lineChartLinker.DoOnAllContexts((normalizer) => { normalizer.Reset(); });
        }

        /// <summary>
        /// Unregistering the handler first stops NewData calls before the recipient is removed.
        /// </summary>
        private void destroyLineCharSetup()
        {
            _transferRate.UnregisterFromSource(dataFromTransferRate);
            _lineChartLinker.RemoveRecipient("LineChart");
        }

        /// <summary>
        /// Each sample from the source is wrapped and handed to the linker, which passes it to its
        /// recipients.
        /// </summary>
        private void dataFromTransferRate(double up, double down)
        {
            _lineChartLinker.NewData(new TransferRate(up, down));
        }

        #endregion

        #region network type

        /// <summary>
        /// Only a new connection resets the chart. The network-type image is refreshed on every
        /// signal from the connection's wide-area and local-area types.
        /// </summary>
        void conInfo_SignalUpWithFullInformation(object sender, ConnectionSignalEventArgs e)
        {
            if(e.NewConnection)
                restartLineChart();

			Data.OnlineNetworkTypeImage.Value = urConnectionTypeImageSelector.GetImage(e.Connection.GetWideAreaConnectionType(), 
				                        e.Connection.GetLocalAreaConnectionType());
        }

        /// <summary>
        /// Always resets the chart. If the default route has no connection, or one with an empty
        /// name, the image is blanked. Otherwise the image is chosen from that connection's types.
        /// </summary>
        private void setConnectionNoInformation()
        {
            restartLineChart();

            IConnection conInfo = _gateWaySource.GetDefaultRoute().ConnectionInfo;
            if (conInfo == null || String.IsNullOrEmpty(conInfo.GetName()))
            {
                setOnlineNetworkTypeImageBlank();
                return;
            }

			Data.OnlineNetworkTypeImage.Value = urConnectionTypeImageSelector.GetImage(
                conInfo.GetWideAreaConnectionType(), conInfo.GetLocalAreaConnectionType());
        }

        void conInfo_SignalUp(object sender, Interfaces.ConnectionSignalEventArgs e)
        {
            if (e.NewConnection)
                restartLineChart();

            Data.OnlineNetworkTypeImage.Value = urConnectionTypeImageSelector.GetImage(e.Connection.GetWideAreaConnectionType(), e.Connection.GetLocalAreaConnectionType());
        }

        private void setOnlineNetworkTypeImageBlank()
        {
            Data.OnlineNetworkTypeImage.Value = ImagesEnum.Blank;
        }

        #endregion

        #region commands to transform to the next states

        #region item

        /// <summary>
        /// Opens the content list using the item provider and view context given at construction,
        /// with the settings' minimum visible item count.
        /// </summary>
        public void ShowContentCommand(IViewItem viewItem)
        {
            _interaction.ShowList(viewItem, _cLContentItemProvider, _clContext, _settings.DefaultMinVisibleItemsInList);
        }

        #endregion

        #endregion

        #region IItem

        /// <summary>
        /// The tile is the only view this item builds. GetContent and GetList throw
        /// InvalidOperationException.
        /// </summary>
        public override IViewItem GetKachel(int layer)
        {
            return new MainKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            throw new InvalidOperationException();
        }


        public override IViewItem GetList(int layer)
        {
            throw new InvalidOperationException();
        }

        #endregion

        #region IIdentification

        /// <summary>
        /// Fixed per instance, so GetID stays stable for the item's lifetime.
        /// </summary>
        Guid _myID = Guid.NewGuid();
        public override Guid GetID()
        {
            return _myID;
        }

        #endregion

        #region ICopy

        public override IItem FillFrom(IItem item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region output

        public override string ToString()
        {
            return "MainItem";
        }

        #endregion

        #endregion
    }
}
