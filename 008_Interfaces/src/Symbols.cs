/*
 * Collects shared enums and three delegate types: image keys, settings and pinned-item flags,
 * toolbar positions, update and licensing stages and results, license feature IDs, server response
 * and reporting consumer kinds, provisioning codes, redirect URI kinds, and WAN, notification and
 * service states. Flags enums use ulong single-bit members built with 1L shifts. Plain enums
 * without explicit values number their members from zero, so the first member is the default and
 * any insertion shifts every later number. UpdateCheckProcessing and NMUpdateCheckProcessing, like
 * UpdateStatus and NMUpdateStatus, share their leading members but diverge after them.
 */
using System;

namespace Interfaces
{
    public enum ImagesEnum
    {
        /// <summary>
        /// iNone is 0, the default for an unset ImagesEnum value.
        /// </summary>
        iNone,
        iUndefined,
        i05_RouterEinst,
        i07_Infos,
        i08_Hilfe,
        i91_Achtung,
        i92_Fehler,
        i01_VerbUebersicht,
        i02_Netzwerkuebers,
        i04_Netzwerkfreigabe,
        i101_neue_Verbindung,
        i11_VerbNetzwerke,
        i117_Hilfe_Support,
        i12_Computer,
        i128_Status_pruefen,
        i12a_eigener_Computer,
        i12b_eigener_ComputerMenuItem,
        i14_ModemRouter,
        i301_PowerLAN,
        i31_Aktualisie,
        i37_Ordner_open,
        i37_WebIF_open,
        i41_Ordner,
        i42_Ordner_Film,
        i49_Einbinden,
        i49a_Entfernen,
        i53_Einstellungen,
        i56_VerbTest,
        i95_MaxSym,
        i95_MinSym,
        iBase,
        iEDGE,
        iGSM,
        iHSDP,
        iLTE,
        iLeuchtdiode_gelb,
        iLeuchtdiode_grau,
        iLeuchtdiode_gruen,
        iLeuchtdiode_rot,
        iMiniWLan,
        iO2,
        iStatus,
        iStatus0,
        iStatus1,
        iStatus2,
        iStatus3,
        iStatus4,
        iUMTS,
        iW100,
        iW300,
        iW504,
        iW900,
        iW920,
        iW921,
        iTripleDockDots,
        i10_VerbEinr_Verbinden,
        i15_LAN,
        i16_Einwahlverb,
        i18_WLANVerbindung,
        i19_Hotspot,
        i54_Sicherheitsstatus,
        i55_Systemanalyse,
        i58_FAQ,
        i59_NuetzlicheLinks,
        i127_Bandbreite_analyse,
        i900_Festplatten_LED_Gelb,
        i901_Festplatten_LED_Grau,
        i902_Festplatten_LED_Gruen,
        i903_Festplatten_LED_Rot,
        i904_Overlay_LAN,
        i905_Festplatte,
        i906_Festplatten,
        i907_Netzlaufwerk,
        i908_Fremdshares,
        i909_NM_Cmd_Overlay,
        i910_Systemeinstellungen,
        i911_IE_Start,
        i912_DefBrowser_Start,
        i913_CPU,
        i914_SingleLeft,
        i915_SingleRight,
        i916_DoubleLeft,
        i917_DoubleRight,
        i919_Fritzbox3270,
        i920_Fritzbox7170,
        i921_Fritzbox7390,
        i922_Partition,
        i923_W101,
        i924_Shop,
        i925_FAQ_Topic,
        i926_ActivateLicense,
        i926_ActivateLicense_animated_overlay,
        i926_ActivateLicense_animated,
        i927_DeActivateLicense,
        i927_DeActivateLicense_animated,
        i927_DeActivateLicense_animated_overlay,
        i928_Update_animated_overlay,
        i929_InetOptions,
        i930_WinUpdate,
        i931_fb,
        i932_Facebook_Icon,
        i933_browser_refresh,
        i934_browser_home,
        i935_browser_right,
        i936_browser_left,
        i937_Social,
        i938_Xing,
        i939_Twitter,
        i940_PushMessage,
        i941_PushMessage_ListItem,
        i942_Wetter,
        i943_WebService,
        ANLogoutList_0,
        AttentionOverlay,
        B33,
        Blank,
        ButtonError,
        ButtonHelp,
        ButtonOk,
        ButtonWarning,
        C96,
        C97,
        C98,
        C99,
        ClosedOverlay,
        Cross,
        GPRS,
        Hidden,
        IconArrowLeftGray,
        IconArrowLeftWhite,
        IconArrowRightGray,
        IconArrowRightWhite,
        Invisible,
        LAN,
        Missing,
        /// <summary>
        /// NO_IMAGE (135) and NoImage (136) are separate members with different numbers; a
        /// case-sensitive Enum.Parse maps each text only to its own member.
        /// </summary>
        NO_IMAGE,
        NoImage,
        NoUserInterfaceAccess,
        Offline,
        Online,
        OnlineNetworkTypeUndefined,
        OnlineNoCommunication,
        OnlineState_OffLine,
        Pending,
        PostMessage,
        RelayMessage,
        SIT,
        SmartStarGrey,
        SmartStarRed,
        SmartStarYellow,
        SocialPossibleChanges,
        SocialWarning,
        Spinner,
        Standard,
        StatusGood,
        Transparent,
        UserGroup,
        WLAN,
        Warning,
        WetterAttention,
        WetterNeuinformation,
        fritzboxLCDWLan3270_0,
        mwndrtr_0,
        number_2,
        number_3,
        number_4,
        number_5,
        number_6,
        number_7,
        number_8,
        other_error,
        other_exclamationmark,
        other_nmstart,
        other_switchtomain,
        other_wlan,
        overlay_locked,
        overlay_notification,
        overlay_nowan,
        pdf,
        switch_big,
        wndrtr_0,
    }

