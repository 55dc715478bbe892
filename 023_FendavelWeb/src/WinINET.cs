#define DEBUG_OUT

#region


#endregion

#region

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Fendavel.OS;
using Fendavel.MSystemHlp.Web;

using WindowsRegistry = Microsoft.Win32.Registry;

#endregion

namespace Fendavel.Web
{
    #region Nested type: FILETIME

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
    internal struct FILETIME
    {
        private uint dwLowDateTime;
        private uint dwHighDateTime;

        public DateTime GetDateTime()
        {
            var temp = new DateTime(1601, 1, 1);
            // A FILETIME counts 100-nanosecond intervals since 1601-01-01, the same unit as
            // DateTime ticks, so the 64-bit value can be added as ticks directly.
            Int64 tempFti = dwLowDateTime + ((long)dwHighDateTime << 32);
            return temp.AddTicks(tempFti);
        }
    }

    #endregion


    #region Nested type: FileRequest

    public class FileRequest
    {
        #region Fields

        private const int BufSize = 1024;

        private HttpRequest m_req;
        private Stream m_localStream;
        private string m_localDirectoryName;

        private string m_localFilename;
        private string m_fullLocalPath;
        private string m_remoteFilename;
        private long m_bytesTotal, m_bytesExpected;
        private HttpRequest.DownloadResultError m_lastDownloadError;
        private AutoResetEvent m_downloadFileMutex = new AutoResetEvent(false);
        #endregion

        #region Methods

        #region Nested type: DownloadResultEventArgs

        public class DownloadResultEventArgs : EventArgs
        {
            public readonly bool Success;
            public readonly string RemoteFilename;
            public readonly string LocalFilename;
            public readonly long BytesProcessed;
            public readonly HttpRequest.DownloadResultError DownloadError;

            internal DownloadResultEventArgs(bool bSuccess, string remoteFilename, string localFilename, long bytesProcessed,
                                             HttpRequest.DownloadResultError downloadError)
            {
                Success = bSuccess;
                RemoteFilename = remoteFilename;
                LocalFilename = localFilename;
                BytesProcessed = bytesProcessed;
                DownloadError = downloadError;
            }
        }

        #endregion

        //												   bSuccess, RemoteFileName,  LocalFileName, BytesProcessed
        public event DownloadResultEventHandler DownloadResult;

