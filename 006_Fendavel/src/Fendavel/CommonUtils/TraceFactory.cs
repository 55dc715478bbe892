/*
 * Builds prefixed tracers that stamp each message with the time and pass it to a caller-supplied
 * output delegate. Single tracers can be silenced at runtime through a text file in the working
 * folder. The factory watches that file, reloads its lines into a list of deactivated prefixes and
 * raises a change event. Each tracer swaps its active delegate to the deactivated one when its
 * exact prefix is in that list. The list is replaced as a whole, never edited, so readers see
 * either the old set or the new one.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Fendavel.CommonUtils
{
    /// <summary>
    /// Receives a composite format string and its arguments; every default handler created here
    /// ignores both.
    /// </summary>
    public delegate void DebugOutHandler(string message, params object[] args);
    public sealed class TraceFactory : ITraceFactory
    {
        const string DeactiveFileName = "pleaseDeactiveMyTraces.ini";
        /// <summary>
        /// Used for the tracers this factory creates and for reporting failures to read the file.
        /// </summary>
        DebugOutHandler outHandler;
        readonly FileSystemWatcher watcher;
        EventHandler DeactivateChanged;
        /// <summary>
        /// Volatile so that a list swapped in on a watcher thread is seen by other threads.
        /// </summary>
        volatile List<string> deactivatedHandlers = new List<string>();
        /// <summary>
        /// Created once and shared by every factory made through CreateWithStandardDebugOut.
        /// </summary>
        static DebugOutHandler standardOutHandler;

        internal TraceFactory(DebugOutHandler handler)
        {
            outHandler = handler;
            // Both the watcher and the reader use the working folder at construction; changing the
            // current directory later does not change where the file is read.
            watcher = new FileSystemWatcher(Environment.CurrentDirectory, DeactiveFileName);
            watcher.EnableRaisingEvents = true;
            watcher.Changed += OnFileChanged;
            watcher.Deleted += OnFileChanged;
            // Loading once here lets tracers created right after construction see the current file
            // content.
            RefreshMyDeactivatedHandlers();
        }

        void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // Filters again on the name carried in the event arguments.
            if (e.Name != DeactiveFileName) return;
            this.RefreshMyDeactivatedHandlers();
        }

        void RefreshMyDeactivatedHandlers()
        {
            try
            {
                var path = Path.Combine(watcher.Path, DeactiveFileName);
                if (File.Exists(path))
                {
                    // FileShare.ReadWrite lets the file be read while another program still holds
                    // it open for writing.
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var reader = new StreamReader(stream))
                    {
                        string line;
                        var helper = new List<string>();
                        // Each line is one entry, kept verbatim including spaces, and must equal a
                        // tracer prefix exactly to match.
                        while ((line = reader.ReadLine()) != null)
                        {
                            helper.Add(line);
                        }
                        // The list is filled first and then published in one assignment, so
                        // GetDeactivatedHandlers never returns a half-read list.
                        this.deactivatedHandlers = helper;
                    }
                    FireDeactiveChanged();
                    return;
                }
                // A missing file clears all deactivations and raises the change event.
                this.deactivatedHandlers = new List<string>();
                FireDeactiveChanged();
            } catch (Exception ex)
            {
                // On failure the previous list stays in place and no change event is raised; only
                // this message is written.
                outHandler(string.Format("Could not read List of deactivated tracers due to Exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns a factory whose output handler discards every message.
        /// </summary>
        public static ITraceFactory CreateWithStandardDebugOut()
        {
            if (standardOutHandler == null)
            {
                standardOutHandler = new DebugOutHandler((msg, args) => { });
            }

           return new TraceFactory(standardOutHandler);
        }

        public static ITraceFactory Create(DebugOutHandler handler)
        {
            return new TraceFactory(handler);
        }



        public ITrace GetDebugTracer()
        {
            // GetCallingAssembly here names the caller of this overload, e.g. assembly App gives
            // the prefix "[App] ".
            return this.GetDebugTracer("[" + Assembly.GetCallingAssembly().GetName().Name + "] ");
        }

        public ITrace GetDebugTracer(string prefix)
        {
            if (prefix == null)
            {
                prefix = string.Empty;
            }
            // A caller outside this assembly gets its name put in front, e.g. assembly App with
            // prefix "Net: " gives "[App] Net: ", the exact line the file needs to silence that
            // tracer.
            if (Assembly.GetCallingAssembly() != Assembly.GetAssembly(typeof(TraceFactory)))
            {
                prefix = "[" + Assembly.GetCallingAssembly().GetName().Name + "] " + prefix;
            } 
            return DebugHelper.Create(outHandler, prefix, this);
        }

        public List<string> GetDeactivatedHandlers()
        {
            // Returns the live reference; a later reload is seen only by calling again.
            return this.deactivatedHandlers;
        }

        public event EventHandler DeactivatedHandlersChanged
        {
            // Lock-free subscribe: combines onto the current delegate and retries if another
            // thread changed the field between the read and the CompareExchange.
            add
            {
                EventHandler oldHandler;
                EventHandler currentHandler = this.DeactivateChanged;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref this.DeactivateChanged,
                                                     newHandler,
                                                     oldHandler);
                } while (currentHandler != oldHandler);
            }
            // Same retry loop as add; removing a handler that is not subscribed leaves the
            // delegate unchanged.
            remove
            {
                EventHandler oldHandler;
                EventHandler currentHandler = this.DeactivateChanged;
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref this.DeactivateChanged,
                                                     newHandler,
                                                     oldHandler);
                } while (currentHandler != oldHandler);
            }
        }

        void FireDeactiveChanged()
        {
            // Copying to a local keeps a concurrent remove from nulling the field between the
            // check and the call.
            var handler = this.DeactivateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public sealed partial class DebugHelper : IDisposable, ITrace
    {
        /// <summary>
        /// Target of all output, either OutHandler or OutHandlerDeactivated as set by
        /// CheckHandlerDeactivation; volatile so a switch made on a watcher thread reaches writing
        /// threads.
        /// </summary>
        volatile DebugOutHandler curHandler;
        readonly DebugOutHandler OutHandler;
        readonly DebugOutHandler OutHandlerDeactivated;
        readonly string prefix;
        readonly ITraceFactory tFactory;
        volatile bool disposed;
        static DebugOutHandler nullDebugOutStandard;
        static DebugOutHandler standardDebugOut;
        static DebugOutHandler standardAssertationHandler;

        void tFactory_DeactivatedHandlersChanged(object sender, EventArgs e)
        {
            this.CheckHandlerDeactivation(this.tFactory.GetDeactivatedHandlers());
        }

        void CheckHandlerDeactivation(List<string> list)
        {
            // List.Contains needs an exact match, case and trailing spaces included.
            if (list.Contains(prefix))
            {
                curHandler = OutHandlerDeactivated;
            }
            else
            {
                curHandler = OutHandler;
            }
        }

        /// <summary>
        /// Uses an empty prefix and a no-op handler that is created once and shared.
        /// </summary>
        public static DebugHelper Create(ITraceFactory tFactory)
        {
            if (standardDebugOut == null)
            {
                standardDebugOut = new DebugOutHandler((msg, args) => { });
            }
            return new DebugHelper(standardDebugOut, string.Empty, tFactory);
        }

        /// <summary>
        /// Like the overload above but with a caller prefix, and through its own shared no-op
        /// handler.
        /// </summary>
        public static DebugHelper Create(string prefix, ITraceFactory tFactory)
        {
            if (nullDebugOutStandard == null)
            {
                nullDebugOutStandard = new DebugOutHandler((msg, args) => { });
            }
            return new DebugHelper(nullDebugOutStandard, prefix, tFactory);
        }

        public static DebugHelper Create(DebugOutHandler handler, string Prefix, ITraceFactory tFactory)
        {
            return new DebugHelper(handler, Prefix, tFactory);
        }

        /// <summary>
        /// E.g. prefix "[App] " and message "Got {0}" give the handler "14:03:07 - [App] Got {0}"
        /// with the args unchanged; the time format follows the current culture.
        /// </summary>
        public void Writeline(string message, params object[] args)
        {
            // The prefix is added as literal text, so braces in it are kept as they are.
            curHandler(DateTime.Now.ToLongTimeString() + " - " + this.prefix + message, args);
        }

        public void TraceException(Exception e)
        {
            // With no exception, the current call stack is written instead.
            if (e == null)
            {
                this.WriteStackTrace(this.GetStackTrace());
                return;
            }
            this.curHandler("[ERROR] Exception occured! Message: {0}  Trace: {1}", e.Message, e.StackTrace);
        }

        StackTrace GetStackTrace()
        {
            // Skipping two frames drops this method and its caller, so the trace starts where the
            // tracer was called.
            return new StackTrace(2);
        }

        void WriteStackTrace(StackTrace sTrace)
        {
            this.curHandler("Stack trace leading to Exception:\r\n{0}------------------\r\n-------", sTrace);
        }

        /// <summary>
        /// Passes the message without timestamp or prefix; if the handler throws, the exception is
        /// swallowed and a stack trace is written instead.
        /// </summary>
        public void AssertAndWriteLine(string message, params object[] args)
        {
            try
            {
                curHandler(message, args);
            }
            catch (Exception)
            {
                this.WriteStackTrace(this.GetStackTrace());
            }
        }

        public void Dispose()
        {
            // Returns at once when disposed is set; otherwise it stops listening for changes to
            // the factory's list.
            if (disposed)
            {
                return;
            }
            this.tFactory.DeactivatedHandlersChanged -= tFactory_DeactivatedHandlersChanged;
        }
    }
}