    /// <summary>
    /// Settings as ulong bit flags, bits 0 to 5. No member is 0, so a value with no setting on
    /// prints as "0". For example, AutoHideToolbar | IsAutoStartEnabled is 4 | 32 = 36 and prints
    /// as "AutoHideToolbar, IsAutoStartEnabled".
    /// </summary>
    [Flags]
    [Serializable]
    public enum SettingsFlags : ulong
    {
        ShowOnlyDetectedNWDinNWDList = 1L << 0,
        ShowPinnedItemsWhenDetectedOnly = 1L << 1,
        AutoHideToolbar = 1L << 2,
        /// <summary>
        /// A single bit can only be set or cleared; the separate ToolBarPosition enum below has
        /// four positions.
        /// </summary>
        ToolbarDockingPosition_Left = 1L << 3,
        IsMouseOverDisabled = 1L << 4,
        IsAutoStartEnabled = 1L << 5,
    }

    /// <summary>
    /// Each member here has the same name as the ItemType member whose number is its bit index, for
    /// indexes 0 to 50. For example, RouterItem is 6 in ItemType and 1L &lt;&lt; 6 here, so several
    /// pinned types fit in one ulong. ItemType members from 51 on have no bit, and bits 51 to 63 of
    /// the ulong remain unused.
    /// </summary>
    [Flags]
    [Serializable()]
    public enum PinnedItemType : ulong
    {
        /// <summary>
        /// Unknown is bit 0 (value 1), not 0, so a zero PinnedItemType has no name and contains no
        /// type.
        /// </summary>
        Unknown                             = 1L << 0,
        Drive                               = 1L << 1,
        HardDrive                           = 1L << 2,
        InfoHelp                            = 1L << 3,
        Main                                = 1L << 4,
        NetworkDeviceItem                   = 1L << 5,
        RouterItem                          = 1L << 6,
        IGDItem                             = 1L << 7,
        NetworkDeviceShareItem              = 1L << 8,
        Advertisement                       = 1L << 9,
        DefaultHeader                       = 1L << 10,
        MenuItem_NMCommands                 = 1L << 11,
        MenuItem_EigenerPC                  = 1L << 12,
        MenuItem_Heimnetzwerk               = 1L << 13,
        MenuItem_Adapter                    = 1L << 14,
        MenuItem_Notification               = 1L << 15,
        MenuItem_Hilfe                      = 1L << 16,
        MenuItem_Einstellungen              = 1L << 17,
        MenuItem_InternetBrowser_starten    = 1L << 18,
        MenuItem_Festplatten                = 1L << 19,
        NMCommand_ConnView                  = 1L << 20,
        NMCommand_StartBrowserDefault       = 1L << 21,
        NMCommand_SwitchToMainView          = 1L << 22,
        NMCommand_SwitchToKompaktAnsicht    = 1L << 23,
        NMCommand_ConnCnfNetw2              = 1L << 24,
        NMCommand_NetworkOverview           = 1L << 25,
        NMCommand_Shares                    = 1L << 26,
        NMCommand_StatusCheck               = 1L << 27,
        NMCommand_HelpErrorDiag             = 1L << 28,
        NMCommand_RouterCnfOverview         = 1L << 29,
        NMCommand_Settings                  = 1L << 30,
        NMCommand_BandwidthTest             = 1L << 31,
        /// <summary>
        /// From bit 32 on, the long literal 1L is needed: an int shift uses only the low five bits
        /// of its count, so 1 &lt;&lt; 32 would be 1.
        /// </summary>
        NMCommand_FAQ                       = 1L << 32,
        NMCommand_HotspotSearchConn         = 1L << 33,
        NMCommand_InetLinks                 = 1L << 34,
        NMCommand_Secure                    = 1L << 35,
        NMCommand_SystemDiag                = 1L << 36,
        NMCommand_AccessError               = 1L << 37,
        NMCommand_ConnectionNew             = 1L << 38,
        NMCommand_ConnectionWelcome         = 1L << 39,
        NMCommand_StartNM                   = 1L << 40,
        NMCommand_InstallNM                 = 1L << 41,
        SettingsItem                        = 1L << 42,
        ComputerItem_Explorer_starten               = 1L << 43,
        ComputerItem_System_Informationen           = 1L << 44,
        ComputerItem_Eingebundene_Laufwerke         = 1L << 45,
        ComputerItem_Prozessor                      = 1L << 46,
        ComputerItem_Internet_Explorer_starten      = 1L << 47,
        ComputerItem_Internet_Options               = 1L << 48,
        ComputerItem_UpdateSettings                 = 1L << 49,
        FixedMenuItem_InternetBrowser_starten       = 1L << 50,
    }

