/*
 * Reads and writes per-connection dial-up flags under HKCU\RemoteAccess\Profile\<connection name>,
 * and can create that profile key. Every registry access goes through RegistryHelper, and its
 * RegistryError is returned unchanged. Setters store a bool as a DWORD. Getters pass false as the
 * default value to RegistryHelper.
 */
using Microsoft.Win32;

using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.Ras
{
    // manipulation of IE internet connection settings
    internal static class InetConnectionSettings
    {
        /// <summary>
        /// Opens HKCU\RemoteAccess itself, not a per-connection profile, with the permission check
        /// the caller chooses.
        /// </summary>
        private static RegistryError GetRegNodeCURAS(out RegistryKey key, RegistryKeyPermissionCheck perm)
        {
            key = null;
            return RegistryHelper.OpenSubKeyHKCU("RemoteAccess", perm, out key);
        }

        private static RegistryError CreateRegNodeCURAS(out RegistryKey key, RegistryKeyPermissionCheck perm)
        {
            key = null;
            return RegistryHelper.CreateSubKeyHKCU("RemoteAccess", perm, out key);
        }

        /// <summary>
        /// The connection name is appended to the path as it is, so a name containing a backslash
        /// addresses a deeper subkey.
        /// </summary>
        internal static RegistryError SetCUAutoconnectEnabled(string strConnection, bool bEnable)
        { return RegistryHelper.SetValueHKCU(@"RemoteAccess\Profile\" + strConnection, "AutoConnect", bEnable, RegistryValueKind.DWord); }

        internal static RegistryError GetCUAutoconnectEnabled(string strConnection, out bool bEnable)
        { return RegistryHelper.GetValueHKCU(@"RemoteAccess\Profile\" + strConnection, "AutoConnect", false, out bEnable); }

        internal static RegistryError SetCUAutodisconnectEnabled(string strConnection, bool bEnable)
        { return RegistryHelper.SetValueHKCU(@"RemoteAccess\Profile\" + strConnection, "EnableAutodisconnect", bEnable, RegistryValueKind.DWord); }

        internal static RegistryError GetCUAutodisconnectEnabled(string strConnection, out bool bEnable)
        { return RegistryHelper.GetValueHKCU(@"RemoteAccess\Profile\" + strConnection, "EnableAutodisconnect", false, out bEnable); }

        /// <summary>
        /// Creates the per-connection key that holds the AutoConnect and EnableAutodisconnect
        /// values, with read/write access on the whole subtree.
        /// </summary>
        internal static RegistryError CreateCURASProfile(string strConnection)
        {
            RegistryKey htmlKey = null;
            return RegistryHelper.CreateSubKeyHKCU(@"RemoteAccess\Profile\" + strConnection, RegistryKeyPermissionCheck.ReadWriteSubTree, out htmlKey);
        }
    }
}
