/*
 * Specializes the network device item for routers: besides the inherited behavior, it drives two
 * throughput line charts fed by transfer-rate callbacks from an IP/MAC adaptor. Chart updates run
 * as the state-dependent features Download and Upload. Whether they run depends on a state that
 * combines detection, license state and licensed features, and EnableFeatures, DisableFeatures and
 * license change events update it. Setup waits until the first view item is built, which creates
 * the chart bindings and registers the features. Activating a feature sets up the source cache and
 * adaptor registration, deactivation may tear them down, and Dispose tears down and deregisters.
 */
namespace Item
{
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using Fendavel.CommonUtils;
  using Interfaces;
  using Utilities;
  using View.Controls;
  using System.Windows.Media;

  /// <summary>
  /// Concrete Router Item Class.
  /// </summary>
  public sealed class RouterItem : NetworkDeviceItem
  {
    /// <summary>
    /// Keyed by feature name; each TransferRate pushed in is handed to the normalizer registered
    /// for a feature, and setup and teardown are keyed by the router ID string.
    /// </summary>
    private OneSourceMultipleRecipients<string, LineChartNormalizer, TransferRate> _sourceCache;
    private IIPMacAdaptor                                   _ipmacAdaptor;
    /// <summary>
    /// Holds the current FeatureStateNLicFeat and runs the activation or deactivation actions of
    /// registered features, using each feature's validity check.
    /// </summary>
    private IControlStateDependActions<FeatureStateNLicFeat> _stateDependActions;
    private ILicenseInformation                             _licenseInformation;
    /// <summary>
    /// Volatile because Dispose runs either from a direct call or from the GUI dispatcher after the
    /// finalizer queues it.
    /// </summary>
    private volatile bool                                   _disposed;

    public RouterItem(IPinning                        manager,
                      IInteraction                    interaction,
                      IViewContext                    listViewContext,
                      IViewContext                    contentViewContext,
                      IItemProvider                   contentItemProvider,
                      ICommandFactory                 commandFactory,
                      RouterNWDData                   dataContainer,
                      IUtilities                      utils,
                      ITraceFactory                   tFactory,
                      ISettings                       settings,
                      IIPMacAdaptor                   ipmacAdaptor,
                      IItemProvider                   networkDeviceShareItemProvider,
                      IControlStateDependendActionsFactory stateDependendFactory,
                      ILicenseInformation             licenseStateMachine)
                   : base(manager, interaction, listViewContext, contentViewContext, contentItemProvider, commandFactory,
                     dataContainer, utils, tFactory, settings, networkDeviceShareItemProvider, ItemType.RouterItem)
    {
      _ipmacAdaptor = ipmacAdaptor;
      // Replaces the tracer set by the base constructor, so trace lines carry this class name.
      _tracer = _tFactory.GetDebugTracer("RouterItem");
      _sourceCache = new OneSourceMultipleRecipients<string, LineChartNormalizer, TransferRate>(_tFactory);
      _licenseInformation = licenseStateMachine;
      // Initial state: not detected, unlicensed, license feature Router. CheckStateIsValid returns
      // false for it because ItemDetected is false.
      _stateDependActions = stateDependendFactory.Create<FeatureStateNLicFeat>(
                                  new FeatureStateNLicFeat { ItemDetected = false, 
                                                              LicenseState = LicState.Unlicensed,
                                                              LicenseFeatures = LicenseFeatures.Router } );
      // The bindings are created before the features register, because activation via
      // SetLineChartColors and the license hint callbacks write to LineChartBindingHeader and
      // LineChartBindingKachel.
      _doWhenFirstViewItemIsConstructed += () =>
      {
        InstatiateLineChartBindings();
        RegisterAllStateDependentActionsToState();
      };
    }

    public LineChartCtrlBinding LineChartBindingKachel { get; set; }
    public LineChartCtrlBinding LineChartBindingHeader { get; set; }

    public RouterNWDData Data
    { get { return (RouterNWDData)_dataContainer; } }

