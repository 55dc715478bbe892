/*
 * Reports whether airplane mode is on by reading a registry value under HKLM. When OSInfo reports
 * Windows XP, Vista or 7, the registry is not read and the result is false.
 */
using System.Diagnostics;

namespace Fendavel.MSystemHlp.OS
{
    public static class AirplaneMode
    {
        public static bool IsEnabled()
        {
            bool ret = false;
            if (OSInfo.IsOSWinXP() == false &&
            OSInfo.IsOSWinVista() == false &&
            OSInfo.IsOsWin7() == false)
            {
                // A failed read is only logged, and the result is whatever the out value holds
                // after the call.
                RegistryError rc = CheckRegistryForAirplaneMode(out ret);
                if (rc != RegistryError.SUCCESS)
                {
                    Debugout(string.Format("CheckRegistryForAirplaneMode failed with rc = {0}", rc));

                }
            }
            return ret;
        }

        private static RegistryError CheckRegistryForAirplaneMode(out bool enabled)
        {
            return RegistryHelper.GetValueHKLM(@"System\CurrentControlSet\Control\RadioManagement\SystemRadioState", "", false, out enabled);
        }
        /// <summary>
        /// Calls to this method are removed unless DEBUG_OUT is defined, so its argument string is
        /// not even built.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("os:  AirplaneMode: " + str);
        }
    }
}
