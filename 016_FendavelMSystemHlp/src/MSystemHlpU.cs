/*
 * Gathers local printer details from WMI into Local_Printer objects, loads an XML settings file,
 * writes formatted trace lines, and keeps a list of typed event handlers that can be raised
 * asynchronously or synchronously. The DEBUG_OUT symbol defined here keeps the Conditional
 * Debugout calls in StorageReader. Those calls pass their text to OutputHelper.WriteLine, so they
 * only produce output when TraceOn is set. OutputHelper also reports failures from
 * GenericEventHandlerList, which are caught and logged rather than passed on.
 */
#define DEBUG_OUT

namespace Fendavel.MSystemHlp { 
    namespace WMI { using System; using System.IO; using System.ComponentModel;
 using System.Collections.Generic; using System.Text; using System.Management;
        /// <summary>
        /// Builds one Local_Printer from a Win32_Printer object; a property whose value is null
        /// keeps its default, and `as bool?` also gives null if the value is not a bool.
        /// </summary>
        public class Printer { private static Fendavel.MSystemHlp.WMI.Local_Printer FillWMIWin32_Printer(ManagementObject mgmObj) { object val; 
    Fendavel.MSystemHlp.WMI.Local_Printer printer = new Fendavel.MSystemHlp.WMI.Local_Printer(); val = mgmObj.GetPropertyValue("Default"); 
    if( val != null ) { printer._DefaultPrinter = val as bool?; } val = mgmObj.GetPropertyValue("DeviceID"); if( val != null ) { printer._DeviceID = val.ToString(); 
    } val = mgmObj.GetPropertyValue("DriverName"); if( val != null ) { printer._DriverName = val.ToString(); } val = mgmObj.GetPropertyValue("Local"); if
        ( val != null ) { printer._Local = val as bool?; } val = mgmObj.GetPropertyValue("Name"); if( val != null ) { printer._Name = val.ToString(); } val 
    = mgmObj.GetPropertyValue("Network"); if( val != null ) { printer._Network = val as bool?; } val = mgmObj.GetPropertyValue("Shared"); if( val != null ) 
    { printer._Shared = val as bool?; } val = mgmObj.GetPropertyValue("ShareName"); if( val != null ) { printer._ShareName = val.ToString(); } return printer;
         }  public static int GetLocalPrinter(List<Fendavel.MSystemHlp.WMI.Local_Printer> PrinterList) { ManagementObjectSearcher mgmSearcher = null; try { 
    // The WQL filter Local=true limits results to local printers; each returned object is disposed
    // right after copying, and the searcher is disposed in the outer finally. The return value is
    // the list's total Count, so a list already holding 2 entries plus 3 printers returns 5.
    mgmSearcher = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_Printer where Local=true")); using (ManagementObjectCollection mgmObjs = mgmSearcher.Get()) { foreach(ManagementObject mgmObj in mgmObjs) 
    { try { Fendavel.MSystemHlp.WMI.Local_Printer printer = FillWMIWin32_Printer(mgmObj); if( printer != null ) { PrinterList.Add(printer); } } finally { mgmObj.Dispose(); } } }
         } finally { if( mgmSearcher != null ) { mgmSearcher.Dispose(); mgmSearcher = null; } }  return PrinterList.Count; } }
        /// <summary>
        /// Holds the copied Win32_Printer values; a null bool or string means WMI gave no value for
        /// that property.
        /// </summary>
        public class Local_Printer { public bool? _DefaultPrinter { get; set; }
            public string _DeviceID { get; set; }
            public string _DriverName { get; set; }
            public bool? _Local { get; set; }
            public bool? _Network { get; set; }
            public string _Name { get; set; }
            public bool? _Shared { get; set; }
            public string _ShareName { get; set; }
         } }
}
namespace Fendavel.MSystemHlp {
        using System;
        using System.Diagnostics;
        using System.IO;
        using System.Threading;
        using System.Xml;
        using System.Text;
        using System.Collections.Generic;
        using Fendavel.CommonUtils;

        /// <summary>
        /// Loads the settings file into an XmlDocument and reduces any load failure to a null
        /// result.
        /// </summary>
        internal class StorageReader {