    /// <summary>
    /// Forbidden whenever the license lacks the feature held in the current state, whatever the
    /// license state or detection.
    /// </summary>
    public override bool IsItemLicenseFeatureForbidden()
    {
      var state = _stateDependActions.GetState();
      var result = !_licenseInformation.HasFeature(state.LicenseFeatures);
      return result;
    }

    public override bool IsItemLicenseFeatureBlocked(
      #pragma warning disable 1573
      out int escalationSeconds)
      #pragma warning restore 1573
    {
      // Zero is set first so the out value is defined on the early return. A positive escalation
      // marks the feature as blocked: 30 returns true with 30 seconds, and 0 returns false.
      escalationSeconds = 0;
      if (_stateDependActions == null)
        return false;
      var state = _stateDependActions.GetState();
      escalationSeconds = _licenseInformation.EscalationSecondsFromFeature(state.LicenseFeatures);
      return escalationSeconds > 0;
    }

    /// <summary>
    /// Activation check for both chart features: true only when the license state is one of the
    /// default activated states, the router is detected and the license has the feature; any other
    /// combination gives false.
    /// </summary>
    private bool CheckStateIsValid(FeatureStateNLicFeat state)
    {
      if (_licenseInformation.DefaultActivatedStates.Contains(state.LicenseState))
      {
        if (state.ItemDetected)
        {
          return _licenseInformation.HasFeature(state.LicenseFeatures);
        }
      }
      return false;
    }

    private void OnLicStateChanged(object sender, GenericEventArgs<LicState> e)
    {
      _tracer.Writeline("LicState changed to {0}", e.Value.ToString());
      // Only LicenseState is replaced; ItemDetected and LicenseFeatures keep their current values.
      _stateDependActions.ChangeState(state => {state.LicenseState = e.Value; return state;});
    }

    private void InstatiateLineChartBindings()
    {
      // The header chart gets a throughput description and a fixed minimum scale label of 0; the
      // tile chart keeps the binding's defaults.
      LineChartBindingHeader = new LineChartCtrlBinding()
      {
        Description = {Value = Resources.Resources.R_CTRL_THROUGHPUT2},
        ScaleMin = { Value = $"0"}
      };
      LineChartBindingKachel = new LineChartCtrlBinding();
    }

    /// <summary>
    /// The finalizer queues Dispose onto the GUI dispatcher; the _disposed flag keeps it to a single run.
    /// </summary>
    ~RouterItem()
    {
      // Without a utilities object nothing is queued, and Dispose does not run from the finalizer.
      if (_utils != null)
        _utils.DoOnGuiDispatcher(Dispose);
    }

    private void RegisterAllStateDependentActionsToState()
    {
      // Both chart features are registered before the license event is subscribed and before the
      // current license state is written into the state.
      RegisterStateDependendFeature(Features.Download);
      RegisterStateDependendFeature(Features.Upload);
      _licenseInformation.StateChanged += OnLicStateChanged;
      _stateDependActions.ChangeState(state => CalcStateLicFeat(state));
      // Chooses whether the license hint shows: OnStateValid hides it on both charts and
      // OnStateInvalid shows it. CheckLicenseIsValid decides, and unlike CheckStateIsValid it
      // ignores detection.
      _stateDependActions.DoWhenValidOrNot(Keys.ShowWhenViewItemIsValidKey, OnStateValid, OnStateInvalid, CheckLicenseIsValid);
    }

    private string MapToFeature(string feature)
    {
      // Returns the name unchanged, so the feature names in Features are used directly as
      // state-dependent keys.
      return feature;
    }

    private void RegisterStateDependendFeature(string feature)
    {
      _stateDependActions.RegisterStateDependendFeature(MapToFeature(feature),
                                                        () =>
                                                        {
                                                          // Activation: SetupIfNecessary is keyed by the
                                                          // router ID string and gets SetLineChartColors as
                                                          // its setup step; then updates start for this
                                                          // feature's recipient.
                                                          _sourceCache.SetupIfNecessary(DataContainer.ID.Value.ToString(),
                                                                                        SetLineChartColors);
                                                          _sourceCache.StartUpdateFor(feature);
                                                        },
                                                        deactivationType =>
                                                        {
                                                          // On a partial deactivation this feature's chart data
                                                          // is cleared; on a complete deactivation it is left
                                                          // alone, since teardown follows.
                                                          if (deactivationType != FeatureDeactivationType.CompletelyDeactivate)
                                                            _sourceCache.DoOnContext(feature, d => d.Reset());

                                                          // After this feature stops, TearDownIfPossible is
                                                          // handed TearDown, which unregisters the adaptor
                                                          // callback and removes both recipients.
                                                          _sourceCache.StopUpdateFor(feature);

                                                          _sourceCache.TearDownIfPossible(DataContainer.ID.Value.ToString(), TearDown);

                                                        }, CheckStateIsValid);
    }

