/*
 * Feeds the processor views with CPU usage, CPU count, CPU name and physical memory figures, and
 * switches chart updates and a license hint by license state. The constructor's order matters:
 * Data and the state object must exist before the CPU name is read and the chart bindings are
 * registered. The service handler is registered last. Once the service reports Initialized, the
 * handler pulls the current processor and memory lists and subscribes to their change events. Each
 * batch goes to the adaptor and to the Fill methods that write Data, and later events are first
 * moved onto the GUI dispatcher.
 */
using System;
using Interfaces;
using Fendavel.CommonUtils;
using ViewHelper;
using MInfraIS3IF.Info;
using ValmeRen;
using ValmeRen.MInfraIS3IFProxy;

namespace Item
{
    public sealed class CPUItem : BaseItem
    {
        #region Members

        protected ICommandFactory _commandFactory;
        protected IViewContext _contentViewContext;
        private Guid _id;

        private IAsyncService _service;
        /// <summary>
        /// Holds the detected flag, license state and license feature that the chart features and
        /// the license hint are registered against; this class changes only its LicenseState.
        /// </summary>
        private IControlStateDependActions<FeatureStateNLicFeat> _stateDepend;
        private ILicenseInformation _licenseStateMachine;
        private ICPUAdaptor _adapter;
        private IItemProvider _provider;
        /// <summary>
        /// Turns a byte count into display text; it is built with the unit "Byte" and the format
        /// "0.##" and is used for all three memory amounts.
        /// </summary>
        private Func<double, string> _convValToHumanReadableValueString;

        #endregion Members

        #region CPUItem

        public CPUItem(
            IPinning manager,
            IInteraction interaction,
            IViewContext contentViewContext,
            ICommandFactory commandFactory,
            Guid ID,
            IUtilities utils,
            Fendavel.CommonUtils.ITraceFactory tFactory,
            ISettings settings,
            IAsyncService service,
            ICPUAdaptor cpuAdaptor,
            IItemProvider cpuItemProvider,
            IControlStateDependendActionsFactory stateDependendFactory,
            ILicenseInformation licenseStateMachine)
            : base(manager, interaction, utils, tFactory, settings, ItemType.ComputerItem_Prozessor)
        {

            _commandFactory = commandFactory;
            _contentViewContext = contentViewContext;
            _id = ID;
            _tracer = _tFactory.GetDebugTracer("CPUItem");
            _provider = cpuItemProvider;
            _convValToHumanReadableValueString = utils.GetUnitWithSizeIndicatorConverter(
                                                                                "Byte",
                                                                                "0.##");
            _adapter = cpuAdaptor;
            _service = service;
            _licenseStateMachine = licenseStateMachine;
            // Starts as detected, with a valid license and the processor feature;
            // InitLineChartBindings then replaces the license state with the real one.
            _stateDepend = stateDependendFactory.Create(new FeatureStateNLicFeat(){ ItemDetected = true, LicenseState = LicState.ValidLicense, LicenseFeatures = LicenseFeatures.Prozessor});
            // Created before InitCpuName and InitLineChartBindings, because both of them write
            // into or bind to Data.
            Data = new CPUItemData();
            InitCpuName();
            InitLineChartBindings();
            // Registered last: if the service is already initialized, the handler runs at once
            // and fills Data.
            _service.RegisterOrCallInitializationHandlerForMInfraIS3(this.ServiceStateChangedHandler);
        }

        #endregion CPUItem

        #region Properties

        public CPUItemData Data { get; set; }

        #endregion Properties



        /// <summary>
        /// Forbidden means the license lacks the state's feature, which stays the processor feature
        /// set in the constructor because this class changes only LicenseState.
        /// </summary>
        public override bool IsItemLicenseFeatureForbidden()
        {
            var state = _stateDepend.GetState();
            var res = !_licenseStateMachine.HasFeature(state.LicenseFeatures);
            return res;
        }

