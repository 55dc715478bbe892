#define DEBUG_OUT

using System;
using System.IO;
using System.Diagnostics;
using Fendavel.OS;

namespace Fendavel.MSystemHlp
{
	/// <summary>
	/// This class contains the flag for a single running instance of Apollo
    /// exposes a parse function for An ini file and reset function
    /// you should initialise it in case during a installation an unexpected   behaviour causes a restart,
    /// so the user doesn't install twice
	/// </summary>
	public static class AppStateIniData
	{
		#region constants

		/// <summary>
		/// Name of the file which hold all persistent application settings for restoration of apollos data on the same machine
		/// </summary>
		public const string strIniFileName = "AppInitState.bdf";	

		/// <summary>
		/// Path where the ini file is located
		/// </summary>		
		public static readonly string strIniFileFolder = (Config.AppDataBaseFolder + "\\Install\\").Replace('/', '\\');		// Path where the ini file "AppInitState.bdf" is located

		#region IniFileKeys

		private static class IniFileKeys
		{
			internal const string		InitialSignal						= "InitialSignal";
		}

		/// <summary>
		/// Keys in file for grouped data
		/// </summary>
		private static class IniFileSections
		{
			internal const string		Installation						= "Installation";
		}

		#endregion

		#endregion // constants


		#region AppInitData attributes

		public static string		InitialSignal = null;				

		public static bool			IsInit = false;

		#endregion


		#region functions

		#region parse ini file

		/// <summary>
		/// load data from an ini file called <see cref="strIniFileName"/>
		/// </summary>
		/// <param name="strFilename">full path + filename</param>
		/// <returns></returns>
		public static SystemErrorCodes  Load(string strFilename)
		{
			SystemErrorCodes	rc = SystemErrorCodes.SUCCESS;
			SystemErrorCodes	initRc;

			// An empty name or a missing file leaves InitialSignal and IsInit unchanged.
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
															// read keys in api-pinvoke-way (without additional .net-overhead)
        
				initRc = IniFileHandler.GetPrivateProfileString(IniFileSections.Installation	, IniFileKeys.InitialSignal	, null, strFilename, out InitialSignal);
				// InitialSignal may stay null if the key is absent; only a successful read gives
				// it a value.
				rc		= (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;
				
				// IsInit is set whenever the file exists, regardless of the read result.
				IsInit = true;
				}

			return rc;
		}

		public static SystemErrorCodes ResetInitialSignal(string strFilename)
		{
			SystemErrorCodes	rc = SystemErrorCodes.SUCCESS;
			// The in-memory flag is cleared before the path is checked, so it reads "FALSE" even
			// when the file write fails or the path is invalid.
			InitialSignal = "FALSE";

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
					// write key in api-pinvoke-way (without additional .net-overhead)
					SystemErrorCodes initRc = IniFileHandler.WritePrivateProfileString(IniFileSections.Installation	, IniFileKeys.InitialSignal	, "FALSE", strFilename);
					// rc is still SUCCESS here, so the write result is returned as is.
					rc = (rc == SystemErrorCodes.SUCCESS) ? initRc : rc;

					IsInit = true;
				}
			return rc;

		}
		#endregion // parse ini file

		[Conditional("DEBUG_OUT")]
		private static void Debugout(string str)
		{
			OutputHelper.WriteLine("AppInitState: " + str);
		}



		#endregion // functions
	}
}
