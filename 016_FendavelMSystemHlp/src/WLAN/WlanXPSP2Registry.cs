/*
 * Checks two registry keys, each under the shared Updates path, by opening them read-only through
 * RegistryHelper.OpenSubKeyHKLM. Each method closes any key it gets back and returns only the
 * RegistryError.
 */
using Microsoft.Win32;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.WLAN
{
    static class WlanXPSP2Registry
    {
        /// <summary>
        /// Ends with a backslash so that appending pathWlanApi or pathWPA2Patch yields one nested
        /// subkey path.
        /// </summary>
        static string pathWinUpdate = @"SOFTWARE\Microsoft\Updates\";
        static string pathWlanApi = @"Windows XP\SP3\KB918997";
        static string pathWPA2Patch = @"Windows XP\SP3\KB917021";

        public static RegistryError FindRegKeyWlanApi()
        {
            RegistryKey rmkLogin = null;
            // The opened key is closed again; only the RegistryError is
            // returned.
            RegistryError result = RegistryHelper.OpenSubKeyHKLM(pathWinUpdate + pathWlanApi, RegistryKeyPermissionCheck.ReadSubTree, out rmkLogin);
            if (rmkLogin != null) rmkLogin.Close();
            return result;
        }

        public static RegistryError FindRegKeyWpa2Patch()
        {
            RegistryKey rmkLogin = null;
            RegistryError result = RegistryHelper.OpenSubKeyHKLM(pathWinUpdate + pathWPA2Patch, RegistryKeyPermissionCheck.ReadSubTree, out rmkLogin);
            if (rmkLogin != null) rmkLogin.Close();
            return result;
        }
    }
}