    private void OnStateInvalid()
    {
      LineChartBindingHeader.ShowLicenseHint.Value = true;
      LineChartBindingKachel.ShowLicenseHint.Value = true;
    }
    private void OnStateValid()
    {
      LineChartBindingHeader.ShowLicenseHint.Value = false;
      LineChartBindingKachel.ShowLicenseHint.Value = false;
    }

    private void ResetLinechartdatas()
    {
      // Runs when the adaptor reports a reset of its source; every chart context is cleared so
      // rates from before the reset are not plotted alongside new ones.
      _sourceCache.DoOnAllContexts(d => d.Reset());
    }

    private void DeregisterStateDependendFeature(string feature)
    {
      _stateDependActions.DeregisterStateDependendFeature(MapToFeature(feature));
    }

    private void UnRegisterFromCallbacksAndDependendFeatures()
    {
      // Deregistration goes through DoOnlyIfViewItemShown, matching registration, which is
      // triggered by building the first view item.
      DoOnlyIfViewItemShown(UnRegisterAllStateDependentActionsFromState);
    }

    private void SetLineChartColors()
    {
      // The Download key feeds the tile chart and the Upload key feeds the header chart. Each
      // chart draws both rates as two lines, colored Upload then Download, which is the order of
      // the Up and Down values passed to AddEntry.
      _sourceCache.AddRecipient(Features.Download,
                                 LineChartNormalizer.CreateNormalizerForLines(LineChartBindingKachel,
                                                                              new List<Color>
                                                                              {
                                                                                LinechartCtrlColors.Upload,
                                                                                LinechartCtrlColors.Download
                                                                              },
                                                                              RequestTransfterRateListForKachelFunc(),
                                                                              _tFactory, _utils),
                                                                              (normalizer, rate) => normalizer.AddEntry(new[] { rate.Up, rate.Down }));
      _sourceCache.AddRecipient(Features.Upload,
                                 LineChartNormalizer.CreateNormalizerForLines(LineChartBindingHeader,
                                                                              new List<Color>
                                                                              {
                                                                                LinechartCtrlColors.Upload,
                                                                                LinechartCtrlColors.Download
                                                                              },
                                                                              RequestTransfterRateListForHeaderFunc(),
                                                                              _tFactory, _utils),
                                                                              (normalizer, rate) => normalizer.AddEntry(new[] { rate.Up, rate.Down }));
      // The adaptor is registered only after both recipients have been added.
      _ipmacAdaptor.RegisterForRouterTransferrate(TransferRateCallback, DataContainer.ID.Value);
      _ipmacAdaptor.SourceResetted += IPMacAdaptor_SourceResetted;
    }

    private void IPMacAdaptor_SourceResetted(object sender, EventArgs e)
    {
      ResetLinechartdatas();
    }

    private void TearDown()
    {
      // Undoes SetLineChartColors: first the adaptor callback and reset event, then both
      // recipients.
      _ipmacAdaptor.Unregister(DataContainer.ID.Value, TransferRateCallback);
      _ipmacAdaptor.SourceResetted -= IPMacAdaptor_SourceResetted;
      _sourceCache.RemoveRecipient(Features.Upload);
      _sourceCache.RemoveRecipient(Features.Download);
    }

    public void StartUpdate(string feature)
    {
      // Callers pass a feature name such as Features.Download or Features.Upload, the names under
      // which the features were registered.
      _stateDependActions.ActivateStateDependendFeature(MapToFeature(feature));
    }

