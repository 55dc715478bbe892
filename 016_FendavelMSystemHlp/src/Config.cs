/*
 * Holds fixed settings used across the library: a service display name, an update base address,
 * registry key paths, and a data folder computed under the machine-wide common application data
 * directory.
 */
using System;

namespace Fendavel.MSystemHlp
{
	/// <summary>
	/// Addiotional object constants
	/// </summary>
	public static class Config
	{
        #region constants

        public const string					ServiceFriendlyName						= "Online Manager Service";
        public const string				    UpdateServerBaseURL                     = "http://update.example/online_manager_2/setup/";
		public const string					RegistryBaseKey							= @"SOFTWARE\Example Corp\Online Manager";
		public const string					RegistryInstallAwareBaseKey				= @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Online Manager";
		/// <summary>
		/// On 64-bit Windows, this Wow6432Node path is where uninstall entries of 32-bit installs
		/// show up in the 64-bit registry view.
		/// </summary>
		public const string					RegistryInstallAwareBaseKeyWoW			= @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Online Manager";

        #endregion // constants

        #region members

        public static string AppDataBaseFolder
        {
            get
            {
                // This is recomputed on every read, and AppStateIniData builds its INI folder from
                // it.
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Example Corp\Online Manager");
            }
        }

        #endregion // members
    }
}