    /// <summary>
    /// Left is 0, so an unset ToolBarPosition reads as Left.
    /// </summary>
    public enum ToolBarPosition
    {
        Left,
        Right,
        Top,
        TopLeft,
    }

    /// <summary>
    /// Stages and outcomes of an update check, read through IUpdateManager.GetUpdateCheckProcessing
    /// and carried by its UpdateCheckProgressChanged event. NoProcessing is 0 and the default.
    /// </summary>
    public enum UpdateCheckProcessing
    {
        NoProcessing,
        UpdateAvailable,
        NoUpdateAvailable,
        UpdateCheckInProgress,
        ErrorHostUnreachable,
        ErrorUnknown,
        GetUpdateInfo,
        ShowUpdateCheckError,
        StartUpdateCheck,
    }

    /// <summary>
    /// Returned by IUpdateManager.StartUpdate. Success is 0, so an unset UpdateStatus reads as
    /// Success and any failure has to be assigned explicitly.
    /// </summary>
    public enum UpdateStatus
    {
        Success,
        ErrorInstallAwareRegistryAccess,
        ErrorInstallAwareNotFound,
        ErrorUnknown,
        NoPackageOnServer,
        ProtectedFiles,
    }

    // Sync with NMUPdateCheckProcessing
    public enum NMUpdateCheckProcessing
    {
        /// <summary>
        /// Members 0 to 5 match UpdateCheckProcessing by name and number. From 6 on they differ: 6
        /// is DownloadRunning here but GetUpdateInfo there, so converting between the two by number
        /// is exact only for 0 to 5.
        /// </summary>
        NoProcessing,
        UpdateAvailable,
        NoUpdateAvailable,
        UpdateCheckInProgress,
        ErrorHostUnreachable,
        ErrorUnknown,
        DownloadRunning,
        UpdateCheckFailed,
        UpdateCheckSuccess,
        UpdateCheckTimeOut,
    }