    public void StopUpdate(string feature)
    {
      _stateDependActions.DeactivateStateDependendFeature(MapToFeature(feature));
    }

    private void TransferRateCallback(double uplaod, double download)
    {
      // Each adaptor callback becomes one TransferRate, handed to the cache for its recipients.
      _sourceCache.NewData(new TransferRate(uplaod, download));
    }

    public override IViewItem GetList(int layer)
    {
      return new RouterNWDList(this, layer, _utils.GetNextUniqueValue(), _settings);
    }

    public override IViewItem GetHeader(int layer)
    {
      return new RouterNWDHeader(this, layer, _utils.GetNextUniqueValue(), _settings);
    }

    public override IViewItem GetContent(int layer)
    {
      return new RouterNWDContent(this, layer, _utils.GetNextUniqueValue(), _settings);
    }

    public override IViewItem GetKachel(int layer)
    {
      return new RouterNWDKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
    }
    public override void SetDetectionState(ItemDetectionState detectState)
    {
      // Writes through the typed Data property, which is the same record the base class holds.
      Data.SetDetectionState(detectState);
    }
    public override void EnableFeatures()
    {
      // Marks the router detected; together with a default activated license state and a licensed
      // feature, this makes CheckStateIsValid true.
      _stateDependActions.ChangeState(state => {state.ItemDetected = true; return state;});
    }
    public override void DisableFeatures()
    {
      _stateDependActions.ChangeState(state =>{state.ItemDetected = false; return state;});
    }
    public override void Dispose()
    {
      // The guard makes any repeat call a no-op, such as the finalizer's queued call after an
      // explicit Dispose, so teardown and base.Dispose run only once.
      if (_disposed) return;
      _sourceCache.TearDownIfPossible(Data.ID.Value.ToString(), TearDown);
      UnRegisterFromCallbacksAndDependendFeatures();
      _disposed = true;
      base.Dispose();
    }

    private void UnRegisterAllStateDependentActionsFromState()
    {
      DeregisterStateDependendFeature(Features.Download);
      DeregisterStateDependendFeature(Features.Upload);
      _licenseInformation.StateChanged -= OnLicStateChanged;
      _stateDependActions.DeregisterDoWhenValidOrNot(Keys.ShowWhenViewItemIsValidKey);
    }

    private FeatureStateNLicFeat CalcStateLicFeat(FeatureStateNLicFeat state)
    {
      // Only LicenseState is refreshed from the license information; the other fields pass through
      // unchanged.
      state.LicenseState = _licenseInformation.GetLicState();
      return state;
    }

    private bool CheckLicenseIsValid(FeatureStateNLicFeat state)
    {
      // Asks IsDefaultActivatedState directly, whereas CheckStateIsValid tests membership in
      // DefaultActivatedStates.
      if (_licenseInformation.IsDefaultActivatedState( state.LicenseState))
      {
        return _licenseInformation.HasFeature(state.LicenseFeatures);
      }
      return false;
    }

    private Func<List<List<double>>> RequestTransfterRateListForHeaderFunc()
    {
      // Transposes the adaptor's cached entries into two series. For example, entries (1,4) and
      // (2,5) give [[1,2],[4,5]], and an empty cache gives two empty lists.
      return () =>
              _ipmacAdaptor.GetCachedRouterTransferRateEntries(Data.ID.Value)
              .Aggregate(new List<List<double>> { new List<double>(), //upload
                                                    new List<double>()}, // download
                                     (acc , cur) => { acc[0].Add(cur.Up); acc[1].Add(cur.Down); return acc;} );

    }
    private Func<List<List<double>>> RequestTransfterRateListForKachelFunc()
    {
      // Same transposition for the tile chart; each call builds fresh lists from whatever the
      // cache holds at that moment.
      return () =>
              _ipmacAdaptor.GetCachedRouterTransferRateEntries(Data.ID.Value)
              .Aggregate(new List<List<double>> { new List<double>(), //upload
                                                    new List<double>()}, // download
                                     (acc , cur) => {acc[0].Add(cur.Up); acc[1].Add(cur.Down); return acc; } );

    }
  }
}