            /// <summary>
            /// GetConfiguration
            /// </summary>
            /// <returns>the configuration from the settings file.</returns>
            public static XmlDocument GetConfiguration(FileInfo SettingsFile) {

                XmlDocument doc = new XmlDocument();

                try {
                    // The file is decoded with the system default encoding through the
                    // StreamReader before the XmlReader parses it.
                    using (StreamReader sr = new StreamReader(SettingsFile.FullName, System.Text.Encoding.Default)) {
                        doc.Load(System.Xml.XmlReader.Create(sr));
                    }
                } catch (ThreadAbortException e) {

                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());
                    // A thread abort is logged and then thrown again so the abort still reaches
                    // the caller.
                    throw e;

                } catch (UnauthorizedAccessException e) {

                    // This and the catches below only log, so the method goes on with an empty
                    // document and returns null.
                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());

                } catch (ArgumentNullException e) {

                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());

                } catch (ArgumentException e) {

                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());

                } catch (DirectoryNotFoundException e) {

                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());

                } catch (PathTooLongException e) {

                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());

                } catch (System.Security.SecurityException e) {

                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());

                } catch (XmlException e) {

                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());

                } catch (Exception e) {

                    // Catches what the specific handlers miss, for example FileNotFoundException
                    // for a missing file or a NullReferenceException when SettingsFile is null.
                    Debugout("GetConfiguration; Exception :" + e.Message.ToString());
                }

                // After a failed or empty load DocumentElement is null, which is what turns every
                // logged failure into a null return.
                if (doc == null || doc.DocumentElement == null) {
                    return null;
                }


                return doc;
            }
            /// <summary>
            /// Because of Conditional, calls to Debugout, including building their message strings,
            /// are compiled only when DEBUG_OUT is defined, as it is at the top of the file.
            /// </summary>
            [Conditional("DEBUG_OUT")]
            private static void Debugout(String str) {

                OutputHelper.WriteLine("Configuration Reader: StorageReader: " + str);
            }
        }


        public static class OutputHelper {
            private static void WriteLineInternal(string s) {
            }
            /// <summary>Application Identification</summary>
            public static string AppID { get; set; }
            /// <summary>TraceOn</summary>
            public static bool TraceOn { get; set; }

            /// <summary>Writes debug output.</summary>
            public static void WriteLine(string str) {

                // Trace is normally allowed but can be disabled globally for debugging.
                if (!TraceOn) {
                    // TraceOn is false until set, so by default nothing is formatted and AppID is
                    // not filled in.
                    return;
                }

                Thread thread = Thread.CurrentThread;

                StringBuilder sb = new StringBuilder();

                if (string.IsNullOrEmpty(AppID)) { // If AppID is not filled in ...
                    // Derives a three-letter lower-case tag from the AppDomain name, e.g.
                    // "Editor.exe" gives "edi"; a shorter name is taken whole.
                    AppID = AppDomain.CurrentDomain.FriendlyName.Substring(0, Math.Min(3, AppDomain.CurrentDomain.FriendlyName.Length)).ToLower();
                }

                sb.Append(AppID);

                sb.Append("<");
                // A thread without a name adds nothing here.
                sb.Append(thread.Name);

                // The "&000" pattern prints a literal ampersand and then at least three digits, so
                // hash 7 gives "&007" and 1234 gives "&1234".
                sb.Append(thread.GetHashCode().ToString("&000"));

                // Background pool thread gives "B", background non-pool gives "b", foreground pool
                // gives "¥", and foreground non-pool gives "_".
                if (thread.IsBackground) {
                    if (thread.IsThreadPoolThread)
                        sb.Append("B");
                    else
                        sb.Append("b");
                }
                else {
                    if (thread.IsThreadPoolThread)
                        sb.Append("¥");
                    else
                        sb.Append("_");
                }

                sb.Append("|");
                // Minutes, seconds and milliseconds all come from one DateTime.Now read.
                System.DateTime now = System.DateTime.Now;
                // The hour is left out, so a finished prefix looks like
                // "edi<Worker&012b|05:09.042> ".
                sb.Append(now.ToString("mm:ss."));
                sb.Append(now.Millisecond.ToString("000"));
                sb.Append("> ");

                sb.Append(str);
                WriteLineInternal(sb.ToString());

            }

            /// <summary>Delegate for output</summary>
            public delegate void DebugOut(string message, params object[] vars);

            /// <summary>Writes debug output.</summary>
            public static void WriteLine(string message, params object[] args) {
                // The message is formatted before the TraceOn check, so braces in the message are
                // read as placeholders and a bad format throws even when tracing is off.
                OutputHelper.WriteLine(string.Format(message, args));
            }

            /// <summary>Writes debug output.</summary>
            public static void AssertAndWriteLine(string message, params object[] args) {
                // Tries the formatted write first and falls back to writing the raw message.
                try {
                    OutputHelper.WriteLine(message, args);
                }
                catch (ArgumentNullException) {
                    // ArgumentNullException comes from a null message or a null args array; only a
                    // message that is not empty is written as-is.
                    if (!string.IsNullOrEmpty(message)) {
                        OutputHelper.WriteLine(message);
                    }
                }
                catch (FormatException) {
                    // For example "{1}" with one argument raises FormatException, and "{1}" is
                    // written literally.
                    OutputHelper.WriteLine(message);
                }
            }
        }
        /// <summary>
        /// Stores subscribers for a typed event under one lock and raises them from a snapshot.
        /// </summary>
        public class GenericEventHandlerList <T> where T : EventArgs { 
            // Premature optimization is bad - I was supposedly to make the lock zones
            // shorter - Premature optimization as I cant be sure the synch will always function 
            // Also - Not the concern of the list !
            private Object syncroot = new Object();

            // An Event list
            private List<GenericEventHandler<T>> GenericEventDelegates = new List<GenericEventHandler<T>>(); // Internal list of all delegates wanting events
            /// <summary>The Gneric event it self</summary>
            public event GenericEventHandler<T> GenericEvent {
                add { // Add event to list of delegate wanting events.
                    // Contains uses delegate equality, so adding the same handler twice keeps one
                    // entry; the inner lock takes the same monitor again, which Monitor allows on
                    // the same thread.
                    lock(syncroot) { if( !GenericEventDelegates.Contains(value) ) { 
                        lock(syncroot) { GenericEventDelegates.Add(value); } } } }
                // Removing a handler that is not in the list does nothing.
                remove { // Remove event from list of delegate wanting events - If present in list.
                    // The Contains check runs inside the lock, as in add.
                    lock(syncroot) { if( GenericEventDelegates.Contains(value) ) { GenericEventDelegates.Remove(value); } } } }
            /// <summary>Typesafe argument in the Generic Event</summary>
            public void RaiseGenericEvent(object sender, T t) { try {
                // The copy is taken under the lock so that handlers added or removed during a
                // raise cannot change the list being looped over; the raise uses the subscribers
                // present at copy time.
                List<GenericEventHandler<T>> GenericEventDelegatesC = new List<GenericEventHandler<T>>();
                lock(syncroot) { if( GenericEventDelegates.Count > 0 ) { foreach(GenericEventHandler<T> myGenericDelegate in GenericEventDelegates) { 
                    GenericEventDelegatesC.Add(myGenericDelegate); } } }
                if( GenericEventDelegatesC.Count > 0 ) { foreach(GenericEventHandler<T> myGenericDelegate in GenericEventDelegatesC) { 
                    // BeginInvoke queues each handler and returns at once, and handlers get only
                    // t, not sender; this catch only sees errors from starting the call, not from
                    // the handler running elsewhere.
                    try { myGenericDelegate.BeginInvoke(t, null, null); } catch(Exception ex) { OutputHelper.WriteLine("B: GenericEvent handler BeginInvoke Exception: " + ex.ToString()); } } } } 
        catch(Exception ex) { OutputHelper.WriteLine("B: GenericEvent Exception: " + ex.ToString()); } }
            /// <summary>Synchronise GenericEvents</summary>
            public void SyncRaiseGenericEvent(object sender, T t) { try { List<GenericEventHandler<T>> GenericEventDelegatesC = new List<GenericEventHandler<T>>();
                // Takes the same snapshot as the asynchronous raise, so subscribers change only
                // between raises.
                lock(syncroot) { if( GenericEventDelegates.Count > 0 ) { foreach(GenericEventHandler<T> myGenericDelegate in GenericEventDelegates) { 
                    GenericEventDelegatesC.Add(myGenericDelegate); } } }
                if( GenericEventDelegatesC.Count > 0 ) { foreach(GenericEventHandler<T> myGenericDelegate in GenericEventDelegatesC) { 
                    // Handlers run one after another on the calling thread in subscription order;
                    // an exception from one is logged and the rest still run.
                    try { myGenericDelegate.Invoke(t); } catch(Exception ex) { OutputHelper.WriteLine("B: GenericEvent handler BeginInvoke Exception: " + ex.ToString()); } } } } 
        catch(Exception ex) { OutputHelper.WriteLine("B: GenericEvent Exception: " + ex.ToString()); } }
        }
}
