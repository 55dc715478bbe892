using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Fendavel.OS;

namespace Fendavel.OS
{
    /// <summary>
	/// Managed layout of the native PROPVARIANT structure.
	/// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential)]
    public struct PropVariant
    {
        private ushort valueType; /* varEnum type */
        private ushort wReserved1;
        private ushort wReserved2;
        private ushort wReserved3;
        private System.IntPtr valueData; /* Variant value, only times needed we have total control.
                                     For cases the variant is not a known fixed-size the return value
                                     is a memory location that has to be freed by the receiver
                                     (see PropVariantNativeMethods) */
        private Int32 valueDataExt; /* Additional space for 8-byte variants */

        public SystemErrorCodes Clear()
        {
            SystemErrorCodes ret = SystemErrorCodes.SUCCESS;

            try
            {
                // PropVariantClear runs on a copy, so this instance's fields are only reset
                // further down, after the native call reports success.
                PropVariant propvar = this;
                HRESULT hres = PropVariantNativeMethods.PropVariantClear(ref propvar);
                if (!Win32Error.Succeeded(hres))
                {
                    ret = Win32Error.FromHResult(hres);
                    return ret;
                }

                // Resetting every field leaves an empty value, so a second Clear has nothing left
                // to release.
                valueType = 0;
                valueData = IntPtr.Zero;
                valueDataExt = 0;
                wReserved1 = wReserved2 = wReserved3 = 0;

            }
            catch (DllNotFoundException)
            {
                ret = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
            }
            catch (OutOfMemoryException)
            {
                ret = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            catch (Exception)
            {
                // Any other exception is reported through the thread's last system error, which
                // need not relate to the exception.
                ret = Win32Error.GetLastError();
            }

            return ret;
        }

        public SystemErrorCodes SetString(string value)
        {
            SystemErrorCodes ret = SystemErrorCodes.SUCCESS;
            try
            {
                // The type is set before the string is allocated, so it stays set even when
                // allocation fails.
                this.valueType = (ushort)VARENUM.VT_LPWSTR;
                // The string lives in COM task memory and is released only by Clear; setting a new
                // value without clearing first leaves the old block unreleased.
                this.valueData = Marshal.StringToCoTaskMemUni(value);
            }
            catch (ArgumentException)
            {
                ret = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            catch (OutOfMemoryException)
            {
                ret = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
            }
            return ret;
        }

        public SystemErrorCodes SetBool(bool value)
        {
            SystemErrorCodes ret = SystemErrorCodes.SUCCESS;

            this.valueType = (ushort)VARENUM.VT_BOOL;

            // Assign TRUE as -1 and FALSE as 0
            this.valueData = new IntPtr((value ? -1 : 0));

            return ret;
        }

        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("os:  PropVariant: " + str);
        }

    }

}
