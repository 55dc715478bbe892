/*
 * Wraps the UPnP COM device finder for synchronous and asynchronous discovery. Each found device
 * becomes a UPnPDevice by fetching and parsing its description XML over HTTP. Init and Cleanup
 * share a reference count under one lock: the first Init creates the finder and its callback, the
 * last Cleanup drops them, and lazy properties recreate them if they are used while null. Async
 * results come back through UPnPDeviceFinderCallback into the Raise* methods, which raise the
 * static event lists on background threads. DownloadIconsForDevice stores icons in a local folder
 * under hashed names. Finder calls catch exceptions and map them to SystemErrorCodes.
 */
#define DEBUG_OUT

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;

using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.Misc;
using Fendavel.MSystemHlp.Web;

namespace Fendavel.MSystemHlp.UPnP
{
    public static class UPnPHelper
    {
        /// <summary>
        /// Static subscriber lists shared by all callers. Handlers run on the notification threads,
        /// not on the thread that started the search, and they receive a null sender.
        /// </summary>
        public static GenericEventHandlerList<DeviceAddedEventArgs> DeviceAddedEvent = new GenericEventHandlerList<DeviceAddedEventArgs>();
        public static GenericEventHandlerList<DeviceRemovedEventArgs> DeviceRemovedEvent = new GenericEventHandlerList<DeviceRemovedEventArgs>();
        public static GenericEventHandlerList<SearchCompleteEventArgs> SearchCompleteEvent = new GenericEventHandlerList<SearchCompleteEventArgs>();
        
        private const int HTTP_DEVICE_DESC_TIMEOUT = 30; // in seconds
        private const int HTTP_ICON_TIMEOUT = 30; // in seconds
        private const string HTTP_USER_AGENT = @"Mozilla/4.0 (compatible; Online Manager)";

        /// <summary>
        /// Computed once, at type initialization, from Config.AppDataBaseFolder. Both the sync
        /// finders and the device-added notification pass it to RequestDeviceData.
        /// </summary>
        private static string IconRepositoryPath = Path.Combine(Config.AppDataBaseFolder, "NMInfraIS2\\DB100\\UPnPDevice\\Icons\\");

        private static UPnPDeviceFinderCallback m_deviceFinderCB = null;
        private static UPnPDeviceFinderCallback DeviceFinderCB
        {
            get
            {
                // Init normally creates this instance. The fallback covers use before Init or
                // after the last Cleanup. It runs outside m_initReleaseLock and doesn't change
                // m_refCount.
                if (m_deviceFinderCB == null)
                {
                    Debugout("DeviceFinderCB, unexpected null reference, creating new instance");
                    m_deviceFinderCB = new UPnPDeviceFinderCallback();
                }
                return m_deviceFinderCB;
            }
        }

        private static UPNPLib.UPnPDeviceFinderClass m_deviceFinder = null;
        private static UPNPLib.UPnPDeviceFinderClass DeviceFinder
        {
            get
            {
                // Same fallback as DeviceFinderCB: a finder is created on demand without the lock
                // and without counting it.
                if (m_deviceFinder == null)
                {
                    Debugout("DeviceFinder, unexpected null reference, creating new instance");
                    m_deviceFinder = new UPNPLib.UPnPDeviceFinderClass();
                }
                return m_deviceFinder;
            }
        }

        /// <summary>
        /// Number of Init calls not yet matched by a Cleanup, guarded by m_initReleaseLock.
        /// </summary>
        private static int m_refCount = 0;
        private static Object m_initReleaseLock = new Object();
        private static int m_httpReqCounter = 0;
        private static object m_httpReqCounterLock = new object();

        private static string HttpReqID
        {
            get
            {
                // The lock gives concurrent callers distinct numbers. For example, two threads get
                // "UPnPReq #1" and "UPnPReq #2", never both "#2".
                lock (m_httpReqCounterLock)
                {
                    m_httpReqCounter++;           
                    return "UPnPReq #" + m_httpReqCounter.ToString();
                }
            }
        }

