using System.Runtime.InteropServices;

namespace Fendavel.OS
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
