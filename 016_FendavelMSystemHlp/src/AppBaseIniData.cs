/*
 * Reads installation settings from an INI-style file into public static string fields that other
 * code reads directly. Load checks the path, then reads each key from the Installation section
 * through IniFileHandler, plus one test flag from the Config section. It keeps the first error
 * code it sees but still makes every read. IsInit and the derived test flag are set as side
 * effects, so callers must run Load before relying on any field. Defining DEBUG_OUT here keeps the
 * Debugout calls in this file compiled in.
 */
#define DEBUG_OUT

using System;
using System.IO;
using System.Diagnostics;
using Fendavel.OS;

namespace Fendavel.MSystemHlp
{
    /// <summary>
    /// This class is a simple collection of attributes used for the Apollo installation entry
    /// </summary>
    public static class AppBaseIniData
    {
		#region members
		#region constants

		/// <summary>
		/// Load does not combine this name with a folder; callers pass the full path themselves.
		/// </summary>
		public const string strIniFileName = "appl.bdf";

		#region IniFileKeys

		private static class IniFileKeys
		{
			internal const string Version						= "Version";
			internal const string Title							= "Title";
			internal const string Company						= "Company";
			internal const string Date							= "Date";
			internal const string Time							= "Time";
			internal const string SupportDir					= "SupportDir";
			internal const string UnInstallLink					= "UnInstallLink";
			internal const string CmdLine						= "CmdLine";
			internal const string ProductCode					= "ProductCode";
			internal const string RevisionCode					= "RevisionCode";
			internal const string Language						= "Language";
			internal const string EngineCache					= "EngineCache";
			internal const string Silent						= "Silent";
			internal const string Upgrade						= "Upgrade";

            /// <summary>
            /// This key is read from the Config section; all other keys come from the Installation
            /// section.
            /// </summary>
            internal const string EnableApolloTest = "EnableApolloTest";
		}

		#endregion

		#region IniFileSections

		private static class IniFileSections
		{
			internal const string Installation					= "Installation";
			internal const string Config						= "Config";
		}

		#endregion

		#endregion // constants


		#region AppInitData attributes

		public static string Version;
		public static string Title;
		public static string Company;
		public static string Date;
		public static string Time;
		public static string SupportDir;
		public static string UnInstallLink;
		public static string CmdLine;
		public static string ProductCode;
		public static string RevisionCode;		
		public static string Language;
		public static string EngineCache;
		
		/// <summary>
		/// Silent and Upgrade are kept as the raw strings from the file; nothing in this class
		/// parses them into booleans.
		/// </summary>
		public static string Silent;						// - TRUE: silent install; - FALSE: normal (default) install
		public static string Upgrade;						// - TRUE: upgrade		; - FALSE: new-install	(default)
		
		/// <summary>
		/// Set by Load only when the file exists, even if some individual key reads returned an
		/// error code.
		/// </summary>
		public static bool IsInit = false;

        public static string _EnableApolloTest = null;
        /// <summary>
        /// Static initializers run in textual order, so _EnableApolloTest is still null here and
        /// this starts as false. It is a plain field, so it does not follow later changes to
        /// _EnableApolloTest; only Load recomputes it.
        /// </summary>
        public static bool EnableApolloTest = _EnableApolloTest != null && _EnableApolloTest.Equals("TRUE") ? true : false;
        #endregion

		#endregion // members


		#region functions

		/// <summary>
		/// load data from an ini file called <see cref="strIniFileName"/>
		/// </summary>
		/// <param name="strFilename"></param>
		/// <returns></returns>
		public static SystemErrorCodes  Load(string strFilename)
		{
			SystemErrorCodes	rc = SystemErrorCodes.SUCCESS;
			SystemErrorCodes	initRc;

			// On a null or empty path no field is touched and IsInit keeps its previous value.
			if (string.IsNullOrEmpty(strFilename))
				{
				rc = SystemErrorCodes.ERROR_INVALID_PARAMETER;
				Debugout("Load; error, no filename was given");
				}
			else
			if ( !File.Exists(strFilename))
				{
				rc = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
				Debugout(string.Format("Load; error, cannot find {0}", strFilename));
				}
			else
				{
				#region ex read ini file
				
				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.CmdLine		, null, strFilename, out CmdLine	);
				// Keeps the first failure. For example, if the Company read returns error A and
				// the Title read later returns error B, rc stays A. The remaining reads still run
				// and assign their fields.
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.Company		, null, strFilename, out Company	);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.Date			, null, strFilename, out Date		);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.EngineCache	, null, strFilename, out EngineCache);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.Language		, null, strFilename, out Language	);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.ProductCode	, null, strFilename, out ProductCode);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.RevisionCode	, null, strFilename, out RevisionCode);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.SupportDir	, null, strFilename, out SupportDir);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.Time			, null, strFilename, out Time		);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.Title			, null, strFilename, out Title		);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.UnInstallLink	, null, strFilename, out UnInstallLink);
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.Version		, null, strFilename, out Version	);
                rc = (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;
				
				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.Silent		, null, strFilename, out Silent);
                rc = (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;


				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.Upgrade		, null, strFilename, out Upgrade);
                rc = (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

                // Its result code joins the same first-error chain, but only after the flag has
                // been derived from whatever value the read produced.
                initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Config, IniFileKeys.EnableApolloTest, null, strFilename, out _EnableApolloTest);
                // The comparison is case-sensitive and ordinal, so only the exact text TRUE
                // enables the flag; values such as "true" or "True " leave it false.
                EnableApolloTest = (_EnableApolloTest != null && _EnableApolloTest.Equals("TRUE")) ? true : false;
                rc = (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

                #endregion

				IsInit = true;
				}

			// SUCCESS only when the path was valid and every key read succeeded; otherwise the
			// earliest error.
			return rc;
		}

		[Conditional("DEBUG_OUT")]
		private static void Debugout(string str)
		{
			OutputHelper.WriteLine("AppBaseIniData: " + str);
		}

		#endregion // functions
	}
}