        public static SystemErrorCodes Init()
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            try
            {
                lock (m_initReleaseLock)
                {
                    // Only the first Init, with the count at 0, creates instances; later calls
                    // only raise the count. Each Init must therefore be paired with one Cleanup.
                    if (m_refCount == 0)
                    {
                        if (m_deviceFinderCB == null)
                        { m_deviceFinderCB = new UPnPDeviceFinderCallback(); }
                        if (m_deviceFinder == null)
                        { m_deviceFinder = new UPNPLib.UPnPDeviceFinderClass(); }
                    }
                    // The count rises even when a lazy property had already created the instances.
                    m_refCount++;
                }
            }
            catch (Exception exc)
            {
                Debugout("Init: Exception " + exc.Message.ToString());
                // A failure here reports the thread's last Win32 error, which may not relate to
                // the exception, or a generic failure code when none is set.
                rc = Win32Error.GetLastError();
                if (rc == SystemErrorCodes.SUCCESS)
                { rc = SystemErrorCodes.ERROR_INVALID_FUNCTION; }
            }
            return rc;
        }

        public static SystemErrorCodes Cleanup()
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            try
            {
                lock (m_initReleaseLock)
                {
                    m_refCount--;
                    // An unmatched Cleanup would drive the count below zero. Resetting it to 0
                    // lets the next Init create the instances again.
                    if (0 > m_refCount)
                    {
                        Debugout("Cleanup: error, UPnPHelper register reference counter is <0");
                        m_refCount = 0;
                    }
                    // Only the last matching Cleanup drops the references. The finder and callback
                    // objects are then released by the garbage collector, not here.
                    if (m_refCount == 0)
                    {
                        if (m_deviceFinder != null)
                        { m_deviceFinder = null; }
                        if (m_deviceFinderCB != null)
                        { m_deviceFinderCB = null; }
                    }
                }
            }
            catch (Exception exc)
            {
                Debugout("Cleanup: Exception " + exc.Message.ToString());
                rc = Win32Error.GetLastError();
            }
            return rc;
        }

        public static SystemErrorCodes SyncFindDevicesByType(string strTypeURI, out UPnPDevice[] devList)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            devList = null;
            try
            {
                // Runs a synchronous search for the given type URI; the 0 is the flags argument.
                UPNPLib.UPnPDevices comDevList = UPnPHelper.DeviceFinder.FindByType(strTypeURI, 0);
                // When the finder returns null, devList stays null and rc stays SUCCESS. An empty
                // collection gives an empty array instead.
                if (comDevList != null)
                {
                    List<UPnPDevice> _devList = new List<UPnPDevice>();
                    // Each device then needs an HTTP fetch of its description. The fetches run one
                    // after another, each with up to a 30 second timeout, so the total time grows
                    // with the number of devices.
                    foreach (UPNPLib.UPnPDevice dev in comDevList)
                    {
                        UPnPDevice _dev = null;
                        SystemErrorCodes _rc = UPnPHelper.RequestDeviceData(dev, UPnPHelper.IconRepositoryPath, out _dev);
                        if ((_rc == SystemErrorCodes.SUCCESS) && (_dev != null))
                        {
                            _devList.Add(_dev);
                        }
                        else
                        {
                            Debugout("SyncFindDevicesByType: failed to request upnp device or convert to container class");
                            // A failing device is skipped and only the first failure code is kept.
                            // For example, device A succeeds, B fails with X and C fails with Y:
                            // devList is [A] and rc is X.
                            rc = (rc == SystemErrorCodes.SUCCESS) ? _rc : rc;                    
                        }
                    }
                    devList = _devList.ToArray();
                    comDevList = null;
                }
            }
            catch (FileNotFoundException fnfexc)
            {
                // A FileNotFoundException from the finder becomes ERROR_SERVICE_NOT_ACTIVE. A
                // COMException is mapped from its HRESULT. Any other exception reports the
                // thread's last Win32 error. The other finder methods follow the same pattern.
                rc = SystemErrorCodes.ERROR_SERVICE_NOT_ACTIVE;
                Debugout("SyncFindDevicesByType: Exception " + fnfexc.Message.ToString());
            }
            catch (System.Runtime.InteropServices.COMException cexc)
            {
                rc = Win32Error.FromHResult((HRESULT)cexc.ErrorCode);
                Debugout("SyncFindDevicesByType: Exception " + cexc.Message.ToString());
            }
            catch (Exception exc)
            {
                rc = Win32Error.GetLastError();
                // Falls back to a generic failure code when no Win32 error is set.
                if (rc == SystemErrorCodes.SUCCESS)
                { rc = SystemErrorCodes.ERROR_INVALID_FUNCTION; }
                Debugout("SyncFindDevicesByType: Exception " + exc.Message.ToString());
            }
            return rc;
        }

        public static SystemErrorCodes SyncFindDevicesByUDN(string strUDN, out UPnPDevice dev)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            dev = null;
            try
            {
                UPNPLib.UPnPDevice comDev = UPnPHelper.DeviceFinder.FindByUDN(strUDN);
                // An unknown UDN gives null here, so the method returns SUCCESS with dev still
                // null. Callers must check dev as well as rc.
                if (comDev != null)
                {
                    rc = UPnPHelper.RequestDeviceData(comDev, UPnPHelper.IconRepositoryPath, out dev);
                    if (rc != SystemErrorCodes.SUCCESS)
                    { Debugout("SyncFindDevicesByUDN: failed to request upnp device or convert to container class"); }
                    comDev = null;
                }
            }
            catch (FileNotFoundException fnfexc)
            {
                rc = SystemErrorCodes.ERROR_SERVICE_NOT_ACTIVE;
                Debugout("SyncFindDevicesByUDN: Exception " + fnfexc.Message.ToString());
            }
            catch (System.Runtime.InteropServices.COMException cexc)
            {
                rc = Win32Error.FromHResult((HRESULT)cexc.ErrorCode);
                Debugout("SyncFindDevicesByUDN: Exception " + cexc.Message.ToString());
            }
            catch (Exception exc)
            {
                rc = Win32Error.GetLastError();
                Debugout("SyncFindDevicesByUDN: Exception " + exc.Message.ToString());
            }
            return rc;
        }

        public static SystemErrorCodes AsyncFindDevicesByType(string strTypeURI, out int lFindData)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            // -1 stays here if CreateAsyncFind throws. If StartAsyncFind throws, lFindData already
            // holds the new search's id even though rc reports a failure.
            lFindData = -1;
            try
            {
                // Results arrive later through DeviceFinderCB, which forwards them to the Raise*
                // methods; the 0 is the flags argument. Subscribe to the events before calling
                // this, because notifications can start as soon as StartAsyncFind runs.
                lFindData = UPnPHelper.DeviceFinder.CreateAsyncFind(strTypeURI, 0, UPnPHelper.DeviceFinderCB);
                UPnPHelper.DeviceFinder.StartAsyncFind(lFindData);
            }
            catch (FileNotFoundException fnfexc)
            {
                rc = SystemErrorCodes.ERROR_SERVICE_NOT_ACTIVE;
                Debugout("AsyncFindDevicesByType: Exception " + fnfexc.Message.ToString());
            }
            catch (System.Runtime.InteropServices.COMException cexc)
            {
                rc = Win32Error.FromHResult((HRESULT)cexc.ErrorCode);
                Debugout("AsyncFindDevicesByType: Exception " + cexc.Message.ToString());
            }
            catch (Exception exc)
            {
                rc = Win32Error.GetLastError();
                Debugout("AsyncFindDevicesByType: Exception " + exc.Message.ToString());
            }
            return rc;
        }

        public static SystemErrorCodes CancelAsyncFind(int lFindData)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            try
            {
                // Takes the id from AsyncFindDevicesByType. Notification threads that have already
                // started still raise their events.
                UPnPHelper.DeviceFinder.CancelAsyncFind(lFindData);
            }
            catch (FileNotFoundException fnfexc)
            {
                rc = SystemErrorCodes.ERROR_SERVICE_NOT_ACTIVE;
                Debugout("CancelAsyncFind: Exception " + fnfexc.Message.ToString());
            }
            catch (System.Runtime.InteropServices.COMException cexc)
            {
                rc = Win32Error.FromHResult((HRESULT)cexc.ErrorCode);
                Debugout("CancelAsyncFind: Exception " + cexc.Message.ToString());
            }
            catch (Exception exc)
            {
                rc = Win32Error.GetLastError();
                Debugout("CancelAsyncFind: Exception " + exc.Message.ToString());
            }
            return rc;
        }

        public static SystemErrorCodes RequestAndParseDeviceXml(string strDocUrl, out UPnPDevice dev)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            dev = null;

            // The session is disposed when the block ends, on success or failure. Exceptions it
            // throws are not caught in this method.
            using (HttpSession hSession = new HttpSession())
            {
                // Each request gets a fresh id from HttpReqID.
                string strReqID = UPnPHelper.HttpReqID;
                HttpFile httpFile = hSession.Navigate(HttpRequest.HTTP_VERB.GET,
                                                      strDocUrl,
                                                      UPnPHelper.HTTP_USER_AGENT,
                                                      strReqID,
                                                      null,
                                                      null,
                                                      null,
                                                      UPnPHelper.HTTP_DEVICE_DESC_TIMEOUT,
                                                      null,
                                                      true,
                                                      Encoding.UTF8,
                                                      true);
                // Outcomes: a null file gives ERROR_INVALID_FUNCTION, a failed navigation gives
                // its own code, and an empty body gives ERROR_INVALID_DATA. Otherwise the parser's
                // result is returned, and the parser gets both the body and strDocUrl.
                if (httpFile != null)
                {
                    if (httpFile.NavigateCode == SystemErrorCodes.SUCCESS)
                    {
                        if (string.IsNullOrEmpty(httpFile.Content))
                        {
                            rc = SystemErrorCodes.ERROR_INVALID_DATA;
                            Debugout("RequestAndParseDeviceXml: error, no http content returned for request");
                        }
                        else
                        { rc = UPnPDeviceDescrXMLParser.ParseXml(httpFile.Content, strDocUrl, out dev); }
                    }
                    else
                    {
                        rc = httpFile.NavigateCode;
                        Debugout(string.Format("RequestAndParseDeviceXml: http request failed with rc = {0}", rc));
                    }
                }
                else
                {
                    Debugout("RequestAndParseDeviceXml: unexpected null ref, httpFile");
                    rc = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                }
            }
            return rc;
        }

        internal static SystemErrorCodes RequestDeviceData(UPNPLib.IUPnPDevice comDev, string strIconRepositoryPath, out UPnPDevice dev)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            dev = null;

            string strPath = "";
            // The description URL comes from the COM device. The XML fetched from that URL, not
            // the COM object, is what fills the UPnPDevice.
            rc = UPnPDataConverter.GetDocumentUrlFromDevice(comDev, out strPath);
            if (rc != SystemErrorCodes.SUCCESS)
            { Debugout(string.Format("RequestDeviceData: failed with rc = {0}", rc)); }
            else
            {
                rc = UPnPHelper.RequestAndParseDeviceXml(strPath, out dev);
                if (rc != SystemErrorCodes.SUCCESS)
                { Debugout(string.Format("RequestDeviceData: failed with rc = {0}", rc)); }
                else
                {
                    // Icons are not fetched on this path. Every icon in the device tree is marked
                    // ERROR_NOT_SUPPORTED; DownloadIconsForDevice is the separate step that
                    // downloads them and overwrites that mark.
                    UPnPHelper.ReportErrorForAllIcons(dev, SystemErrorCodes.ERROR_NOT_SUPPORTED);
                }
            }
            return rc;
        }

        internal static SystemErrorCodes DownloadIconsForDevice(UPnPDevice dev, string strLocalDir)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            // With a null device, ReportErrorForAllIcons only logs, so no icon is marked.
            if ((dev == null) || string.IsNullOrEmpty(strLocalDir))
            {
                Debugout("DownloadIconsForDevice: invalid parameter");
                rc = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                UPnPHelper.ReportErrorForAllIcons(dev, rc);
            }
            else
            {
                // The folder must exist before any icon is written. If it can't be created, every
                // icon in the tree gets that error code.
                rc = FileHelper.CreateDirectory(strLocalDir);
                if (rc != SystemErrorCodes.SUCCESS)
                {
                    Debugout(string.Format("RequestDeviceData: cannot create folder for icon repository, rc = {0}", rc));
                    UPnPHelper.ReportErrorForAllIcons(dev, rc);
                }
                else
                {
                    if (dev.Icons != null)
                    {
                        foreach (UPnPIcon icon in dev.Icons)
                        {
                            if (icon != null)
                            {
                                // LocalPath is written straight into the icon through an out
                                // field. DownloadError keeps each icon's own result, while rc
                                // keeps only the first failure.
                                icon.DownloadError = RequestDownloadIcon(icon.IconURL, icon.MimeType, strLocalDir, dev.UniqueDeviceName, out icon.LocalPath);
                                if (icon.DownloadError != SystemErrorCodes.SUCCESS)
                                {
                                    Debugout(string.Format("RequestDeviceData: download icon failed with rc = {0}", icon.DownloadError));
                                    rc = (rc == SystemErrorCodes.SUCCESS) ? icon.DownloadError : rc;
                                }
                            }
                        }
                    }
                    if (dev.Children != null)
                    {
                        foreach (UPnPDevice childDev in dev.Children)
                        {
                            if (childDev != null)
                            {
                                // The recursion walks the whole child tree with the same folder. A
                                // child's code goes into rc only when no failure was recorded
                                // before it.
                                SystemErrorCodes _rc = UPnPHelper.DownloadIconsForDevice(childDev, strLocalDir);
                                if (_rc != SystemErrorCodes.SUCCESS)
                                {
                                    // This logs the child's own result code.
                                    Debugout(string.Format("RequestDeviceData: download icons for subdevice failed with rc = {0}", _rc));
                                    rc = (rc == SystemErrorCodes.SUCCESS) ? _rc : rc;
                                }
                            }
                        }
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Sets DownloadError on every non-null icon of the device and, through recursion, on all
        /// its descendants. Null icons and null children are skipped.
        /// </summary>
        internal static void ReportErrorForAllIcons(UPnPDevice dev, SystemErrorCodes ec)
        {
            if (dev == null)
            {
                Debugout("ReportErrorForAllIcons: error device is null, cannot report errors");
                return;
            }
            if (dev.Icons != null)
            {
                foreach (UPnPIcon icon in dev.Icons)
                {
                    if (icon != null)
                    { icon.DownloadError = ec; }
                }
            }
            if (dev.Children != null)
            {
                foreach (UPnPDevice childDev in dev.Children)
                {
                    if (childDev != null)
                    { UPnPHelper.ReportErrorForAllIcons(childDev, ec); }
                }
            }
        }

        internal static SystemErrorCodes RequestDownloadIcon(string strIconUrl, string strMimeType, string strLocalDir, string strUDN, out string strPath)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            strPath = null;
            // All three inputs are required because the file name is built from the UDN and the
            // icon URL.
            if (string.IsNullOrEmpty(strIconUrl) || string.IsNullOrEmpty(strLocalDir) || string.IsNullOrEmpty(strUDN))
            {
                Debugout("RequestDownloadIcon: invalid parameter");
                rc = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            else
            {
                string strRelIconUrl = null;
                rc = UPnPDataConverter.AbsoluteToRelativeURL(strIconUrl, out strRelIconUrl);
                if (rc != SystemErrorCodes.SUCCESS)
                { Debugout(string.Format("RequestDownloadIcon: extracting relative URL failed with rc = {0}", rc)); }
                else
                {
                    Encoding enc = Encoding.Default;
                    string strFileBody;
                    // The file name is the MD5 hash of UDN + "_" + relative icon URL, encoded with
                    // Encoding.Default, plus a suffix from the MIME type. For example, UDN
                    // "uuid:1" with relative URL "/i.png" hashes the string "uuid:1_/i.png". The
                    // same device and icon therefore always map to the same file.
                    rc = UPnPDataConverter.ComputeMd5Hash(strUDN + "_" + strRelIconUrl, enc, out strFileBody);
                    if (rc != SystemErrorCodes.SUCCESS)
                    { Debugout(string.Format("RequestDownloadIcon: computing md5 hash failed with rc = {0}", rc)); }
                    else
                    {
                        string strSuffix = "";
                        rc = UPnPDataConverter.MimeTypeToFileSuffix(strMimeType, out strSuffix);
                        if (rc != SystemErrorCodes.SUCCESS)
                        { Debugout(string.Format("RequestDownloadIcon: retrieving mime type for {0} failed with rc = {1}", strMimeType, rc)); }
                        else
                        {
                            // strFileBody now holds the full file name. It goes both to
                            // Path.Combine and to the downloader, so the two agree on the target.
                            strFileBody += strSuffix;
                            try
                            { strPath = Path.Combine(strLocalDir, strFileBody); }
                            catch (System.ArgumentException aexc)
                            {
                                rc = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                                Debugout("RequestDownloadIcon: Exception :" + aexc.Message.ToString());
                                return rc;
                            }
                            // An existing file is reused without a download, so the method returns
                            // SUCCESS and its path. A file written by an earlier call is never
                            // refreshed here.
                            if (!File.Exists(strPath))
                            {
                                using (FileRequest fileRequest = new FileRequest())
                                {
                                    // strPath is already set at this point, so after a failed
                                    // download it still names the target file while rc reports the
                                    // error.
                                    rc = fileRequest.SyncDownloadFile(strIconUrl,
                                                                      strLocalDir,
                                                                      strFileBody,
                                                                      "UPnPIconDownload",
                                                                      "Online Manager",
                                                                      UPnPHelper.HTTP_ICON_TIMEOUT,
                                                                      null,
                                                                      true);
                                }
                                if (rc != SystemErrorCodes.SUCCESS)
                                { Debugout(string.Format("RequestDownloadIcon: failed with rc = {0}", rc)); }
                            }
                        }
                    }
                }
            }
            return rc;
        }

        internal static void RaiseDeviceAddedNotification(int lFindData, UPNPLib.IUPnPDevice rawDev)
        {
            // The work runs on its own thread so the COM callback returns without waiting for the
            // HTTP fetch. If the fetch fails, the device is dropped and no event is raised.
            // Because each notification has its own thread, events of one search can arrive in any
            // order. For example, SearchComplete may come before a DeviceAdded whose fetch is
            // still running.
            ThreadStart threadStartMethod = delegate()
            {
                try
                {
                    UPnPDevice newDev = null;
                    SystemErrorCodes rc = RequestDeviceData(rawDev, IconRepositoryPath, out newDev);
                    if (rc != SystemErrorCodes.SUCCESS)
                    {   
                        Debugout("RaiseDeviceAddedNotification: failed to request upnp device or convert to container class");
                        return;
                    }                    
                    // Clears the captured reference to the COM device once its data has been
                    // copied into newDev.
                    rawDev = null;
                    DeviceAddedEvent.RaiseGenericEvent(null, new DeviceAddedEventArgs(lFindData, newDev));
                }
                catch (Exception exc) { Debugout("RaiseDeviceAddedNotification; Exception: " + exc.ToString()); }
            };

            Thread thread = new Thread(threadStartMethod);
            // Background threads don't keep the process alive when it exits.
            thread.IsBackground = true;
            thread.Name = "UPnPHelper.DeviceAddedNotification";
            thread.Start();
        }

        internal static void RaiseDeviceRemovedNotification(int lFindData, string bstrUDN)
        {
            ThreadStart threadStartMethod = delegate()
            {
                // A handler's exception is caught and logged on this thread, so it doesn't end the
                // process.
                try { DeviceRemovedEvent.RaiseGenericEvent(null, new DeviceRemovedEventArgs(lFindData, bstrUDN)); }
                catch (Exception exc) { Debugout("OnDeviceRemovedNotification; Exception: " + exc.ToString()); }
                return;
            };

            Thread thread = new Thread(threadStartMethod);
            thread.IsBackground = true;
            thread.Name = "UPnPHelper.OnDeviceRemovedNotification";
            thread.Start();
        }

        internal static void RaiseSearchCompleteNotification(int lFindData)
        {
            ThreadStart threadStartMethod = delegate()
            {
                // Same pattern: the event is raised on a fresh background thread and handler
                // exceptions are only logged.
                try { SearchCompleteEvent.RaiseGenericEvent(null, new SearchCompleteEventArgs(lFindData)); }
                catch (Exception exc) { Debugout("OnSearchCompleteNotification; Exception: " + exc.ToString()); }
                return;
            };

            Thread thread = new Thread(threadStartMethod);
            thread.IsBackground = true;
            thread.Name = "UPnPHelper.OnSearchCompleteNotification";
            thread.Start();
        }

        /// <summary>
        /// Parses a description that was saved to a local file. strDocUrl is handed to the parser
        /// as the document's URL, just as RequestAndParseDeviceXml does with a fetched body.
        /// </summary>
        public static SystemErrorCodes ParseXmlDeviceFromFile(string strPath, string strDocUrl, out UPnPDevice dev)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;
            dev = null;

            rc = UPnPDeviceDescrXMLParser.LoadAndParseXML(strPath, strDocUrl, out dev);
            if (rc != SystemErrorCodes.SUCCESS)
            { Debugout(string.Format("LoadAndParseXML failed with rc = {0}", rc)); }
            return rc;
        }

        #region Debugout function

        /// <summary>
        /// Kept in the build by the #define at the top of this file; without DEBUG_OUT the compiler
        /// drops every call to it.
        /// </summary>
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        { OutputHelper.WriteLine("UPnP:  UPnPHelper: " + str); }

        #endregion
    }
}