    // Sync with NMUpdateStatus
    public enum NMUpdateStatus
    {
        /// <summary>
        /// Members 0 to 3 match UpdateStatus. Number 4 is AccessDenied here but NoPackageOnServer
        /// there, and 5 is Error here but ProtectedFiles there.
        /// </summary>
        Success,
        ErrorInstallAwareRegistryAccess,
        ErrorInstallAwareNotFound,
        ErrorUnknown,
        AccessDenied,
        Error,
        FileMissing,
    }

    /// <summary>
    /// OK is 0, so an unset SaveLicenseResult reads as OK.
    /// </summary>
    public enum SaveLicenseResult
    {
        OK,
        InvalidAction,
        Error,
        NO_SAVE,
        NotActivated,
    }

    // sample for keeping in sync beneath with NMLicenseValidationResult
    public enum LicenseValidationResult
    {
        /// <summary>
        /// deactivated is 0 and therefore the default. valid, Ok and Ok_LicenseValid are separate
        /// numbers (7, 20 and 21), so comparing against one does not match the others.
        /// </summary>
        deactivated,
        ActivationLimitReached,
        activationFailed,
        blacklisted,
        processingerror,
        genericfailure,

        invalid,
        valid,
        expiredPeriod,
        wasTampered,
        regKeyWriteAccessDenied,
        invalidaction,
        ActivationError,
        DateManipulated,
        Expired,
        INVALID_ACTIVATION,
        InitializationError,
        LicenseInvalid,
        MachineNotSynced,
        NO_LICENSE,
        Ok,
        Ok_LicenseValid,
        StatusInvalid,
        StatusInvalid_ErrorsInFile,
        StatusInvalid_LicenseInvalid,
        StatusInvalid_LicenseNotFound,
        StatusValid_LicensePartialValidation,
        Status_NotActivated,
        TamperError,
        Upgrade2FullVersion,
    }

    // Sync with NMLicensingProcessing
    public enum LicensingProcessing
    {
        /// <summary>
        /// nothing is 0, so an unset LicensingProcessing reads as nothing.
        /// </summary>
        nothing,
        Activating,
        ActErrorLicenseSaving,
        ActErrorOther, // invalid license key etc.,
        ActErrorLimitExceeded, // maximum no. of activations reached
        Deactivating,
        DeaError,
        ActivateLicensing,
        CheckingStatus,
        DeactivateLicensing,
        DeactivateLicensingFromMenu,
        GetLicenseInfo,
        GoingBackToTrial,
        LicenseUsedElsewhere,
        SecureStorageAccess,
        StartDemo,
        TrialStarted,
    }

