using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Fendavel.MSystemHlp;

namespace Fendavel.MSystemHlp.OS
{
  /// <summary>
  /// A simple implementation of the PropVariant structure to function
  /// with the NetFwProfile implementation of the Firewall API.
  /// </summary>
  public struct PropVariant
  {
    #region internal definition
    /// <summary>
    /// Field layout must match the native PROPVARIANT: a 16-bit type, three reserved words, then
    /// the value data.
    /// </summary>
    private ushort valueType;
    private ushort wReserved1;
    private ushort wReserved2;
    private ushort wReserved3;
    private IntPtr valueData;
    private Int32 valueDataExt;

    public SystemErrorCodes Clear()
    {
      SystemErrorCodes olRet = SystemErrorCodes.SUCCESS;
      try
      {
        // PropVariantClear works on a copy, so the fields of this instance are zeroed by hand
        // after it succeeds.
        PropVariant pVar = this;
        HRESULT hRet = PropVariantNativeMethods.PropVariantClear(ref pVar);
        if (!Win32Error.Succeeded(hRet))
        {
          olRet = Win32Error.FromHResult(hRet);
          goto CleanUp;
        }

        // Reset only on success; on failure the type and data remain as they were.
        this.valueType = 0;
        this.wReserved3 = this.wReserved2 = this.wReserved1 = 0;
        this.valueData = IntPtr.Zero;
        this.valueDataExt = 0;
      }
      catch (DllNotFoundException)
      {
        olRet = SystemErrorCodes.ERROR_DLL_NOT_FOUND;
      }
      catch (OutOfMemoryException)
      {
        olRet = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
      }
      catch (Exception)
      {
        olRet = Win32Error.GetLastError();
      }
    CleanUp:
      return olRet;
    }
    #endregion
    /// <summary>
    /// Set a string value
    /// </summary>
    /// <param name="value">
    /// The string to write to the underlying variant structure
    /// </param>
    public SystemErrorCodes SetString(String value)
    {
      SystemErrorCodes olRet = SystemErrorCodes.SUCCESS;
      try
      {
        this.valueType = (ushort)VarEnum.VT_LPWSTR;
        // Allocates with the COM task allocator, so the string must be freed by Clear; a second
        // SetString without Clear leaves the first allocation unowned.
        this.valueData = Marshal.StringToCoTaskMemUni(value);
      }
      catch (ArgumentException)
      {
        olRet = SystemErrorCodes.ERROR_INVALID_PARAMETER;
      }
      catch (OutOfMemoryException)
      {
        olRet = SystemErrorCodes.ERROR_NOT_ENOUGH_MEMORY;
      }
      return olRet;
    }

    /// <summary>
    /// Set a boolean value
    /// </summary>
    /// <param name="value">
    /// The boolean to write to the underlying variant structure
    /// </param>
    public SystemErrorCodes SetBool(bool value)
    {
      int olRet = 0;
      this.valueType = (ushort)VarEnum.VT_BOOL;
      // VARIANT_BOOL uses -1 for true and 0 for false, not 1.
      this.valueData = (IntPtr)(value ? -1 : 0);
      return (SystemErrorCodes)olRet;
    }

    #region Debug ouput tracing
    [Conditional("DEBUG_OUT")]
    private static void Debugout(string str)
    {
      OutputHelper.WriteLine("os:  PropVariant: " + str);
    }
    #endregion
  }//struct PropVariant
}
