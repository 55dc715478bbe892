using System;
using Interfaces;
using Microsoft.Win32;

namespace NMUpdateManager
{
    /// <summary>
    /// The connection manager's update timing kept in the settings (NMLastOnlineUpdateCheck,
    /// NMUpdateNextLoadInterval), and its installed version from its uninstall entry.
    /// </summary>
    public sealed class NMUpdateConfig : INMUpdateConfig
    {
        private ISettings m_settings;

        public NMUpdateConfig(ISettings settings)
        {
            m_settings = settings;
        }

        public DateTime LastOnlineUpdateCheck
        {
            get { return m_settings.NMLastOnlineUpdateCheck; }
            set { m_settings.NMLastOnlineUpdateCheck = value; }
        }

        public UInt32 UpdateNextLoadInterval
        {
            get { return m_settings.NMUpdateNextLoadInterval; }
            set { m_settings.NMUpdateNextLoadInterval = value; }
        }

        /// <summary>
        /// DisplayVersion of the uninstall entry (native view, then WoW); null when not installed.
        /// </summary>
        public String InstallVersionString
        {
            get
            {
                foreach(String keyName in new String[] { Fendavel.MSystemHlp.Config.RegistryInstallAwareBaseKey, Fendavel.MSystemHlp.Config.RegistryInstallAwareBaseKeyWoW })
                {
                    using(RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
                    {
                        if(key != null && key.GetValue("DisplayVersion") is String)
                            return (String)key.GetValue("DisplayVersion");
                    }
                }
                return null;
            }
        }
    }
}
