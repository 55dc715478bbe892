using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using CefSharp;
using Interfaces;
using Fendavel.CommonUtils;
using Fendavel.MSystemHlp.OS;
using Fendavel.Settings;

using Microsoft.Win32;

namespace Adaptors
{
    /// <summary>
    /// CefSharpAdaptor and CefSharpBrowserWrapper are wrappers for initialising 
    /// CefSharp library in terms of application initialisation and one for every 
    /// CefSharp browser instantiation. 
    /// It also ensures a smooth process of shutting down the application.
    /// </summary>
    public sealed class CefSharpAdaptor : ICefSharpAdapter, IDisposable
    {
        private const int TIMEOUT_SHUTDOWN = 5000;
        static ITrace trace;

        ITraceFactory traceFactory;
        IAppBaseData appBaseData;
        IUpdateCheckState updState;

        object cefBrowserWrapperLock = new object();
        /// <summary>
        /// Static, so it is shared by all adaptor instances, as are trace and the shutdown
        /// delegate.
        /// </summary>
        static bool CefSharpBrowserWrapperCreated = false;

        CefSharp.Settings cefSettings = null;

        #region CefSharBrowser instantiation and shutdown management

        /// <summary>
        /// This list is required for clean shutdown. We are keeping
        /// the CefSharpBrowserWrapper object in list 
        /// even if the ChromiumBrowser is closed4. 
        /// When CefSharpAdaptor.CefShutdown() is 
        /// called all instances of cechsharpbrowserwrappers 
        /// are checked for disposal 
        /// which calls .close() on chromiumbrowser.
        /// </summary>
        List<CefSharpBrowserWrapper> cefBrowserList;

        #endregion CefSharBrowser instantiation and shutdown management

        /// <summary>
        /// Constructs object.
        /// </summary>
        public CefSharpAdaptor(ITraceFactory tFactory, IUpdateManager updateManager, ISettings settings)
        {
            traceFactory = tFactory;
            trace = tFactory.GetDebugTracer("CefSharpAdaptor");
            updState = updateManager.GetUpdateCheckState();
            CefSharpBrowserWrapperCreated = false;
            appBaseData = settings.AppBaseData;
            blockAddRemove = false;
        }

        private string CalculateUserAgent()
        {
            string strUserAgent = updState.SocialNetwUserAgent;
            if (string.IsNullOrEmpty(strUserAgent))
            {
                // Used when the update state gives no user agent.
                strUserAgent = "Develop";
            }
            return strUserAgent;
        }

        /// <summary>
        /// Initializes unmanaged parts of chromium embedded framework library(CEF) using configuration settings.
        /// </summary>
        public void CefInitialize()
        {
            FacebookAdaptor.WriteHere("Started To Cefinit", trace);
            // CEF can be initialized only once per process, so later calls return early and leave
            // cefSettings and the browser list untouched.
            if (CEF.IsInitialized)
            {
                trace.Writeline("Instance of cefsharp is already present");
                return;
            }
            trace.Writeline("Not found instance of cefsharp so initializing once now");

            string cultureInfoName;
            cefSettings = new CefSharp.Settings();

            //Disable automatic proxy detection
            cefSettings.AutoDetectProxySettings = false;

            //Set the location of the locale packs for CefSharp,
            //little string concate we are doing over here.
            cefSettings.LocalesDirPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"Locales");

            //Get supported Chromium contents locale from operating systems language setting
            cultureInfoName = appBaseData.CultureInfoNameFromLanguage;
            cefSettings.Locale = "en-GB";
            // Only en-GB and en-US, or an empty culture name, keep the en-GB locale; any other
            // culture selects zh-CN.
            if (!string.IsNullOrEmpty(cultureInfoName) &&
                    cultureInfoName != @"en-GB" &&
                    cultureInfoName != @"en-US")
            {
                cefSettings.Locale = "zh-CN";
            }

            cefSettings.ProductVersion = appBaseData.GetInstallVersionString();

