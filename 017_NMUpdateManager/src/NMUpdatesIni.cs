#define DEBUG_OUT

using Fendavel.CommonUtils;
using Fendavel.OS;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;

namespace NMUpdateManager
{
    /// <summary>
    /// Reads updates.ini and exposes its values as properties. Every Load call first clears the
    /// update-related properties, so the values always come from the most recent load.
    /// </summary>
    public sealed class NMUpdatesIni
    {
        /// <summary>
        /// This file name is joined to the program data path in GetFullIniPath.
        /// </summary>
        internal const string UPDATE_INI_NAME = "updates.ini";

        /// <summary>
        /// Section names. They must match the section headers in the file text exactly.
        /// </summary>
        private static class Sections
        {
            internal const string NetzManagerUpdate = "NetzmanagerUpdate";
            internal const string PushInfo = "PushInfo";
            internal const string UpdatePacksForVersions = "Update Packs for Versions";
            internal const string HotlineNumbers = "HotlineNumbers";
            internal const string NetzmanagerData = "NetzmanagerData";
        }

        /// <summary>
        /// Key names inside the sections. They must match the key text in the file exactly.
        /// </summary>
        private static class Keys
        {
            internal const string NEXT_LOAD = "next_load";
            internal const string PushNotificationTrigger = "PushNotificationTrigger";
            internal const string PushNotificationIconsZIPTrigger = "PushNotificationIconsZIPTrigger";
            internal const string Description = "Description";
            internal const string Reboot = "Reboot";
            internal const string Silent = "Silent";
            internal const string Parameters = "Parameters";
            internal const string Phone1 = "Phone1";
            internal const string Phone2 = "Phone2";
            internal const string DATA1 = "Data1";
            internal const string DATA2 = "Data2";
            internal const string DATA1_107 = "Data1_107";
            internal const string DATA2_107 = "Data2_107";
        }

        /// <summary>
        /// Section whose keys are installed version identifiers. The value of a key names the
        /// offered update.
        /// </summary>
        private const string SectionName = "NMUpdate";

        #region Felder

        private string updateDescription;
        
        private ITraceFactory tFactory;
        private ITrace trace;
        private Interfaces.IUtilities _utils;

        #endregion

        /// <summary>
        /// tFactory must not be null, because GetDebugTracer is called on it right away. utils may
        /// be null; GetFullIniPath then returns ERROR_INVALID_PARAMETER.
        /// </summary>
        public NMUpdatesIni(ITraceFactory tFactory, Interfaces.IUtilities utils)
        {
            this.tFactory = tFactory;
            this.trace = tFactory.GetDebugTracer("NMUpdateIni");
            this._utils = utils;
        }

        #region Properties

        public bool IsInit { get; private set; }

        public bool UpdateAvailable { get; private set; }

        public string NetzmanagerUpdateVersion { get; private set; }

        public uint NextLoad { get; private set; }

        public string PushNotificationTrigger { get; private set; }
        public string PushNotificationIconsZIPTrigger { get; private set; }

        public string Phone1 { get; private set; }

        public string Phone2 { get; private set; }

        /// <summary>
        /// The file stores line breaks as the two characters backslash and n. For example, "Fix
        /// A\nFix B" becomes two lines. Null stays null.
        /// </summary>
        public string Description
        {
            get
            {
                return updateDescription;
            }
            private set 
            {
                if (value != null)
                {
                    updateDescription = value.Replace("\\n", Environment.NewLine);
                }
                else
                    updateDescription = null;
            }
        }

        public bool Reboot { get; private set; }

        public bool Silent { get; private set; }

        public string Parameters { get; private set; }

        /// <summary>
        /// Dekrezierte Eigenschaft einer Erweiterung, da funktionell ersetzt durch Data1_107
        /// </summary>
        [Obsolete("UpdatesIni.Data1 has been deprecated. Please use Data1_107 instead.")]
        public string Data1 { get; private set; }
        /// <summary>
        /// Dekrezierte Eigenschaft einer Erweiterung, da funktionell ersetzt durch Data2_107
        /// </summary>
        [Obsolete("UpdatesIni.Data2 has been deprecated. Please use Data2_107 instead.")]
        public string Data2 { get; private set; }

        public string Data1_107 { get; private set; }

        public string Data2_107 { get; private set; }

        #endregion

        /// <summary>
        /// On any failure strPath stays null and the matching error code is returned. The file is
        /// not checked for existence here.
        /// </summary>
        public SystemErrorCodes GetFullIniPath(out string strPath)
        {
            SystemErrorCodes ret = SystemErrorCodes.ERROR_SUCCESS;
            strPath = null;

            string strDataPath = null;

            try
            {
                if (_utils == null)
                {
                    LOGM("Kein IUtils");
                    ret = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                    return ret;
                }

                // A null or empty result is treated as an error rather than combined into a
                // relative path.
                strDataPath = _utils.GetFullProgrammDataPath(null);
                if (string.IsNullOrEmpty(strDataPath))
                {
                    //Fehler, kein Dateisystempfad erhalten
                    LOGM("NetzmanagerDataPath is NULL");
                    ret = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                }
                else
                {
                    strPath = System.IO.Path.Combine(strDataPath, "logmein\\NetzmanagerFiles");
                    strPath = System.IO.Path.Combine(strPath, UPDATE_INI_NAME);
                }
            }
            catch (SecurityException ex)
            {
                LOGM("Failed to create path, Message: " + ex.Message);
                ret = SystemErrorCodes.ERROR_ACCESS_DENIED;
            }
            catch (ArgumentException ex)
            {
                LOGM("Failed to create path, Message: " + ex.Message);
                ret = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }

            return ret;
        }

