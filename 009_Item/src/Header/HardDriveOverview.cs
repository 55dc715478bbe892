/*
 * Builds the hard drive overview, where one HardDriveOverviewItem feeds a header, a tile and a
 * list view and drives two line charts of total disk transfer rates. Header and tile views call
 * StartUpdate in their constructors and StopUpdate in Dispose, using the names LineChartHeader and
 * LineChartKachel. The item passes these calls to a state-dependent feature controller, which is
 * given NormalizerActive as its run condition. Running features share one
 * OneSourceMultipleRecipients, which is set up on first need and sends each disk TransferRate to
 * both chart normalizers. It is torn down when no feature needs it. Chart bindings and license
 * wiring are created when the first view item is constructed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Interfaces;
using Fendavel.CommonUtils;
using Microsoft.Win32;
using Ninject;
using View.Controls;
using ViewHelper;
using Utilities;

namespace Item.Header {

  /// <summary>
  /// Header view that keeps the header chart feature active from construction until Dispose.
  /// </summary>
  public sealed class HardDriveOverview_Header : HeaderViewItem, ICommand {

    HardDriveOverviewItem _hardDriveOverviewHeaderItem;
    
    public HardDriveOverview_Header(HardDriveOverviewItem hardDriveOverviewHeaderItem, int layer, long ID, ISettings settings) : base(hardDriveOverviewHeaderItem, layer, ID, settings, SubContentType.Subwindow) {
      _hardDriveOverviewHeaderItem = hardDriveOverviewHeaderItem;
      // This name must match the one registered in RegisterUpdate and the one stopped in Dispose.
      _hardDriveOverviewHeaderItem.StartUpdate("LineChartHeader");
    }
    
    public HardDriveItemData Data {
      get {
        return _hardDriveOverviewHeaderItem.Data;
      }
    }
    
    public LineChartCtrlBinding LineChartBinding {
      get {
        return _hardDriveOverviewHeaderItem.LineChartBindingHeader;
      }
    }
    
    public override void Dispose() {
      _hardDriveOverviewHeaderItem.StopUpdate("LineChartHeader");
      base.Dispose();
    }
  }
  
  /// <summary>
  /// List view that forwards Pin and Details to the item; unlike header and tile, it starts no
  /// chart update.
  /// </summary>
  public sealed class HardDriveOverview_List : ViewItem, ICommand {

    private HardDriveOverviewItem _hardDriveItem;
    
    public HardDriveOverview_List(HardDriveOverviewItem hardDriveItem, int layer, long ID, ISettings settings) : base(layer, hardDriveItem, ID, settings, SubContentType.Subwindow) {
      RegisterHandler("Pin", () => Pin());
      RegisterHandler("Details", () => ShowAll());
      this._hardDriveItem = hardDriveItem;
    }
    
    public HardDriveItemData Data {
      get {
        return this._hardDriveItem.Data;
      }
    }
    
    private void Pin() {
      _hardDriveItem.Pin();
    }
    
    private void ShowAll() {
      _hardDriveItem.ShowList(this);
    }
  }

  /// <summary>
  /// Tile view that starts LineChartKachel on construction, stops it on Dispose, and exposes the
  /// item's context menu.
  /// </summary>
  public sealed class HardDriveOverview_Kachel : ViewItem, ICommand {

    private HardDriveOverviewItem _hardDriveItem;
    
    public HardDriveOverview_Kachel(HardDriveOverviewItem hardDriveItem, int layer, long ID, ISettings settings) : base(layer, hardDriveItem, ID, settings, SubContentType.Subwindow) {
      this._hardDriveItem = hardDriveItem;
      RegisterHandler("Details", () => ShowAll());
      // Progress maps to ShowProgress, which prepares the item's context menu.
      RegisterHandler("Progress", () => ShowProgress());
      RegisterHandler("UnPin", () => UnPin());
      _hardDriveItem.StartUpdate("LineChartKachel");
    }
    
    public HardDriveItemData Data {
      get {
        return this._hardDriveItem.Data;
      }
    }

    /// <summary>
    /// This is the same object as Data, typed as the base data class.
    /// </summary>
    public BaseItemData BaseItemData {
      get {
        return _hardDriveItem.Data;
      }
    }
    
    public LineChartCtrlBinding LineChartBinding {
      get {
        return _hardDriveItem.LineChartBindingKachel;
      }
    }
    
    public override void Dispose() {
      _hardDriveItem.StopUpdate("LineChartKachel");
      base.Dispose();
    }

    public MViewType<ContextMenu> Context {
      get {
        return _hardDriveItem.ContextMenu;
      }
    }
    
    private void ShowAll() {
      _hardDriveItem.ShowList(this);
    }

    private void ShowProgress() {
      _hardDriveItem.PrepareContextMenu();
    }

    private void UnPin() {
      _hardDriveItem.UnPin();
    }
  }
  
  public delegate bool ShowAdvertisingOnNoLicFeatureAction();
  
  public delegate bool IsFeatureForbiddenAction();
  
  public sealed class HardDriveOverviewItem : BaseItem
  {
    /// <summary>
    /// Shared source that passes each incoming TransferRate to named recipients, one
    /// LineChartNormalizer per chart, keyed by chart name.
    /// </summary>
    private OneSourceMultipleRecipients<string, LineChartNormalizer, Interfaces.TransferRate> _hardDiskTotalTransferNormalizer;

    private HardDiskInformationSource.IHardDiskInformationSource _hardDiskSource;

    private IItemProvider _hardDriveItemProvider;
    
    private IViewContext _listViewContext;
    
    private IControlStateDependActions<FeatureStateNLicFeat> _stateDependendFeature;

    private ILicenseInformation _licenseStateMachine;
    
    private Guid _id;
    
    /// <summary>
    /// Declared volatile so that a write from one thread is seen when Dispose runs on another.
    /// </summary>
    private volatile bool _isDisposed = false;

    private HardDriveItemData _data;

    /// <summary>
    /// Stays null until the first view item exists; ShowAdvertising and ShowOrigDispatcher
    /// dereference both bindings.
    /// </summary>
    private LineChartCtrlBinding _lineChartBindingHeader;
    
    private LineChartCtrlBinding _lineChartBindingKachel;
    
    public HardDriveOverviewItem(IPinning manager, IInteraction interaction, IUtilities utils, ITraceFactory tFactory, ISettings settings, IItemProvider hardDriveItemProvider, [Named("listViewContext")] IViewContext listViewContext, HardDiskInformationSource.IHardDiskInformationSource hardDiskInfo, Guid ID, IControlStateDependendActionsFactory stateDependendFactory, ILicenseInformation licenseStateMachine) : 
        base(manager, interaction, utils, tFactory, settings, Interfaces.ItemType.HardDriveOverview) {
      _hardDiskSource = hardDiskInfo;
      _hardDriveItemProvider = hardDriveItemProvider;
      _tracer = _tFactory.GetDebugTracer("Item.HardDriveOverviewItem");
      _id = ID;
      _licenseStateMachine = licenseStateMachine;
      _hardDiskTotalTransferNormalizer = new OneSourceMultipleRecipients<string, LineChartNormalizer, Interfaces.TransferRate>(_tFactory); 
      _listViewContext = listViewContext;
      // Starts empty; RefreshInformation later fills this same object in place.
      Data = new HardDriveItemData();
      _hardDiskSource.HardDiskInformationChanged += new EventHandler(_hardDiskInfo_HardDiskInformationChanged);
      // Starts as detected, license Unchecked, feature CyclicRead; SetupLicenseState replaces
      // Unchecked with the real state once StartTransferRate runs.
      _stateDependendFeature = stateDependendFactory.Create<FeatureStateNLicFeat>(new FeatureStateNLicFeat { ItemDetected = true, LicenseState = LicState.Unchecked, LicenseFeatures = LicenseFeatures.CyclicRead} );
      // Bindings come first because the chart normalizers and the license hint callbacks
      // registered by StartTransferRate write into them.
      _doWhenFirstViewItemIsConstructed += () => {
        InititalializeLineChartBinding();
        StartTransferRate();
      };
    }
    
    public HardDriveItemData Data {
      get { return _data; }
      set { _data = value; }
    }
    
    public LineChartCtrlBinding LineChartBindingHeader {
      get { return _lineChartBindingHeader; }
      set { _lineChartBindingHeader = value; }
    }

    public LineChartCtrlBinding LineChartBindingKachel {
      get { return _lineChartBindingKachel; }
      set { _lineChartBindingKachel = value; }
    }
    
    /// <summary>
    /// The finalizer queues Dispose onto the GUI dispatcher. The _isDisposed guard makes a second call a no-op.
    /// </summary>
    ~HardDriveOverviewItem() {
      if (_utils != null)
        _utils.DoOnGuiDispatcher(Dispose);
    }
    
    private void _hardDiskInfo_HardDiskInformationChanged(object sender, EventArgs e) {
      // The refresh runs on the GUI dispatcher because Data is bound to views.
      _utils.DoOnGuiDispatcher(() => RefreshInformation());
    }

    /// <summary>
    /// The item counts as forbidden when the license lacks the feature held in the controller
    /// state, CyclicRead by default; detection and license state are not checked.
    /// </summary>
    public override bool IsItemLicenseFeatureForbidden() {
      var state = _stateDependendFeature.GetState();
      bool result = !_licenseStateMachine.HasFeature(state.LicenseFeatures);
      return result;      
    }
    
    /// <summary>
    /// All three conditions must hold. With a default-activated license state, ItemDetected true
    /// and CyclicRead licensed, the result is true; after DisableFeatures sets ItemDetected false,
    /// it is false whatever the license says.
    /// </summary>
    private bool NormalizerActive(FeatureStateNLicFeat state) {
      if (_licenseStateMachine.DefaultActivatedStates.Contains(state.LicenseState) && state.ItemDetected) {
        return _licenseStateMachine.HasFeature(state.LicenseFeatures);
      }
      return false;
    }
    
    private void _licenseStateMachine_StateChanged(object sender, GenericEventArgs<LicState> arg1) {
      _tracer.Writeline("LicState changed to {0}", arg1.Value.ToString());
      // Only the license state is replaced; the detection flag and features stay as they are.
      _stateDependendFeature.ChangeState(state => { state.LicenseState = arg1.Value; return state; });
    }

    private void StartTransferRate() {
      // Both chart features are registered before any license handling, then the current license
      // state is read, and only then are the hint callbacks registered.
      RegisterUpdate("LineChartKachel");
      RegisterUpdate("LineChartHeader");
      _licenseStateMachine.StateChanged += _licenseStateMachine_StateChanged;
      _stateDependendFeature.ChangeState(SetupLicenseState);
      // ShowOrigDispatcher hides the license hint and ShowAdvertising shows it; the condition
      // passed, NormalizerDependsAspectChanged, ignores ItemDetected.
      _stateDependendFeature.DoWhenValidOrNot("NormalizerUpdateWithLicenseState", ShowOrigDispatcher, ShowAdvertising, NormalizerDependsAspectChanged);
    }

    private string GetNameOf(string feature) {
      // Identity mapping, so the feature name itself is the registration key.
      return feature;
    }
    
    private void RegisterUpdate(string feature) {
      _stateDependendFeature.RegisterStateDependendFeature(GetNameOf(feature), 
      () => {
        // Setup and teardown use the same key, the data ID, so the shared source and its
        // recipients are built once however many features start.
        _hardDiskTotalTransferNormalizer.SetupIfNecessary(this.Data.ID.Value.ToString(), () => InitilalizeUpdateLineChart());
        _hardDiskTotalTransferNormalizer.StartUpdateFor(feature);
      }, type => {
        // Only a real deactivation resets this feature's collected bandwidth data. After that, the shared
        // source is torn down if no feature still needs it.
        if (type == FeatureDeactivationType.Deactivate) {
          // This is the only place one chart's collected data is reset. StopTransferRate resets
          // whatever contexts remain after both recipients are removed.
          _hardDiskTotalTransferNormalizer.DoOnContext(feature, normalizer => normalizer.Reset());
        }
        _hardDiskTotalTransferNormalizer.StopUpdateFor(feature);
        // Teardown runs StopTransferRate only when no other feature still needs the shared source.
        _hardDiskTotalTransferNormalizer.TearDownIfPossible(this.Data.ID.Value.ToString(), () => StopTransferRate());
      }, NormalizerActive);
    }
    
    private void ShowAdvertising() {
      // Both bindings exist here because StartTransferRate registers this callback only after
      // InititalializeLineChartBinding.
      LineChartBindingHeader.ShowLicenseHint.Value = true;
      LineChartBindingKachel.ShowLicenseHint.Value = true;
    }

    private void ShowOrigDispatcher() {
      LineChartBindingHeader.ShowLicenseHint.Value = false;
      LineChartBindingKachel.ShowLicenseHint.Value = false;
    }
    
    private void UnregisterUpdate(string feature) {
      _stateDependendFeature.DeregisterStateDependendFeature(GetNameOf(feature));
    }
    
    private void StopLicenseDependendUpdates() {
      // Deregistering runs only if a view item was shown, since only then did the first-view hook
      // register the features and the license handler.
      DoOnlyIfViewItemShown(() => TearDownLicenseDependendFeature());
    }

    private void InititalializeLineChartBinding() {
      // The header chart gets a description key and a minimum scale label; the tile chart keeps
      // the binding defaults.
      LineChartBindingHeader = new LineChartCtrlBinding();
      LineChartBindingHeader.Description.Value = "DatatransferHeadline";
      LineChartBindingHeader.ScaleMin.Value = "0MB";
      LineChartBindingKachel = new LineChartCtrlBinding();
    }
    
    private void ResetHardDiskBandwidth() {
      _hardDiskTotalTransferNormalizer.DoOnAllContexts(totalBackupsBandwidthNormalizer => totalBackupsBandwidthNormalizer.Reset());
    }
    
    private void InitilalizeUpdateLineChart() {
      // Adds one recipient per chart, each seeded from cached totals and fed the up and down
      // values of every new rate. The disk source subscription comes last, so no rate arrives
      // before both recipients exist.
      _hardDiskTotalTransferNormalizer.AddRecipient("LineChartKachel", 
        LineChartNormalizer.CreateNormalizerForLines(LineChartBindingKachel, new List<Color> { LinechartCtrlColors.Upload, LinechartCtrlColors.Download }, 
          () => GatherUploadNDownloadBandwidth(), _tFactory, _utils), 
          (normalizer, info) => 
            normalizer.AddEntry(info.Up, info.Down));
      _hardDiskTotalTransferNormalizer.AddRecipient("LineChartHeader", 
        LineChartNormalizer.CreateNormalizerForLines(LineChartBindingHeader, new List<Color> { LinechartCtrlColors.Upload, LinechartCtrlColors.Download }, 
          () => GatherUploadNDownloadBandwidth(), _tFactory, _utils), 
          (normalizer, info) => 
            normalizer.AddEntry(info.Up, info.Down));
      _hardDiskSource.RegisterForTotalHardDiskTransferRate(GetTotalInfo);
    }
    
    private List<List<double>> GatherUploadNDownloadBandwidth() {
      // Index 0 holds upload and index 1 holds download, matching the Upload, Download color
      // order. Cached entries (1,2),(3,4) give [[1,3],[2,4]].
      List<List<double>> uploadNDownloadList = new List<List<double>> { new List<double>(), new List<double>()};
      _hardDiskSource.GetCachedEntriesForTotal().ForEach(transferRateInfo => { 
          uploadNDownloadList[0].Add(transferRateInfo.Up);
          uploadNDownloadList[1].Add(transferRateInfo.Down);
        });
      return uploadNDownloadList;
    }

    public void StartUpdate(string feature) {
      _stateDependendFeature.ActivateStateDependendFeature(GetNameOf(feature));
    }

    public void StopUpdate(string feature) {
      _stateDependendFeature.DeactivateStateDependendFeature(GetNameOf(feature));
    }
    
    private void StopTransferRate() {
      // Unsubscribes first so no new rate arrives while the recipients are being removed.
      _hardDiskSource.UnregisterFromTotal(GetTotalInfo);
      _hardDiskTotalTransferNormalizer.RemoveRecipient("LineChartHeader");
      _hardDiskTotalTransferNormalizer.RemoveRecipient("LineChartKachel");
      ResetHardDiskBandwidth();      
    }
    
    private void GetTotalInfo(double up, double down) {
      // The disk source calls this for every total rate, and the value goes to all active
      // recipients.
      _hardDiskTotalTransferNormalizer.NewData(new Interfaces.TransferRate(up, down));
    }
    
    public override void Dispose() {
      if (_isDisposed) {
        return;
      }
      // Order is: stop information events, tear down the shared source if unused, deregister
      // license-dependent features, then mark disposed.
      _hardDiskSource.HardDiskInformationChanged -= _hardDiskInfo_HardDiskInformationChanged;
      _hardDiskTotalTransferNormalizer.TearDownIfPossible(this.Data.ID.Value.ToString(), () => StopTransferRate());
      StopLicenseDependendUpdates();
      _isDisposed = true;
      base.Dispose();
    }

    public override IViewItem GetKachel(int layer) {
      return new HardDriveOverview_Kachel(this, layer, _utils.GetNextUniqueValue(), _settings);
    }

    public override IViewItem GetContent(int layer) {
      throw new NotImplementedException();
    }

    public override IViewItem GetList(int layer) {
      return new HardDriveOverview_List(this, layer, _utils.GetNextUniqueValue(), _settings);
    }

    public override IViewItem GetHeader(int layer) {
      return new HardDriveOverview_Header(this, layer, _utils.GetNextUniqueValue(), _settings);
    }
    
    public override IItem FillFrom(IItem item) {
      throw new NotImplementedException();
    }

    public override Guid GetID() {
      return _id;
    }
    
    internal void ShowList(Interfaces.IViewItem viewItem) {
      // Unlike DriveItem.ShowList, the provider is passed without narrowing, into the list view
      // context.
      _interaction.ShowList(viewItem, _hardDriveItemProvider, _listViewContext, _settings.HardDriveMinVisibleItemsInList);
    }
    
    public override void SetDetectionState(Interfaces.ItemDetectionState state) {
      // Only Data receives the state here; the base implementation is not called.
      Data.SetDetectionState(state);
    }
    
    public override void EnableFeatures() {
      // ItemDetected is one of NormalizerActive's conditions, so changing it lets the controller
      // reconsider the chart features.
      _stateDependendFeature.ChangeState(state => { state.ItemDetected = true; return state; });
    }
    
    public override void DisableFeatures() {
      _stateDependendFeature.ChangeState(state => { state.ItemDetected = false; return state; });
    }
    
    private void RefreshInformation() {
      // Builds fresh data from the total disk information and copies it into the existing Data
      // object, so bindings stay on the same object.
      bool result = Data.FillFrom(new HardDriveItemData(_hardDiskSource.GetTotalHardDiskInformation(), _utils));
    }
    
    private FeatureStateNLicFeat SetupLicenseState(FeatureStateNLicFeat state) {
      // Replaces the constructor's Unchecked placeholder with the license machine's current state.
      state.LicenseState = _licenseStateMachine.GetLicState();
      return state;
    }
    
    /// <summary>
    /// Unlike NormalizerActive, this uses IsDefaultActivatedState and ignores ItemDetected.
    /// </summary>
    private bool NormalizerDependsAspectChanged(FeatureStateNLicFeat state) {
      if (_licenseStateMachine.IsDefaultActivatedState(state.LicenseState)) {
        return _licenseStateMachine.HasFeature(state.LicenseFeatures);
      }
      return false;
    }
    
    private void TearDownLicenseDependendFeature() {
      // Undoes the registrations and license subscription made by StartTransferRate.
      UnregisterUpdate("LineChartKachel");
      UnregisterUpdate("LineChartHeader");
      _stateDependendFeature.DeregisterDoWhenValidOrNot("NormalizerUpdateWithLicenseState");
      _licenseStateMachine.StateChanged -= _licenseStateMachine_StateChanged;
    }
  }
}