            // Where the cefsharp sotres cache
            string strCefSharpCacheFolderPath =
                Environment.ExpandEnvironmentVariables(UpdateConstants.CEFSHARP_CACHEPATH_VISTA_XP);
            if (string.IsNullOrEmpty(strCefSharpCacheFolderPath))
            {
                strCefSharpCacheFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(strCefSharpCacheFolderPath))
                {
                    strCefSharpCacheFolderPath = Environment.ExpandEnvironmentVariables(UpdateConstants.CEFSHARP_CACHEPATH_WIN_7);
                    if (string.IsNullOrEmpty(strCefSharpCacheFolderPath))
                    {
                        strCefSharpCacheFolderPath = @"%Appdata%";
                    }
                }
                // The folder found by the fallback chain above gets the Facebook subfolder, and the
                // result still gets the CefSharp subfolder appended below.
                strCefSharpCacheFolderPath = Path.Combine(
                    strCefSharpCacheFolderPath,
                    @"Facebook");
            }
            // Cache and log share this folder, e.g. <expanded path>\CefSharp and <expanded
            // path>\CefSharp\CefSharp.log.
            strCefSharpCacheFolderPath = Path.Combine(strCefSharpCacheFolderPath, @"CefSharp");

            cefSettings.CachePath = strCefSharpCacheFolderPath;
            cefSettings.LogFile = Path.Combine(strCefSharpCacheFolderPath, @"CefSharp.log");
            cefSettings.LogSeverity = LogSeverity.Warning;

            cefSettings.UserAgent = CalculateUserAgent();

            trace.Writeline(string.Format("Starting with user agent: <= {0} =>",
                    cefSettings.UserAgent));

            if (OSInfo.IsOSWinXP() || OSInfo.IsOSWinVista())
            {
                // The cache folder must be deleted before CEF.Initialize, since the engine uses
                // the cache path once it is initialized.
                DeleteUnnecessaryCefSharpCache(cefSettings.CachePath, "PersistentCache");
            }

            // Scheme handlers and the cookie path are set only when initialization succeeds; the
            // result values of these calls are not checked.
            if (CEF.Initialize(cefSettings))
            {
                bool regResultHttps = CEF.RegisterScheme("https", new SchemeHandlerFactory(traceFactory, this));
                bool regResultHttp = CEF.RegisterScheme("http", new SchemeHandlerFactory(traceFactory, this));
                trace.Writeline(string.Format("Registering of default schemes done - chromium version={0}, cefsharp version={1}, csef version={2}.",
                        CEF.ChromiumVersion, CEF.CefVersion, CEF.CefSharpVersion));

                string strCookieFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (string.IsNullOrEmpty(strCookieFolderPath))
                {
                    // Without a roaming AppData folder the cookies go under the cache folder, e.g.
                    // ...\CefSharp\CookieData.
                    strCookieFolderPath = strCefSharpCacheFolderPath;
                }
                strCookieFolderPath = Path.Combine(strCookieFolderPath, @"CookieData");
                bool bCookiePathSet = CEF.SetCookiePath(strCookieFolderPath);
            }

            trace.Writeline("Checking Display Settings Events");
            lock (cefBrowserWrapperLock)
            {
                cefBrowserList = new List<CefSharpBrowserWrapper>();
            }

