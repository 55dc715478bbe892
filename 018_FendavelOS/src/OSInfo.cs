using System;

namespace Fendavel.OS
{
    /// <summary>
    /// Tells which Windows version the program runs on.
    /// </summary>
    public static class OSInfo
    {
        /// <summary>Windows XP (NT 5.1, and 5.2 for XP x64).</summary>
        public static bool IsOSWinXP()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor >= 1;
        }

        /// <summary>Windows Vista (NT 6.0).</summary>
        public static bool IsOSWinVista()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 0;
        }
    }
}
