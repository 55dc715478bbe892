/*
 * Reads and writes the machine-wide and per-user default RAS AutoDial connection name, and the
 * per-user EnableAutodial and NoNetAutodial flags under Internet Settings. Every registry access
 * goes through RegistryHelper, and its RegistryError is returned as is. String getters pass "" as
 * the default value and bool getters pass false. A separate method sends a setting-change message,
 * and it reports its result as SystemErrorCodes.
 */
using System;

using Microsoft.Win32;

using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.Ras
{
    // manipulation of IE internet connection settings
    internal static class InetDefaultConnectionSettings
    {
        internal static RegistryError SetLMDefaultConnection(string strConnection, bool bVista64)
        {
            // The native HKLM key is written first. If that fails, the method returns at once and
            // never touches the 32-bit view.
            RegistryError rc = RegistryHelper.SetValueHKLM(@"SOFTWARE\Microsoft\RAS AutoDial\Default", "DefaultInternet", strConnection, RegistryValueKind.String);
            if (rc != RegistryError.SUCCESS)
            { return rc; }

            // When bVista64 is true, the same value is also written under WoW6432Node, the 32-bit
            // registry view, so 32-bit processes reading through redirection see the same default.
            // The result of this second write becomes the method's result.
            if (bVista64)
            { return RegistryHelper.SetValueHKLM(@"SOFTWARE\WoW6432Node\Microsoft\RAS AutoDial\Default", "DefaultInternet", strConnection, RegistryValueKind.String); }
            else
            { return RegistryError.SUCCESS; }
        }

        internal static RegistryError GetLMDefaultConnection(out string strConnection)
        { return RegistryHelper.GetValueHKLM(@"SOFTWARE\Microsoft\RAS AutoDial\Default", "DefaultInternet", "", out strConnection); }

        internal static RegistryError SetCUDefaultConnection(string strConnection)
        { return RegistryHelper.SetValueHKCU(@"SOFTWARE\Microsoft\RAS AutoDial\Default", "DefaultInternet", strConnection, RegistryValueKind.String); }

        /// <summary>
        /// Deletes only the DefaultInternet value; the AutoDial\Default key itself stays.
        /// </summary>
        internal static RegistryError RemoveCUDefaultConnection()
        { return RegistryHelper.DeleteValueHKCU(@"SOFTWARE\Microsoft\RAS AutoDial\Default", "DefaultInternet"); }

        internal static RegistryError GetCUDefaultConnection(out string strConnection)
        { return RegistryHelper.GetValueHKCU(@"SOFTWARE\Microsoft\RAS AutoDial\Default", "DefaultInternet", "", out strConnection); }

        /// <summary>
        /// The bool is stored as a DWORD, in the same key that the NoNetAutodial methods use.
        /// </summary>
        internal static RegistryError SetCUAutodialEnabled(bool bEnable)
        { return RegistryHelper.SetValueHKCU(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings", "EnableAutodial", bEnable, RegistryValueKind.DWord); }

        internal static RegistryError GetCUAutodialEnabled(out bool bEnable)
        { return RegistryHelper.GetValueHKCU(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings", "EnableAutodial", false, out bEnable); }

        internal static RegistryError SetCUNoNetAutodialEnabled(bool bEnable)
        { return RegistryHelper.SetValueHKCU(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings", "NoNetAutodial", bEnable, RegistryValueKind.DWord); }

        internal static RegistryError GetCUNoNetAutodialEnabled(out bool bEnable)
        { return RegistryHelper.GetValueHKCU(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings", "NoNetAutodial", false, out bEnable); }

        /// <summary>
        /// Passes WindowsMessages.SPI_GETICONTITLELOGFONT and the Internet Explorer key path to
        /// SendWMSettingChange. The result is a SystemErrorCodes, not a RegistryError, so callers
        /// check it apart from the setters' codes.
        /// </summary>
        internal static SystemErrorCodes SendSettingChangedNotification()
        {
            return WindowsMessages.SendWMSettingChange(WindowsMessages.SPI_GETICONTITLELOGFONT, "Software\\Microsoft\\Internet Explorer");
        }
    }
}
