/*
 * Holds install metadata as process-wide static fields, filled from one section of an INI-style
 * file through IniFileHandler.GetPrivateProfileString. Load checks the path, reads each key
 * straight into its field through an out parameter, keeps the first non-zero error code and then
 * marks the cache loaded. ReadValue reads single keys on demand and does not touch the cache.
 * Defining DEBUG_OUT at the top of the file keeps the DebugOut diagnostics compiled in, whatever
 * the build configuration.
 */
#define DEBUG_OUT

using System;
using System.Diagnostics;
using System.IO;

using Fendavel.OS;

namespace Settings
{
	static class InstallInfo
	{
		#region Construction

		static InstallInfo()
		{
		}

		#endregion

		#region Members

		static class IniKeys
		{
			internal const string Title = "Title";
			internal const string Company = "Company";
			internal const string Version = "Version";
			internal const string Date = "Date";
			internal const string Time = "Time";
			internal const string SupportDir = "SupportDir";
			internal const string UnInstallLink = "UnInstallLink";
			internal const string CmdLine = "CmdLine";
			internal const string ProductCode = "ProductCode";
			internal const string RevisionCode = "RevisionCode";
			internal const string Language = "Language";
			internal const string EngineCache = "EngineCache";
			internal const string Silent = "Silent";
			internal const string Upgrade = "Upgrade";
			internal const string Edition = "Edition{0}";
		}

		static class IniSections
		{
			internal const string Installation = "Installation";
		}

		internal const string SettingsFileName = "appl.bdf";
		internal const string DefaultValue = "<default>";

		/// <summary>
		/// Each field stays null until Load has run the read for its key.
		/// </summary>
		internal static string Title;
		internal static string Company;
		internal static string Version;
		internal static string Date;
		internal static string Time;
		internal static string SupportDir;
		internal static string UnInstallLink;
		internal static string CmdLine;
		internal static string ProductCode;
		internal static string RevisionCode;
		internal static string Language;
		internal static string EngineCache;
		internal static string Silent;
		internal static string Upgrade;

		/// <summary>
		/// Set only at the end of Load, after the file was found and every read was attempted.
		/// Errors from individual reads do not keep it false.
		/// </summary>
		internal static bool Loaded = false;

		#endregion
		
		/// <summary>
		/// An empty name returns ERROR_INVALID_PARAMETER and a missing file returns
		/// ERROR_FILE_NOT_FOUND, both before any field or Loaded changes. Otherwise the fourteen
		/// reads run in the fixed order below and result keeps only the first non-zero code. If the
		/// Date read failed with one code and the Title read with another, the Date code is
		/// returned.
		/// </summary>
		internal static SystemErrorCodes Load(string fileName)
		{
			SystemErrorCodes result = 0;

			if( string.IsNullOrEmpty( fileName ) )
			{
				result = SystemErrorCodes.ERROR_INVALID_PARAMETER;

				DebugOut(ResourceStrings.Get(1));

				return result;
			}

			if( !File.Exists( fileName ) )
			{
				result = SystemErrorCodes.ERROR_FILE_NOT_FOUND;

				DebugOut(string.Format(ResourceStrings.Get(70), fileName));

				return result;
			}

			// Every read uses section resource 127 and a null default and writes its value
			// directly into the matching static field.
			var error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(152), (string)null, fileName, out CmdLine);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(167), (string)null, fileName, out Company);

			result = result == 0 ? error : result;

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(182), (string)null, fileName, out Date);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(191), (string)null, fileName, out EngineCache);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(214), (string)null, fileName, out Language);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(231), (string)null, fileName, out ProductCode);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(254), (string)null, fileName, out RevisionCode);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(279), (string)null, fileName, out SupportDir);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(300), (string)null, fileName, out Time);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(309), (string)null, fileName, out Title);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(320), (string)null, fileName, out UnInstallLink);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(347), (string)null, fileName, out Version);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(362), (string)null, fileName, out Silent);

			if( result == 0 )
			{
				result = error;
			}

			error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), ResourceStrings.Get(375), (string)null, fileName, out Upgrade);

			if( result == 0 )
			{
				result = error;
			}

			Loaded = true;

			return result;
		}

		/// <summary>
		/// Formats the number into resource 390, so each edition number addresses its own key in
		/// the same section.
		/// </summary>
		internal static string EditionKey(uint editionNumber)
		{
			return string.Format(ResourceStrings.Get(390), editionNumber);
		}

		/// <summary>
		/// Passes resource 537 as the default, and getting that exact text back is treated as a
		/// missing key that returns null. The result is null for an empty name, a missing file, an
		/// absent key or any error other than ERROR_INVALID_NAME. It is an empty string for
		/// ERROR_INVALID_NAME and the stored value otherwise.
		/// </summary>
		internal static string ReadValue(string fileName, string key)
		{
			string value;

			string result = null;

			if( string.IsNullOrEmpty( fileName ) )
			{
				DebugOut(ResourceStrings.Get(411));

				return result;
			}

			if( !File.Exists( fileName ) )
			{
				DebugOut(string.Format(ResourceStrings.Get(480), fileName));

				return result;
			}

			SystemErrorCodes error = IniFileHandler.GetPrivateProfileString(ResourceStrings.Get(127), key, ResourceStrings.Get(537), fileName, out value);

			if( error == 0 )
			{
				if( value.Equals( ResourceStrings.Get(537) ) )
				{
					result = null;

					return result;
				}

				result = value;

				return result;
			}

			if( SystemErrorCodes.ERROR_INVALID_NAME == error )
			{
				result = string.Empty;
			}

			return result;
		}
		/// <summary>
		/// Because of Conditional, calls to this method and the evaluation of their arguments,
		/// string.Format included, are dropped wherever DEBUG_OUT is undefined. Each message gets
		/// resource 556 as a prefix.
		/// </summary>
		[Conditional("DEBUG_OUT")]
		static void DebugOut(string message) { OutputHelper.WriteLine(ResourceStrings.Get(556) + message); }
	}
}
