/*
 * Keeps the info panel's bindable values (licence status, key activation and deactivation
 * controls, version and edition text, the update-check section and the overlay image) in step with
 * the licence state machine, the update manager, the connection information and the combined
 * overlay. The constructor creates every MViewType first, then subscribes to the events and
 * applies the current licence and update states once. Licence events end in
 * ChangeAppearanceForState(LicState, ...), which resets the licence controls and calls one View*
 * method; the Online/Offline connection state decides which activation control it shows. Update
 * events first clear the update section in ChangeAppearanceForProcessing and then fill it again,
 * with _isUpdateInfoListShowing linking the progress and state handlers. Views built by GetKachel,
 * GetHeader and GetList call the internal command methods, which forward to the state machine, the
 * update manager or the interaction service.
 */
using Interfaces;
using Fendavel.CommonUtils;
using System;
using System.ComponentModel;
using System.Windows;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// Sealed item of type ItemType.Info. Every value the views bind to is an MViewType wrapper,
    /// and the event handlers below change only the Value of those wrappers.
    /// </summary>
    public sealed class InfoItem : BaseItem
    {
        #region Constructor

        /// <summary>
        /// Needs all collaborators to be non-null, because it dereferences connInformation,
        /// combinedOverlay, licenseInformationStateMachine, updateManager and tFactory right away.
        /// Both initial state reads are wrapped in try/catch, so an item is still built when the
        /// licence or update information can't be read yet; the failure is only traced.
        /// </summary>
        public InfoItem(Interfaces.IPinning manager, Interfaces.IInteraction interaction, ICommandFactory commandFactory, global::System.Guid ID, Interfaces.ISettings settings, Interfaces.IUtilities utils, ITraceFactory tFactory,
            IItemProvider infoHelpItemProvider, IViewContext listViewContext, ILicenseInformationStateMachine licenseInformationStateMachine, IConnectionInformation connInformation, ILicensingCombinedOverlay combinedOverlay, IUpdateManager updateManager) 
            : base(manager, interaction, utils, tFactory, settings, ItemType.Info)
        {
            _updateManager = updateManager;
            _infoHelpItemProvider = infoHelpItemProvider;
            _listViewContext = listViewContext;
            _commandFactory = commandFactory;
            _id = ID;
            _tracer = tFactory.GetDebugTracer("InfoItem");
            _licenseInformationStateMachine = licenseInformationStateMachine;
            _connInformation = connInformation;
            // Any change in the WAN state rebuilds both the licence and the update sections
            // through ChangeAppearance, because each View* method picks its controls from the
            // Online/Offline value.
            _connInformation.WANStateChanged+= new EventHandler<WANStateEventArgs>(_connInformation_WANStateChanged);
            _combinedOverlay = combinedOverlay;
            // Overlay changes only update CombinedOverlayImage and Data; they never touch the
            // licence controls.
            _combinedOverlay.OverlayChanged += new EventHandler<OverlayEventArgs>(_combinedOverlay_OverlayChanged);

            #region Assign value to Property
            // Data has to exist before any OverlayChanged event arrives, because that handler
            // calls Data.SetHiddenOverlay.
            _Data = new InfoItemData();
            _LicenceKey = new MViewType<string>(null);
            // Typing into the key box raises PropertyChanged on this wrapper instance, and the
            // handler enables the activation button only while the text is non-empty.
            _LicenceKey.PropertyChanged +=new PropertyChangedEventHandler(LicenceStateViewType_PropertyChanged);

            _LicencseOverlayText = new MViewType<string>(null);
            _LicencseOverlayImage = new MViewType<ImagesEnum>(ImagesEnum.iNone);
            _LicenceState = new MViewType<string>(null);
            _LicencseKeyActivationVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            _LicencseKeyActivationOfflineVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            _LicencseKeyActivationButtonIsAnimated = new MViewType<bool>(false);
            _LicencseKeyActivationTextBoxIsEnabled = new MViewType<bool>(true);
            _LicencseOverlayVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            _DeactivateLicencseVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            _LicencseKeyDeactivationButtonIsAnimated = new MViewType<bool>(false);
            // Starts disabled because LicenceKey starts as null. It turns true only after the
            // first PropertyChanged with a non-empty key.
            _LicencseKeyActivationButtonIsEnabled = new MViewType<bool>(false);
            _BuyProgrammVisibility = new MViewType<Visibility>(Visibility.Collapsed);

            // Starts from the overlay's current image, so the view is correct before the first
            // OverlayChanged event arrives.
            _CombinedOverlayImage = new MViewType<ImagesEnum>(combinedOverlay.GetOverlayImage());

            _UpdateSectionVisibility = new MViewType<Visibility>(Visibility.Collapsed);
			_UpdateLastChecked = new MViewType<string>(null);
            _UpdateCheckButtonIsAnimated = new MViewType<bool>(false);
			_UpdateAvailableVisibility = new MViewType<Visibility>(Visibility.Collapsed);
            _UpdateInfoText = new MViewType<string>(null);
			_UpdateInfoVisibility = new MViewType<Visibility>(Visibility.Collapsed);

            // An empty or null application title falls back to the ItemInfo resource string.
            string title = _settings.AppBaseData.Title;
			
			if (string.IsNullOrEmpty(title))	  
				title = ViewStringResources.ItemInfo;
			
			_Title = new MViewType<string>(title); 
            
            // This plain version text can be replaced later by ChangeAppearanceForState with the
            // edition variant, but only when an edition string is found.
            _VersionString = new MViewType<string>(string.Format(ViewStringResources.ItemInfo_VersionNumber,
                _settings.AppBaseData.GetInstallVersionString()));

            #endregion

            // These subscriptions come after all wrappers are created, because the handlers write
            // to their Value properties right away.
            _licenseInformationStateMachine.StateChanged +=new EventHandler<GenericEventArgs<LicState>>(_licenseInformationStateMachine_StateChanged);
            _licenseInformationStateMachine.ProgressChanged += new EventHandler<GenericEventArgs<LicensingProcessing>>(_licenseInformationStateMachine_ProgressChanged);
           
            // Applies the licence state that already exists, since no StateChanged event has to
            // come for it. The connection state is read now, so the controls fit the current
            // Online/Offline value.
            try
            {
                ILicenseInformation currentLicInfo = _licenseInformationStateMachine.GetILicenseInformation();
                ChangeAppearanceForState(currentLicInfo.GetLicState(), GetConnectInformation());
            }
            catch (Exception ex)
            {
                _tracer.TraceException(ex); 
            }


            // The update subscriptions follow the licence setup. The second
            // ChangeAppearanceForState overload only touches the update section, so it doesn't
            // undo the licence controls set above.
            _updateManager.UpdateCheckStateChanged += _updateManager_UpdateCheckStateChanged;
            _updateManager.UpdateCheckProgressChanged += _updateManager_UpdateCheckProgressChanged;
            
            // If GetUpdateCheckState returns null, the overload shows the update section with the
            // "no check yet" text, through DateTime.MinValue.
            try
            {
                IUpdateCheckState currentStatus = _updateManager.GetUpdateCheckState();
                ChangeAppearanceForState(currentStatus, GetConnectInformation());
            }
            catch (Exception ex)
            {
                _tracer.TraceException(ex);
            }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The setter is private, so the InfoItemData instance created in the constructor is the
        /// one that the overlay handler updates.
        /// </summary>
        public InfoItemData Data
        {
            get { return _Data; }
            private set { _Data = value; }
        }

        /// <summary>
        /// Each public setter replaces the whole wrapper object. The handlers below write to the
        /// wrapper that is current at the time, so a view bound to an earlier instance would no
        /// longer see those updates.
        /// </summary>
        public MViewType<string> LicenceState
        {
            get { return _LicenceState; }
            set { _LicenceState = value; }
        }

        public MViewType<Visibility> LicencseOverlayVisibility
        {
            get { return _LicencseOverlayVisibility; }
            set { _LicencseOverlayVisibility = value; }
        }

        public MViewType<string> LicencseOverlayText
        {
            get { return _LicencseOverlayText; }
            set { _LicencseOverlayText = value; }
        }

        public MViewType<ImagesEnum> LicencseOverlayImage
        {
            get { return _LicencseOverlayImage; }
            set { _LicencseOverlayImage = value; }
        }

        public MViewType<ImagesEnum> CombinedOverlayImage
        {
            get { return _CombinedOverlayImage; }
            set { _CombinedOverlayImage = value; }
        }

        public MViewType<Visibility> LicencseKeyActivationVisibility
        {
            get { return _LicencseKeyActivationVisibility; }
            set { _LicencseKeyActivationVisibility = value; }
        }

        public MViewType<Visibility> LicencseKeyActivationOfflineVisibility
        {
            get { return _LicencseKeyActivationOfflineVisibility; }
            set { _LicencseKeyActivationOfflineVisibility = value; }
        }

        public MViewType<bool> LicencseKeyActivationButtonIsAnimated
        {
            get { return _LicencseKeyActivationButtonIsAnimated; }
            set { _LicencseKeyActivationButtonIsAnimated = value; }
        }

        public MViewType<bool> LicencseKeyActivationButtonIsEnabled
        {
            get { return _LicencseKeyActivationButtonIsEnabled; }
            set { _LicencseKeyActivationButtonIsEnabled = value; }
        }

        public MViewType<bool> LicencseKeyActivationTextBoxIsEnabled
        {
            get { return _LicencseKeyActivationTextBoxIsEnabled; }
            set { _LicencseKeyActivationTextBoxIsEnabled = value; }
        }

        /// <summary>
        /// The PropertyChanged subscription made in the constructor belongs to the first wrapper
        /// only. A wrapper assigned through this setter doesn't drive
        /// LicencseKeyActivationButtonIsEnabled.
        /// </summary>
        public MViewType<string> LicenceKey
        {
            get { return _LicenceKey; }
            set { _LicenceKey = value; }
        }

        public MViewType<Visibility> DeactivateLicencseVisibility
        {
            get { return _DeactivateLicencseVisibility; }
            set { _DeactivateLicencseVisibility = value; }
        }

        public MViewType<bool> LicencseKeyDeactivationButtonIsAnimated
        {
            get { return _LicencseKeyDeactivationButtonIsAnimated; }
            set { _LicencseKeyDeactivationButtonIsAnimated = value; }
        }

        public MViewType<Visibility> BuyProgrammVisibility
        {
            get { return _BuyProgrammVisibility; }
            set { _BuyProgrammVisibility = value; }
        }

        /// <summary>
        /// Set once in the constructor from the settings title or from the ItemInfo resource; no
        /// handler in this class changes it.
        /// </summary>
        public MViewType<string> Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        /// <summary>
        /// Overwritten with the edition text each time ChangeAppearanceForState(LicState, ...)
        /// finds a non-empty edition string. Otherwise it keeps its last value.
        /// </summary>
        public MViewType<string> VersionString
        {
            get { return _VersionString; }
            set { _VersionString = value; }
        }

		/// <summary>
		/// The update-section values below are cleared together by ChangeAppearanceForProcessing
		/// before any update state is shown again.
		/// </summary>
		public MViewType<Visibility> UpdateSectionVisibility
        {
            get { return _UpdateSectionVisibility; }
            set { _UpdateSectionVisibility = value; }
        }

        public MViewType<string> UpdateLastChecked
        {
            get { return _UpdateLastChecked; }
            set { _UpdateLastChecked = value; }
        }

        public MViewType<bool> UpdateCheckButtonIsAnimated
        {
            get { return _UpdateCheckButtonIsAnimated; }
            set { _UpdateCheckButtonIsAnimated = value; }
        }

        public MViewType<Visibility> UpdateAvailableVisibility
        {
            get { return _UpdateAvailableVisibility; }
            set { _UpdateAvailableVisibility = value; }
        }
        
        public MViewType<string> UpdateInfoText
        {
            get { return _UpdateInfoText; }
            set { _UpdateInfoText = value; }
        }

        public MViewType<Visibility> UpdateInfoVisibility
        {
            get { return _UpdateInfoVisibility; }
            set { _UpdateInfoVisibility = value; }
        }

        #endregion Properties

        #region LicencesStateLogic
        
        /// <summary>
        /// Returned by GetID. It is set only by the constructor.
        /// </summary>
        private Guid _id;
        protected ICommandFactory _commandFactory;
        private IItemProvider _infoHelpItemProvider;
        private IViewContext _listViewContext;
        private ILicenseInformationStateMachine _licenseInformationStateMachine;
        private IConnectionInformation _connInformation;
        private ILicensingCombinedOverlay _combinedOverlay;
        private IUpdateManager _updateManager;
        /// <summary>
        /// True only between a GetUpdateInfo progress event and the next clear of the update
        /// section. While it is true, a state change that reports no update is ignored, so the
        /// "nothing available" text stays visible.
        /// </summary>
        private bool _isUpdateInfoListShowing = false;
		/// <summary>
		/// Makes sure the incompatibleVersion state starts CloseExecuteAndShutdown only once, even
		/// if that state is applied many times.
		/// </summary>
		private bool _closeExecuteShutdownTriggered = false;
        private InfoItemData _Data;
        private MViewType<string> _VersionString;
        private MViewType<string> _Title;
        private MViewType<string> _LicenceState;
        private MViewType<Visibility> _LicencseKeyActivationVisibility;
        private MViewType<Visibility> _LicencseKeyActivationOfflineVisibility;
        private MViewType<bool> _LicencseKeyActivationButtonIsEnabled;
        private MViewType<bool> _LicencseKeyActivationButtonIsAnimated;
        private MViewType<bool> _LicencseKeyActivationTextBoxIsEnabled;
        private MViewType<Visibility> _LicencseOverlayVisibility;
        private MViewType<string> _LicencseOverlayText;
        /// <summary>
        /// Two wrappers share one declaration. _LicencseOverlayImage follows the licence state,
        /// while _CombinedOverlayImage follows the combined overlay events.
        /// </summary>
        private MViewType<ImagesEnum> _LicencseOverlayImage, _CombinedOverlayImage;
        private MViewType<string> _LicenceKey;
        private MViewType<Visibility> _DeactivateLicencseVisibility;
        private MViewType<bool> _LicencseKeyDeactivationButtonIsAnimated;
        private MViewType<Visibility> _BuyProgrammVisibility;

		private MViewType<Visibility> _UpdateSectionVisibility;
		private MViewType<string> _UpdateLastChecked;
        private MViewType<bool> _UpdateCheckButtonIsAnimated;
		private MViewType<Visibility> _UpdateAvailableVisibility;
        private MViewType<string> _UpdateInfoText;
		private MViewType<Visibility> _UpdateInfoVisibility;

        /// <summary>
        /// Ignores which property changed and reads LicenceKey.Value directly. For example, "" or
        /// null disables the activation button and "A" enables it.
        /// </summary>
        void LicenceStateViewType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(LicenceKey.Value))
            {
                LicencseKeyActivationButtonIsEnabled.Value = true;
                return;
            }
            LicencseKeyActivationButtonIsEnabled.Value = false;
        }

        /// <summary>
        /// The info item itself is never forbidden by licence features, so licence information and
        /// activation stay reachable in every state.
        /// </summary>
        public override bool IsItemLicenseFeatureForbidden()
        {
            return false;
        }

        /// <summary>
        /// Always reports an override, with preventBlocking true and no escalation delay (0
        /// seconds), so this item is still offered while the licence state is invalid.
        /// </summary>
        public override bool HasItemOverride4InvalidLicenseState(out bool preventBlocking, out int escalationSeconds)
        {
            preventBlocking = true;
            escalationSeconds = 0;
            return true;
        }

        /// <summary>
        /// Handles licence processing steps. Each case either rebuilds the state view and then
        /// marks a button as busy, or resets the controls and shows a view for that specific step.
        /// Processing values not listed here leave the view unchanged.
        /// </summary>
        void _licenseInformationStateMachine_ProgressChanged(object sender, GenericEventArgs<LicensingProcessing> value)
        {
            _tracer.Writeline("Licensing Processing: {0}", value.Value);
            switch (value.Value)
            {
                //Licencing informations
                case LicensingProcessing.GetLicenseInfo:
                    // The animation and text-box flags are set after ChangeAppearanceForState,
                    // because that call runs Reset, which would clear them again.
                    ChangeAppearanceForState(_licenseInformationStateMachine.GetILicenseInformation().GetLicState(), GetConnectInformation());
                    LicencseKeyActivationButtonIsAnimated.Value = true;
                    LicencseKeyActivationTextBoxIsEnabled.Value = false;
                    break;
                case LicensingProcessing.DeactivateLicensing:
                    ChangeAppearanceForState(_licenseInformationStateMachine.GetILicenseInformation().GetLicState(), GetConnectInformation());
                    LicencseKeyDeactivationButtonIsAnimated.Value = true;
                    break;
                // The remaining cases call Reset themselves, because the Due-to-connection views
                // and the menu variant set only what they show and rely on everything else being
                // collapsed.
                case LicensingProcessing.LicenseUsedElsewhere:
                    Reset();
                    ViewDeactivationDueToConnection(GetConnectInformation());
                    break;
                case LicensingProcessing.ActivateLicensing:
                    Reset();
                    ViewActivationDueToConnection(GetConnectInformation());
                    break;
                case LicensingProcessing.StartDemo:
                    Reset();
                    ViewInvaildLicenseDueToConnection(GetConnectInformation());
                    break;
                case LicensingProcessing.DeactivateLicensingFromMenu:
                    Reset();
                    ChangeAppearance4DeactivateLicensingFromMenu(GetConnectInformation());
                    break;
            }
        }

        /// <summary>
        /// A state change always rebuilds the whole licence section with the current connection
        /// state, and that clears any busy animation set by a progress event.
        /// </summary>
        void _licenseInformationStateMachine_StateChanged(object sender, GenericEventArgs<LicState> value)
        {
            _tracer.Writeline("License State changed to: {0}", value.Value);         
            ChangeAppearanceForState(value.Value, GetConnectInformation());
        }

        /// <summary>
        /// The result is LicenseFeatures.nothing if the licence has none of the edition features.
        /// For example, with EditionsStates in the order Standard, Prof, Ent and a licence holding
        /// Standard and Ent, the loop returns Ent.
        /// </summary>
        private LicenseFeatures GetUpperEditionFromValidEdition()
        {
            LicenseFeatures result = LicenseFeatures.nothing;
            ILicenseInformation licInfo = _licenseInformationStateMachine.GetILicenseInformation();

            // Walks all edition features in their listed order and keeps the last one the licence
            // has, so a later entry in EditionsStates wins over an earlier one; returns nothing
            // if none match.
            foreach (LicenseFeatures lic in FeatureStateNLicFeat.EditionsStates)
            {
                if (licInfo.HasFeature(lic))
                {
                    result = lic;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the edition text for the version line, or string.Empty. Any exception, including
        /// one from reading the licence, gives string.Empty.
        /// </summary>
        private string GetEditionString()
        {
            try
            {
                LicenseFeatures lf = this.GetUpperEditionFromValidEdition();

                string result = null;
                // Only a feature from EditionsStates is looked up in the settings; nothing skips
                // straight to the switch and ends as an empty string.
                if (FeatureStateNLicFeat.EditionsStates.Contains(lf))
                {
                    // The enum value is converted to its numeric feature id, which is the key
                    // passed to the settings lookup.
                    uint featureID = System.Convert.ToUInt32(lf);
                    result = _settings.AppBaseData.FindEditionString(featureID);
                }
                // With null from the settings, the built-in resources are used. NewCapacity10
                // shares the Standard text, and any other feature ends with string.Empty.
                if (result == null)
                {
                    switch (lf)
                    {
                        
                        case LicenseFeatures.NewCapacity10:
                        case LicenseFeatures.ExtEditionStandard:
                            return ViewStringResources.ItemInfo_LicStatus_LipenceExtension_Editon_Std;
                        case LicenseFeatures.ExtEditionProf:
                            return ViewStringResources.ItemInfo_LicStatus_LipenceExtension_Editon_Pro;
                        case LicenseFeatures.ExtEditionEnt:
                            return ViewStringResources.ItemInfo_LicStatus_LipenceExtension_Editon_Ent;
                        case LicenseFeatures.ExtEditionStandAlone:
                            return ViewStringResources.ItemInfo_LicStatus_LipenceExtension_Editon_Sta;
                    }
                }
                else
                {
                    // A non-empty settings name gets the edition suffix resource added. An empty
                    // name from the settings skips both branches, so the method returns
                    // string.Empty.
                    if (result.Length > 0)
                        return result + ViewStringResources.ItemInfo_LicStatus_LipenceExtension_Editon;
                }
            }
            catch (Exception)
            {
            }
            // Empty text tells ChangeAppearanceForState to keep the current VersionString.
            return string.Empty;
        }

        /// <summary>
        /// Maps only Standard and Prof to their own names. Every other result, as well as an
        /// exception while reading features, falls through to a choice based on the licence state.
        /// </summary>
        private string GetEditionName()
        {
            try
            {              
                LicenseFeatures editionFeature = this.GetUpperEditionFromValidEdition();
                switch (editionFeature)
                {
                    case LicenseFeatures.ExtEditionStandard:
                        return ViewStringResources.ItemInfo_LicStatus_LipenceName_Editon_Std;

                    case LicenseFeatures.ExtEditionProf:
                        return ViewStringResources.ItemInfo_LicStatus_LipenceName_Editon_Pro;

                    // These values and default take no edition name from the feature and move on
                    // to the state check below.
                    case LicenseFeatures.NewCapacity10:
                    case LicenseFeatures.ExtEditionEnt:
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
            // This read is outside the try, so an exception from the state machine here reaches
            // the caller. Evaluation, expired evaluation and activation-required states show the
            // Ent name, and every other state shows the Std name.
            LicState state = GetFirstLicStateForMenu();
            if (state == LicState.evaluation || state == LicState.evaluationExperied
                || state == LicState.reqActivation)
            {
                return ViewStringResources.ItemInfo_LicStatus_LipenceName_Editon_Ent;
            }
            return ViewStringResources.ItemInfo_LicStatus_LipenceName_Editon_Std;
        }

        /// <summary>
        /// Builds the status line from two resources joined into one format string, with the
        /// edition name, the remaining days and a day word as arguments.
        /// </summary>
        private void UpdateStatustext()
        {
            try
            {
                ILicenseInformation licInfo = _licenseInformationStateMachine.GetILicenseInformation();
                int rDays = licInfo.GetEvaluationData().EvaluationPeriodRemaining;
                // The day word depends on the count. For example, 1 remaining day uses
                // ItemInfo_LicenseDayLeft, while 0 or 14 days use ItemInfo_LicenseStateDays.
                LicenceState.Value = string.Format(ViewStringResources.ItemInfo_LicenseDay + ViewStringResources.ItemInfo_LicenseState, GetEditionName(), rDays, rDays == 1 ? ViewStringResources.ItemInfo_LicenseDayLeft : ViewStringResources.ItemInfo_LicenseStateDays);
            }
            catch (Exception ex)
            {
                // When the evaluation data can't be read, the line shows 0 days with the
                // ItemInfo_LicenseDayLeft word and traces the exception.
                LicenceState.Value = string.Format(ViewStringResources.ItemInfo_LicenseDay + ViewStringResources.ItemInfo_LicenseState, GetEditionName(), 0, ViewStringResources.ItemInfo_LicenseDayLeft);
                _tracer.Writeline("Failed: No License Info " + ex);
            }
        }

        /// <summary>
        /// Replaces the status line with the licensee name from the licence. Unlike
        /// UpdateStatustext, it does not catch exceptions.
        /// </summary>
        private void UpdateCompanyNameTitleText()
        {
            ILicenseInformation licInfo = _licenseInformationStateMachine.GetILicenseInformation();
            LicenceState.Value = string.Format(ViewStringResources.ItemInfo_LicenseStateCompany, licInfo.GetLicenseeName());
        }

        /// <summary>
        /// Collapses every licence control, stops both button animations and re-enables the key
        /// text box. LicenceState, the overlay text and image, and the activation-button enable
        /// flag are left as they are.
        /// </summary>
        private void Reset()
        {
            LicencseKeyActivationVisibility.Value = Visibility.Collapsed;
            LicencseKeyActivationOfflineVisibility.Value = Visibility.Collapsed;
            DeactivateLicencseVisibility.Value = Visibility.Collapsed;
            BuyProgrammVisibility.Value = Visibility.Collapsed;
            LicencseOverlayVisibility.Value = Visibility.Collapsed;
            LicencseKeyActivationButtonIsAnimated.Value = false;
            LicencseKeyDeactivationButtonIsAnimated.Value = false;
            LicencseKeyActivationTextBoxIsEnabled.Value = true;
        }

        /// <summary>
        /// Rebuilds both sections with one fresh WAN-state reading for each. Called after every WAN
        /// change.
        /// </summary>
        private void ChangeAppearance()
        {
            ILicenseInformation currentLicInfo = _licenseInformationStateMachine.GetILicenseInformation();
            ChangeAppearanceForState(currentLicInfo.GetLicState(), GetConnectInformation());
            IUpdateCheckState updateState = GetUpdateStatusState();
            ChangeAppearanceForState(updateState, GetConnectInformation());
        }

        /// <summary>
        /// Reset runs first, so each View* method only has to switch on the controls for its state.
        /// A LicState value without a case leaves everything as Reset left it.
        /// </summary>
        private void ChangeAppearanceForState(LicState state, ReducedWanState connectState)
        {
            Reset();

            // The edition text is read before the state switch, so the version line is updated for
            // every state. An incompatible version is included.
            string editionText = GetEditionString();
            if (!string.IsNullOrEmpty(editionText))
            {
                VersionString.Value = string.Format(ViewStringResources.ItemInfo_VersionNumberEdition, editionText, _settings.AppBaseData.GetInstallVersionString());
            }

            // The View* methods below treat every connection value other than Online or Offline
            // the same way as Online.
            switch (state)
            {
                //when a valid license is detected
                case LicState.licensed:
                    ViewLicensedState(connectState);
                    break;

                //when the evaluation period is active
                case LicState.evaluation:
                    ViewEvaluationState(connectState);
                    break;

                //when the evaluation period is over
                case LicState.evaluationExperied:
                    ViewEvaluationPeriodOverState(connectState);
                    break;

                //when the program requires activation
                case LicState.reqActivation:
                    ViewActivationState(connectState);
                    break;

                //The GetLicense Information call failed
                case LicState.noLicense4Unknown:
                    ViewLicenseNotFoundState(connectState);
                    break;

                //when a license was found but the licensee from the license keys does not match the specified licensee from someone who is actually licensed 
                //(watermark license table vs. watermarks found on the specific installation)
                case LicState.invaildLicensee:
                    ViewInvaildLicensee(connectState);
                    break;

                case LicState.extensionTimeExperied:
                    ViewExtensionTimeState(connectState);
                    break;
				// The reinstall command from the factory is handed to the interaction service,
				// which closes and shuts down. The flag blocks repeated calls from later state or
				// WAN events.
				case LicState.incompatibleVersion:
                    if (!_closeExecuteShutdownTriggered)
                    {
                        _closeExecuteShutdownTriggered = true;
                        _interaction.CloseExecuteAndShutdown(_commandFactory.ShowReinstallMsg());
                    }
                    break;
            }
        }

        /// <summary>
        /// Used for the ActivateLicensing step. Offline shows the offline activation control
        /// instead of the online one.
        /// </summary>
        private void ViewActivationDueToConnection(ReducedWanState connectState)
        {
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_InvaildLicensee;
            LicencseOverlayImage.Value = ImagesEnum.Cross;
            LicenceState.Value = string.Format(ViewStringResources.ItemInfo_ForDays, GetEditionName());

            if (connectState == ReducedWanState.Online)
            {
                LicencseKeyActivationVisibility.Value = Visibility.Visible;
            }
            else if (connectState == ReducedWanState.Offline)
            {
                LicencseKeyActivationOfflineVisibility.Value = Visibility.Visible;
            }
            else
            {
                LicencseKeyActivationVisibility.Value = Visibility.Visible;
            }
        }

        /// <summary>
        /// Used when the licence is in use elsewhere. It shows the licensee name and, unless the
        /// connection is Offline, the deactivate button.
        /// </summary>
        private void ViewDeactivationDueToConnection(ReducedWanState connectState)
        {
            UpdateCompanyNameTitleText();
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_LipencedTransferElsewhere;
            LicencseOverlayImage.Value = ImagesEnum.Cross;

            // The Offline branch below sets nothing, so while offline only the overlay and the
            // licensee line are visible.
            if (connectState == ReducedWanState.Online)
            {
                DeactivateLicencseVisibility.Value = Visibility.Visible;
            }
            else if (connectState == ReducedWanState.Offline)
            {

            }
            else
            {
                DeactivateLicencseVisibility.Value = Visibility.Visible;
            }
        }

        /// <summary>
        /// Used for the StartDemo step. It has the same control layout as
        /// ViewActivationDueToConnection, but a different overlay text.
        /// </summary>
        private void ViewInvaildLicenseDueToConnection(ReducedWanState connectState)
        {
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_IncompleteLiceneSInfo;
            LicencseOverlayImage.Value = ImagesEnum.Cross;
            LicenceState.Value = string.Format(ViewStringResources.ItemInfo_ForDays, GetEditionName());

            if (connectState == ReducedWanState.Online)
            {
                LicencseKeyActivationVisibility.Value = Visibility.Visible;
            }
            else if (connectState == ReducedWanState.Offline)
            {
                LicencseKeyActivationOfflineVisibility.Value = Visibility.Visible;
            }
            else
            {
                LicencseKeyActivationVisibility.Value = Visibility.Visible;
            }
        }

        /// <summary>
        /// The licensee doesn't match, so only the licensee name and the overlay are shown. No
        /// activation or deactivation control appears, whatever the connection state.
        /// </summary>
        private void ViewInvaildLicensee(ReducedWanState connectState)
        {
            UpdateCompanyNameTitleText();
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_InvaildLicensee;
            LicencseOverlayImage.Value = ImagesEnum.Cross;
        }

        /// <summary>
        /// Requires activation. Online shows the key entry. Offline shows an overlay instead of the
        /// offline activation control that the other states use.
        /// </summary>
        private void ViewActivationState(ReducedWanState connectState)
        {
            BuyProgrammVisibility.Value = Visibility.Visible;
            UpdateStatustext();

            switch (connectState)
            {                               
                case ReducedWanState.Online:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
                case ReducedWanState.Offline:
                    LicencseOverlayVisibility.Value = Visibility.Visible;
                    LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_Offline;
                    LicencseOverlayImage.Value = ImagesEnum.Cross;
                    break;
                default:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// A valid licence shows the licensee name. Online allows deactivation, while offline hides
        /// it and shows the licensed-offline overlay.
        /// </summary>
        private void ViewLicensedState(ReducedWanState connectState)
        {
            UpdateCompanyNameTitleText();

            switch (connectState)
            {
                case ReducedWanState.Online:
                    DeactivateLicencseVisibility.Value = Visibility.Visible;
                    break;
                case ReducedWanState.Offline:
                    LicencseOverlayVisibility.Value = Visibility.Visible;
                    LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_Licensed_Offline;
                    LicencseOverlayImage.Value = ImagesEnum.Cross;
                    break;
                default:
                    DeactivateLicencseVisibility.Value = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// The extension time is over, so the buy and key controls are offered together with an
        /// overlay, and the status line shows only the edition name.
        /// </summary>
        private void ViewExtensionTimeState(ReducedWanState connectState)
        {
            BuyProgrammVisibility.Value = Visibility.Visible;
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_Licensed_Expire_Extension_Not_found;
            LicencseOverlayImage.Value = ImagesEnum.Cross;
            LicenceState.Value = string.Format(ViewStringResources.ItemInfo_ForDays, GetEditionName());

            switch (connectState)
            {
                case ReducedWanState.Online:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
                case ReducedWanState.Offline:
                    LicencseKeyActivationOfflineVisibility.Value = Visibility.Visible;
                    break;
                default:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// An active evaluation shows the remaining days through UpdateStatustext and keeps the buy
        /// option visible next to key entry.
        /// </summary>
        private void ViewEvaluationState(ReducedWanState connectState)
        {
            BuyProgrammVisibility.Value = Visibility.Visible;
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_DemoLicensed;
            LicencseOverlayImage.Value = ImagesEnum.Cross;
            UpdateStatustext();

            switch (connectState)
            {
                case ReducedWanState.Online:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
                case ReducedWanState.Offline:
                    LicencseKeyActivationOfflineVisibility.Value = Visibility.Visible;
                    break;
                default:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// An expired evaluation uses the Warning image instead of Cross, and the status line holds
        /// only the edition name.
        /// </summary>
        private void ViewEvaluationPeriodOverState(ReducedWanState connectState)
        {
            BuyProgrammVisibility.Value = Visibility.Visible;
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_DemoOver;
            LicencseOverlayImage.Value = ImagesEnum.Warning;
            LicenceState.Value = string.Format(ViewStringResources.ItemInfo_ForDays, GetEditionName());

            switch (connectState)
            {
                case ReducedWanState.Online:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
                case ReducedWanState.Offline:
                    LicencseKeyActivationOfflineVisibility.Value = Visibility.Visible;
                    break;
                default:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// A failed licence lookup shows a fixed status resource instead of edition or day
        /// information, together with a Warning overlay.
        /// </summary>
        private void ViewLicenseNotFoundState(ReducedWanState connectState)
        {
            BuyProgrammVisibility.Value = Visibility.Visible;
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_LipenceNotFound;
            LicencseOverlayImage.Value = ImagesEnum.Warning;
            LicenceState.Value = ViewStringResources.ItemInfo_OpenByLicence;
			
            switch (connectState)
            {
                case ReducedWanState.Online:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
                case ReducedWanState.Offline:
                    LicencseKeyActivationOfflineVisibility.Value = Visibility.Visible;
                    break;
                default:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
            }
        }

        #region View StateChange sync with Assembly Licenses System

        /// <summary>
        /// The overlay text is built from resources joined with Environment.NewLine. For connection
        /// values other than Online and Offline, the default case rebuilds it with the extra
        /// ItemInfo_LipenceExtension line and shows the online key entry.
        /// </summary>
        private void ChangeAppearance4DeactivateLicensingFromMenu(ReducedWanState connectState)
        {
            BuyProgrammVisibility.Value = Visibility.Visible;
            LicencseOverlayVisibility.Value = Visibility.Visible;
            LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_DelicenceOffUnSuccesfull + Environment.NewLine + ViewStringResources.ItemInfo_LicenseDay +
                Environment.NewLine + ViewStringResources.ItemInfo_LicenseDayLeft;
            LicencseOverlayImage.Value = ImagesEnum.Cross;
            LicenceState.Value = string.Format(ViewStringResources.ItemInfo_ForDays, GetEditionName());

            switch (connectState)
            {
                case ReducedWanState.Online:
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
                case ReducedWanState.Offline:
                    LicencseKeyActivationOfflineVisibility.Value = Visibility.Visible;
                    break;
                default:
                    LicencseOverlayText.Value = ViewStringResources.ItemInfo_LicStatus_DelicenceOffUnSuccesfull + Environment.NewLine +  ViewStringResources.ItemInfo_LipenceExtension + Environment.NewLine +
                        ViewStringResources.ItemInfo_LicenseDay + Environment.NewLine + ViewStringResources.ItemInfo_LicenseDayLeft;
                    LicencseKeyActivationVisibility.Value = Visibility.Visible;
                    break;
            }
        }
        #endregion View StateChange sync with Assembly Licenses System

        /// <summary>
        /// Called when the item becomes visible. It skips the rebuild while licence info is being
        /// fetched or a deactivation is running, because a rebuild would call Reset and stop the
        /// busy animation and text-box lock set by the progress handler.
        /// </summary>
        internal void ApplyWhenInfoItemIsVisible()
        {
            ILicenseInformation currentLicInfo = _licenseInformationStateMachine.GetILicenseInformation();
            LicensingProcessing processing = currentLicInfo.GetLicensingProcessing();

            if (LicensingProcessing.GetLicenseInfo == processing)
            {
                return;
            }
            if (LicensingProcessing.DeactivateLicensing == processing)
            {
                return;
            }
            ChangeAppearanceForState(currentLicInfo.GetLicState(), GetConnectInformation());
        }  

        /// <summary>
        /// Reads the state again on each call instead of caching it, so GetEditionName always sees
        /// the current licence state.
        /// </summary>
        private LicState GetFirstLicStateForMenu()
        {
            ILicenseInformation currentLicInfo = _licenseInformationStateMachine.GetILicenseInformation();
            return currentLicInfo.GetLicState();
        }

        /// <summary>
        /// Handles update-check steps. Each case clears the update section and then shows the view
        /// for that step. Values not listed here are ignored.
        /// </summary>
        private void _updateManager_UpdateCheckProgressChanged(object sender, GenericEventArgs<UpdateCheckProcessing> value)
        {
            _tracer.Writeline("Checking update Processing: {0}", value.Value);
            switch (value.Value)
            {
                case UpdateCheckProcessing.GetUpdateInfo:
                    ChangeAppearanceForProcessing();
                    // The flag has to be set after ChangeAppearanceForProcessing, because that
                    // method sets it back to false.
                    _isUpdateInfoListShowing = true;
                    ChangeAppearanceForStateNothing(GetConnectInformation(), _updateManager.GetUpdateCheckState().LastUpdateCheck);
                    break;
                // The button animation is set after the state view, since ChangeAppearanceForState
                // runs ChangeAppearanceForProcessing first, which turns the animation off.
                case UpdateCheckProcessing.StartUpdateCheck:
                    ChangeAppearanceForState(_updateManager.GetUpdateCheckState(), GetConnectInformation());
                    UpdateCheckButtonIsAnimated.Value = true;
                    break;
                case UpdateCheckProcessing.ShowUpdateCheckError:
                    ChangeAppearanceForProcessing();
                    ChangeAppearanceForStateError(GetConnectInformation(), _updateManager.GetUpdateCheckState().LastUpdateCheck);
                    break;
                // With no processing, the update section stays collapsed until a state change or
                // WAN change shows it again.
                case UpdateCheckProcessing.NoProcessing:
                    ChangeAppearanceForProcessing();
                    break;
            }
        }

        /// <summary>
        /// When the "nothing available" list is showing and the new state reports no update, the
        /// event is ignored so the list stays. A state that reports an update always rebuilds the
        /// section.
        /// </summary>
        private void _updateManager_UpdateCheckStateChanged(object sender, GenericEventArgs<IUpdateCheckState> value)
        {
            _tracer.Writeline("Checking update state: {0}", value.Value);
            if (!value.Value.UpdateAvailable && _isUpdateInfoListShowing)
            {
                return;
            }
            ChangeAppearanceForState(value.Value, GetConnectInformation());
        }

        /// <summary>
        /// Each call starts from a cleared update section. A null state is shown like a state that
        /// never checked, with the "no check" text from DateTime.MinValue.
        /// </summary>
        private void ChangeAppearanceForState(IUpdateCheckState state, ReducedWanState connectState)
        {
            ChangeAppearanceForProcessing();

            if (state == null)
            {
                ChangeAppearanceForStateNoInfo(connectState, DateTime.MinValue);
                return;
            }

            if (state.UpdateAvailable)
            {
                ChangeAppearanceForStateIsInfo(connectState, state.LastUpdateCheck);
            }
            else
            {
                ChangeAppearanceForStateNoInfo(connectState, state.LastUpdateCheck);
            }
        }

        /// <summary>
        /// Clearing the section also sets _isUpdateInfoListShowing back to false, so any later
        /// state change can rebuild the section.
        /// </summary>
        private void ChangeAppearanceForProcessing()
        {            
            _isUpdateInfoListShowing = false;
            UpdateSectionVisibility.Value = Visibility.Collapsed;
            UpdateLastChecked.Value = null;
            UpdateCheckButtonIsAnimated.Value = false;
            UpdateAvailableVisibility.Value = Visibility.Collapsed;
            UpdateInfoText.Value = null;
			UpdateInfoVisibility.Value = Visibility.Collapsed;
        }

        /// <summary>
        /// DateTime.MinValue means no check yet. Any other date is appended to a prefix, using the
        /// format string from ItemInfo_CheckForUpdatesButton_LastUpdateCheckFormat.
        /// </summary>
        private void ApplyLastCheck(DateTime lastUpdateCheck)
        {
            if (lastUpdateCheck == DateTime.MinValue)
            {
                UpdateLastChecked.Value = ViewStringResources.ItemInfo_CheckForUpdatesButton_LastUpdateNoCheck;
                return;
            }
            UpdateLastChecked.Value = ViewStringResources.ItemInfo_CheckForUpdatesButton_LastUpdateCheck + lastUpdateCheck.ToString(ViewStringResources.ItemInfo_CheckForUpdatesButton_LastUpdateCheckFormat);
        }

        /// <summary>
        /// An update is available. Online, and any value other than Offline, shows the
        /// update-available control. Offline hides it and shows an offline info text.
        /// </summary>
        private void ChangeAppearanceForStateIsInfo(ReducedWanState connectState, DateTime lastUpdateCheck)
        {
            UpdateSectionVisibility.Value = Visibility.Visible;
            this.ApplyLastCheck(lastUpdateCheck);

            switch (connectState)
            {
                case ReducedWanState.Online:
                    UpdateInfoText.Value = null;
                    UpdateInfoVisibility.Value = Visibility.Collapsed;
                    UpdateAvailableVisibility.Value = Visibility.Visible;
                    break;
                case ReducedWanState.Offline:
                    UpdateInfoText.Value = ViewStringResources.ItemInfo_UpdateNotStarted_Offline;
                    UpdateInfoVisibility.Value = Visibility.Visible;
                    UpdateAvailableVisibility.Value = Visibility.Collapsed;
                    break;
                default:
                    UpdateInfoText.Value = null;
                    UpdateInfoVisibility.Value = Visibility.Collapsed;
                    UpdateAvailableVisibility.Value = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// No update is available. The section shows only the last-check line, and connectState has
        /// no effect on the result.
        /// </summary>
        private void ChangeAppearanceForStateNoInfo(ReducedWanState connectState, DateTime lastUpdateCheck)
        {
            UpdateSectionVisibility.Value = Visibility.Visible;
            this.ApplyLastCheck(lastUpdateCheck);
        }

        /// <summary>
        /// The info line is always visible for an error. Its text depends on the connection, and
        /// any value other than Online or Offline uses the NothingAvailable error text.
        /// </summary>
        private void ChangeAppearanceForStateError(ReducedWanState connectState, DateTime lastUpdateCheck)
        {
            UpdateSectionVisibility.Value = Visibility.Visible;
            this.ApplyLastCheck(lastUpdateCheck);
            UpdateInfoVisibility.Value = Visibility.Visible;

            switch (connectState)
            {
                case ReducedWanState.Online:
                    UpdateInfoText.Value = ViewStringResources.ItemInfo_UpdateError_Online;
                    break;
                case ReducedWanState.Offline:
                    UpdateInfoText.Value = ViewStringResources.ItemInfo_UpdateError_Offline;
                    break;
                default:
                    UpdateInfoText.Value = ViewStringResources.ItemInfo_UpdateError_NothingAvailable;
                    break;
            }
        }

        /// <summary>
        /// Shown for GetUpdateInfo. It is the only view that keeps _isUpdateInfoListShowing true,
        /// which guards it against later state events.
        /// </summary>
        private void ChangeAppearanceForStateNothing(ReducedWanState connectState, DateTime lastUpdateCheck)
        {
            UpdateSectionVisibility.Value = Visibility.Visible;
            this.ApplyLastCheck(lastUpdateCheck);
            UpdateInfoText.Value = ViewStringResources.ItemInfo_UpdateNothingAvailable;
            UpdateInfoVisibility.Value = Visibility.Visible;
        }

        #endregion

        #region Aktions Command

        /// <summary>
        /// Refreshes the update section from the current state, except while a check is running. A
        /// rebuild during a check would turn off the check button's animation.
        /// </summary>
        internal void ApplyUpdateStatusFromWANState()
        {
            UpdateCheckProcessing checkProcessing = _updateManager.GetUpdateCheckProcessing();
            if (checkProcessing != UpdateCheckProcessing.StartUpdateCheck)
                ChangeAppearanceForState(_updateManager.GetUpdateCheckState(), GetConnectInformation());
        }

        /// <summary>
        /// May return null. The update overload of ChangeAppearanceForState handles that case.
        /// </summary>
        private IUpdateCheckState GetUpdateStatusState()
        {
            return _updateManager.GetUpdateCheckState();
        }

        /// <summary>
        /// Opens the help/info list with the injected provider and view context, using the minimum
        /// visible item count from the settings.
        /// </summary>
        internal void ShowApplicationInformationList(ViewItem vItem)
        {
            _interaction.ShowList(vItem, _infoHelpItemProvider, _listViewContext, _settings.NWDShareMinVisibleItemsInList);
        }

        /// <summary>
        /// Passes the typed key to the state machine and reports failures only as messages. A
        /// successful install shows nothing here, and result values not listed here also do
        /// nothing.
        /// </summary>
        internal void ExecuteLicenceState(ViewItem vItem)
        {
            _tracer.Writeline("LicenseCode to open was entered");
            EnterLicenseKeyResult res = _licenseInformationStateMachine.ActivateKey(LicenceKey.Value);
            _tracer.Writeline("Text License was entered it returend {0}", res);
            // keyValue shows AppSoftwareInstalledIsCorrupted, and licenseCorrupted shows
            // AppLicenseKeyNotCorrect.
            switch (res)
            {
                case EnterLicenseKeyResult.keyValue:
                    _interaction.ShowErrorMessage(Resources.Application_Errors.AppSoftwareInstalledIsCorrupted);
                    break;
                case EnterLicenseKeyResult.licenseInstalled:
                    break;
                case EnterLicenseKeyResult.licenseCorrupted:
                    _interaction.ShowErrorMessage(Resources.Application_Errors.AppLicenseKeyNotCorrect);
                    break;
            }
        }

        /// <summary>
        /// The command comes from the factory, and the interaction service runs it and closes the
        /// given header view.
        /// </summary>
        internal void OpenFendavelWebsite(InfoHeader vItem)
        {
            _interaction.ExecuteAndClose(_commandFactory.OpenFendavelWebsite(), vItem);
        }

        internal void OpenFaceBook(InfoHeader vItem)
        {
            _interaction.ExecuteAndClose(_commandFactory.OpenFacebookWebsite(), vItem);
        }

        /// <summary>
        /// Only starts the check. Any change to the view comes through the update-manager handlers
        /// subscribed in the constructor.
        /// </summary>
        internal void CheckUpdate(InfoHeader vItem)
        {
            _tracer.Writeline("Start Update Chech");
            _updateManager.StartUpdateCheck();
        }

        internal void ExecuteCocpitWebSite(InfoHeader vItem)
        {
            _interaction.ExecuteAndClose(_commandFactory.OpenCocpitWebshopInfo(), vItem);
        }

        /// <summary>
        /// Exceptions from deactivation are traced and not rethrown, so the header command never
        /// fails. Any change to the view comes from the state machine's events.
        /// </summary>
        internal void DeactivateLincence(InfoHeader vItem)
        {
            try
            {
                EnterLicenseKeyResult result = _licenseInformationStateMachine.DeactivateLicense();
            }
            catch (Exception e)
            {
                _tracer.TraceException(e); 
            }
        }

        internal void OpenCocpitUpdate(InfoHeader vItem)
        {
            _interaction.ExecuteAndClose(_commandFactory.OpenCocpitUpdate(), vItem);
        }

        internal void DoCocpitUpdateCommand(InfoHeader vItem)
        {
            _interaction.ExecuteAndClose(_commandFactory.StartCocpitUpdate(), vItem);
        }

        #endregion Aktions Command

        #region Create

        /// <summary>
        /// Each view builder gets a fresh value from _utils.GetNextUniqueValue() together with this
        /// item and the settings.
        /// </summary>
        public override IViewItem GetKachel(int layer)
        {
            return new InfoKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        /// <summary>
        /// This item has no content view, and requesting one always throws
        /// InvalidOperationException.
        /// </summary>
        public override IViewItem GetContent(int layer)
        {
            throw new InvalidOperationException();
        }

        public override IViewItem GetHeader(int layer)
        {
            return new InfoHeader(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {
            return new InfoList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        #endregion Create

        #region Misc
        /// <summary>
        /// Returns the Guid passed to the constructor, which doesn't change for the lifetime of the
        /// item.
        /// </summary>
        public override Guid GetID()
        {
            return _id;
        }

        /// <summary>
        /// Copying from another item is not supported for this type, and the method always throws.
        /// </summary>
        public override IItem FillFrom(IItem item)
        {
            throw new NotSupportedException();
        }
        #endregion Misc

        #region connect state handling
        /// <summary>
        /// Read again on each call, so every rebuild uses the connection state of that moment.
        /// </summary>
        private ReducedWanState GetConnectInformation()
        {
            return _connInformation.GetReducedWANState();
        }

        /// <summary>
        /// The event arguments are ignored, and the current state is read again through
        /// GetConnectInformation.
        /// </summary>
        private void _connInformation_WANStateChanged(object sender, WANStateEventArgs e)
        {
            ChangeAppearance();
        }

        /// <summary>
        /// Overlay events marked as push-only are ignored here, so they don't change
        /// CombinedOverlayImage or the hidden overlay in Data.
        /// </summary>
        private void _combinedOverlay_OverlayChanged(object sender, OverlayEventArgs e)
        {
            if(e.IsPushOnlyOverlayReason)
            {
                return;
            }

            // The image and Data's hidden overlay are updated together from the same event.
            CombinedOverlayImage.Value = e.OverlayImage;
            Data.SetHiddenOverlay(e.Overlay);
        }
        #endregion connect state handling
    }
}