    // Sync with NMLicState
    /// <summary>
    /// DeclareState for the license. DeclareState can be:
    /// Permanent: No evaluation, license bought
    /// Evaluating: evaluation runs
    /// EvalPeriodExpired: evaluation expired, to proceed evaluation users must purchase
    /// EvalBuyHint: evaluation expired, license deactivated, users behavier
    /// should stimulate buying or license acivation
    /// Activated: Aktivated license
    /// Deactivated: Evaluated before, but demanding software features are not activated
    /// Blacklisted: 
    /// </summary>
    public enum LicState
    {
        /// <summary>
        /// nothing is 0 and the default. Some names differ only in case and are distinct numbers:
        /// LICENSED is 12 and licensed is 30, UNLICENSED is 17 and Unlicensed is 20. Enum.Parse
        /// with ignoreCase set cannot tell these pairs apart.
        /// </summary>
        nothing,
        Evaluating,
        EvalBuyHint,
        EvalPeriodExpired,
        Activated,
        Deactivated,
        Blacklisted,
        ActivatedNeedsValidation,
        Tampered,
        ActTrial,
        BlockedLab,
        Demo,
        LICENSED,
        LicValid,
        LicensedTransfered,
        NotActivated,
        NotLicensed,
        UNLICENSED,
        Unchecked,
        Undefined,
        Unlicensed,
        UserDataError,
        UserLocked,
        ValidLicense,
        Waiting,
        evaluation,
        evaluationExperied,
        extensionTimeExperied,
        incompatibleVersion,
        invaildLicensee,
        licensed,
        noLicense4Unknown,
        noUserData,
        reqActivation,
    }

    // Sync with NMValidationReCheckResult
    public enum ValidationReCheckResult
    {
        /// <summary>
        /// serverValidate is 0, so an unset ValidationReCheckResult reads as serverValidate.
        /// </summary>
        serverValidate,
        localvalidate,
        Error,
        IsValid,
        LocalValidationRequired,
        OnlineValidationRequired,
    }

    // corresponding NMLicenseFeatures
    public enum LicenseFeatures
    {
        /// <summary>
        /// Not a flags enum: the values are plain IDs, and OR-ing them yields another ID. For
        /// example, NMConnectionData | Netzwerke is 1 | 2 = 3, which is Prozessor.
        /// </summary>
        nothing = 0,

        NMConnectionData = 1,
        Netzwerke = 2,
        Prozessor = 3,
        Drives = 4,

        // development of these features is stopped => considered as lastFreeFeature
        SpeedportSupport = 5,//deprecated
        AVMSupport = 6,//deprecated
        
        SociaPrivate = 7,//deprecated
        SocialPrivateNotification = 8,//deprecated
        SocialPrivateDockingPersistence = 9,//deprecated

        SocialBusiness = 10,//deprecated
        SocialBusinessNotification = 11,//deprecated
        SocialBusinessDockingPersistence = 12,//deprecated

        WebService = 13,//deprecated
        WebServiceDockingPersistence = 14,//deprecated

        /// <summary>
        /// lastFreeFeature (128) splits the IDs: every member other than nothing is either 1 to 31
        /// or 129 to 139, so a comparison against 128 separates the two groups.
        /// </summary>
        lastFreeFeature = 128,

        EditionGuiBild = 129,
        EditionGuiBildII = 130,
        EditionBasic = 131,
        EditionProfessional = 132,
        EditionUltimate = 133,
        EditionBusiness = 134,
        /// <summary>
        /// Values are explicit, so declaration order carries no meaning here. BenchingDisk
        /// continues the low range at 15 right after WebServiceDockingPersistence (14), and the low
        /// IDs stay unique up to 31.
        /// </summary>
        BenchingDisk = 15,
        Contact = 16,
        CyclicRead = 17,
        Desktop = 18,
        ExtEditionEnt = 135,
        ExtEditionProf = 136,
        ExtEditionStandAlone = 137,
        ExtEditionStandard = 138,
        Facebook = 19,
        InternetAccess = 20,
        LineChart = 21,
        LineCharts = 22,
        MoreBasics = 23,
        NWDShare = 24,
        NewCapacity10 = 139,
        Router = 25,
        Twitter = 26,
        WebBrowser = 27,
        WiFiDirect = 28,
        XING = 29,
        galdalor_communicationManager = 30,
        galdalor_stream2Ram = 31,
    }

