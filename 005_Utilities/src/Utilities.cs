using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.IO;
using System.Security.Policy;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using Fendavel.CommonUtils;
using Interfaces;

namespace Utilities
{
    /// <summary>
    /// Implements IUtilities; the GUI dispatcher passed in is the target of every
    /// DoOn...GuiDispatcher call.
    /// </summary>
    public sealed class Utilities : IUtilities
    {        
        public Utilities(ITraceFactory tFactory, Dispatcher guiDispatcher)
        {
            _tFactory = tFactory;
            _tracer = tFactory.GetDebugTracer();
            _guiDispatcher = guiDispatcher;
        }

        public void ThrowOnGuiDispatcher(Action act)
        {
            DispatcherOperation op = _guiDispatcher.BeginInvoke(DispatcherPriority.Normal, act);
        }

        protected Dispatcher _guiDispatcher;
        protected ITraceFactory _tFactory;
        private ITrace _tracer;

        /// <summary>
        /// Posts asynchronously and returns at once, so the caller never sees an exception from
        /// act; it is asserted and traced on the GUI thread instead.
        /// </summary>
        public void DoOnGuiDispatcher(DispatcherPriority prio, Action act)
        {
            DispatcherOperation op = _guiDispatcher.BeginInvoke(prio, new Action(() =>
                                                                                     {
                                                                                         try
                                                                                         {
                                                                                             act();
                                                                                         }
                                                                                         catch (Exception ex)
                                                                                         {
                                                                                             _tracer.AssertAndWriteLine(string.Format("DoOnGuiDispatcher: {0}; : {1}", ex.Message, ex.StackTrace));
                                                                                         }
                                                                                     }));
        }

        public void DoOnGuiDispatcher(Action act)
        {
            DoOnGuiDispatcher(DispatcherPriority.Normal, act);
        }

