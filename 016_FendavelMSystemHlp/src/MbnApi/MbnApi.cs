/*
 * Declares managed views of Windows Mobile Broadband COM interfaces, enumerations and structures.
 * Managed code uses them to receive registration events, read signal and subscriber data, and
 * exchange context, capability, PIN and provider records with the native service. Every type
 * carries TypeIdentifier, so it is treated as an embedded interop type and matched to equivalent
 * types by its scope and identifier rather than by its assembly. No type holds logic of its own.
 * Correctness rests on member order, numeric values and marshalling attributes agreeing with the
 * native definitions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MbnApi
{
	/// <summary>
	/// Managed code implements this interface and hands it to native code as a callback sink.
	/// Because the interface is IUnknown-based, the declaration order of its methods fixes the
	/// vtable slots, so methods must not be reordered or inserted.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeIdentifier]
	[Guid("DCBBBAB6-200A-4BBB-AAEE-338E368AF6FA")]
	public interface IMbnRegistrationEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnRegisterModeAvailable([In][MarshalAs(UnmanagedType.Interface)] IMbnRegistration newInterface);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnRegisterStateChange([In][MarshalAs(UnmanagedType.Interface)] IMbnRegistration newInterface);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnPacketServiceStateChange([In][MarshalAs(UnmanagedType.Interface)] IMbnRegistration newInterface);

		/// <summary>
		/// requestID lets the receiver pair this completion with the request that started it.
		/// status arrives as a raw HRESULT integer rather than as a thrown exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnSetRegisterModeComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnRegistration newInterface, [In] uint requestID, [In][MarshalAs(UnmanagedType.Error)] int status);
	}

	[ComImport]
	[Guid("DCBBBAB6-2003-4BBB-AAEE-338E368AF6FA")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeIdentifier]
	public interface IMbnSignal
	{
		/// <summary>
		/// Without PreserveSig, the runtime checks the native HRESULT: a failing HRESULT throws,
		/// and on success the uint returned here is the native out-value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		uint GetSignalStrength();

		[MethodImpl(MethodImplOptions.InternalCall)]
		uint GetSignalError();
	}

	[ComImport]
	[Guid("459ECC43-BCF5-11DC-A8A8-001321F1405F")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeIdentifier]
	public interface IMbnSubscriberInformation
	{
		/// <summary>
		/// The DispId values are kept on these properties, but calls through an IUnknown-based
		/// interface go by vtable slot, so the order of the getters is what binds each property.
		/// </summary>
		[DispId(1294)]
		string SubscriberID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(1295)]
		string SimIccID
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// The native SAFEARRAY of BSTR values is marshalled into a managed string array.
		/// </summary>
		[DispId(1537)]
		string[] TelephoneNumbers
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
			get;
		}
	}

	/// <summary>
	/// Enum values cross the boundary as plain integers, so each member's number must equal the
	/// native constant; the same holds for every enum below.
	/// </summary>
	[Guid("EFB7C00D-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_ACTIVATION_STATE")]
	public enum MBN_ACTIVATION_STATE
	{
		MBN_ACTIVATION_STATE_NONE = 0,
		MBN_ACTIVATION_STATE_ACTIVATED = 1,
		MBN_ACTIVATION_STATE_ACTIVATING = 2,
		MBN_ACTIVATION_STATE_DEACTIVATED = 3,
		MBN_ACTIVATION_STATE_DEACTIVATING = 4
	}

	[Guid("E24B42EF-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_AUTH_PROTOCOL")]
	public enum MBN_AUTH_PROTOCOL
	{
		MBN_AUTH_PROTOCOL_NONE = 0,
		MBN_AUTH_PROTOCOL_PAP = 1,
		MBN_AUTH_PROTOCOL_CHAP = 2,
		MBN_AUTH_PROTOCOL_MSCHAPV2 = 3
	}

	[Guid("DCBBBAB6-6002-4BBB-AAEE-338E368AF6FA")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_CELLULAR_CLASS")]
	public enum MBN_CELLULAR_CLASS
	{
		MBN_CELLULAR_CLASS_NONE = 0,
		MBN_CELLULAR_CLASS_GSM = 1,
		MBN_CELLULAR_CLASS_CDMA = 2
	}

	[Guid("E6A360B9-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_COMPRESSION")]
	public enum MBN_COMPRESSION
	{
		MBN_COMPRESSION_NONE = 0,
		MBN_COMPRESSION_ENABLE = 1
	}

	[Guid("F601E1EB-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_CONNECTION_MODE")]
	public enum MBN_CONNECTION_MODE
	{
		MBN_CONNECTION_MODE_PROFILE = 0,
		MBN_CONNECTION_MODE_TMP_PROFILE = 1
	}

	/// <summary>
	/// Sequential layout makes the field order here the native field order. The three strings are
	/// marshalled as BSTR pointers, so inserting or reordering any field would shift every field
	/// after it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[Guid("FE1F7B6F-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_CONTEXT")]
	public struct MBN_CONTEXT
	{
		public uint contextID;

		public MBN_CONTEXT_TYPE contextType;

		[MarshalAs(UnmanagedType.BStr)]
		public string accessString;

		[MarshalAs(UnmanagedType.BStr)]
		public string userName;

		[MarshalAs(UnmanagedType.BStr)]
		public string password;

		public MBN_COMPRESSION compression;

		public MBN_AUTH_PROTOCOL authType;
	}

	[Guid("EB4731EB-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_CONTEXT_TYPE")]
	public enum MBN_CONTEXT_TYPE
	{
		MBN_CONTEXT_TYPE_NONE = 0,
		MBN_CONTEXT_TYPE_INTERNET = 1,
		MBN_CONTEXT_TYPE_VPN = 2,
		MBN_CONTEXT_TYPE_VOICE = 3,
		MBN_CONTEXT_TYPE_VIDEO_SHARE = 4,
		MBN_CONTEXT_TYPE_CUSTOM = 5
	}

	[StructLayout(LayoutKind.Sequential)]
	[Guid("CD1A4B17-BDC9-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_INTERFACE_CAPS")]
	public struct MBN_INTERFACE_CAPS
	{
		public MBN_CELLULAR_CLASS cellularClass;

		public MBN_VOICE_CLASS voiceClass;

		/// <summary>
		/// dataClass is carried as a plain uint, so no enum limits which values it can hold.
		/// </summary>
		public uint dataClass;

		[MarshalAs(UnmanagedType.BStr)]
		public string customDataClass;

		public uint gsmBandClass;

		public uint cdmaBandClass;

		[MarshalAs(UnmanagedType.BStr)]
		public string customBandClass;

		public uint smsCaps;

		public uint controlCaps;

		[MarshalAs(UnmanagedType.BStr)]
		public string deviceID;

		[MarshalAs(UnmanagedType.BStr)]
		public string manufacturer;

		[MarshalAs(UnmanagedType.BStr)]
		public string model;

		[MarshalAs(UnmanagedType.BStr)]
		public string firmwareInfo;
	}

	[Guid("C2A93665-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_PIN_FORMAT")]
	public enum MBN_PIN_FORMAT
	{
		MBN_PIN_FORMAT_NONE = 0,
		MBN_PIN_FORMAT_NUMERIC = 1,
		MBN_PIN_FORMAT_ALPHANUMERIC = 2
	}

	/// <summary>
	/// Pack = 4 caps field alignment at four bytes. The two enums and the uint are each four bytes
	/// wide, so the struct takes 12 bytes with no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[Guid("DCBBBAB6-9006-4BBB-AAEE-338E368AF6FA")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_PIN_INFO")]
	public struct MBN_PIN_INFO
	{
		public MBN_PIN_STATE pinState;

		public MBN_PIN_TYPE pinType;

		public uint attemptsRemaining;
	}

	[Guid("BD8A2871-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_PIN_MODE")]
	public enum MBN_PIN_MODE
	{
		/// <summary>
		/// Disabled is listed first, but only the explicit values matter for marshalling: 2 means
		/// disabled and 1 means enabled.
		/// </summary>
		MBN_PIN_MODE_DISABLED = 2,
		MBN_PIN_MODE_ENABLED = 1
	}

	[Guid("D11BD29D-BDCD-11DC-A8A8-001321F1405F")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_PIN_STATE")]
	public enum MBN_PIN_STATE
	{
		MBN_PIN_STATE_NONE = 0,
		MBN_PIN_STATE_ENTER = 1,
		MBN_PIN_STATE_UNBLOCK = 2
	}

	[Guid("DCBBBAB6-6005-4BBB-AAEE-338E368AF6FA")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_PIN_TYPE")]
	public enum MBN_PIN_TYPE
	{
		MBN_PIN_TYPE_NONE = 0,
		MBN_PIN_TYPE_CUSTOM = 1,
		MBN_PIN_TYPE_PIN1 = 2,
		MBN_PIN_TYPE_PIN2 = 3,
		MBN_PIN_TYPE_DEVICE_SIM_PIN = 4,
		MBN_PIN_TYPE_DEVICE_FIRST_SIM_PIN = 5,
		MBN_PIN_TYPE_NETWORK_PIN = 6,
		MBN_PIN_TYPE_NETWORK_SUBSET_PIN = 7,
		MBN_PIN_TYPE_SVC_PROVIDER_PIN = 8,
		MBN_PIN_TYPE_CORPORATE_PIN = 9,
		MBN_PIN_TYPE_SUBSIDY_LOCK = 10
	}

	[StructLayout(LayoutKind.Sequential)]
	[Guid("DCBBBAB6-9005-4BBB-AAEE-338E368AF6FA")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_PROVIDER")]
	public struct MBN_PROVIDER
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string providerID;

		/// <summary>
		/// providerState is a plain uint rather than an enum, so callers interpret its value
		/// themselves.
		/// </summary>
		public uint providerState;

		[MarshalAs(UnmanagedType.BStr)]
		public string providerName;

		public uint dataClass;
	}

	[Guid("DCBBBAB6-6003-4BBB-AAEE-338E368AF6FA")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_READY_STATE")]
	public enum MBN_READY_STATE
	{
		/// <summary>
		/// OFF is zero, so a default-initialised MBN_READY_STATE reads as OFF.
		/// </summary>
		MBN_READY_STATE_OFF = 0,
		MBN_READY_STATE_INITIALIZED = 1,
		MBN_READY_STATE_SIM_NOT_INSERTED = 2,
		MBN_READY_STATE_BAD_SIM = 3,
		MBN_READY_STATE_FAILURE = 4,
		MBN_READY_STATE_NOT_ACTIVATED = 5,
		MBN_READY_STATE_DEVICE_LOCKED = 6,
		MBN_READY_STATE_DEVICE_BLOCKED = 7
	}

	[Guid("DCBBBAB6-6012-4BBB-AAEE-338E368AF6FA")]
	[TypeIdentifier("dcbbbab6-0001-4bbb-aaee-338e368af6fa", "MbnApi.MBN_VOICE_CLASS")]
	public enum MBN_VOICE_CLASS
	{
		MBN_VOICE_CLASS_NONE = 0,
		MBN_VOICE_CLASS_NO_VOICE = 1,
		MBN_VOICE_CLASS_SEPARATE_VOICE_DATA = 2,
		MBN_VOICE_CLASS_SIMULTANEOUS_VOICE_DATA = 3
	}
}