        /// <summary>
        /// Lädt die updates.ini aus dem Datenverzeichnis des Programms und wertet alle Bereiche aus.
        /// </summary>
        /// <param name="strNetzmanagerVersion">Schlüssel der Version im Abschnitt NMUpdate</param>
        /// <returns>0 bzw. WIN32-Fehlerrückgabe</returns>
        public SystemErrorCodes Load(string strNetzmanagerVersion)
        {
            SystemErrorCodes ret = SystemErrorCodes.ERROR_SUCCESS;

            string strPath = null;
            // A failure to build the path is returned as is, and no file is read.
            ret = GetFullIniPath(out strPath);

            if (ret != 0)
            {
                LOGM(string.Format("Failed to create full path, Error: {0}", ret));
            }
            else
            {
                ret = Load(strPath, strNetzmanagerVersion);
            }

            return ret;
        }

        /// <summary>
        /// Läd eine .ini Datei als Christbaum, könnte man auch die Repository Update ini laden
        /// </summary>
        /// <param name="path">Pfad zu ini Datei</param>
        /// <returns></returns>
        public SystemErrorCodes LoadFromExternalFile(string path)
        {
            // A null version skips the update lookup, so UpdateAvailable stays false and no
            // version section is read.
            return Load(path, null);
        }

        /// <summary>
        /// Läd eine Update.ini als Christbaum
        /// </summary>
        /// <param name="path">Pfad zu der ini Datei</param>
        /// <param name="strNetzmanagerVersion">Schlüssel der Version im Abschnitt NMUpdate, darf leer sein</param>
        /// <returns></returns>
        private SystemErrorCodes Load(string path, string strNetzmanagerVersion)
        {
            SystemErrorCodes ret = SystemErrorCodes.ERROR_SUCCESS;
            SystemErrorCodes readResult;

            uint nextLoad = 0;
            string pushTrigger = null;
            string pushIconsTrigger = null;
            string phone1 = null;
            string phone2 = null;
            string data1 = null;
            string data2 = null;
            string data1_107 = null;
            string data2_107 = null;
            string description = null;
            string parameters = null;

            // Reset runs before the argument checks, so an early return still leaves IsInit false
            // and the update fields cleared.
            Reset();

            if (string.IsNullOrEmpty(path))
            {
                ret = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                LOGM("Path is NULL");
                return ret;
            }

            if (!File.Exists(path))
            {
                ret = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                LOGM(string.Format("Path does not exist: {0}", path));
                return ret;
            }

            try
            {
                // Without a version key the section enumeration is skipped entirely.
                if (!string.IsNullOrEmpty(strNetzmanagerVersion))
                {
                    Dictionary<string, string> sectionKeys = null;
                    readResult = IniFileHandler.GetPrivateProfileSection(SectionName, path, ref sectionKeys);
                    if (readResult != SystemErrorCodes.ERROR_SUCCESS)
                    {
                        // A failed enumeration is only logged. sectionKeys then stays null and
                        // UpdateAvailable becomes false below.
                        LOGM("Could not enumerate keys in NM Updates section");
                    }

                    // An update counts as available only if the version key exists and has a
                    // non-empty value. A key with an empty value means no update.
                    UpdateAvailable = sectionKeys != null
                        && sectionKeys.ContainsKey(strNetzmanagerVersion)
                        && !string.IsNullOrEmpty(sectionKeys[strNetzmanagerVersion]);

                    if (UpdateAvailable)
                    {
                        NetzmanagerUpdateVersion = sectionKeys[strNetzmanagerVersion];
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                LOGM("Could not find key. Message: " + ex.Message);
            }

            // Each read below only logs a failure and continues. The property then takes the
            // default passed in, 0 or null, so one bad entry never stops the rest of the load.
            readResult = IniFileHandler.GetPrivateProfileInt(Sections.NetzManagerUpdate, Keys.NEXT_LOAD, 0U, path, ref nextLoad);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Failed to load next_load");
            }
            NextLoad = nextLoad;

            readResult = IniFileHandler.GetPrivateProfileString(Sections.PushInfo, Keys.PushNotificationTrigger, null, path, out pushTrigger);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Failed to load PushNotificationTrigger");
            }
            PushNotificationTrigger = pushTrigger;

            readResult = IniFileHandler.GetPrivateProfileString(Sections.PushInfo, Keys.PushNotificationIconsZIPTrigger, null, path, out pushIconsTrigger);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Error occured while scanning updates.ini");
            }
            PushNotificationIconsZIPTrigger = pushIconsTrigger;

