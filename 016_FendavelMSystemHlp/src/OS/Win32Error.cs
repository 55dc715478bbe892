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
#if !FENDAVEL_OS
        // HRESULT stands in 016 alone.

        /// <summary>A non-negative HRESULT is success.</summary>
        public static bool Succeeded(HRESULT hr)
        {
            return (int)hr >= 0;
        }

        /// <summary>
        /// The Win32 code of an HRESULT: the low word of a FACILITY_WIN32 failure (0x8007xxxx),
        /// else the HRESULT itself.
        /// </summary>
        public static SystemErrorCodes FromHResult(HRESULT hr)
        {
            if (((uint)hr & 0xFFFF0000) == 0x80070000)
            {
                return (SystemErrorCodes)((int)hr & 0xFFFF);
            }
            return (SystemErrorCodes)hr;
        }
#endif
    }
}
