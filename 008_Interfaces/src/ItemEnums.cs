/*
 * Declares three plain enums for items: a type, a detection state and a visibility. None of them
 * gives explicit values, so each member's number is its position counted from zero, and the first
 * member is the default.
 */
namespace Interfaces
{
    /// <summary>
    /// These numbers matter beyond this enum. Unknown (0) through
    /// FixedMenuItem_InternetBrowser_starten (50) share their names with PinnedItemType members
    /// whose bit is 1L &lt;&lt; n for the same n; for example, SettingsItem is 42 here and 1L
    /// &lt;&lt; 42 there. Members from MenuItem_Social (51) to SpecialCommand (63) have no such
    /// bit. Inserting or reordering members shifts every later number.
    /// </summary>
    public enum ItemType : uint
    {
        Unknown,
        Drive,
        HardDrive,
        InfoHelp,
        Main,
        NetworkDeviceItem,
        RouterItem,
        IGDItem,
        NetworkDeviceShareItem,
        Advertisement,
        DefaultHeader,
        MenuItem_NMCommands,
        MenuItem_EigenerPC,
        MenuItem_Heimnetzwerk,
        MenuItem_Adapter,
        MenuItem_Notification,
        MenuItem_Hilfe,
        MenuItem_Einstellungen,
        MenuItem_InternetBrowser_starten,
        MenuItem_Festplatten,
        NMCommand_ConnView,
        NMCommand_StartBrowserDefault,
        NMCommand_SwitchToMainView,
        NMCommand_SwitchToKompaktAnsicht,
        NMCommand_ConnCnfNetw2,
        NMCommand_NetworkOverview,
        NMCommand_Shares,
        NMCommand_StatusCheck,
        NMCommand_HelpErrorDiag,
        NMCommand_RouterCnfOverview,
        NMCommand_Settings,
        NMCommand_BandwidthTest,
        NMCommand_FAQ,
        NMCommand_HotspotSearchConn,
        NMCommand_InetLinks,
        NMCommand_Secure,
        NMCommand_SystemDiag,
        NMCommand_AccessError,
        NMCommand_ConnectionNew,
        NMCommand_ConnectionWelcome,
        NMCommand_StartNM,
        NMCommand_InstallNM,
        SettingsItem,
        ComputerItem_Explorer_starten,
        ComputerItem_System_Informationen,
        ComputerItem_Eingebundene_Laufwerke,
        ComputerItem_Prozessor,
        ComputerItem_Internet_Explorer_starten,
        ComputerItem_Internet_Options,
        ComputerItem_UpdateSettings,
        FixedMenuItem_InternetBrowser_starten,
        MenuItem_Social,
        Facebook,
        Xing,
        Twitter,
        Wetter,
        MenuItem_WebService,
        FacebookHeader,
        HardDriveHeaderItem,
        HardDriveOverview,
        Info,
        NMCommandsAnchor,
        NetworkDeviceAnchorItem,
        SpecialCommand,
    }

    public enum ItemDetectionState
    {
        /// <summary>
        /// DetectionInProgress is 0, so an unset ItemDetectionState reads as detection in progress
        /// rather than Undefined, which is 14.
        /// </summary>
        DetectionInProgress,
        NotDetected,
        Detected,
        Connected,
        Detectable,
        Disconnected,
        DriveAvailable,
        EventError,
        InVisible,
        Installed,
        NotInstalled,
        Pending,
        Ready,
        Removed,
        Undefined,
        Uninitialized,
        UserInterfaceAccessDenied,
        Visible,
    }

    public enum ItemVisibility
    {
        Visible,
        NotVisible
    }
}