        /// <summary>
        /// Blocks until act has run on the GUI thread. Exceptions from act are traced, not rethrown
        /// to the caller.
        /// </summary>
        public void DoSynchronouslyOnGuiDispatcher(Action act)
        {
            // Once the dispatcher is shutting down, act is silently skipped rather than queued.
            if (_guiDispatcher.HasShutdownFinished || 
                _guiDispatcher.HasShutdownStarted)
                return;

            // Runs act inline when already on the GUI thread, so a GUI-thread caller never queues
            // behind itself.
            if (_guiDispatcher.CheckAccess())
            {
                try
                {
                    act(); // if the calling thread is allready the GUI-Thread, just call it
                }
                catch (Exception ex)
                {
                    _tracer.TraceException(ex);
                }
            }
            else
            {
                _guiDispatcher.Invoke(new Action(()=>
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            _tracer.TraceException(ex);
                        }
                    }));
            }
        }

        /// <summary>
        /// Like DoSynchronouslyOnGuiDispatcher(Action), and hands back what act returned; default(T)
        /// if act was skipped or threw.
        /// </summary>
        public T DoSynchronouslyOnGuiDispatcher<T>(Func<T> act)
        {
            T result = default(T);
            DoSynchronouslyOnGuiDispatcher(new Action(() => result = act()));
            return result;
        }

        /// <summary>
        /// Runs act on a new background thread; the thread does not keep the process alive at exit.
        /// </summary>
        public void DoOnBackgroundWorker(Action act, Action<Exception> OnException)
        {
            // Must be read here on the calling thread: inside the new thread CurrentDispatcher
            // would return that thread's own dispatcher.
            var callingThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            var thread = new Thread(new ParameterizedThreadStart((obj) =>
            {
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    try
                    {
                        _tracer.TraceException(ex);
                        // OnException is posted to the caller's dispatcher, so it only runs if
                        // that thread pumps messages.
                        callingThreadDispatcher.BeginInvoke(OnException, ex);
                    }
                    catch (System.SystemException e)
                    {
                        _tracer.TraceException(e);
                    }
                }
            }));
            thread.IsBackground = true;
            thread.Start();
        }
        
        /// <summary>
        /// Always returns newValue; changed is only ever set to true, never reset, so one flag can
        /// collect several merges.
        /// </summary>
        public T PropMerge<T>(T oldValue, T newValue, ref bool changed)
        {
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
                changed = true;
            return newValue;
        }

        /// <summary>
        /// Makes mergeTo match the keys of mergeFrom. Existing entries go through mergeMethod, new
        /// keys are added by reference, and keys missing from mergeFrom are removed only where
        /// doRemove agrees. Returns true if anything changed.
        /// </summary>
        public bool Merge<TData>(IDictionary<Guid, TData> mergeFrom, IDictionary<Guid, TData> mergeTo, DoMerge<TData> mergeMethod, Predicate<TData> doRemove, Action<TData> DoWithRemaining)
        {
            bool changed = false;
            foreach (var item in mergeFrom)
            {
                if (mergeTo.ContainsKey(item.Key))
                {
                    if (mergeMethod(item.Value, mergeTo[item.Key]))
                        changed = true;
                }
                else
                {
                    mergeTo.Add(item.Key, item.Value);
                    changed = true;
                }
                // Runs for every key of mergeFrom, both updated and newly added, always with the
                // entry held in mergeTo.
                DoWithRemaining(mergeTo[item.Key]);
            }
            
            // remove others
            List<Guid> removeFromBottomUpList = mergeTo.Where(((pair) => !mergeFrom.ContainsKey(pair.Key))).Select(item => item.Key).ToList();

            // The keys are collected into a list first, because removing from mergeTo while
            // enumerating it would throw.
            foreach (var guid in removeFromBottomUpList)
            {
                if (doRemove(mergeTo[guid]))
                {
                    mergeTo.Remove(guid);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// Makes mergeTo match mergeFrom and keeps the items in mergeTo, so their pinning stays:
        /// an item already there is filled from the new one, a new one is added, and one that is
        /// gone is removed unless it is pinned; a pinned one stays as not detected.
        /// </summary>
        public void Merge<TData>(IDictionary<Guid, TData> mergeFrom, IDictionary<Guid, TData> mergeTo, IPinning pinning) where TData : IItem
        {
            Merge(mergeFrom, mergeTo,
                  (from, to) =>
                  {
                      to.FillFrom(from);
                      return true;
                  },
                  item =>
                  {
                      if (pinning.IsPinned(item))
                      {
                          item.SetDetectionState(ItemDetectionState.NotDetected);
                          return false;
                      }
                      return true;
                  },
                  item => { });
        }

        /// <summary>
        /// Copies from into to and calls doWhenChanged only when the values differ by the default
        /// comparer.
        /// </summary>
        public bool Merge<TData>(ref TData to, ref TData from, Action doWhenChanged)
        {
            if (!EqualityComparer<TData>.Default.Equals(from, to))
            {
                to = from;
                doWhenChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The same ToString text always yields the same Guid: MD5 gives 16 bytes, which is exactly
        /// what the Guid constructor needs. Encoding.Default is the machine's ANSI code page, so
        /// non-ASCII text may hash differently on other machines.
        /// </summary>
        public Guid GenerateGuid(object obj)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(obj.ToString()));
                return new Guid(hash);
            }
        }

        /// <summary>
        /// Starts at 0 and counts up for each call on this instance.
        /// </summary>
        public long GetNextUniqueValue()
        {
            return _uniqueCounter++;
        }

        /// <summary>
        /// Never returns null: a null or empty array gives a new empty list.
        /// </summary>
        public List<TData> SafeListConvert<TData>(TData[] array)
        {
            if (array == null || array.Count() == 0)
                return new List<TData>();

            var list = array.ToList<TData>();
            if (array.Contains(default(TData)))
            {
                _tracer.AssertAndWriteLine("Utilites: SafeListConvert: removing default(T) values from list");
                int i = list.RemoveAll(((item)=>item==null));
            }
            return list;
        }
        
        public double ConvertDoubleValue(ConversionFactor conversionFactor, double value)
        {
            // Negative, infinite and NaN inputs yield 0.0 instead of being scaled.
            if ((value < 0.0)||(double.IsInfinity(value))||(double.IsNaN(value)))
                    return 0.0;

            return value * conversionFactor.Factor;
        }

        /// <summary>
        /// Returns the Fullpath (eg name of folder) for an apllication path.
        /// EG: "ProgramData/CoCPit-NE/filename"
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string GetFullProgrammDataPath(string filename)
        {
            string path = null;

            // The folder path ends in a backslash, so filename is appended directly.
            path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\CoCPit-NE\";
            path = path.Replace('/', '\\');

            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path))
            {
                DirectoryInfo dirInfo = Directory.CreateDirectory(path);
            }

            path += filename;
            return path;
        }

        /// <summary>
        /// Returns the Fullpath (eg name of folder) where the apllication stores config files that the user should maintain.
        /// EG: "ProgramData/Fendavel/filename"
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string GetPersistentProgrammDataPath(string filename)
        {
            string path = null;

            path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Fendavel\";
            path = path.Replace('/', '\\');

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path += filename;
            return path;
        }
        /// <summary>
        /// Returns the Fullpath (eg name of folder) for an apllication path.
        /// EG: "Program Files/CoCPit-NE/filename"
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string GetFullProgrammExecutionPath(string filename)
        {
            // Computed once and cached. The directory is lowercased and always ends in a
            // backslash.
            if (_fullPathToExe == null)
            {
                var assembly = Assembly.GetEntryAssembly();
                string name = Path.GetDirectoryName(assembly.Location);
                _fullPathToExe = name.ToLower().Replace('/','\\');
                if (!_fullPathToExe.EndsWith(@"\"))
                    _fullPathToExe += @"\";
            }

            // A null or empty filename returns the directory itself.
            if (string.IsNullOrEmpty(filename))
                return _fullPathToExe;

            return _fullPathToExe + filename;
        }

        /// <summary>
        /// The thread is a foreground thread, so the process stays alive until act finishes.
        /// </summary>
        public void DoOnOwnThread(DoWithLambdaCatch catcher, Action act)
        {
            var thread = new Thread(new ThreadStart(
                    () => catcher(() => act())
                ));
            thread.Start();
        }

        /// <summary>
        /// Also a foreground thread. Exceptions from act are traced, not rethrown.
        /// </summary>
        public void DoOnOwnThread(ITrace tracer, Action act)
        {
            var thread = new Thread(new ThreadStart(
                    () =>
                    {
                        try
                        {
                            act();
                        }
                        catch (Exception ex)
                        {
                            _tracer.TraceException(ex);
                        }
                    }
                ));
            thread.Start();
        }

        /// <summary>
        /// The returned converter scales by powers of 1000 and formats with {0} the scaled value,
        /// {1} the prefix and {2} unitString. For example, 1500000 with unit "Byte" gives log1000 =
        /// 2.06, index 2, so 1.5 "Mega" "Byte".
        /// </summary>
        public Func<double, string> GetUnitWithSizeIndicatorConverter(string unitString, string number_format)
        {
            ParameterTester.TestObjectArgumentsOnNull(unitString);
            var numberString =string.Format(number_format, 12.123);
            var number_format_ = "{0:" + number_format + "} {1}{2}";

            return (value) =>
                    {

                        // Negative or NaN input throws, while infinity is not rejected here.
                        if ((value < 0) || (double.IsNaN(value)))
                            throw new ArgumentException("nor defined");

                        int SizeIndicator = 0;
                        // Values below 1 keep index 0, so they are shown unscaled with no prefix.
                        if (value >= 1.0)
                            SizeIndicator = (int)Math.Floor(Math.Log(value, 1000.0));

                        // Capped at 8 so the index stays inside SizeTags. Values from 1000^9
                        // upward stay in Yotta with a scaled value above 1000.
                        SizeIndicator = Math.Min(SizeIndicator, 8);

                        return string.Format(number_format_, value / Math.Pow(1000.0, SizeIndicator), SizeTags[SizeIndicator], unitString);
                    };
        }

        /// <summary>
        /// The index is the power of 1000, so the order of the entries must not change.
        /// </summary>
        private List<string> SizeTags = new List<string>() { "", "Kilo", "Mega", "Giga", "Tera", "Peta", "Exa", "Zetta", "Yotta" };

        private const string CocpitAppDataPath = "\\CoCPit-NE\\";
        private const string CocpitAppPersistentDataPath = "\\Fendavel\\";
        private long _uniqueCounter = 0;
        private string _fullPathToExe;
    }
}