        /// <summary>
        /// Blocked means the license machine reports a positive escalation time for the feature.
        /// Without a state object it returns false with 0 seconds.
        /// </summary>
        public override bool IsItemLicenseFeatureBlocked(out int escalationSeconds)
        {
            escalationSeconds = 0;
            if (_stateDepend == null)
            {
                return false;
            }

            var state = _stateDepend.GetState();
            escalationSeconds = _licenseStateMachine.EscalationSecondsFromFeature(state.LicenseFeatures);
            return escalationSeconds > 0;
        }

        /// <summary>
        /// Joins the WMI processor entries one per line: entries A and B give A, a newline, then B,
        /// and a single entry stays as it is. A null or empty result leaves CPUName unchanged.
        /// </summary>
        private void InitCpuName()
        {
            var cpuInfos = Fendavel.MSystemHlp.WMI.SystemInfos.GetProcessor();

            if (cpuInfos == null || cpuInfos.Length <=0)
            {
                return;
            }

            // Starting from null works because C# string concatenation treats null as empty, so
            // nothing precedes the first entry.
            string sum = null;
            for (int i = 0; i < cpuInfos.Length; i++)
            {
                if (i > 0)
                {
                    sum += Environment.NewLine;
                }
                sum += cpuInfos[i] ;
            }

            Data.CPUName.Value = sum;
        }

        #region ValmeRen Event Handling

        /// <summary>
        /// Ignores every state but Initialized, then reads the current lists at once instead of
        /// waiting for the next event.
        /// </summary>
        private void ServiceStateChangedHandler(ServiceConnectionState state)
        {
            if (state != ServiceConnectionState.Initialized)
            {
                return;
            }
            
            // Removed first, so a second Initialized call does not add the handlers again.
            _service.MInfraIS3Events.ProcessorListReceived_Changed -= new EventHandler<MISCBCustomEventArgs<MIO_Processor[]>>(this.ProcessorListReceived);
            _service.MInfraIS3Events.MemoryReceived_Changed -= new EventHandler<MISCBCustomEventArgs<MIO_Memory>>(this.MemoryReceived);
            _service.MInfraIS3Events.ProcessorListReceived_Changed += new EventHandler<MISCBCustomEventArgs<MIO_Processor[]>>(this.ProcessorListReceived);
            _service.MInfraIS3Events.MemoryReceived_Changed += new EventHandler<MISCBCustomEventArgs<MIO_Memory>>(this.MemoryReceived);
            
            var cpuList = _service.MInfraIS3Lists.GetMIO_ProcessorList();
            var memoryList = _service.MInfraIS3Lists.GetMIO_MemoryList();
            
            _adapter.CPUInfoReceived(cpuList);
            
            if (memoryList != null && memoryList.Length > 0)
            {
                _adapter.MemoryInfoReceived(memoryList[0]);
            }

            FillCpuCollection(cpuList);
            FillMemoryCollection(memoryList);
        }

        /// <summary>
        /// Skips empty events, then runs the adaptor update and the Data writes on the GUI
        /// dispatcher; ProcessorListReceived does the same for the processor list.
        /// </summary>
        void MemoryReceived(object sender, MISCBCustomEventArgs<MIO_Memory> e)
        {
            if (e == null || e.Data == null)//Ignore errors and null entries
            {
                return;
            }

            _utils.DoOnGuiDispatcher(() => 
                {   
                    _adapter.MemoryInfoReceived(e.Data);
                    FillMemoryCollection(e.Data);
                });
        }

        void ProcessorListReceived(object sender, MISCBCustomEventArgs<MIO_Processor[]> e)
        {
            if (e == null || e.Data == null)//Ignore errors and null entries
            {
                return;
            }

            _utils.DoOnGuiDispatcher(() => 
            {
                _adapter.CPUInfoReceived(e.Data);
                FillCpuCollection(e.Data);
            });
        }
      
