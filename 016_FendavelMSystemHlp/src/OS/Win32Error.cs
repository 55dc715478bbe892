using System.Runtime.InteropServices;

// One file for both namespaces that callers name: built in 016 as Fendavel.MSystemHlp.OS and,
// linked, in 018 as Fendavel.OS (018's csproj defines FENDAVEL_OS).
#if FENDAVEL_OS
namespace Fendavel.OS
#else
namespace Fendavel.MSystemHlp.OS
#endif
{
    /// <summary>
    /// Reads the last Win32 error of the calling thread as a SystemErrorCodes value.
    /// </summary>
    public static class Win32Error
    {
        public static SystemErrorCodes GetLastError()
        {
            return (SystemErrorCodes)Marshal.GetLastWin32Error();
        }
    }
}
