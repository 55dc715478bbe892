using System;
using System.Runtime.InteropServices;
using System.Reflection;
using Fendavel.OS;
using Fendavel.MSystemHlp.Web;

namespace Fendavel.Web
{
	public interface IInpixRequestCB
	{
		bool IsRasOnline();
	}

	#region InetDll Struktures
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct INTERNET_PROXY_INFO
	{
		internal InternetOpenType dwAccessType;
		internal IntPtr lpszProxy;
		internal IntPtr lpszProxyBypass;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	[Obfuscation(Exclude = true)]
	internal struct INTERNET_PER_CONN_OPTION
	{
		internal InternetPerConnOptions dwOption;
		internal INTERNET_PER_CONN_VALUE Value;
	}

	/// <summary>
	/// A union: all three fields share offset 0, and dwOption decides which one is valid.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Auto)]
	internal struct INTERNET_PER_CONN_VALUE
	{
		[FieldOffset(0)]
		internal UInt32 dwValue;
		[FieldOffset(0)]
		internal IntPtr pszValue;
		[FieldOffset(0)]
		internal FILETIME ftValue;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct INTERNET_PER_CONN_OPTION_LIST
	{
		/// <summary>
		/// Must hold the marshalled size of this struct before the native call.
		/// </summary>
		internal UInt32 dwSize;
		internal string pszConnection;
		internal UInt32 dwOptionCount;
		internal UInt32 dwOptionError;
		/// <summary>
		/// Points to an unmanaged array of dwOptionCount INTERNET_PER_CONN_OPTION items, which the
		/// caller allocates and frees.
		/// </summary>
		internal IntPtr pOptions;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct IP_INTERFACE_INFO
	{
		internal UInt32 NumAdapters;
	}
	#endregion

	#region Wininet options
	internal enum InternetOptions : uint
	{
		INTERNET_OPTION_PROXY = 38,
		INTERNET_OPTION_PER_CONNECTION_OPTION = 75
	}

	public enum InternetOpenType : uint
	{
		INTERNET_OPEN_TYPE_PRECONFIG = 0, //Retrieves the registry configured proxy settings.
		INTERNET_OPEN_TYPE_DIRECT = 1,  //Direct to Internet.
		INTERNET_OPEN_TYPE_PROXY = 3,  //Via named proxy.This setting is configurable.
		INTERNET_OPEN_TYPE_PRECONFIG_WITH_NO_AUTOPROXY = 4 //Retrieves the registry configured proxy settings with no autoproxy detection.             
	};
	#endregion

	/// <summary>
	/// Flags may be combined, for example USER_SET|ALWAYS_DETECT = 0x3.
	/// </summary>
	[Flags]
	public enum AutoProxyFlags : uint
	{
		/// use existing InternetOpen flags
		AUTO_PROXY_FLAG_NONE = 0x00000000,
		/// user specified config URL
		AUTO_PROXY_FLAG_USER_SET = 0x00000001,
		/// force auto detection
		AUTO_PROXY_FLAG_ALWAYS_DETECT = 0x00000002,
		/// indicates a "detection run" is in progress
		AUTO_PROXY_FLAG_DETECTION_RUN = 0x00000004,
		/// indicates migration code has setup config url
		AUTO_PROXY_FLAG_MIGRATED = 0x00000008,
		/// don't cache the result of this configuration
		/// request
		AUTO_PROXY_FLAG_DONT_CACHE_PROXY_RESULT = 0x00000010,
		/// this is the first call after the Internet
		/// (Settings) changed (INTERNET_OPTION_SETTINGS_CHANGED)
		AUTO_PROXY_FLAG_CACHE_INIT_RUN = 0x00000020,
		/// indicates that the detection code should treat
		/// this computer TCP/IP as being on a "none-LAN"
		/// (like a RAS connection). (wininet internal
		/// flag)
		AUTO_PROXY_FLAG_DETECTION_SUSPECT = 0x00000040,

	}

	public enum InternalIfOperStatus : uint
	{
		IF_OPER_STATUS_NON_OPERATIONAL = 0,
		IF_OPER_STATUS_UNREACHABLE = 1,
		IF_OPER_STATUS_DISCONNECTED = 2,
		IF_OPER_STATUS_CONNECTING = 3,
		IF_OPER_STATUS_CONNECTED = 4,
		IF_OPER_STATUS_OPERATIONAL = 5
	}

	public enum AddressFamily : ushort
	{
		AF_UNSPEC = 0,   // unspecified
		AF_INET = 2,   // internetwork: UDP, TCP, etc.
		AF_INET6 = 23,  // Internetwork Version 6
	}
}
