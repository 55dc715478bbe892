namespace ItemProvider
{
    /// <summary>
    /// The members feed GenerateGuid, which hashes their name, so renaming one changes the item's
    /// ID and loses its saved pinned state.
    /// </summary>
    public enum ItemIdentifier
    {
        MenuItem_NMCommands = 1,
        MenuItem_EigenerPC = 2,
        MenuItem_Heimnetzwerk = 3,
        MenuItem_Adapter = 4,
        MenuItem_Notification = 5,
        MenuItem_Hilfe = 6,
        MenuItem_Einstellungen = 7,
        MenuItem_InternetBrowser_starten = 8,
        MenuItem_Festplatten = 9,
        /// <summary>
        /// Commands start at 1001 so they never collide with the menu items numbered 1 to 9; new
        /// entries need unused numbers.
        /// </summary>
        NMCommand_ConnView = 1001,
        NMCommand_StartBrowserDefault = 1002,
        NMCommand_SwitchToMainView = 1003,
        NMCommand_SwitchToKompaktAnsicht = 1004,
        NMCommand_ConnCnfNetw2 = 1005,
        NMCommand_NetworkOverview = 1006,
        NMCommand_Shares = 1007,
        NMCommand_StatusCheck = 1008,
        NMCommand_HelpErrorDiag = 1009,
        NMCommand_RouterCnfOverview = 1010,
        NMCommand_Settings = 1011,
        NMCommand_BandwidthTest = 1012,
        NMCommand_FAQ = 1013,
        NMCommand_HotspotSearchConn = 1014,
        NMCommand_InetLinks = 1015,
        NMCommand_Secure = 1016,
        NMCommand_SystemDiag = 1017,
        NMCommand_AccessError = 1018,
        NMCommand_ConnectionNew = 1019,
        NMCommand_ConnectionWelcome = 1020,
        NMCommand_StartNM = 1021,
        NMCommand_InstallNM = 1022,
        SettingsItem = 1023,
        ComputerItem_Explorer_starten = 1024,
        ComputerItem_System_Informationen = 1025,
        ComputerItem_Eingebundene_Laufwerke = 1026,
        ComputerItem_Prozessor = 1027,
        ComputerItem_Internet_Explorer_starten = 1028,
        ComputerItem_Internet_Options = 1029,
        ComputerItem_UpdateSettings = 1030,
        FixedMenuItem_InternetBrowser_starten = 1031,
        MenuItem_Social = 1032,
        FacebookItem = 1033,
        XingItem = 1034,
        TwitterItem = 1035,
        WetterItem = 1036,
        MenuItem_WebService = 1037,
    }
}
