using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace Fendavel.MSystemHlp.Ras
{
    public static class Win32RasError
    {
        /// <summary>
        /// Gets the win32 ras error.
        /// </summary>
        /// <returns></returns>
        public static RasError GetLastError()
        {
            // Only meaningful right after a P/Invoke declared with SetLastError=true; any other
            // call in between can overwrite the value.
            RasError rasError = (RasError)(UInt32)Marshal.GetLastWin32Error();

            // If no exception, make sure it is known
            if (rasError == RasError.NONE)
            {
                rasError = RasError.UNKNOWN;
            }

            return rasError;
        }
    }
}
