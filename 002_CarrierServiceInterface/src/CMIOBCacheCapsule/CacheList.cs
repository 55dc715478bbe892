/*
 * Keeps a lock-guarded, in-memory list of objects of one type. AddOrReplace swaps out the first
 * entry that DBEqual reports as matching, and GotList records whether any list or item has ever
 * been supplied. Reset clears both the entries and the flag, while Clear clears only the entries.
 * Also holds a static check, IsDebugged, that runs a series of debugger probes in turn:
 * Debugger.IsAttached, then platform calls bound directly or looked up at run time through
 * LoadLibrary and GetProcAddress. It returns true on the first hit and false when none fires or
 * when anything throws, and ThrowIfDebugged turns a hit into an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Fendavel.MInfraIS2.Info;

namespace CMIOBCacheCapsule
{
    /// <summary>
    /// C must be a CMIOB_BaseOb that can compare itself through DBEqual and has a parameterless
    /// constructor. The items list itself is the lock object for every operation.
    /// </summary>
    internal sealed class CacheList<C> : IDisposable where C : CMIOB_BaseOb, IDBHelper<C>, new()
    {
        /// <summary>
        /// Dispose sets this field to null. Every method except Clear locks on it directly, so call
        /// Dispose only after all other use has ended.
        /// </summary>
        private List<C> items;

        /// <summary>
        /// Becomes true once a non-null array is passed in or any single item is added. This lets a
        /// caller tell an empty list that was loaded apart from one that was never loaded.
        /// </summary>
        private bool gotList;

        public CacheList()
        {
            this.items = new List<C>();
            this.GotList = false;
        }

        /// <summary>
        /// A null array leaves GotList false and the list empty. A non-null array, even one of
        /// length zero, sets GotList. Entries are added as given without DBEqual matching, so
        /// duplicates in the array stay duplicates.
        /// </summary>
        public CacheList(C[] entries)
        {
            this.items = new List<C>();
            lock (this.items)
            {
                if (entries != null)
                {
                    this.GotList = true;
                    foreach (C item in entries)
                    {
                        this.items.Add(item);
                    }
                }
            }
        }

        public bool GotList
        {
            get
            {
                return this.gotList;
            }
            private set
            {
                this.gotList = value;
            }
        }

        /// <summary>
        /// Sets GotList for any non-null array, then merges each entry through the single-item
        /// overload. That overload locks the same list again, which Monitor allows on the same
        /// thread, so the whole batch is applied under one lock.
        /// </summary>
        public void AddOrReplace(C[] entries)
        {
            lock (this.items)
            {
                if (entries != null)
                {
                    this.GotList = true;
                    foreach (C item in entries)
                    {
                        this.AddOrReplace(item);
                    }
                }
            }
        }

        /// <summary>
        /// Only drops the reference; the entries are not disposed. Clear handles this state by
        /// returning early.
        /// </summary>
        public void Dispose()
        {
            this.items = null;
        }

        /// <summary>
        /// Copies the field into a local first so that a Dispose in between cannot null the lock
        /// object after the check. The second null check inside the lock covers a Dispose that ran
        /// just before the lock was taken. Unlike Reset, this leaves GotList unchanged.
        /// </summary>
        public void Clear()
        {
            List<C> list = this.items;
            if (list == null)
            {
                return;
            }
            lock (list)
            {
                if (this.items != null)
                {
                    this.items.Clear();
                }
            }
        }

        /// <summary>
        /// Exists stops at the first entry whose DBEqual(item) is true and captures it in existing.
        /// That entry is removed and the new item is appended, so a replaced entry moves to the
        /// end. Example: with [a, b, c] and b2 matching b, the list becomes [a, c, b2]. GotList is
        /// set whether or not a match was found.
        /// </summary>
        public void AddOrReplace(C item)
        {
            lock (this.items)
            {
                C existing = default(C);
                bool found = this.items.Exists(entry =>
                {
                    if (entry.DBEqual(item))
                    {
                        existing = entry;
                        return true;
                    }
                    return false;
                });
                if (found)
                {
                    this.items.Remove(existing);
                    this.items.Add(item);
                }
                else
                {
                    this.items.Add(item);
                }
                this.GotList = true;
            }
        }

        /// <summary>
        /// Returns the cache to its never-loaded state, with the flag false and no entries.
        /// </summary>
        public void Reset()
        {
            this.GotList = false;
            lock (this.items)
            {
                this.items.Clear();
            }
        }

        /// <summary>
        /// Copies the list under the lock so the caller can iterate the snapshot while other
        /// threads keep changing the list. The entries are references shared with the cache.
        /// </summary>
        public C[] ToArray()
        {
            lock (this.items)
            {
                C[] array = new C[this.items.Count];
                this.items.CopyTo(array);
                return array;
            }
        }

        /// <summary>
        /// The count is read under the lock but can change as soon as the lock is released. Use
        /// ToArray when the count and the contents must agree.
        /// </summary>
        public int Count
        {
            get
            {
                lock (this.items)
                {
                    return this.items.Count;
                }
            }
        }
    }

    /// <summary>
    /// All members are static. The only mutable state is the windowFound flag, which IsDebugged
    /// shares with the window-enumeration callback.
    /// </summary>
    internal sealed class DebuggerDetection
    {
        [DllImport("kernel32.dll", EntryPoint = "SetLastError", ExactSpelling = true)]
        internal static extern void SetLastError(uint errorCode);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true)]
        internal static extern int CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", EntryPoint = "OpenProcess", ExactSpelling = true)]
        internal static extern IntPtr OpenProcess(uint desiredAccess, int inheritHandle, uint processId);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId", ExactSpelling = true)]
        internal static extern uint GetCurrentProcessId();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// These bindings all use the GetProcAddress entry point but differ in return type, so the
        /// marshaller wraps the returned function pointer in the named delegate type. The code
        /// checks each delegate for null before calling it.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern DebuggerDetection.QueryInformationProcessFunc GetQueryInformationProcess(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern DebuggerDetection.QueryDebugPortFunc GetQueryDebugPort(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern DebuggerDetection.CheckRemoteDebuggerPresentFunc GetCheckRemoteDebuggerPresent(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern DebuggerDetection.IsDebuggerPresentFunc GetIsDebuggerPresent(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern DebuggerDetection.OutputDebugStringFunc GetOutputDebugString(IntPtr module, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true)]
        internal static extern DebuggerDetection.EnumWindowsFunc GetEnumWindows(IntPtr module, string procName);

        /// <summary>
        /// Fills className with at most maxCount characters, counting the terminator.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Auto)]
        internal static extern int GetClassName(IntPtr window, StringBuilder className, int maxCount);

        /// <summary>
        /// Called once per enumerated window. It compares the window's class name
        /// case-insensitively against each listed name. On a match it sets windowFound and returns
        /// 0 to stop the enumeration; otherwise it returns 1 to continue.
        /// </summary>
        private static int EnumWindowCallback(IntPtr window, IntPtr lParam)
        {
            string[] classNames = new string[]
            {
                global::A.YP.A(2985)
            };
            string className = DebuggerDetection.GetWindowClassName(window);
            foreach (string name in classNames)
            {
                if (string.Compare(className, name, true) == 0)
                {
                    DebuggerDetection.windowFound = true;
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// The builder's capacity of 260 is passed as the maximum count, so longer class names are
        /// cut off instead of overrunning the buffer. The call's return value is not checked, and a
        /// failed call leaves the builder empty.
        /// </summary>
        internal static string GetWindowClassName(IntPtr window)
        {
            StringBuilder stringBuilder = new StringBuilder(260);
            DebuggerDetection.GetClassName(window, stringBuilder, stringBuilder.Capacity);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A positive IsDebugged result becomes a plain Exception whose message comes from the
        /// resource strings. A negative result returns normally.
        /// </summary>
        internal static void ThrowIfDebugged()
        {
            if (DebuggerDetection.IsDebugged())
            {
                throw new Exception(global::A.YP.A(3000));
            }
        }

        /// <summary>
        /// Runs its probes in a fixed order and returns on the first positive one. Any exception
        /// that is not caught by an inner block lands in the outer empty catch and yields false, so
        /// this method never throws to its caller.
        /// </summary>
        internal static bool IsDebugged()
        {
            try
            {
                // The managed check comes first and needs no platform call.
                if (Debugger.IsAttached)
                {
                    return true;
                }

                // Loads a module named by a resource string and binds one of its exports as
                // IsDebuggerPresentFunc. A non-zero return counts as detection.
                IntPtr kernelModule = DebuggerDetection.LoadLibrary(global::A.YP.A(3156));
                DebuggerDetection.IsDebuggerPresentFunc isPresent = DebuggerDetection.GetIsDebuggerPresent(kernelModule, global::A.YP.A(3181));
                if (isPresent != null && isPresent() != 0)
                {
                    return true;
                }

                uint processId = DebuggerDetection.GetCurrentProcessId();
                // Opens the current process with only the query-information access right. If the
                // returned handle is zero, this probe is skipped.
                IntPtr process = DebuggerDetection.OpenProcess(ProcessQueryInformation, 0, processId);
                if (process != IntPtr.Zero)
                {
                    try
                    {
                        DebuggerDetection.CheckRemoteDebuggerPresentFunc checkRemote = DebuggerDetection.GetCheckRemoteDebuggerPresent(kernelModule, global::A.YP.A(3216));
                        if (checkRemote != null)
                        {
                            int present = 0;
                            // Detection needs both a successful call, shown by a non-zero return,
                            // and a non-zero out flag. A failed call counts as not debugged.
                            if (checkRemote(process, ref present) != 0 && present != 0)
                            {
                                return true;
                            }
                        }
                    }
                    finally
                    {
                        // Closes the process handle on every path, including the early return
                        // above.
                        DebuggerDetection.CloseHandle(process);
                    }
                }

                try
                {
                    // Calls CloseHandle on a fixed handle value that is not obtained from any open
                    // call here. A normal return, whatever its result, falls through to the next
                    // probe, while an exception reaching this catch is taken as detection.
                    DebuggerDetection.CloseHandle(new IntPtr(305419896));
                }
                catch
                {
                    return true;
                }

                try
                {
                    // Loads a second module by resource-string name and binds an export as
                    // EnumWindowsFunc. Failures in this probe are swallowed by the empty catch
                    // below.
                    IntPtr userModule = DebuggerDetection.LoadLibrary(global::A.YP.A(3269));
                    DebuggerDetection.EnumWindowsFunc enumWindows = DebuggerDetection.GetEnumWindows(userModule, global::A.YP.A(3290));
                    if (enumWindows != null)
                    {
                        // The flag is static and keeps its value from earlier calls, so it must be
                        // cleared before each enumeration.
                        DebuggerDetection.windowFound = false;
                        enumWindows(new DebuggerDetection.EnumWindowsProc(DebuggerDetection.EnumWindowCallback), IntPtr.Zero);
                        if (DebuggerDetection.windowFound)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }
            // Reached when no probe fired or when an exception was swallowed.
            return false;
        }

        internal const uint ProcessQueryInformation = 1024U;

        internal const uint ProcessDupHandle = 64U;

        internal const int NoInheritHandle = 0;

        /// <summary>
        /// Written by EnumWindowCallback and read by IsDebugged after the enumeration returns. It
        /// is one flag for all callers.
        /// </summary>
        private static bool windowFound;

        /// <summary>
        /// Six pointer-sized fields in sequential order, passed by reference to a
        /// QueryInformationProcessFunc.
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

        internal delegate int QueryInformationProcessFunc(IntPtr ProcessHandle, int ProcessInformationClass, DebuggerDetection.ProcessBasicInformation ProcessInformation, uint ProcessInformationLength, out uint ReturnLength);

        internal delegate int QueryDebugPortFunc(IntPtr ProcessHandle, int ProcessInformationClass, out uint debugPort, uint ProcessInformationLength, out uint ReturnLength);

        internal delegate int IsDebuggerPresentFunc();

        internal delegate void OutputDebugStringFunc([MarshalAs(UnmanagedType.LPStr)] string lpOutputString);

        /// <summary>
        /// Returns non-zero on success and writes the detection result into the by-ref int.
        /// </summary>
        internal delegate int CheckRemoteDebuggerPresentFunc(IntPtr hProcess, ref int pbDebuggerPresent);

        /// <summary>
        /// Returning 0 stops the enumeration and any other value continues it, which
        /// EnumWindowCallback relies on.
        /// </summary>
        internal delegate int EnumWindowsProc(IntPtr wnd, IntPtr lParam);

        internal delegate int EnumWindowsFunc(DebuggerDetection.EnumWindowsProc lpEnumFunc, IntPtr lParam);
    }
}