        #endregion ValmeRen Event Handling

        /// <summary>
        /// Example: TotalPhys 8,000,000,000 and AvailPhys 3,000,000,000 give 5,000,000,000 used
        /// before conversion, and MemoryLoad 62 gives 62 used and 100 - 62 = 38 free percent.
        /// </summary>
        private void FillMemoryCollection(MIO_Memory mem)
        {
            if (mem == null)
            {
                return;
            }
            Data.MemoryFree.Value = _convValToHumanReadableValueString(mem.AvailPhys);
            Data.MemoryTotal.Value = _convValToHumanReadableValueString(mem.TotalPhys);
            Data.MemoryUsed.Value = _convValToHumanReadableValueString(mem.TotalPhys - mem.AvailPhys);
            Data.MemoryFreePercentage.Value = 100 - (int)mem.MemoryLoad;
            Data.MemoryUsedPercentage.Value = mem.MemoryLoad;
        }

        /// <summary>
        /// Only the first entry is used; a null or empty array changes nothing.
        /// </summary>
        private void FillMemoryCollection(MIO_Memory[] mem)
        {
            if (mem == null || mem.Length <= 0)
            {
                return;
            }
            FillMemoryCollection(mem[0]);
        }

        /// <summary>
        /// Usage comes from the entry flagged IsTotal: if several are flagged the last one wins,
        /// and if none is flagged the usage keeps its old value. The count is the length minus one,
        /// so five entries give "4".
        /// </summary>
        private void FillCpuCollection(MIO_Processor[] cpuList)
        {
            if (cpuList == null || cpuList.Length == 0)
            {
                return;
            }

            foreach (var elem in cpuList)
            {
                if (elem.IsTotal)
                {
                    Data.TotalCPUUsage.Value = elem.UsageTimePercent + " %";
                    Data.TotalCPUUsageDouble.Value = elem.UsageTimePercent;
                }
            }
            Data.CPUCount.Value = (cpuList.Length - 1).ToString();
        }

