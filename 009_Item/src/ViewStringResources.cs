namespace Item
{
    /// <summary>
    /// The info panel's texts. Their resource is not in the first commit, so each entry stands as
    /// its name (with the places the callers format into).
    /// </summary>
    internal static class ViewStringResources
    {
        internal const string ItemInfo = "ItemInfo";
        internal const string ItemInfo_CheckForUpdatesButton_LastUpdateCheck = "ItemInfo_CheckForUpdatesButton_LastUpdateCheck";
        internal const string ItemInfo_CheckForUpdatesButton_LastUpdateCheckFormat = "g";
        internal const string ItemInfo_CheckForUpdatesButton_LastUpdateNoCheck = "ItemInfo_CheckForUpdatesButton_LastUpdateNoCheck";
        internal const string ItemInfo_ForDays = "ItemInfo_ForDays {0}";
        internal const string ItemInfo_LicStatus_DelicenceOffUnSuccesfull = "ItemInfo_LicStatus_DelicenceOffUnSuccesfull";
        internal const string ItemInfo_LicStatus_DemoLicensed = "ItemInfo_LicStatus_DemoLicensed";
        internal const string ItemInfo_LicStatus_DemoOver = "ItemInfo_LicStatus_DemoOver";
        internal const string ItemInfo_LicStatus_IncompleteLiceneSInfo = "ItemInfo_LicStatus_IncompleteLiceneSInfo";
        internal const string ItemInfo_LicStatus_InvaildLicensee = "ItemInfo_LicStatus_InvaildLicensee";
        internal const string ItemInfo_LicStatus_Licensed_Expire_Extension_Not_found = "ItemInfo_LicStatus_Licensed_Expire_Extension_Not_found";
        internal const string ItemInfo_LicStatus_Licensed_Offline = "ItemInfo_LicStatus_Licensed_Offline";
        internal const string ItemInfo_LicStatus_LipenceExtension_Editon = "ItemInfo_LicStatus_LipenceExtension_Editon";
        internal const string ItemInfo_LicStatus_LipenceExtension_Editon_Ent = "ItemInfo_LicStatus_LipenceExtension_Editon_Ent";
        internal const string ItemInfo_LicStatus_LipenceExtension_Editon_Pro = "ItemInfo_LicStatus_LipenceExtension_Editon_Pro";
        internal const string ItemInfo_LicStatus_LipenceExtension_Editon_Sta = "ItemInfo_LicStatus_LipenceExtension_Editon_Sta";
        internal const string ItemInfo_LicStatus_LipenceExtension_Editon_Std = "ItemInfo_LicStatus_LipenceExtension_Editon_Std";
        internal const string ItemInfo_LicStatus_LipenceName_Editon_Ent = "ItemInfo_LicStatus_LipenceName_Editon_Ent";
        internal const string ItemInfo_LicStatus_LipenceName_Editon_Pro = "ItemInfo_LicStatus_LipenceName_Editon_Pro";
        internal const string ItemInfo_LicStatus_LipenceName_Editon_Std = "ItemInfo_LicStatus_LipenceName_Editon_Std";
        internal const string ItemInfo_LicStatus_LipenceNotFound = "ItemInfo_LicStatus_LipenceNotFound";
        internal const string ItemInfo_LicStatus_LipencedTransferElsewhere = "ItemInfo_LicStatus_LipencedTransferElsewhere";
        internal const string ItemInfo_LicStatus_Offline = "ItemInfo_LicStatus_Offline";
        internal const string ItemInfo_LicenseDay = "ItemInfo_LicenseDay {0} ";
        internal const string ItemInfo_LicenseDayLeft = "ItemInfo_LicenseDayLeft";
        internal const string ItemInfo_LicenseState = "ItemInfo_LicenseState {1} {2}";
        internal const string ItemInfo_LicenseStateCompany = "ItemInfo_LicenseStateCompany {0}";
        internal const string ItemInfo_LicenseStateDays = "ItemInfo_LicenseStateDays";
        internal const string ItemInfo_LipenceExtension = "ItemInfo_LipenceExtension";
        internal const string ItemInfo_OpenByLicence = "ItemInfo_OpenByLicence";
        internal const string ItemInfo_UpdateError_NothingAvailable = "ItemInfo_UpdateError_NothingAvailable";
        internal const string ItemInfo_UpdateError_Offline = "ItemInfo_UpdateError_Offline";
        internal const string ItemInfo_UpdateError_Online = "ItemInfo_UpdateError_Online";
        internal const string ItemInfo_UpdateNotStarted_Offline = "ItemInfo_UpdateNotStarted_Offline";
        internal const string ItemInfo_UpdateNothingAvailable = "ItemInfo_UpdateNothingAvailable";
        internal const string ItemInfo_VersionNumber = "ItemInfo_VersionNumber {0}";
        internal const string ItemInfo_VersionNumberEdition = "ItemInfo_VersionNumberEdition {0} {1}";
    }
}
