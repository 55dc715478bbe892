using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace A
{
	/// <summary>
	/// Checks the current process for an attached debugger using several independent probes. Any
	/// hit counts as detected.
	/// </summary>
	internal sealed class DebuggerDetector
	{
		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern void SetLastError(uint errorCode);

		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern int CloseHandle(IntPtr handle);

		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern IntPtr OpenProcess(uint desiredAccess, int inheritHandle, uint processId);

		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern uint GetCurrentProcessId();

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern IntPtr LoadLibrary(string fileName);

		/// <summary>
		/// Each GetProcAddress import returns the export directly as a typed delegate. A missing
		/// export gives null, so callers null-check before invoking.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
		internal static extern DebuggerDetector.QueryProcessBasicInformationProc GetQueryProcessBasicInformationProc(IntPtr module, string procName);

		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
		internal static extern DebuggerDetector.QueryProcessDebugPortProc GetQueryProcessDebugPortProc(IntPtr module, string procName);

		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
		internal static extern DebuggerDetector.CheckRemoteDebuggerPresentProc GetCheckRemoteDebuggerPresentProc(IntPtr module, string procName);

		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
		internal static extern DebuggerDetector.IsDebuggerPresentProc GetIsDebuggerPresentProc(IntPtr module, string procName);

		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
		internal static extern DebuggerDetector.OutputDebugStringProc GetOutputDebugStringProc(IntPtr module, string procName);

		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
		internal static extern DebuggerDetector.EnumWindowsProc GetEnumWindowsProc(IntPtr module, string procName);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int GetClassName(IntPtr window, StringBuilder className, int maxCount);

		/// <summary>
		/// Runs once per top-level window. Returning 0 stops EnumWindows at the first matching
		/// class, and returning 1 continues.
		/// </summary>
		private static int EnumWindowsCallback(IntPtr window, IntPtr lParam)
		{
			string[] classNames = new string[]
			{
				KQ.A(13869)
			};
			string className = DebuggerDetector.GetWindowClassName(window);
			foreach (string name in classNames)
			{
				// The class name comparison ignores case.
				if (string.Compare(className, name, true) == 0)
				{
					DebuggerDetector.debuggerWindowFound = true;
					return 0;
				}
			}
			return 1;
		}

		internal static string GetWindowClassName(IntPtr window)
		{
			// 260 characters is the buffer for the class name. Longer names are truncated to it.
			StringBuilder stringBuilder = new StringBuilder(260);
			DebuggerDetector.GetClassName(window, stringBuilder, stringBuilder.Capacity);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Gives licensing code a single call that fails hard instead of checking a bool.
		/// </summary>
		internal static void ThrowIfDebuggerDetected()
		{
			if (DebuggerDetector.IsDebuggerDetected())
			{
				throw new Exception(KQ.A(13884));
			}
		}

		/// <summary>
		/// The probes run in order from cheapest to most expensive, and the first positive one
		/// returns. Any exception thrown by a probe is swallowed and reported as false.
		/// </summary>
		internal static bool IsDebuggerDetected()
		{
			try
			{
				if (Debugger.IsAttached)
				{
					return true;
				}
				// Exports are looked up at runtime rather than through static imports. The
				// LoadLibrary result is not checked, so a zero module leads to null delegates,
				// which are skipped.
				IntPtr kernelModule = DebuggerDetector.LoadLibrary(KQ.A(14040));
				DebuggerDetector.IsDebuggerPresentProc isDebuggerPresent = DebuggerDetector.GetIsDebuggerPresentProc(kernelModule, KQ.A(14065));
				if (isDebuggerPresent != null && isDebuggerPresent() != 0)
				{
					return true;
				}
				uint processId = DebuggerDetector.GetCurrentProcessId();
				// 1024 is ProcessQueryInformation, the access CheckRemoteDebuggerPresent needs on
				// the handle. The finally block closes the handle on every path, including the
				// early return.
				IntPtr processHandle = DebuggerDetector.OpenProcess(1024u, 0, processId);
				if (processHandle != IntPtr.Zero)
				{
					try
					{
						DebuggerDetector.CheckRemoteDebuggerPresentProc checkRemoteDebuggerPresent = DebuggerDetector.GetCheckRemoteDebuggerPresentProc(kernelModule, KQ.A(14100));
						if (checkRemoteDebuggerPresent != null)
						{
							int debuggerPresent = 0;
							// Both the call's success flag and the output flag must be nonzero. A
							// failed call is not treated as detection.
							if (checkRemoteDebuggerPresent(processHandle, ref debuggerPresent) != 0 && debuggerPresent != 0)
							{
								return true;
							}
						}
					}
					finally
					{
						DebuggerDetector.CloseHandle(processHandle);
					}
				}
				// Closing a handle value that was never opened fails quietly without a debugger.
				// Under a debugger it can raise an exception instead, and that exception is taken
				// as detection. The return value is ignored.
				bool invalidHandleTrapped = false;
				try
				{
					int closeResult = DebuggerDetector.CloseHandle(new IntPtr(305419896));
				}
				catch
				{
					invalidHandleTrapped = true;
				}
				if (invalidHandleTrapped)
				{
					return true;
				}
				IntPtr userModule = DebuggerDetector.LoadLibrary(KQ.A(14153));
				DebuggerDetector.EnumWindowsProc enumWindows = DebuggerDetector.GetEnumWindowsProc(userModule, KQ.A(14174));
				if (enumWindows != null)
				{
					// The static flag is shared across calls, so it must be cleared before each
					// enumeration. That also makes concurrent calls interfere with each other.
					DebuggerDetector.debuggerWindowFound = false;
					// EnumWindows runs synchronously, so the callback delegate stays alive for the
					// whole call.
					enumWindows(new DebuggerDetector.EnumWindowsCallbackProc(DebuggerDetector.EnumWindowsCallback), IntPtr.Zero);
					if (DebuggerDetector.debuggerWindowFound)
					{
						return true;
					}
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// The six pointer-sized fields are laid out sequentially to match the native
		/// basic-information record.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal sealed class ProcessBasicInformation
		{
			internal IntPtr ExitStatus;

			internal IntPtr PebBaseAddress;

			internal IntPtr AffinityMask;

			internal IntPtr BasePriority;

			internal IntPtr UniqueProcessId;

			internal IntPtr InheritedFromUniqueProcessId;
		}

		internal delegate int QueryProcessBasicInformationProc(IntPtr ProcessHandle, int ProcessInformationClass, DebuggerDetector.ProcessBasicInformation ProcessInformation, uint ProcessInformationLength, out uint ReturnLength);

		internal delegate int QueryProcessDebugPortProc(IntPtr ProcessHandle, int ProcessInformationClass, out uint debugPort, uint ProcessInformationLength, out uint ReturnLength);

		internal delegate int IsDebuggerPresentProc();

		internal delegate void OutputDebugStringProc([MarshalAs(UnmanagedType.LPStr)] string lpOutputString);

		internal delegate int CheckRemoteDebuggerPresentProc(IntPtr hProcess, ref int pbDebuggerPresent);

		internal delegate int EnumWindowsCallbackProc(IntPtr wnd, IntPtr lParam);

		internal delegate int EnumWindowsProc(DebuggerDetector.EnumWindowsCallbackProc lpEnumFunc, IntPtr lParam);

		internal const uint ProcessQueryInformation = 1024u;

		internal const uint ProcessDupHandle = 64u;

		internal const int ProcessBasicInformationClass = 0;

		private static bool debuggerWindowFound;
	}
}
