/*
 * Feeds per-drive transfer rates from a hard disk information source into three line chart
 * bindings (list, header and Kachel), and defines the CPU view items and the CPU data holder. In
 * HardDriveItem, the line charts, their license hints and the data feed only start once the first
 * view item is constructed. After that, each chart feature starts and stops through a shared state
 * object that combines detection state, license state and required license feature. When a feature
 * may run, a buffer manager keyed by the drive ID registers normalizer recipients and subscribes
 * to the source. The CPU view classes activate a CPU update on construction and stop it again on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Interfaces;
using A;
using Fendavel.CommonUtils;
using View;
using HardDiskInformationSource;
using MInfraIS3IF;
using ValmeRen;
using View.Controls;
using Utilities;
using ViewHelper;

using IU = Interfaces.IUtilities;
#region HardDriveItem
namespace Item
{
    /// <summary>
    /// Ties one drive ID to the hard disk source and publishes up/down transfer rates to three
    /// LineChartCtrlBinding instances. Each chart feature (Kachel, list, header) is a separate
    /// state-dependent feature, so views can start and stop feeding independently while sharing one
    /// data subscription.
    /// </summary>
    public sealed class HardDriveItem : BaseItem
    {
        protected ICommandFactory _commandFactory;
        protected IViewContext _listViewContext;

        #region fields
        /// <summary>
        /// Key used both for subscribing to and unsubscribing from the hard disk source, for
        /// reading its cache, and as the value returned by GetID.
        /// </summary>
        Guid _driveID;
        HardDiskInformationSource.IHardDiskInformationSource _source;

        IItemProvider _driveItemProvider;
        IItemProvider _hardDriveItemProvider;

        /// <summary>
        /// Shared state that decides whether chart features may run; built in the constructor and
        /// mutated only through ChangeState lambdas.
        /// </summary>
        IControlStateDependActions<FeatureStateNLicFeat> _cState;
        ILicenseInformation _licenseStateMachine;

        // enclosing DriveHeaderItem
        private DriveHeaderItem _driveHeaderItem;

        /// <summary>
        /// Fans each incoming TransferRate out to the per-feature recipients; set up and torn down
        /// under the string form of Data.ID.
        /// </summary>
        OneSourceMultipleRecipients<string, LineChartNormalizer, TransferRate> _circularTransferRateBufferManagerTransferRate;
        /// <summary>
        /// Captured at construction so the finalizer can marshal Dispose back onto the creating
        /// thread.
        /// </summary>
        Dispatcher _creationDispatcher;
        /// <summary>
        /// Dispose may be queued from the finalizer while also called directly, so the flag is
        /// volatile and checked first in Dispose.
        /// </summary>
        volatile bool _disposed = false;
        #endregion /fields

        #region properties
        /// # <Hardware information>
        public HardDriveItemData Data { get; set; }
        /// <summary>
        /// Stays null until _initLineCharts runs from the first-view-item callback; the
        /// license-hint handlers dereference it without a check.
        /// </summary>
        public LineChartCtrlBinding LineChartBindingList { get; set; }
        public LineChartCtrlBinding LineChartBindingHeader { get; set; }
        public LineChartCtrlBinding LineChartBindingKachel { get; set; }
        /// # </Hardware information>

        #endregion /properties

        #region contructors
        public HardDriveItem(IPinning manager, IInteraction interaction, IViewContext listViewContext, ICommandFactory commandFactory, Guid ID, IUtilities utils, Fendavel.CommonUtils.ITraceFactory tFactory, Interfaces.ISettings settings, IHardDiskInformationSource hardDiskSource, IItemProvider driveItemProvider, IItemProvider hardDriveItemProvider, HardDriveItemData data, IControlStateDependendActionsFactory stateDependendFactory, ILicenseInformation licenseStateMachine)
            : base(manager, interaction, utils, tFactory, settings, ItemType.HardDrive)
        {
            _hardDriveItemProvider = hardDriveItemProvider;
            _driveItemProvider = driveItemProvider;
            _commandFactory = commandFactory;
            _listViewContext = listViewContext;
            _driveID = ID;
            _source = hardDiskSource;
            // Overwrites the tracer field set up by the base constructor with one named for this
            // item.
            _tracer = _tFactory.GetDebugTracer("CMIOBCMainApplication.Item.HardDriveItem");
            
            _licenseStateMachine = licenseStateMachine;

            Data = data;

            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, creating
            // one if that thread has none.
            _creationDispatcher = Dispatcher.CurrentDispatcher;

            // Header item built over the same Data instance; Show_Subwindow uses it in place of
            // this item as the list header.
            _driveHeaderItem = new DriveHeaderItem(_pinningManager, _interaction, _utils, _tFactory, _settings, Data); // enclosing header

            _circularTransferRateBufferManagerTransferRate = new OneSourceMultipleRecipients<string,LineChartNormalizer,TransferRate>(tFactory);

            // Starting with ItemDetected false and LicenseState BlockedLab keeps every chart
            // feature inactive until EnableFeatures and a real license state arrive.
            _cState = stateDependendFactory.Create<FeatureStateNLicFeat>(new FeatureStateNLicFeat() { ItemDetected = false, LicenseState = LicState.BlockedLab, LicenseFeatures = LicenseFeatures.BenchingDisk });

            // Order matters: the bindings must exist before the state-dependent setup runs,
            // because the allowed/forbidden handlers and the normalizers write into them.
            _doWhenFirstViewItemIsConstructed += () =>
            {
                _initLineCharts();
                _setupStateDependendFeaturesForLineChartCtrls();
            };
        }
        /// <summary>
        /// True when the license lacks whatever feature the shared state currently names,
        /// BenchingDisk unless changed.
        /// </summary>
        public override bool IsItemLicenseFeatureForbidden()
        {
            FeatureStateNLicFeat state = _cState.GetState();
            return !_licenseStateMachine.HasFeature(state.LicenseFeatures);
        }
        /// <summary>
        /// Reports a blocked feature through a positive escalation time; escalationSeconds is 0 on
        /// return whenever the result is false.
        /// </summary>
        public override bool IsItemLicenseFeatureBlocked(out int escalationSeconds)
        {
            escalationSeconds = 0;
            if (_cState == null) return false;
            FeatureStateNLicFeat state = _cState.GetState();

            escalationSeconds = _licenseStateMachine.EscalationSecondsFromFeature(state.LicenseFeatures);
            return escalationSeconds > 0;
        }

        /// <summary>
        /// Gate for the three chart features: all three conditions must hold. For example, a
        /// detected drive whose license state is not in DefaultActivatedStates yields false without
        /// consulting HasFeature.
        /// </summary>
        bool _makeFeaturesActivitable(FeatureStateNLicFeat stateNLicFeat)
        {
            if (_licenseStateMachine.DefaultActivatedStates.Contains(stateNLicFeat.LicenseState) && stateNLicFeat.ItemDetected)
                return _licenseStateMachine.HasFeature(stateNLicFeat.LicenseFeatures);
            else return false;
        }

        /// <summary>
        /// Copies the new license value into the shared state; the lambda mutates the passed state
        /// and returns it as the new state.
        /// </summary>
        void _onLicenseStateChange(object sender, GenericEventArgs<LicState> args)
        {
            _tracer.Writeline("Benching Item got {0}.", args.Value.ToString());
            // Subscribed in _setupStateDependendFeaturesForLineChartCtrls and removed in
            // _unregisterLineChartBindings.
            _cState.ChangeState(stateNLicFeat =>
            {
                stateNLicFeat.LicenseState = args.Value;
                return stateNLicFeat;
            });
        }

        /// <summary>
        /// List and header get a description and a minimum scale label; the Kachel binding is left
        /// at its defaults.
        /// </summary>
        void _initLineCharts()
        {
            LineChartBindingList = new LineChartCtrlBinding();
            LineChartBindingList.Description.Value = SN.LblTransferRateSpeed;
            LineChartBindingList.ScaleMin.Value = SN.v0VstrUnicode;
            LineChartBindingHeader = new LineChartCtrlBinding();
            LineChartBindingHeader.Description.Value = SN.LblTransferRateSpeed;
            LineChartBindingHeader.ScaleMin.Value = SN.v0VstrUnicode;
            LineChartBindingKachel = new LineChartCtrlBinding();
        }

        #endregion
        #region destructor
        /// <summary>
        /// Queues the full Dispose, including deregistration, onto the creating dispatcher when the
        /// item is collected without having been disposed.
        /// </summary>
        ~HardDriveItem()
        {
            // The finalizer does not dispose on the finalizer thread; it only queues Dispose, and
            // skips even that once the dispatcher is shutting down.
            if (_creationDispatcher != null && !_creationDispatcher.HasShutdownStarted)
                _creationDispatcher.BeginInvoke(new Action(Dispose));
        }

        /// <summary>
        /// Registers the three features first, then subscribes to license changes and seeds the
        /// current license state, and finally attaches the hint handlers under SN.LinechartCtrl.
        /// _unregisterLineChartBindings undoes the same steps.
        /// </summary>
        void _setupStateDependendFeaturesForLineChartCtrls()
        {
            _setupStateDependendFeaturesForLineChartCtrl(SN.HardDriveKachelContent);
            _setupStateDependendFeaturesForLineChartCtrl(SN.HardDriveListContent);
            _setupStateDependendFeaturesForLineChartCtrl(SN.HardDriveHeaderContent);
            _licenseStateMachine.StateChanged += _onLicenseStateChange;
            _cState.ChangeState(stateNLicFeat =>
            {
                stateNLicFeat.LicenseState = _licenseStateMachine.GetLicState();
                return stateNLicFeat;
            });
            // This predicate ignores ItemDetected, so the license hint depends only on license
            // state and feature, unlike the feeding gate in _makeFeaturesActivitable.
            _cState.DoWhenValidOrNot(SN.LinechartCtrl, _handleAllowedFeature, _handleForbiddenFeature, stateNLicFeat =>
            {
                if (_licenseStateMachine.IsDefaultActivatedState(stateNLicFeat.LicenseState))
                    return _licenseStateMachine.HasFeature(stateNLicFeat.LicenseFeatures);
                else return false;
            });
        }

        /// <summary>
        /// Identity mapping; every feature key passed to _cState goes through it, so registration
        /// and deregistration use matching keys.
        /// </summary>
        string _getFeature(string feature)
        {
            return feature;
        }
        /// <summary>
        /// The local functions capture feature, so each registration starts and stops only its own
        /// recipient's updates while sharing the buffer manager's setup.
        /// </summary>
        void _setupStateDependendFeaturesForLineChartCtrl(string feature)
        {
            void _startDataFeeding()
            {
                // SetupIfNecessary runs _registerBindingsForUpdatingLineChartControls for the
                // drive key, presumably once for all three features, before this feature's updates
                // are started.
                _circularTransferRateBufferManagerTransferRate.SetupIfNecessary(Data.ID.Value.ToString(), _registerBindingsForUpdatingLineChartControls);
                _circularTransferRateBufferManagerTransferRate.StartUpdateFor(feature);
            }

            void _endDataFeeding(FeatureDeactivationType deactType)
            {
                // Only a Default deactivation resets the charts; other deactivation types stop
                // updating and leave the plotted data in place.
                if (deactType == FeatureDeactivationType.Default)
                    _showHistoricDataFromCache();
                _circularTransferRateBufferManagerTransferRate.StopUpdateFor(feature);
                // Tear-down is attempted after every stop;
                // _unregisterHandlerForHardDiskTransferRate is handed over as the tear-down
                // action.
                _circularTransferRateBufferManagerTransferRate.TearDownIfPossible(Data.ID.Value.ToString(), _unregisterHandlerForHardDiskTransferRate);
            }

            _cState.RegisterStateDependendFeature(_getFeature(feature), _startDataFeeding, _endDataFeeding, stateNLicFeat =>
                {
                    return _makeFeaturesActivitable(stateNLicFeat);
                });
        }

        /// <summary>
        /// Shows the license hint on all three charts; requires _initLineCharts to have run.
        /// </summary>
        void _handleForbiddenFeature()
        {
            LineChartBindingHeader.ShowLicenseHint.Value = true;
            LineChartBindingKachel.ShowLicenseHint.Value = true;
            LineChartBindingList.ShowLicenseHint.Value = true;
        }

        void _handleAllowedFeature()
        {
            LineChartBindingHeader.ShowLicenseHint.Value = false;
            LineChartBindingKachel.ShowLicenseHint.Value = false;
            LineChartBindingList.ShowLicenseHint.Value = false;
        }
        void _unregister(string feature)
        {
            _cState.DeregisterStateDependendFeature(_getFeature(feature));
        }

        /// <summary>
        /// The registrations undone here are made only in the first-view-item callback, so the call
        /// is routed through DoOnlyIfViewItemShown.
        /// </summary>
        void _tryUnregisterLineChartBindings()
        {
            DoOnlyIfViewItemShown(_unregisterLineChartBindings);
        }

        /// <summary>
        /// Mirror of _setupStateDependendFeaturesForLineChartCtrls, using the same feature keys and
        /// the same SN.LinechartCtrl key.
        /// </summary>
        void _unregisterLineChartBindings()
        {
            _unregister(SN.HardDriveKachelContent);
            _unregister(SN.HardDriveListContent);
            _unregister(SN.HardDriveHeaderContent);
            _licenseStateMachine.StateChanged -= _onLicenseStateChange;
            _cState.DeregisterDoWhenValidOrNot(SN.LinechartCtrl);
        }

        /// <summary>
        /// Adds one recipient per chart, each with a two-line normalizer colored Upload then
        /// Download, and maps every TransferRate to {Up, Down} in that order. The source
        /// subscription comes last, so samples only arrive once all recipients exist.
        /// </summary>
        void _registerBindingsForUpdatingLineChartControls()
        {
            _circularTransferRateBufferManagerTransferRate.AddRecipient(SN.HardDriveKachelContent,
                LineChartNormalizer.CreateNormalizerForLines(LineChartBindingKachel, new List<Color> { LinechartCtrlColors.Upload, LinechartCtrlColors.Download }, _generateTransferRateCachedEntries, _tFactory, _utils),
                (normalizer, transferRate) => normalizer.AddEntry(new double[] { transferRate.Up, transferRate.Down }));

            _circularTransferRateBufferManagerTransferRate.AddRecipient(SN.HardDriveListContent,
                LineChartNormalizer.CreateNormalizerForLines(LineChartBindingList, new List<Color> { LinechartCtrlColors.Upload, LinechartCtrlColors.Download }, _generateTransferRateCachedEntries, _tFactory, _utils),
                (normalizer, transferRate) => normalizer.AddEntry(new double[] { transferRate.Up, transferRate.Down }));

            _circularTransferRateBufferManagerTransferRate.AddRecipient(SN.HardDriveHeaderContent,
                LineChartNormalizer.CreateNormalizerForLines(LineChartBindingHeader, new List<Color> { LinechartCtrlColors.Upload, LinechartCtrlColors.Download }, _generateTransferRateCachedEntries, _tFactory, _utils),
                (normalizer, transferRate) => normalizer.AddEntry(new double[] { transferRate.Up, transferRate.Down }));

            _source.RegisterForHardDiskTransferRate(_updateHardDiskTransferRateHandler, _driveID);
        }

        /// <summary>
        /// Builds the normalizer's history as two series: index 0 holds Up and index 1 holds Down,
        /// matching the color order. Cached entries (5,2) and (7,3) become [[5,7],[2,3]]; an empty
        /// cache gives two empty lists.
        /// </summary>
        List<List<double>> _generateTransferRateCachedEntries()
        {
            List<List<double>> value = new List<List<double>>(2) { new List<double>(), new List<double>() };
            _source.GetCachedEntries(_driveID).ForEach(x => { value[0].Add(x.Up); value[1].Add(x.Down); });
            return value;
        }

        /// <summary>
        /// Requests activation; the feature only starts feeding if the predicate registered for it
        /// in _setupStateDependendFeaturesForLineChartCtrl allows it.
        /// </summary>
        public void StartUpdate(string feature)
        {
            _cState.ActivateStateDependendFeature(_getFeature(feature));
        }

        public void StopUpdate(string feature)
        {
            _cState.DeactivateStateDependendFeature(_getFeature(feature));
        }

        /// <summary>
        /// Reset is applied to every recipient context, not only the one whose feature stopped.
        /// </summary>
        void _showHistoricDataFromCache()
        {
            // reset to avoid (possibly) long-lasting overlay-effects plotting by line charts
            _circularTransferRateBufferManagerTransferRate.DoOnAllContexts(context => context.Reset());
        }

        /// <summary>
        /// Called by the source for this drive; wraps the pair and pushes it to all current
        /// recipients.
        /// </summary>
        void _updateHardDiskTransferRateHandler(double up, double down)
        {
            _circularTransferRateBufferManagerTransferRate.NewData(new TransferRate(up, down));
        }

        /// <summary>
        /// Reverses _registerBindingsForUpdatingLineChartControls: stops the source callbacks
        /// first, then removes the three recipients so no sample reaches a removed normalizer.
        /// </summary>
        void _unregisterHandlerForHardDiskTransferRate()
        {
            _source.Unregister(_driveID, _updateHardDiskTransferRateHandler);
            _circularTransferRateBufferManagerTransferRate.RemoveRecipient(SN.HardDriveListContent);
            _circularTransferRateBufferManagerTransferRate.RemoveRecipient(SN.HardDriveKachelContent);
            _circularTransferRateBufferManagerTransferRate.RemoveRecipient(SN.HardDriveHeaderContent);
        }
        #region IDisposable
        /// <summary>
        /// Idempotent: a second call returns at once. The data feed is torn down before the state
        /// registrations, and the base class is disposed last.
        /// </summary>
        public override void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _tryTearDownCommunication();
            _tryTearDownStateDependence();
            base.Dispose();
        }

        private void _tryTearDownCommunication()
        {
            // Uses the same drive key and tear-down action as _endDataFeeding, so it also releases
            // a feed left active by features still running.
            if(_circularTransferRateBufferManagerTransferRate != null)
                _circularTransferRateBufferManagerTransferRate.TearDownIfPossible(Data.ID.Value.ToString(), _unregisterHandlerForHardDiskTransferRate);
        }

        private void _tryTearDownStateDependence() 
        {
            // prevent unregistering multiple times or unregister uninitialized values
            if (_cState != null)
                _tryUnregisterLineChartBindings();
        }
        #endregion / IDisposable

        #region IViewItem

        /// <summary>
        /// Each call creates a new view object with a fresh unique value from _utils; the Get
        /// methods below differ only in the view type.
        /// </summary>
        public override IViewItem GetHeader(int layer)
        {
            return new HardDriveHeader(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetKachel(int layer)
        {
            return new HardDriveKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new HardDriveContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {
            return new HardDriveList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }
        #endregion /IViewItem
        #region IItem
        /// <summary>
        /// The cast throws InvalidCastException for any item that is not a HardDriveItem.
        /// </summary>
        public override IItem FillFrom(IItem item)
        {
            return FillFrom((HardDriveItem)item);
        }
        #endregion IItem
        #endregion /contructors

        #region methods

        /// <summary>
        /// Copies the other item's data into this item's Data and returns this same instance, not
        /// the argument.
        /// </summary>
        public HardDriveItem FillFrom(HardDriveItem item)
        {
            bool dataChanged = Data.FillFrom(item.Data);

            return this;
        }

        public override Guid GetID()
        {
            return _driveID;
        }

        #region view code start
        internal void Show(IViewItem content)
        {
            // Narrows the drive provider to drives whose DriveID equals this drive's Data.ID, with
            // this item as the list header.
            _interaction.ShowList(content, _driveItemProvider.NarrowToWithNewHeader(GetDriveID(Data.ID.Value), this), _listViewContext, _settings.HardDriveMinVisibleItemsInList);
        }

        internal void Show_Subwindow(IViewItem content)
        {
            _interaction.ShowList(content, _driveItemProvider.NarrowToWithNewHeader(GetDriveID(Data.ID.Value), _driveHeaderItem), _listViewContext, _settings.HardDriveMinVisibleItemsInList);
        }

        /// <summary>
        /// Assumes every provider item is a DriveItem; items with missing Data or DriveID never
        /// match.
        /// </summary>
        private Predicate<IItem> GetDriveID(Guid id)
        {
            return x =>
            {
                var driveItem = (DriveItem)x;
                if (driveItem.Data != null && driveItem.Data.DriveID != null)
                    return driveItem.Data.DriveID.Value == id;
                else return false;
            };
        }
        #endregion view code end

        /// <summary>
        /// Keeps the base item and the bound data in step on detection state.
        /// </summary>
        public override void SetDetectionState(ItemDetectionState state)
        {
            base.SetDetectionState(state);
            Data.SetDetectionState(state);
        }

        /// <summary>
        /// Sets ItemDetected, one of the three conditions in _makeFeaturesActivitable;
        /// DisableFeatures clears it again.
        /// </summary>
        public override void EnableFeatures()
        {
            _cState.ChangeState(stateNLicFeat =>
            {
                stateNLicFeat.ItemDetected = true;
                return stateNLicFeat;
            });
        }
        public override void DisableFeatures()
        {
            _cState.ChangeState(stateNLicFeat =>
            {
                stateNLicFeat.ItemDetected = false;
                return stateNLicFeat;
            });
        }
        #endregion /methods
    }
}
#endregion /HardDriveItem

#region CPUList
namespace Item
{
    /// <summary>
    /// List view over a CPUItem; both pin commands go to the item, and the subwindow variant passes
    /// this view along.
    /// </summary>
    public sealed class CPUList : ViewItem, System.Windows.Input.ICommand
    {
        CPUItem _item;
        public CPUList(CPUItem cpuItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, cpuItem, ID, settings, SubContentType.Subwindow)
        {
            _item = cpuItem;
            RegisterHandler(SN.CmdPin, () => _item.Pin());
            RegisterHandler(SN.CmdShowSubwindow, () => _item.Pin(this));
        }

        public CPUItemData Data { get { return _item.Data; } }
    }
}
#endregion /CPUList

#region CPUContent
namespace Item
{
    /// <summary>
    /// Content view that starts the SN.CPULineChart update on construction and stops it in Dispose,
    /// so each instance's start is paired with its own stop.
    /// </summary>
    public sealed class CPUContent : ViewItem, System.Windows.Input.ICommand
    {
        CPUItem _item;
        public CPUContent(CPUItem cpuItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, cpuItem, ID, settings, SubContentType.Subwindow)
        {
            _item = cpuItem;
            RegisterHandler(SN.CmdPin, () => _item.Pin());
            RegisterHandler(SN.CmdShowSubwindow, () => _item.Pin(this));
            // Starts the update that Dispose stops, under the same key.
            _item.ActivateStartProcessorUpdateOnDemand(SN.CPULineChart);
        }

        public CPUItemData Data { get { return _item.Data; } }

        public override void Dispose()
        {
            _item.StopUpdate(SN.CPULineChart);
            base.Dispose();
        }
    }
}
#endregion CPUContent

#region CPUKachel
namespace Item
{
    /// <summary>
    /// Kachel view that also exposes the item's context menu and unpin command; it starts and stops
    /// SN.CPUKachelContent in the same way CPUContent handles its chart.
    /// </summary>
    public sealed class CPUKachel : ViewItem, System.Windows.Input.ICommand
    {
        CPUItem _item;
        public CPUKachel(CPUItem cpuItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, cpuItem, ID, settings, SubContentType.Subwindow)
        {
            _item = cpuItem;
            RegisterHandler(SN.CmdShowSubwindow, () => _item.Pin(this));
            RegisterHandler(SN.CmdShowContextMenu, () => _item.PrepareContextMenu());
            RegisterHandler(SN.CmdUnPin, () => _item.UnPin());
            _item.ActivateStartProcessorUpdateOnDemand(SN.CPUKachelContent);
        }

        public CPUItemData Data { get { return _item.Data; } }

        public MViewType<System.Windows.Controls.ContextMenu> Context { get { return _item.ContextMenu; } }

        public override void Dispose()
        {
            _item.StopUpdate(SN.CPUKachelContent);
            base.Dispose();
        }

    }
}
#endregion /CPUKachel
#region CPUItemData
namespace Item
{
    /// <summary>
    /// Bindable CPU and memory values; every MViewType is created in the constructor, so none of
    /// the properties is null unless replaced through its setter.
    /// </summary>
    public sealed class CPUItemData
    {
        public LineChartCtrlBinding LineChartBindingKachel { get { return _lineChartBindingKachel; } set { _lineChartBindingKachel = value; } }
        LineChartCtrlBinding _lineChartBindingKachel;

        public LineChartCtrlBinding LineChartBindingContent { get { return _lineChartBindingContent; } set { _lineChartBindingContent = value; } }
        LineChartCtrlBinding _lineChartBindingContent;

        public MViewType<string> CPUName { get { return _CPUName; } set { _CPUName = value; } }
        MViewType<string> _CPUName;
        public MViewType<string> TotalCPUUsage { get { return _totalCPUUsage; } set { _totalCPUUsage = value; } }
        MViewType<string> _totalCPUUsage;
        public MViewType<string> CPUCount { get { return _cPUCount; } set { _cPUCount = value; } }
        MViewType<string> _cPUCount;
        public MViewType<string> MemoryTotal { get { return _memoryTotal; } set { _memoryTotal = value; } }
        MViewType<string> _memoryTotal;
        public MViewType<string> MemoryUsed { get { return _memoryUsed; } set { _memoryUsed = value; } }
        MViewType<string> _memoryUsed;
        public MViewType<string> MemoryFree { get { return _memoryFree; } set { _memoryFree = value; } }
        MViewType<string> _memoryFree;
        public MViewType<int> MemoryFreePercentage { get { return _memoryFreePercentage; } set { _memoryFreePercentage = value; } }
        MViewType<int> _memoryFreePercentage;
        /// <summary>
        /// The used percentage is uint while the free percentage is int.
        /// </summary>
        public MViewType<uint> MemoryUsedPercentage { get { return _memoryUsedPercentage; } set { _memoryUsedPercentage = value; } }
        MViewType<uint> _memoryUsedPercentage;
        public MViewType<double> TotalCPUUsageDouble { get { return _totalCPUUsageDouble; } set { _totalCPUUsageDouble = value; } }
        MViewType<double> _totalCPUUsageDouble;

        public CPUItemData()
        {
            CPUName = new MViewType<string>(null);
            TotalCPUUsage = new MViewType<string>(null);
            CPUCount = new MViewType<string>(null);
            MemoryTotal = new MViewType<string>(null);
            MemoryUsed = new MViewType<string>(null);
            MemoryFree = new MViewType<string>(null);
            TotalCPUUsageDouble = new MViewType<double>(0);
            MemoryFreePercentage = new MViewType<int>(0);
            MemoryUsedPercentage = new MViewType<uint>(0);
            // The content chart is labeled 0 to 100 through its string scale values; the Kachel
            // binding keeps its defaults.
            LineChartBindingContent = new LineChartCtrlBinding();
            LineChartBindingContent.ScaleMax.Value = SN.v100VstrUnicode;
            LineChartBindingContent.ScaleMin.Value = SN.v0VstrUnicode;
            LineChartBindingContent.Description.Value = SN.LblLine01;
            LineChartBindingKachel = new LineChartCtrlBinding();
        }
    }

}
#endregion CPUItemData
