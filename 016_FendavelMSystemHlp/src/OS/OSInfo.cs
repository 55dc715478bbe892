using System;

// One file for both namespaces that callers name: built in 016 as Fendavel.MSystemHlp.OS and,
// linked, in 018 as Fendavel.OS (018's csproj defines FENDAVEL_OS).
#if FENDAVEL_OS
namespace Fendavel.OS
#else
namespace Fendavel.MSystemHlp.OS
#endif
{
    /// <summary>
    /// Tells which Windows version the program runs on.
    /// </summary>
    public static class OSInfo
    {
        public static bool IsOSWinXP()
        {
            Version v = Environment.OSVersion.Version;
            return Environment.OSVersion.Platform == PlatformID.Win32NT && v.Major == 5 && v.Minor >= 1;
        }

        public static bool IsOSWinVista()
        {
            Version v = Environment.OSVersion.Version;
            return Environment.OSVersion.Platform == PlatformID.Win32NT && v.Major == 6 && v.Minor == 0;
        }

        public static bool IsOsWin7()
        {
            Version v = Environment.OSVersion.Version;
            return Environment.OSVersion.Platform == PlatformID.Win32NT && v.Major == 6 && v.Minor == 1;
        }

        public static int GetServicePackMajor()
        {
            return Environment.OSVersion.Version.MajorRevision;
        }
    }
}
