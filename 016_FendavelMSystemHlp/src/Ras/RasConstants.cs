/*
 * Holds integer size limits for RAS names, devices, phone numbers, addresses and credentials, a
 * retry count, and the Win32 invalid-handle sentinel, all as public members.
 */
using System;

using Fendavel.MSystemHlp.OS;

#pragma warning disable 1591 // disables warning "missing XML code comment"

namespace Fendavel.MSystemHlp.Ras
{
    public class RasConstants
    {
	    public const int RAS_BufferTooSmallRetries = 2;
	    public const int RAS_MaxDeviceType = 16;
	    public const int RAS_MaxEntryName = 256;
	    public const int RAS_MaxDeviceName = 128;
	    public const int RAS_MaxPhoneNumber = 128;
	    public const int RAS_MaxIpAddress = 15;
	    public const int RAS_MaxDnsSuffix = 256;
	    public const int RAS_MaxUserData = 200;
	    public const int RAS_MaxFacilities = 200;
	    public const int RAS_MaxX25Address = 200;
	    public const int RAS_MaxPadType = 32;
	    public const int RAS_MaxAreaCode = 10;
	    public const int RAS_MaxCallbackNumber = 128;
	    public const int MAX_PATH = 260;
	    public const int UNLEN = 256;
	    public const int PWLEN = 256;
	    public const int DNLEN = 15;

        /// <summary>
        /// IntPtr(-1) is the Win32 INVALID_HANDLE_VALUE. It is static readonly because an IntPtr
        /// can't be a const.
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
    }
}
#pragma warning restore 1591 // re-enables warning "missing XML code comment"