    // mapping is done manually in combination with NMLicenseServerResponseTristate
    public enum LicenseServerResponseTristate
    {
        /// <summary>
        /// Seven explicit values, 0 to 6, despite the name. False is 0, so an unset value reads as
        /// False rather than Unknown (5) or _NoResponse (6).
        /// </summary>
        False = 0,
        True = 1,
        CommunicationException = 2,
        ITISREVOKED = 3,
        NOTAPPLICABLE = 4,
        Unknown = 5,
        _NoResponse = 6,
    }

    /// <summary>
    /// Reporting is 0 and so the default consumer type.
    /// </summary>
    public enum StatisticsConsumerType
    {
        Reporting = 0,
        History = 1
    }

    /// <summary>
    /// Entspricht exakt dem, was das TR064ProvisioningCode-Device implemetniert. Von diesem Devicec wird der NM die definitiven Servericeadressen etc. beziehen.
    /// Der Internet Browser wird nur im Erfolgsfall geöffnet. Allerdings wird eine Information über das Ergebnis der Anfrage im Reporting übermittelt.
    /// </summary>
    public enum TR64ProvisioningCodeAccessCode
    {
        /// <summary>
        /// NOT_CONFIGURED is 0, so an unset code reads as not configured.
        /// </summary>
        NOT_CONFIGURED,
        TR69_CONFIGURATION_ERROR_OR_REDIRECT_ACTIVE,
        FEATURE_NOT_BOOKED,
        MANUALLY_CONFIGURED,
        AUTOMATICALLY_CONFIGURED,
        ACCESS_CODE_ONLY_ALLOWED_FOR_PROVIDER_IN_PREVOUT_OR_FOOL_DEVICE,
    }

    /// <summary>
    /// Callback signature that takes one notification argument and returns nothing.
    /// </summary>
    public delegate void NotificationAction(NotificationCtrlData notification);

    /// <summary>
    /// Explicit values 0 to 11 with no gaps, so a number in that range casts to exactly one member;
    /// a cast from a number outside it yields an unnamed value without error.
    /// </summary>
    public enum RedirectWebUriType
    {
        ui_home_ie = 0,
        ui_home_defb = 1,
        ui_home_info = 2,
        ui_update_info = 3,
        ui_shop_info = 4,
        ui_nm_notinstalled = 5,
        hlp_shop = 6,
        hlp_nm = 7,
        upd_update_start_error = 8,
        ui_facebook = 9,
        ui_banner_header = 10,
        upd_update_ini = 11
    }

    /// <summary>
    /// Three states, with Unknown as 0 and the default. WANState below has four states with
    /// different names, so the two do not convert by number: 0 is Unknown here but UP there.
    /// </summary>
    public enum ReducedWanState
    {
        Unknown,
        Offline,
        Online
    }

    public enum WANState
    {
        /// <summary>
        /// UP is 0, so an unset WANState reads as UP, not UNKNOWN (3).
        /// </summary>
        UP,
        UP_FULL_INFO,
        DOWN,
        UNKNOWN
    }

    /// <summary>
    /// undefined (0) is the default and differs from None (1), so an unset value is not None.
    /// </summary>
    public enum SocialBrowserNotificationType
    {
        undefined,
        None,
        Message,
        Unauthenticated,
        Attention,
        ClickMe,
        GetASiNotified,
        Hidden,
        Info,
        Information,
        NewsInformation,
    }

    /// <summary>
    /// Callback signature that receives one ServiceConnectionState.
    /// </summary>
    public delegate void ServiceStateSignal(ServiceConnectionState state);
    public enum ServiceConnectionState
    {
        /// <summary>
        /// Connecting is 0, so an unset state reads as Connecting; Initialized is last, at 4.
        /// </summary>
        Connecting,
        NotConnected,
        Connected,
        ServiceCommunicationError,
        Initialized,
    }

    /// <summary>
    /// Callback signature that passes a LicState together with the LicensingProcessing stage in one
    /// call.
    /// </summary>
    public delegate void LicenseStateSignal(LicState state, LicensingProcessing processing);
}