            readResult = IniFileHandler.GetPrivateProfileString(Sections.HotlineNumbers, Keys.Phone1, null, path, out phone1);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Failed to Load Phone1");
            }
            Phone1 = phone1;

            readResult = IniFileHandler.GetPrivateProfileString(Sections.HotlineNumbers, Keys.Phone2, null, path, out phone2);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Failed to Load Phone2");
            }
            Phone2 = phone2;

            readResult = IniFileHandler.GetPrivateProfileString(Sections.NetzmanagerData, Keys.DATA1, null, path, out data1);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Failed to Load Data1");
            }
            Data1 = data1;

            readResult = IniFileHandler.GetPrivateProfileString(Sections.NetzmanagerData, Keys.DATA2, null, path, out data2);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Failed to Load Data2");
            }
            Data2 = data2;

            readResult = IniFileHandler.GetPrivateProfileString(Sections.NetzmanagerData, Keys.DATA1_107, null, path, out data1_107);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Failed to Load Data1_107");
            }
            Data1_107 = data1_107;

            readResult = IniFileHandler.GetPrivateProfileString(Sections.NetzmanagerData, Keys.DATA2_107, null, path, out data2_107);
            if (readResult != SystemErrorCodes.ERROR_SUCCESS)
            {
                LOGM("Failed to Load Data2_107");
            }
            Data2_107 = data2_107;

            // The value taken from the NMUpdate section is itself the name of a section holding
            // Description, Parameters, Reboot and Silent. These reads must therefore happen before
            // that value is shortened below.
            if (!string.IsNullOrEmpty(NetzmanagerUpdateVersion))
            {
                readResult = IniFileHandler.GetPrivateProfileString(NetzmanagerUpdateVersion, Keys.Description, null, path, out description);
                if (readResult != SystemErrorCodes.ERROR_SUCCESS)
                {
                    LOGM(string.Format("Failed to Load Description {0}", NetzmanagerUpdateVersion));
                }
                Description = description;

                readResult = IniFileHandler.GetPrivateProfileString(NetzmanagerUpdateVersion, Keys.Parameters, null, path, out parameters);
                if (readResult != SystemErrorCodes.ERROR_SUCCESS)
                {
                    LOGM(string.Format("Failed to Load Parameters {0}", NetzmanagerUpdateVersion));
                }
                Parameters = parameters;

                string reboot = null;
                readResult = IniFileHandler.GetPrivateProfileString(NetzmanagerUpdateVersion, Keys.Reboot, null, path, out reboot);
                if (readResult != SystemErrorCodes.ERROR_SUCCESS)
                {
                    LOGM(string.Format("Failed to Load Reboot {0}", NetzmanagerUpdateVersion));
                }
                else if (!string.IsNullOrEmpty(reboot))
                {
                    // A case-insensitive match of "TRUE" gives true, and any other text gives
                    // false. A missing key keeps the false set by Reset.
                    Reboot = (0 == string.Compare(reboot, "TRUE", true));
                }

                string silent = null;
                readResult = IniFileHandler.GetPrivateProfileString(NetzmanagerUpdateVersion, Keys.Silent, null, path, out silent);
                if (readResult != SystemErrorCodes.ERROR_SUCCESS)
                {
                    LOGM(string.Format("Failed to Load Silent {0}", NetzmanagerUpdateVersion));
                }
                else if (!string.IsNullOrEmpty(silent))
                {
                    Silent = (0 == string.Compare(silent, "TRUE", true));
                }

                // Only the text after the last space is kept as the version. For example, "Update
                // 2.1.0" becomes "2.1.0". A value without a space is kept whole.
                string version = NetzmanagerUpdateVersion;
                try
                {
                    int lastSpace = version.LastIndexOf(' ');
                    if (lastSpace > -1)
                    {
                        version = version.Substring(lastSpace + 1);
                    }
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    LOGM("Could not find key. Message: " + ex.Message);
                    ret = SystemErrorCodes.ERROR_INVALID_DATA;
                    return ret;
                }
                // After this line the property no longer equals the section name used above.
                NetzmanagerUpdateVersion = version;
            }

            // Reached only when every step finished. Each early return leaves IsInit false.
            IsInit = true;

            return ret;
        }

        private void Reset()
        {
            IsInit = false;
            UpdateAvailable = false;
            NetzmanagerUpdateVersion = null;
            NextLoad = 0U;
            PushNotificationTrigger = null;
            PushNotificationIconsZIPTrigger = null;
            Phone1 = null;
            Phone2 = null;
            Description = null;
            Parameters = null;
            Reboot = false;
            Silent = false;
        }

        /// <summary>
        /// Calls to this method, including the building of their arguments, are removed when
        /// DEBUG_OUT is not defined. It is defined at the top of this file.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private void LOGM(string message)
        {
            // A trace factory that returns no tracer silences logging instead of causing an
            // exception.
            if (trace != null)
            {
                trace.Writeline(message);
            }
        }
    }
}