        /// <summary>
        /// Each call builds a new view with a fresh unique number from the utilities, and
        /// GetContent and GetList do the same.
        /// </summary>
        public override IViewItem GetKachel(int layer)
        {
            return new CPUKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new CPUContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {
            return new CPUList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        /// <summary>
        /// Muss für Bookmarken vorhanden sein.
        /// </summary>
        /// <param name="item">Quelle</param>
        /// <returns>CPUItemData</returns>
        public override IItem FillFrom(IItem item)
        {
            throw new NotImplementedException();
        }

        public override Guid GetID()
        {
            return _id;
        }

        /// <summary>
        /// Opens the list with the whole CPU item provider and the settings' minimum number of
        /// visible rows.
        /// </summary>
        internal void Pin(IViewItem listItem)
        {
            _interaction.ShowList(listItem, _provider, _contentViewContext,  _settings.DefaultMinVisibleItemsInList);
        }

        /// <summary>
        /// Activation predicate for the chart updates: it is true only when the license state is in
        /// the default-activated set, the item is detected and the feature is licensed. It traces
        /// every evaluation.
        /// </summary>
        private bool IsDefaultActivated(FeatureStateNLicFeat state)
        {
            var res = _licenseStateMachine.DefaultActivatedStates.Contains(state.LicenseState)
                      && state.ItemDetected
                      && _licenseStateMachine.HasFeature(state.LicenseFeatures);
            _tracer.Writeline("...LicStateChanged in Item. Lic State : {0}, DetectItem: {1}, LicFeature : {2} => Activated = {3}",
                state.LicenseState, state.ItemDetected, state.LicenseFeatures , res);
            return res;
        }

        /// <summary>
        /// Only LicenseState is replaced; the other state fields keep their values.
        /// </summary>
        private void LicStateChanged(object sender, GenericEventArgs<LicState> e)
        {
            _tracer.Writeline("...LicStateChanged in Item : {0}", e.Value.ToString());
            _stateDepend.ChangeState(state => { state.LicenseState = e.Value; return state; });
        }

        /// <summary>
        /// Registers one update feature each for the tile and content chart lines. It subscribes to
        /// license changes before reading the current state, so a change that arrives in between is
        /// not lost. The hint is hidden on both charts while IsLicensedAndDefaultActivated holds
        /// and shown otherwise.
        /// </summary>
        private void InitLineChartBindings()
        {
            RegisterActivations("ChartKachelBinding", Data.LineChartBindingKachel.Lines);
            RegisterActivations("ChartBinding", Data.LineChartBindingContent.Lines);

            _licenseStateMachine.StateChanged += this.LicStateChanged;
            _stateDepend.ChangeState(ApplyCurrentLicState);

            _stateDepend.DoWhenValidOrNot(
                "ShowLicInformation in ChartKachel",
                () => {Data.LineChartBindingKachel.ShowLicenseHint.Value = false; Data.LineChartBindingContent.ShowLicenseHint.Value = false;},
                () => {Data.LineChartBindingKachel.ShowLicenseHint.Value = true; Data.LineChartBindingContent.ShowLicenseHint.Value = true;},
                IsLicensedAndDefaultActivated);
        }

        /// <summary>
        /// Builds the key shared by register, activate, deactivate and deregister, so
        /// "ChartBinding" gives "CPU_ChartBinding_Updates".
        /// </summary>
        private string GetFeatureKey(string feature)
        {
            return "CPU_" + feature + "_Updates";
        }

        /// <summary>
        /// The start action passes the chart lines and the current processor list, or null while
        /// the service is not initialized; the stop action needs only the collection.
        /// </summary>
        private void RegisterActivations(string feature, System.Collections.ObjectModel.ObservableCollection<IChartLine> collection)
        {
            _stateDepend.RegisterStateDependendFeature(
                             GetFeatureKey(feature),
                             () => _adapter.StartUpdatesFor(collection, _service.DoOnlyIfMInfraIS3IsInitialized(s => s.MInfraIS3Lists.GetMIO_ProcessorList(), null)),
                             (type) => _adapter.StopUpdatesFor(collection),
                             IsDefaultActivated);
        }

        private void DeregisterActivations(string feature)
        {
            _stateDepend.DeregisterStateDependendFeature(GetFeatureKey(feature)); 
        }

        private void DeRegisterLineChartActivations()
        {
            DeregisterActivations("ChartKachelBinding");
            DeregisterActivations("ChartBinding");
            _stateDepend.DeregisterDoWhenValidOrNot("ShowLicInformation in ChartKachel");
            _licenseStateMachine.StateChanged -= this.LicStateChanged;
        }

        /// <summary>
        /// The feature name must be "ChartKachelBinding" or "ChartBinding" to match a key
        /// registered in this class; StopUpdate follows the same rule.
        /// </summary>
        internal void ActivateStartProcessorUpdateOnDemand(string feature)
        {
            _stateDepend.ActivateStateDependendFeature(
                             GetFeatureKey(feature));
        }

        public void StopUpdate(string feature)
        {
            _stateDepend.DeactivateStateDependendFeature(
                             GetFeatureKey(feature));
        }

        private FeatureStateNLicFeat ApplyCurrentLicState(FeatureStateNLicFeat state)
        {
            state.LicenseState = _licenseStateMachine.GetLicState();
            return state;
        }

        /// <summary>
        /// Predicate for the license hint; unlike IsDefaultActivated it ignores the detected flag,
        /// asks the machine directly and writes no trace.
        /// </summary>
        private bool IsLicensedAndDefaultActivated(FeatureStateNLicFeat state)
        {
            if (_licenseStateMachine.IsDefaultActivatedState(state.LicenseState))
            {
                return _licenseStateMachine.HasFeature(state.LicenseFeatures);
            }
            return false;
        }
    }
}