        internal void RaiseDownloadResult(bool bSuccess, string remoteFilename, string localFilename,
                                          long bytesProcessed, HttpRequest.DownloadResultError downloadError)
        {
            // Exceptions thrown by subscribers are swallowed, so a faulty handler cannot break the
            // request thread.
            if (DownloadResult != null)
            {
                try
                {
                    DownloadResult(this,
                                   new DownloadResultEventArgs(bSuccess, remoteFilename, localFilename, bytesProcessed,
                                                               downloadError));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Copies the remote stream into the local file in 1024-byte chunks until the end of the
        /// stream. Exceptions become system error codes instead of being thrown.
        /// </summary>
        private SystemErrorCodes RemoteStreamToLocalStream(Stream remoteStream, Stream localStream,
                                                           out long bytesProcessed)
        {
            var err = SystemErrorCodes.ERROR_SUCCESS;

            bytesProcessed = 0;

            try
            {
                var buf = new byte[BufSize];
                int nRead;
                do
                {
                    // Read returns 0 only at the end of the stream. Writing a zero-length chunk on
                    // that last pass has no effect, so the loop needs no extra test before Write.
                    nRead = remoteStream.Read(buf, 0, buf.Length);
                    localStream.Write(buf, 0, nRead);
                    bytesProcessed += nRead;
                } while (nRead > 0);
            }
            catch (ArgumentNullException)
            {
                // A failing copy reports no bytes at all, even if part of the data was already
                // written, so the caller can never take a partial copy for a complete one.
                err = SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER;
                bytesProcessed = 0;
            }
            catch (ArgumentOutOfRangeException)
            {
                err = SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER;
                bytesProcessed = 0;
            }
            catch (ArgumentException)
            {
                err = SystemErrorCodes.ERROR_INSUFFICIENT_BUFFER;
                bytesProcessed = 0;
            }
            catch (IOException)
            {
                err = SystemErrorCodes.ERROR_IO_INCOMPLETE;
                bytesProcessed = 0;
            }
            catch (NotSupportedException)
            {
                err = SystemErrorCodes.ERROR_NOT_SUPPORTED;
                bytesProcessed = 0;
            }
            catch (ObjectDisposedException)
            {
                err = SystemErrorCodes.ERROR_DEV_NOT_EXIST;
                bytesProcessed = 0;
            }
            catch (Exception)
            {
                err = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                bytesProcessed = 0;
            }

            return err;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates the local file and starts an asynchronous HTTP download into it. The return
        /// value describes only the setup; the outcome comes through the DownloadResult event.
        /// </summary>
        public SystemErrorCodes StartDownloadFile(string remoteFilename, string localDirectory, string localFilename,
                                                  string Label, string ProgName, int ReadTimeout,
                                                  InternetProxySettings proxySettings, bool bDontUseProxy)
        {
            var err = SystemErrorCodes.ERROR_SUCCESS;
            if (!Directory.Exists(localDirectory))
            {
                err = SystemErrorCodes.ERROR_PATH_NOT_FOUND; // local directory not available
            }
            // consistency check
            else
            {
                // Only one download per instance may run. m_req stays set until the result handler
                // or StopDownloadFile clears it.
                if (m_req != null)
                {
                    err = SystemErrorCodes.ERROR_OPEN_FILES;
                }
                else
                {
                    try
                    {
                        m_fullLocalPath = Path.Combine(localDirectory, localFilename);
                    }
                    catch (ArgumentException)
                    {
                        err = SystemErrorCodes.ERROR_BAD_PATHNAME; //bad pathname
                        return err;
                    }
                    // An existing file is never overwritten; the caller must remove it first.
                    if (File.Exists(m_fullLocalPath))
                    {
                        err = SystemErrorCodes.ERROR_ALREADY_EXISTS; //file already exists
                    }
                    else
                    {
                        try
                        {
                            m_localStream = File.Create(m_fullLocalPath);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            err = SystemErrorCodes.ERROR_ACCESS_DENIED;

                            // m_localStream may still hold the stream of an earlier download here,
                            // since a failed File.Create does not assign it.
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                            return err;
                        }
                        catch (ArgumentNullException)
                        {
                            err = SystemErrorCodes.ERROR_BAD_PATHNAME; //bad pathname
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                            return err;
                        }
                        catch (ArgumentException)
                        {
                            err = SystemErrorCodes.ERROR_BAD_PATHNAME; //bad pathname
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                            return err;
                        }
                        catch (PathTooLongException)
                        {
                            err = SystemErrorCodes.ERROR_BAD_PATHNAME; //bad pathname
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                            return err;
                        }
                        catch (DirectoryNotFoundException)
                        {
                            err = SystemErrorCodes.ERROR_PATH_NOT_FOUND; //path not valid
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                            return err;
                        }
                        catch (IOException)
                        {
                            err = SystemErrorCodes.ERROR_IO_INCOMPLETE;
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                            return err;
                        }
                        catch (NotSupportedException)
                        {
                            err = SystemErrorCodes.ERROR_NOT_SUPPORTED;
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                            return err;
                        }
                        catch (Exception)
                        {
                            err = SystemErrorCodes.ERROR_NOT_FOUND;
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                            return err;
                        }


                        m_localDirectoryName = localDirectory;
                        m_localFilename = localFilename;
                        m_remoteFilename = remoteFilename;
                        m_bytesTotal = 0;
                        m_bytesExpected = 0;

                        m_req = new HttpRequest();

                        // prepare browser identification
                        m_req.UserAgent = String.Format("Mozilla/4.0 (compatible; {0} {1})", ProgName, Label);
                        m_req.ReadTimeout = ReadTimeout;
                        m_req.DontUseProxy = bDontUseProxy;

                        // The handlers are registered before MakeRequest, so a response that
                        // arrives at once already has its callbacks in place.
                        bool bStarted = m_req.Start(WebCBEventHandler, ResultEventHandler, Label);

                        if (bStarted)
                        {
                            Uri uri = null;
                            try
                            {
                                uri = new Uri(remoteFilename);
                            }
                            catch (Exception)
                            {
                                err = SystemErrorCodes.ERROR_INVALID_ADDRESS;
                                StopDownloadFile();
                                if (m_localStream != null)
                                {
                                    m_localStream.Close();
                                }
                                FileIOHelper.DeleteFile(m_fullLocalPath);
                                return err;
                            }

                            bStarted = m_req.MakeRequest(uri, proxySettings);
                        }

                        // Either Start or MakeRequest failing ends up here. The request is stopped
                        // and cleared, and the empty file created above is removed, so that a
                        // retry hits neither ERROR_OPEN_FILES nor ERROR_ALREADY_EXISTS.
                        if (!bStarted)
                        {
                            err = SystemErrorCodes.ERROR_GEN_FAILURE;
                            StopDownloadFile();
                            if (m_localStream != null)
                            {
                                m_localStream.Close();
                            }
                            FileIOHelper.DeleteFile(m_fullLocalPath);
                        }
                        else
                        {
                            // ERROR_SUCCESS here only means the request has started. The result
                            // arrives later through DownloadResult.
                            return err;
                        }
                    }
                }
            }

            return err;
        }

        public bool StopDownloadFile()
        {
            bool ret = false;

            if (m_req != null)
            {
                ret = m_req.Stop();
                // Clearing m_req lets StartDownloadFile accept a new download, whatever Stop
                // returned.
                m_req = null; // reset immediatly for reuse
            }

            return ret;
        }

        #endregion

        #region Methods

        [Conditional("DEBUG_OUT")]
        private void Debugout(string str)
        {
            OutputHelper.WriteLine("web: FileRequest:" + str);
        }

        #endregion

        #region Nested type: DownloadResultEventHandler

        public delegate void DownloadResultEventHandler(Object sender, DownloadResultEventArgs e);

        #endregion

        #region Event handlers

        private HttpRequest.WebCBRet WebCBEventHandler(Object sender, HttpRequest.WebCBEventArgs args)
        {
            var ret = HttpRequest.WebCBRet.Continue;
            var err = SystemErrorCodes.ERROR_SUCCESS;

            try
            {
                // The expected size is taken once, from the first callback whose counter is still
                // 0. A server that sends no length leaves ContentLength at -1.
                if (0 == m_bytesExpected)
                {
                    m_bytesExpected = args.Response.ContentLength;
                }


                Stream remoteRsp = args.Response.GetResponseStream();

                if (remoteRsp.CanRead)
                {
                    long lBytes;
                    err = RemoteStreamToLocalStream(remoteRsp, m_localStream, out lBytes);
                    if (err != SystemErrorCodes.ERROR_SUCCESS)
                    {
                        ret = HttpRequest.WebCBRet.StopFailed;
                    }

                    // The count is added even after a copy error; RemoteStreamToLocalStream resets
                    // it to 0 in that case, so only complete copies add to the total.
                    m_bytesTotal += lBytes;
                }
            }
            catch (Exception)
            {
                ret = HttpRequest.WebCBRet.StopFailed;
            }


            return ret;
        }

        private void ResultEventHandler(Object sender, HttpRequest.ResultEventArgs args)
        {
            // notify FileRequest that the request is not valid anymore

            m_req = null;

            if (m_localStream != null)
            {
                m_localStream.Close();
            }
            m_localStream = null;

            bool bSuccess = false;
            // Success needs a successful request and, where the server sent a length, a byte
            // count equal to it; a zero-byte file passes only when the server reported 0 or no
            // length. Anything else deletes the partial file.
            if (args.Success && (m_bytesExpected < 0 || m_bytesTotal == m_bytesExpected))
            {
                bSuccess = true;
            }
            else
            {
                FileIOHelper.DeleteFile(m_fullLocalPath);
            }

            // The error argument is always WebException, so on success DownloadFileResult replaces
            // it with Success and the sync caller sees a failure code only when bSuccess is false.
            RaiseDownloadResult(bSuccess, m_remoteFilename, m_fullLocalPath, m_bytesTotal,
                                HttpRequest.DownloadResultError.WebException);
        }

        /// <summary>
        /// Blocks the caller until the download result is raised or the timeout passes, then turns
        /// the stored download error into a system error code.
        /// </summary>
        public SystemErrorCodes SyncDownloadFile(string remoteFilename, string localDirectory, string localFilename,
                                                 string Label, string ProgName, int ReadTimeout, InternetProxySettings proxySettings, bool bDontUseProxy)
        {
            var output = SystemErrorCodes.ERROR_SUCCESS;

            if (m_downloadFileMutex != null)
            {
                // The event is cleared before the download starts, so a signal left over from an
                // earlier run cannot end this wait at once.
                m_downloadFileMutex.Reset();
            }
            else
            {
                // recover by initializing new event
                m_downloadFileMutex = new AutoResetEvent(false);
            }

            // The handler is removed before it is added, so each result runs DownloadFileResult
            // once however often this is called.
            DownloadResult -= DownloadFileResult;
            DownloadResult += DownloadFileResult;
            output = StartDownloadFile(remoteFilename, localDirectory, localFilename, Label, ProgName, ReadTimeout, proxySettings, bDontUseProxy);

            // ok, wait for the result until the readtimeout is passed, 
            // if an error occurs during send/receive readtimeout will hold the thread
            // until the async process is finished
            if (output == SystemErrorCodes.ERROR_SUCCESS)
            {
                try
                {
                    if (m_downloadFileMutex != null)
                    {
                        // The wait is ReadTimeout plus 10 seconds, read as whole seconds. For
                        // example, ReadTimeout 30 gives a 40-second wait before
                        // ERROR_HOST_UNREACHABLE is returned.
                        var wait = new TimeSpan(0, 0, ReadTimeout + 10);
                        if (!m_downloadFileMutex.WaitOne(wait, false))
                        {
                            output = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
                            return output;
                        }

                        output = HttpRequest.DownloadResultError2SystemErrorCode(m_lastDownloadError);
                    }
                    else
                    {
                        output = SystemErrorCodes.ERROR_INVALID_HANDLE;
                    }
                }
                catch (ArgumentNullException)
                {
                    output = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                }
                catch (NotSupportedException)
                {
                    output = SystemErrorCodes.ERROR_INVALID_STATE;
                }
                catch (ArgumentOutOfRangeException)
                {
                    output = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                }
                catch (AbandonedMutexException)
                {
                    output = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                }
                catch (ArgumentException)
                {
                    output = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                }
                catch (InvalidOperationException)
                {
                    output = SystemErrorCodes.ERROR_INVALID_STATE;
                }
            }

            return output;
        }

        private void DownloadFileResult(Object sender, DownloadResultEventArgs e)
        {
            if (e.Success)
            {
                m_lastDownloadError = HttpRequest.DownloadResultError.Success;
            }
            else
            {
                m_lastDownloadError = e.DownloadError;
            }
            if (m_downloadFileMutex != null)
            {
                m_downloadFileMutex.Set();
            }
        }
        #endregion
    }

    #endregion

#if WEB_WEBDAV // 016 WebDAVRequest.cs (Fendavel.MSystemHlp, with the DataContract) holds the built copy of these classes
    #region Nested type: WebDAVDriveInfo

    public class WebDAVDriveInfo
    {
        public WebDAVDriveInfo()
        {
            isValid = false;
            DisplayName = null;
            // MaxValue marks the quotas as unknown until a successful parse sets real values.
            QuotaUsed = ulong.MaxValue;
            QuotaAvailable = ulong.MaxValue;
            wasSuccessful = false;
            Exception_Catched = null;
        }

        public Boolean isValid { get; set; }
        public ulong QuotaAvailable { get; set; }
        public ulong QuotaUsed { get; set; }
        public String DisplayName { get; set; }
        public Boolean wasSuccessful { get; set; }
        public Exception Exception_Catched { get; set; }
    }

    #endregion

    #region Nested type: WebDAVRequest

    public class WebDAVRequest
    {
        #region Nested type: WebDAVDriveInfoCallback

        public delegate void WebDAVDriveInfoCallback(WebDAVDriveInfo infos, Exception ex);

        #endregion

        #region Nested type: WebDAVRequestAbortCall

        public delegate void WebDAVRequestAbortCall();

        #endregion

        #region Delegates

        private delegate void WebDAVRequestCallback(String response, Exception ex);

        #endregion

        #region Methods

        [Conditional("DEBUG_OUT")]
        internal static void DebugOut(String format, params object[] args)
        {
            // Create a StackTrace instance containing caller's information.
            var thisStackTrace = new StackTrace();
            // Return the caller's method name by using GetFrame method.
            int frameNumber = 1;
            bool bInLambdaBody = true;
            String tmp = "";
            // Lambda bodies are compiled into methods named like "<Outer>b__0". Frames with such
            // names are skipped so that the log shows the named method that contains them.
            while (bInLambdaBody)
            {
                MethodBase method = thisStackTrace.GetFrame(frameNumber).GetMethod();
                Regex regex = new Regex("<(\\w|_)+>b_.+");
                if (!regex.Match(method.Name).Success)
                {
                    bInLambdaBody = false;
                }
                else
                {
                    frameNumber = frameNumber + 1;
                    tmp = tmp + method.Name + " in ";
                }
            }
            tmp = tmp
                  + thisStackTrace.GetFrame(frameNumber).GetMethod().DeclaringType.Namespace
                  + "." + thisStackTrace.GetFrame(frameNumber).GetMethod().DeclaringType.Name
                  + "::" + thisStackTrace.GetFrame(frameNumber).GetMethod().Name
                  + "("
                  + thisStackTrace.GetFrame(frameNumber).GetFileName() + ":"
                  + thisStackTrace.GetFrame(frameNumber).GetFileLineNumber() + ")";

            OutputHelper.WriteLine(String.Format("{0} -->: {1}", tmp, String.Format(format, args)));
        }

        /// <summary>
        /// Sends a PROPFIND request for quota and display name and calls driveCallback exactly
        /// once, except after an abort, which ends the request without a callback. The returned
        /// delegate aborts the request.
        /// </summary>
        public static WebDAVRequestAbortCall getWebDAVDriveInfo(
            String username,
            String password,
            String domain,
            String WebDAVServerUrl,
            int timeout,
            WebDAVDriveInfoCallback driveCallback)
        {
            // WebDAVServerUrl is not checked here; a null or malformed URL throws from the Uri
            // constructor instead.
            if (username == null || password == null ||
                domain == null || driveCallback == null)
            {
                throw new ArgumentException("One or more function arguments have not been initialized properly!");
            }

            var authRequestUsernamePassword = new NetworkCredential(username, password, domain);
            var serverUrl = new Uri(WebDAVServerUrl);

            var requestBody =
                "<?xml version=\"1.0\"?>" +
                    "<d:propfind xmlns:d=\"DAV:\">" +
                    "<d:prop>" +
                    "<d:quota-available-bytes/>" +
                    "<d:quota-used-bytes/>" +
                    "<d:displayname/>" +
                    "</d:prop>" +
                    "</d:propfind>";

            WebDAVRequestAbortCall abortRequestCallback = makeWebDAVRequest(
                authRequestUsernamePassword,
                serverUrl,
                "PROPFIND",
                requestBody,
                timeout,
                (responsestr, ex) =>
                {
                    if (ex != null)
                    {
                        driveCallback.Invoke(new WebDAVDriveInfo(), ex);
                        DebugOut("Catched Exception: {0}", ex.Message);
                        return;
                    }

                    // An empty reply is not an error. The callback gets a default container with
                    // isValid false and no exception.
                    if (responsestr == null || String.Empty == responsestr)
                    {
                        if (ex == null)
                        {
                            DebugOut("Empty or no response string! Returning empty WebDAV info container.");
                            driveCallback.Invoke(new WebDAVDriveInfo(), null);
                            return;
                        }
                    }

                    var driveInfo = new WebDAVDriveInfo();
                    Exception exception = null;
                    try
                    {
                        DebugOut(String.Format("got response from WebDAV server:\n{0}", responsestr));

                        // that simple horrible regex could really fail ... as soon as the server answered whatever was not what
                        // we were expected ...

                        var quotaRegexMatch = new Regex(
                            "<\\s*[dDa]:quota-available-bytes\\s*>\\s*(?<QuotaAvail>[0-9]+)\\s*<\\s*/[dDa]:quota-available-bytes\\s*>");
                        String quotaAvailableStr = quotaRegexMatch.Match(responsestr).Groups["QuotaAvail"].Value;

                        quotaRegexMatch = new Regex(
                            "<\\s*[dDa]:quota-used-bytes\\s*>\\s*(?<QuotaUsed>[0-9]+)\\s*<\\s*/[dDa]:quota-used-bytes\\s*>");
                        String quotaUsedStr = quotaRegexMatch.Match(responsestr).Groups["QuotaUsed"].Value;

                        quotaRegexMatch = new Regex(
                            "<\\s*[dDa]:displayname\\s*>\\s*(?<DisplayName>[^<]*?)\\s*<\\s*/[dDa]:displayname\\s*>");
                        String displayName = quotaRegexMatch.Match(responsestr).Groups["DisplayName"].Value;

                        // interpret result
                        if (quotaAvailableStr == null || quotaUsedStr == null || displayName == null)
                        {
                            DebugOut("Did not get quota information from server!");
                            driveInfo.wasSuccessful = false;

                            driveInfo.Exception_Catched = ex;
                        }
                        else
                        {
                            driveInfo.QuotaAvailable = Convert.ToUInt64(quotaAvailableStr);
                            driveInfo.QuotaUsed = Convert.ToUInt64(quotaUsedStr);
                            driveInfo.DisplayName = displayName;
                            driveInfo.wasSuccessful = true;
                            driveInfo.isValid = true;

                            driveInfo.Exception_Catched = ex;
                        }
                    }
                    catch (FormatException formatEx)
                    {
                        DebugOut("Catched Formatexception, transmission from server somehow scrambled ?: {0}",
                                 formatEx.Message);
                        exception = formatEx;
                    }
                    catch (OverflowException ovEx)
                    {
                        DebugOut("Catched Overflowexception, transmission from server somehow scrambled ?: {0}",
                                 ovEx.Message);
                        exception = ovEx;
                    }
                    catch (Exception e)
                    {
                        DebugOut("Catched Exception: {0}", e.Message);
                        exception = e;
                    }
                    // Any parse exception is passed on together with the partly filled driveInfo,
                    // whose isValid is still false.
                    driveCallback.Invoke(driveInfo, exception);
                    return;
                });

            return abortRequestCallback;
        }

        private static WebDAVRequestAbortCall makeWebDAVRequest(ICredentials credentials,
                                                                Uri url, String method,
                                                                String strBody,
                                                                int timeout, WebDAVRequestCallback callBack)
        {
            // A timeout of 0 is allowed; only negative values are rejected.
            if (credentials == null || null == url || method == null || strBody == null || timeout < 0 || callBack == null)
            {
                throw new ArgumentException("One or more parameters have not been initialized properly!");
            }

            // setup objects
            var bodyToSend = Encoding.UTF8.GetBytes(strBody);
            // well WebRequest is a base for all request types including Http ones but it does not support everything we 
            // want to do ... therfore we have to recast to specific object (later)

            Stream requestStream = null;

            HttpWebRequest request = null;
            bool timedOut = false;

            String responseString = null;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                // allow the iterative process 
                request.AllowAutoRedirect = true;
                // enable preauthentication of Http Requests (saves a http request that is guaranteed to fail (acquiring the digest (?))
                request.PreAuthenticate = true;
                // KeepAlive is off so that every PROPFIND uses its own connection, and Abort only
                // affects this request.
                request.KeepAlive = false;

                // timeout for write requests; the asynchronous calls below ignore it, so a wait on
                // the response aborts the request once it has passed
                request.Timeout = timeout;

                // stream buffering enabled
                request.AllowWriteStreamBuffering = true;

                // RequestCacheLevel.NoCacheNoStore is known to break WebDAV requests and responses with ca. 50 % in my 
                // experiments. Just let's do the validation nothing more nothing less ...
                var requestLevel = RequestCacheLevel.Revalidate;

                // Revalidate keeps the cache but checks each response with the server.
                var requestPolicy = new RequestCachePolicy(requestLevel);

                request.CachePolicy = requestPolicy;
                // authentication
                request.Credentials = credentials;

                request.Method = method;
                request.ContentType = "text/xml";

                // we could easily extend the len of the header collection here, but actually we only need one info.
                var headerCollection = new WebHeaderCollection();
                // dav: no resource below this level - therefore PROPERTIES ONLY ...
                headerCollection.Add("Depth", "0");
                request.Headers.Add(headerCollection);

                // length of overall data:
                request.ContentLength = bodyToSend.Length;

                // finally async invoke BeginGetRequestStream -> send/rcv data 
                // (there's no Request/Response events to attach handlers to by the async 
                // model ... -> any op-status is directly passed in by the requestCallback). 

                // first: the data for the request
                request.BeginGetRequestStream(delegate(IAsyncResult requestAsyncRes)
                    {
                        try
                        {
                            try
                            {
                                requestStream = request.EndGetRequestStream(requestAsyncRes);
                                requestStream.Write(bodyToSend, 0, bodyToSend.Length);
                                requestStream.Close();
                            }
                            catch (WebException webExcep)
                            {
                                // A canceled request returns without invoking the callback, so the
                                // caller that aborted gets no notification.
                                if (WebExceptionStatus.RequestCanceled == webExcep.Status)
                                {
                                    DebugOut("Request aborted. Abort");
                                    // only a user cancel request has to be catched extra, all other exceptions will be passed
                                    // to the user

                                    // close the stream objects
                                    if (requestStream != null)
                                    {
                                        requestStream.Close();
                                    }

                                    return;
                                }

                                DebugOut("Catched Exception: {0}", webExcep.Message);
                                callBack.Invoke(null, webExcep);

                                // close the stream objects
                                if (requestStream != null)
                                {
                                    requestStream.Close();
                                }

                                // all http related errors have been sent - there's nothing to do left ...
                                return;
                            }
                            catch (Exception e)
                            {
                                DebugOut("Catched Exception: {0}", e.Message);
                                callBack.Invoke(null, e);

                                // close the stream objects
                                if (requestStream != null)
                                {
                                    requestStream.Close();
                                }


                                // this error is basically not recoverable - return
                                return;
                            }

                            // Reaching this point means EndGetRequestStream returned a stream, so
                            // this check only guards against a null result.
                            if (requestStream == null)
                            {
                                callBack.Invoke(null, null);
                                return;
                            }

                            DebugOut("Starting WebDAV HTTP request");


                            // now the response
                            IAsyncResult responseResult = request.BeginGetResponse(delegate(IAsyncResult asynchronousResult)
                                {
                                    try
                                    {
                                        Stream localResponseStream = null;
                                        Exception e_Catched = null;
                                        HttpWebResponse response = null;

                                        try
                                        {
                                            response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                                            // An explicit Content-Length of 0 skips reading. An
                                            // unknown length (-1) still reads the stream.
                                            if (0 == response.ContentLength)
                                            {
                                                responseString = string.Empty;
                                            }
                                            else
                                            {
                                                using (localResponseStream = response.GetResponseStream())
                                                {
                                                    using (var reader = new StreamReader(localResponseStream))
                                                    {
                                                        responseString = reader.ReadToEnd();
                                                        reader.Close();
                                                    }
                                                }
                                            }
                                        }
                                        catch (WebException webExcep)
                                        {
                                            if (WebExceptionStatus.RequestCanceled == webExcep.Status && !timedOut)
                                            {
                                                DebugOut("Request aborted. Abort");

                                                // close the stream objects
                                                if (localResponseStream != null)
                                                {
                                                    localResponseStream.Close();
                                                }
                                                // close the stream objects
                                                if (response != null)
                                                {
                                                    response.Close();
                                                }

                                                return;
                                            }

                                            DebugOut("Catched Exception: {0}", webExcep.Message);
                                            e_Catched = webExcep;
                                            if (null == response)
                                            {
                                                response = webExcep.Response as HttpWebResponse;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            DebugOut(String.Format("Catched Exception: {0}", e.Message));
                                            e_Catched = e;
                                        }

                                        // close the stream objects
                                        if (localResponseStream != null)
                                        {
                                            localResponseStream.Close();
                                        }
                                        // close the stream objects
                                        if (response != null)
                                        {
                                            response.Close();
                                        }

                                        //
                                        // now we have to check whether we succeeded or whether resp is empty
                                        //
                                        callBack.Invoke(responseString, e_Catched);
                                    }
                                    catch (Exception e)
                                    {
                                        DebugOut(
                                                 "catched Exception: {0}", e.Message);
                                    }
                                }, null);
                            // an unanswered request is aborted when the timeout passes, and the
                            // callback gets the cancel as its exception
                            ThreadPool.RegisterWaitForSingleObject(responseResult.AsyncWaitHandle, (state, isTimedOut) =>
                                {
                                    if (isTimedOut)
                                    {
                                        timedOut = true;
                                        request.Abort();
                                    }
                                }, null, timeout, true);
                        }
                        catch (Exception e)
                        {
                            DebugOut("catched Exception: {0}", e.Message);
                            return;
                        }
                    }, null);
            }
            catch (InvalidOperationException e)
            {
                // Errors raised while setting up the request are reported through the callback on
                // the calling thread, before this method returns.
                callBack.Invoke(responseString, e);
            }
            catch (Exception e)
            {
                DebugOut(String.Format("Catched Exception: {0}", e.Message));

                callBack.Invoke(responseString, e);
            }


            // abort WebDAVRequest
            return (() =>
                {
                    try
                    {
                        if (request != null)
                        {
                            request.Abort();
                        }
                    }
                    catch (Exception e)
                    {
                        DebugOut(String.Format("Catched Exception: {0}", e.Message));
                    }
                });
        }

        #endregion
    }

    #endregion
#endif
}