            // The handlers subscribe to static SystemEvents, which keep this instance reachable
            // until Dispose unsubscribes them.
            SystemEvents.DisplaySettingsChanging += OnDisplaySettingsChanging;
            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
        }

        void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            trace.Writeline("OnDisplaySettingsChanged = ");
            lock (cefBrowserWrapperLock)
            {
                if (cefBrowserList == null)
                {
                    cefBrowserList = new List<CefSharpBrowserWrapper>();
                }
            }
        }

        void OnDisplaySettingsChanging(object sender, EventArgs e)
        {
            trace.Writeline("OnDisplaySettingsChanged = ");
            lock (cefBrowserWrapperLock)
            {
                if (cefBrowserList != null)
                {
                    // Closing a wrapper may call back into RemoveItemFromWrapperList on this
                    // thread; the lock is re-entrant, so this flag is what stops the list from
                    // being modified while it is being enumerated.
                    blockAddRemove = true;
                    // DisplaySettingsChanging can be called multiple times. 
                    // For keeping it simple close all chromium browsers first. Later when DisplaySettingsChanged closes and new instances are created as per the request by the clients
                    foreach (CefSharpBrowserWrapper cefSharpBrowserWrapper in cefBrowserList)
                    {
                        trace.Writeline(String.Format("CefSharpBrowser Close {0}", 
                            cefSharpBrowserWrapper.strInstanceId));

                        cefSharpBrowserWrapper.Close();
                    }
                    blockAddRemove = false;
                    cefBrowserList.Clear();
                    // Setting the list to null marks that no browsers are tracked;
                    // GetBrowserWrapper and OnDisplaySettingsChanged recreate it on demand.
                    cefBrowserList = null;
                }
            }
        }

        /// <summary>
        /// Shutdown the unmanaged parts of chromium embedded framework library (CEF).
        /// </summary>
        void ICefSharpAdapter.CefShutdown()
        {
            trace.Writeline("Triggering Sapphire7 Shutdown");
            CefShutdown();
        }

        /// <summary>
        /// Static so it can be called without an adaptor instance; trace may be null when no
        /// adaptor was ever constructed.
        /// </summary>
        public static void CefShutdown()
        {
            try
            {
                if (trace != null)
                {
                    FacebookAdaptor.WriteHere(string.Format("CefSharpAdaptor.CefShutodwn: CefSharpBrowserWrapperCreated ={0}", CefSharpBrowserWrapperCreated), trace);
                }

                if (CEF.IsInitialized)
                {
                    // The delegate is cached in a static field so repeated shutdown calls reuse
                    // it, though each call still starts a new thread.
                    if (shutdown == null)
                    {
                        shutdown = new ThreadStart(StaticCefShutdown);
                    }
                    Thread shutdownThread = new Thread(shutdown);
                    shutdownThread.IsBackground = true;
                    shutdownThread.Start();

                    // Join returns false when the 5000 ms elapse first; shutdown is then only
                    // logged as not completed and the thread is left running.
                    bool shutdownNormal = shutdownThread.Join(TIMEOUT_SHUTDOWN);

                    trace.Writeline("CefShutdown initiated=[{0}]",
                        shutdownNormal);
                }
                else
                {
                    if (trace != null)
                    {
                        trace.Writeline("CefSharp not initialized so not shutting it down.");
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are swallowed so that shutdown during application exit never throws;
                // they are traced only when a tracer was set.
                if (trace != null) trace.TraceException(exc);
            }
        }

        /// <summary>
        /// Frees both managed and unmanaged parts of chromium embedded framework library (CEF) and its wrappers.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing first stops a display change from closing browsers while this method
            // is closing them too.
            SystemEvents.DisplaySettingsChanging -= OnDisplaySettingsChanging;
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;

            trace.Writeline("Calling ImplementDispose");

            trace.Writeline("Disposing off all chromium manual instances.");
            lock (cefBrowserWrapperLock)
            {
                if (cefBrowserList != null)
                {
                    // Same guard as in OnDisplaySettingsChanging: removal callbacks fired by Close
                    // must not modify the list during the foreach.
                    blockAddRemove = true;
                    foreach (CefSharpBrowserWrapper cefSharpBrowserWrapper in cefBrowserList)
                    {
                        trace.Writeline(String.Format("CefSharpBrowser Close {0}",
                            cefSharpBrowserWrapper.strInstanceId));

                        cefSharpBrowserWrapper.Close();
                    }
                    blockAddRemove = false;
                   cefBrowserList.Clear();
                    cefBrowserList = null;
                }
            }
        }

        private void DeleteUnnecessaryCefSharpCache(string strCachePath, string strFolderName)
        {
            string strFolderPath = Path.Combine(strCachePath, strFolderName);
            trace.Writeline("Going to delete CefSharp {0} folder from Vista/Xp path=[{1}]",
                strFolderName,
                strFolderPath);
            try
            {
                if (Directory.Exists(strFolderPath))
                {
                    trace.Writeline("{0} Going to delete CefSharp folder from Vista/Xp path=[{1}]",
                         strFolderName,
                         strFolderPath);
                    Directory.Delete(strFolderPath, true);
                }
            }
            catch (Exception ex)
            {
                trace.Writeline("{0} Error in deleting CefSharp folder from Vista/Xp path=[{1}]",
                     strFolderName,
                     ex.ToString());
            }
        }

        /// <summary>
        /// Returns a CefSharpBrowserWrapper object used to display a browser control related to iWebBrowser and signalling.
        /// </summary>
        /// <param name="iWebBrowser">Name of the browser control object</param>
        /// <param name="signal">Signalling object</param>
        /// <returns>CefSharpBrowserWrapper object that implements ICefSharpBrowserWrapper interface.</returns>
        public ICefSharpBrowserWrapper GetBrowserWrapper(Object iWebBrowser, ICefSharpBrowserSignal signal)
        {
            // The flag is static and is only read for the shutdown trace; the constructor resets
            // it.
            CefSharpBrowserWrapperCreated = true;

            // The wrapper receives cefSettings, which stays null if CefInitialize has not run in
            // this instance.
            CefSharpBrowserWrapper cefSharpBrowserWrapper = new CefSharpBrowserWrapper(traceFactory, iWebBrowser, signal, new Action<CefSharpBrowserWrapper>(this.RemoveItemFromWrapperList), this.cefSettings);
            trace.Writeline("GetBrowserWrapper, creating a new CefSharpBrowserWrapper");

            lock (cefBrowserWrapperLock)
            {
                if (cefBrowserList == null)
                {
                    cefBrowserList = new List<CefSharpBrowserWrapper>();
                }
                cefBrowserList.Add(cefSharpBrowserWrapper);
                trace.Writeline("Added an instance of CefSharpBrowserWrapper, now {0} exist", cefSharpBrowserWrapper.strInstanceId);

            }

            return cefSharpBrowserWrapper;
        }

        public ICefSharpBrowserSignal GetFirstCefSharpBrowserSignal()
        {
            ICefSharpBrowserSignal cefBrowserSignal = null;
            trace.Writeline("Returning first CEF browser signal for use.");
            lock (cefBrowserWrapperLock)
            {
                if (cefBrowserList != null)
                {
                    if (cefBrowserList.Count > 0)
                    {
                        // Returns the signal of the oldest tracked wrapper, or null when no
                        // browsers exist or the list was dropped.
                        cefBrowserSignal = cefBrowserList[0].GetSignalHandler();
                    }
                }
            }
            return cefBrowserSignal;
        }

        private static void StaticCefShutdown()
        {
            if (trace != null)
            {
                trace.Writeline("CefShutdown started");
            }
            CEF.Shutdown();
            if (trace != null) trace.Writeline("CefShutdown Finished");
        }

        bool blockAddRemove = false;

        /// <summary>
        /// Remove instance of CefSharpBrowserWrapper from the cefBrowserList (obviously called at the time of ICefSharpBrowserSignal.FireDisposeCefBrowserWrapper)  
        /// </summary>
        /// <param name="cefSharpBrowserWrapper">Instance to be removed.</param>
        void RemoveItemFromWrapperList(CefSharpBrowserWrapper cefSharpBrowserWrapper)
        {
            trace.Writeline("RemoveItemFromWrapperList, trying to remove an instance of CefSharpBrowserWrapper.");

            lock (cefBrowserWrapperLock)
            {
                // While a bulk close is in progress, or after the list was dropped, removal is
                // skipped because the whole list is cleared afterwards anyway.
                if (!blockAddRemove && cefBrowserList != null)
                {
                    // Exists compares by reference, so only this exact wrapper instance is
                    // removed; a wrapper removed twice is just logged.
                    if (cefBrowserList.Exists(obj => obj == cefSharpBrowserWrapper))
                    {
                        bool result = cefBrowserList.Remove(cefSharpBrowserWrapper);
                        trace.Writeline("RemoveCefBrowserWrapperFromList Removed instance {0}.",
                            cefSharpBrowserWrapper.strInstanceId);
                    }
                    else
                    {
                        trace.Writeline("RemoveCefBrowserWrapperFromList did not find instance {0} so not removing it.",
                            cefSharpBrowserWrapper.strInstanceId);
                    }
                }
                else
                {
                    trace.Writeline("RemoveCefBrowserWrapperFromList CANNOT remove instance {0}, list is null.",
                        cefSharpBrowserWrapper.strInstanceId);
                }
            }
        }
        #region Dispose related methods

        /// <summary>
        /// It is static to avoid multiple instance creation on the load. Hopefully the scale of this API,
        /// we may have to create only one worker thread and manage multiple shutdown calls.
        /// But for current understanding of API it should be fine. 
        /// </summary>
        private static ThreadStart shutdown;

        #endregion Dispose related methods
    }
}
