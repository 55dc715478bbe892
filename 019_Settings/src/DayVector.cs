/*
 * Defines 32-bit flag enums that name single bits of larger bitmaps. CWFlags and CWFlags32 cover
 * bits 0–31 and 32–63 of a 64-bit calendar-week word. DayFlags, DayFlags32 and DayFlags64 cover
 * consecutive 32-bit blocks of day offsets. DayVect and CalendarWeekVect mask each 64-bit word and
 * shift its high half down by 32, so a member's value is 1 shifted left by its index minus the
 * block's start.
 */
using System;

namespace Settings
{
	[Serializable]
	[Flags]
	public enum CWFlags : uint
	{
		/// <summary>
		/// With None at zero, callers can test a block for emptiness with "!= 0".
		/// </summary>
		None = 0,
		cw0 = 1,
		cw1 = 2,
		cw2 = 4,
		cw3 = 8,
		cw4 = 16,
		cw5 = 32,
		cw6 = 64,
		cw7 = 128,
		cw8 = 256,
		cw9 = 512,
		cw10 = 1024,
		cw11 = 2048,
		cw12 = 4096,
		cw13 = 8192,
		cw14 = 16384,
		cw15 = 32768,
		cw16 = 65536,
		cw17 = 131072,
		cw18 = 262144,
		cw19 = 524288,
		cw20 = 1048576,
		cw21 = 2097152,
		cw22 = 4194304,
		cw23 = 8388608,
		cw24 = 16777216,
		cw25 = 33554432,
		cw26 = 67108864,
		cw27 = 134217728,
		cw28 = 268435456,
		cw29 = 536870912,
		cw30 = 1073741824,
		/// <summary>
		/// 2^31 is the top bit and does not fit a signed int, so the enums use uint.
		/// </summary>
		cw31 = 2147483648
	}
	
	[Serializable]
	[Flags]
	public enum CWFlags32 : uint
	{
		None = 0,
		/// <summary>
		/// Bit 32 of the source word lands here after the shift; 0x0000000100000000 gives cw32.
		/// </summary>
		cw32 = 1,
		cw33 = 2,
		cw34 = 4,
		cw35 = 8,
		cw36 = 16,
		cw37 = 32,
		cw38 = 64,
		cw39 = 128,
		cw40 = 256,
		cw41 = 512,
		cw42 = 1024,
		cw43 = 2048,
		cw44 = 4096,
		cw45 = 8192,
		cw46 = 16384,
		cw47 = 32768,
		cw48 = 65536,
		cw49 = 131072,
		cw50 = 262144,
		cw51 = 524288,
		cw52 = 1048576,
		cw53 = 2097152,
		cw54 = 4194304,
		cw55 = 8388608,
		cw56 = 16777216,
		cw57 = 33554432,
		cw58 = 67108864,
		cw59 = 134217728,
		cw60 = 268435456,
		cw61 = 536870912,
		cw62 = 1073741824,
		cw63 = 2147483648
	}

	[Serializable]
	[Flags]
	public enum DayFlags : uint
	{
		None = 0,
		/// <summary>
		/// Day offset n is 1 &lt;&lt; n, so p_5 = 32.
		/// </summary>
		today = 1,
		plus1 = 2,
		p_2 = 4,
		p_3 = 8,
		p_4 = 16,
		p_5 = 32,
		p_6 = 64,
		p_7 = 128,
		p_8 = 256,
		p_9 = 512,
		p_10 = 1024,
		p_11 = 2048,
		p_12 = 4096,
		p_13 = 8192,
		p_14 = 16384,
		p_15 = 32768,
		p_16 = 65536,
		p_17 = 131072,
		p_18 = 262144,
		p_19 = 524288,
		p_20 = 1048576,
		p_21 = 2097152,
		p_22 = 4194304,
		p_23 = 8388608,
		p_24 = 16777216,
		p_25 = 33554432,
		p_26 = 67108864,
		p_27 = 134217728,
		p_28 = 268435456,
		p_29 = 536870912,
		p_30 = 1073741824,
		p_31 = 2147483648
	}

	[Serializable]
	[Flags]
	public enum DayFlags32 : uint
	{
		None = 0,
		p_32 = 1,
		p_33 = 2,
		p_34 = 4,
		p_35 = 8,
		p_36 = 16,
		p_37 = 32,
		p_38 = 64,
		p_39 = 128,
		p_40 = 256,
		p_41 = 512,
		p_42 = 1024,
		p_43 = 2048,
		p_44 = 4096,
		p_45 = 8192,
		p_46 = 16384,
		p_47 = 32768,
		p_48 = 65536,
		p_49 = 131072,
		p_50 = 262144,
		p_51 = 524288,
		p_52 = 1048576,
		p_53 = 2097152,
		p_54 = 4194304,
		p_55 = 8388608,
		p_56 = 16777216,
		p_57 = 33554432,
		p_58 = 67108864,
		p_59 = 134217728,
		p_60 = 268435456,
		p_61 = 536870912,
		p_62 = 1073741824,
		p_63 = 2147483648
	}

	[Serializable]
	[Flags]
	public enum DayFlags64 : uint
	{
		None = 0,
		/// <summary>
		/// Offset 64 + n is 1 &lt;&lt; n here; for example, _66 = 4.
		/// </summary>
		_64 = 1,
		_65 = 2,
		_66 = 4,
		_67 = 8,
		_68 = 16,
		_69 = 32,
		_70 = 64,
		_71 = 128,
		_72 = 256,
		_73 = 512,
		_74 = 1024,
		_75 = 2048,
		_76 = 4096,
		_77 = 8192,
		_78 = 16384,
		_79 = 32768,
		_80 = 65536,
		_81 = 131072,
		_82 = 262144,
		_83 = 524288,
		_84 = 1048576,
		_85 = 2097152,
		_86 = 4194304,
		_87 = 8388608,
		_88 = 16777216,
		_89 = 33554432,
		_90 = 67108864,
		_91 = 134217728,
		_92 = 268435456,
		_93 = 536870912,
		_94 = 1073741824,
		_95 = 2147483648
	}
}
