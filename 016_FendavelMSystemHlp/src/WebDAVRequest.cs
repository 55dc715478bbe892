using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Cache;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Diagnostics;
using System.Threading;

namespace Fendavel.MSystemHlp
{
    /// <summary>
    /// Result of a PROPFIND drive query, built only inside the callback; a fresh instance means "no
    /// data": both quotas at UInt64.MaxValue, DisplayName null, isValid and wasSuccessful false.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WebDAVDriveInfo
    {
        public WebDAVDriveInfo()
        {
            isValid = false;
            DisplayName = null;
            // UInt64.MaxValue marks an unknown quota, so callers can tell it from a real zero;
            // only a successful parse overwrites it.
            QuotaUsed = UInt64.MaxValue;
            QuotaAvailable = UInt64.MaxValue;
            wasSuccessful = false;
            Exception_Catched = null;
        }

        [System.Runtime.Serialization.DataMember(Order = 1)]
        public Boolean isValid { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 2)]
        public UInt64 QuotaAvailable { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 3)]
        public UInt64 QuotaUsed { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 4)]
        public String DisplayName { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 5)]
        public Boolean wasSuccessful { get; set; }

        /// <summary>
        /// A serializer that has no contract for the concrete Exception type may fail on this
        /// member, so keep that in mind before serializing a failed result.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 6)]
        public Exception Exception_Catched { get; set; }
    }

    /// <summary>
    /// simple Request- and Response-Class for WebDAV-HTTP-Request,
    /// "PROPFIND"-Request described here: http://tools.ietf.org/html/rfc4918#section-9.1
    /// </summary>
    public class WebDAVRequest
    {
        /// <summary>
        /// callback, which will be called by general Http-Webrequest: Method returns the response string and on exception the Exception object
        /// </summary>
        /// <param name="response">response string from server</param>
        /// <param name="ex">on an Exception, will contain Exception-Object catched from request</param>
        private delegate void WebDAVRequestCallback(String response, Exception ex);

        /// <summary>
        /// callback, which will be called by getWebdDAVDriveInfo-call after we got a response from WebDAV-Server: method returns WebDAVDriveInfo
        /// or Exception on error
        /// </summary>
        /// <param name="infos">object, containing the WebDAV-drive information (quota, displayname)</param>
        /// <param name="ex">on exception: the Exception-object catched while trying to get the drive infos</param>
        public delegate void WebDAVDriveInfoCallback(WebDAVDriveInfo infos, Exception ex);

        /// <summary>
        /// aborter delegate you can use to abort your WebDAV-request, abort call can be canceled at any time
        /// </summary>
        public delegate void WebDAVRequestAbortCall();

        #region Debugging-Helperfunctions

        /// <summary>
        /// debug-out with additional current class and function-Information and line of code (only if DEBUG_OUT ist defined!)
        /// </summary>
        /// <param name="format">format string like in WriteLine</param>
        /// <param name="args">any parameters the WriteLine would allow</param>
        [Conditional("DEBUG_OUT")]
        internal static void DebugOut(String format, params object[] args)
        {
            // Frame 0 is DebugOut itself, so the walk starts at frame 1, the caller.
            StackTrace stackTrace = new StackTrace();           // get call stack
            int indx = 1;
            bool isLooping = true;
            string classNfunc = "";
            // Compiler-generated lambda methods are named like "<outer>b_..."; each such frame is
            // skipped and listed, so the output reaches the real named method behind the lambda.
            Regex b_Regex = new Regex(@"<(\w|_)+>b_.+");          // if function details are in <...>, there is always a b_0 etc. at the end

            while (isLooping)
            {
                // Frame lookup has no bounds check; it relies on the stack always ending in a
                // frame whose name does not match the lambda pattern.
                MethodBase methodBase = stackTrace.GetFrame(indx).GetMethod();
                if (b_Regex.Match(methodBase.Name).Success)
                {
                    indx += 1;
                    classNfunc += methodBase.Name + " in ";
                }
                else
                {
                    isLooping = false;
                }
            };

            // File name and line number come back only when debug symbols are present; otherwise
            // the text shows an empty name and 0.
            classNfunc += stackTrace.GetFrame(indx).GetMethod().DeclaringType.Namespace + "." +
                            stackTrace.GetFrame(indx).GetMethod().DeclaringType.Name + "::" +
                            stackTrace.GetFrame(indx).GetMethod().Name + "(" +
                            stackTrace.GetFrame(indx).GetFileName() + ":" +
                            stackTrace.GetFrame(indx).GetFileLineNumber() + ")";

            OutputHelper.WriteLine(string.Format("{0} -->: {1}", classNfunc, String.Format(format, args)));
        }
        #endregion

        /// <summary>
        /// get WebDAV-drive-information from Http-WebDAV server: quota available, quota used, displayname
        /// </summary>
        /// <param name="username">username to perform WebDAV login</param>
        /// <param name="password">password for WebDAV login</param>
        /// <param name="domain">optional domain for NetworkCredential</param>
        /// <param name="WebDAVServerUrl">url to get drive-information from (must be WebDAV-server and support PROPFIND)</param>
        /// <param name="timeout">Http-Webrequest Request-Timeout: how long the WebDAV query is allowed to take ?</param>
        /// <param name="driveCallback">callback which will be called when request (or minimum exception) returned</param>
        /// <returns>abort-callback, aborting the request if desired</returns>
        public static WebDAVRequestAbortCall getWebDAVDriveInfo(String username, String password, String domain, String WebDAVServerUrl, Int32 timeout, WebDAVDriveInfoCallback driveCallback)
        {
            // sanity-checks
            if (null == username || null == password || null == domain || null == driveCallback) {
                // WebDAVServerUrl is not checked here; a null or malformed URL throws from the Uri
                // constructor below instead, still synchronously in the caller.
                throw new ArgumentException("One or more function arguments have not been initialized properly!");
            }

            NetworkCredential credentials = new NetworkCredential(username, password, domain);
            Uri uri = new Uri(WebDAVServerUrl);

            // Asks only for the three properties that are parsed below; any others the server
            // sends back are ignored.
            string webDAVrequest = "<?xml version=\"1.0\"?><d:propfind xmlns:d=\"DAV:\"><d:prop><d:quota-available-bytes/><d:quota-used-bytes/><d:displayname/></d:prop></d:propfind>";
            // The lambda runs on a thread-pool thread, so driveCallback is always called off the
            // caller's thread, and it is never called at all when the request is aborted.
            return makeWebDAVRequest(credentials, uri, "PROPFIND", webDAVrequest, timeout, (response, ex) =>
            {
                // A transport error takes precedence: the caller gets a default WebDAVDriveInfo
                // with isValid false, and nothing is parsed.
                if (null != ex)
                {
                    // got an exception, someting happened on the way! return the exception and a unitialized dedicated WebDAVDriveInfo-object
                    driveCallback(new WebDAVDriveInfo(), ex);
                    DebugOut("Catched Exception: {0}", ex.Message);
                    return;
                }

                // hum: no exception and response is empty or null ?  return an empty WebDAVDriveInfo-object
                if (null == response || String.Empty == response)
                {
                    // This check is always true here, since the exception case already returned
                    // above.
                    if (null == ex)
                    {
                        DebugOut("Empty or no response string! Returning empty WebDAV info container.");
                        driveCallback(new WebDAVDriveInfo(), null);
                        return;
                    }
                }

                // The result starts as "no data"; it changes only when both quota values parse.
                WebDAVDriveInfo webDAVDriveInfo = new WebDAVDriveInfo();
                Exception myException = null;
                try
                {
                    DebugOut(String.Format("got response from WebDAV server:\n{0}", response));

                    /* this should look like: <?xml version="1.0" encoding="utf-8"?><d:multistatus xmlns:d="DAV:"><d:response><d:href>/WebDav/</d:href> ... */
                    /*                         <d:propstat> ... <d:prop><d:quota-available-bytes>162151395328</d:quota-available-bytes><d:quota-used-bytes>-1</d:quota-used-bytes> */
                    /*                          <d:displayname>newimagesdir</d:displayname>                                                                               */
                    /* and beyond                                                      */

                    Regex quotaAvailableBytesRegex = new Regex("<\\s*[dDa]:quota-available-bytes\\s*>\\s*(?<QuotaAvail>[0-9]+)\\s*<\\s*/[dDa]:quota-available-bytes\\s*>");
                    // The pattern accepts only digits, so a negative value such as "-1" (servers
                    // send it for an unknown quota) gives no match and an empty string, which
                    // leads to the failure branch.
                    String quotaAvailableBytes = quotaAvailableBytesRegex.Match(response).Groups["QuotaAvail"].Value;
                    Regex quotaUsedBytesRegex = new Regex("<\\s*[dDa]:quota-used-bytes\\s*>\\s*(?<QuotaUsed>[0-9]+)\\s*<\\s*/[dDa]:quota-used-bytes\\s*>");
                    String quotaUsedBytes = quotaUsedBytesRegex.Match(response).Groups["QuotaUsed"].Value;
                    // The display-name pattern takes any text up to the closing tag; a missing
                    // element gives an empty match, which still counts as success
                    // with DisplayName "".
                    Regex displaynameRegex = new Regex("<\\s*[dDa]:displayname\\s*>\\s*(?<DisplayName>[^<]*?)\\s*<\\s*/[dDa]:displayname\\s*>");
                    String displayName = displaynameRegex.Match(response).Groups["DisplayName"].Value;

                    // Group.Value is never null, so the display-name test never fires; only the
                    // two quota values decide success.
                    if (String.IsNullOrEmpty(quotaAvailableBytes) || String.IsNullOrEmpty(quotaUsedBytes) || null == displayName)
                    {
                        DebugOut("Did not get quota information from server!");
                        webDAVDriveInfo.wasSuccessful = false;
                        // ex is always null at this point, so Exception_Catched stays null and the
                        // failure is signalled only by wasSuccessful being false.
                        webDAVDriveInfo.Exception_Catched = ex;
                    }
                    else
                    {
                        // Twenty or more digits do not fit in UInt64 and raise OverflowException,
                        // caught below; a value set before the throw stays on the object that is
                        // passed on.
                        webDAVDriveInfo.QuotaAvailable = Convert.ToUInt64(quotaAvailableBytes);
                        webDAVDriveInfo.QuotaUsed = Convert.ToUInt64(quotaUsedBytes);
                        webDAVDriveInfo.DisplayName = displayName;
                        webDAVDriveInfo.wasSuccessful = true;
                        webDAVDriveInfo.isValid = true;
                        webDAVDriveInfo.Exception_Catched = ex;
                    }
                }
                catch (FormatException fex)
                {
                    DebugOut("Catched Formatexception, transmission from server somehow scrambled ?: {0}", fex.Message);
                    myException = fex;
                }
                catch (OverflowException oex)
                {
                    DebugOut("Catched Overflowexception, transmission from server somehow scrambled ?: {0}", oex.Message);
                    myException = oex;
                }
                catch (Exception eex)
                {
                    DebugOut("Catched Exception: {0}", eex.Message);
                    myException = eex;
                }
                
                // driveCallback is called exactly once on this path, also after a parse exception,
                // and then with a partly filled info object.
                driveCallback(webDAVDriveInfo, myException);
                return;
            });
        }

        /// <summary>
        /// generic WebDAV-Http-Request, might throw a variety of exceptions (check!)
        /// </summary>
        /// <param name="credentials">logon credentials object (eg NetworkCredential), must support ICredentials-Interface</param>
        /// <param name="url">WebDav-Server URL (eg: http://myserver/WebDav/ for our Metrobox2-Size</param>
        /// <param name="method">HTTP-Method to use (eg "PROPFIND" for datastorage get-drive-information)</param>
        /// <param name="strBody">XML-encode string which will be uploaded together with the http-request to driveletter (must match chosen method ! for "PORPFIND" this shouöld be eg. 
        ///     "    <?xml version="1.0" encoding="utf-8"?>
        ///	        <propfind xmlns="DAV:">
        ///		        <displayname/>
        ///		        <current-user-privilege-set/>
        ///		        <used-bytes/>
        ///		        <quota-available-bytes/>
        ///		        <quota-used-bytes/>
        ///		        <supportedlock/>
        ///		        <resourcetype/>
        ///		        <ishidden xmlns="DAV:"/>
        ///		        <getcontenttype/>
        ///		        <creationdate/>
        ///		        <getetag/>
        ///	        </propfind>")
        /// </param>
        /// <param name="timeout">Http-Webrequest Request-Timeout for WebDAV request</param>
        /// <param name="callBack">WebDavRequestCallback-object which will be called with either response string or Exception</param>
        /// <returns>Lambda-type WebDAVRequestAbortCall object: you can abort the WebDAV request at any time with it</returns>
        private static WebDAVRequestAbortCall makeWebDAVRequest(ICredentials credentials, Uri url, String method, String strBody, Int32 timeout, WebDAVRequestCallback callBack)
        {
            // sanity check
            if (null == credentials || null == url || null == method || null == strBody || timeout < 0 || null == callBack)
            {
                // timeout is in milliseconds; 0 is accepted and makes the request fail at once,
                // and Timeout.Infinite (-1) is rejected by the check above.
                throw new ArgumentException("One or more parameters have not been initialized properly!");
            }

            byte[] bytes = null;
            Stream requestStream = null;
            HttpWebRequest request = null;
            bool timedOut = false;
            String responseString = null;
            
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);

                // https://mskb.pkisolutions.com/kb/907306?sd=rss_mscom
                // Set the Allow Auto Redirect setting to the appropriate value. This setting specifies whether the Http - Webrequest follows redirect responses. 
                // Any code that makes a request that may be redirected must be prepared to handle the additional response headers and the 
                // different response URI. Also, if an automatic redirect occurs on a POST request, the POST is converted to a GET without 
                // any kind of notification. This means that any response from the final URI must be able to indicate success of 
                // the end to end HTTP-Request operation.
                request.AllowAutoRedirect = true;
                // Sends credentials with the first request, which saves the extra 401 round trip
                // on servers that use Basic authentication.
                request.PreAuthenticate = true;
                // Closes the connection after every call, so a cancelled or failed request leaves
                // no pooled connection behind.
                request.KeepAlive = false;
                // Timeout covers only synchronous calls; for the Begin/End calls used here a
                // wait on the response aborts the request once the timeout has passed.
                request.Timeout = timeout;
                request.AllowWriteStreamBuffering = true;

                // https://mskb.pkisolutions.com/kb/907306?sd=rss_mscom
                // avoid auto-caching by setting the Cache Policy to RequestCacheLevel.Revalidate.
                RequestCachePolicy cachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);
                request.CachePolicy = cachePolicy;
                request.Credentials = credentials;
                request.Method = method;
                request.ContentType = "text/xml";

                // add WebHeaderCollection: according to http://www.webdav.org/specs/rfc4918.html#n-propfind: MUST be applied for labeled props ?
                WebHeaderCollection whC = new WebHeaderCollection();
                // Depth 0 limits PROPFIND to the resource itself, so the multistatus response
                // holds one response element whose quota matches the URL given.
                whC.Add("Depth", "0");
                request.Headers.Add(whC);

                bytes = Encoding.UTF8.GetBytes(strBody);
                // ContentLength must equal the UTF-8 byte count, not the character count, or the
                // server reads a cut-off or padded body.
                request.ContentLength = bytes.Length;
                
                request.BeginGetRequestStream(requestAsuncCallback =>
                {
                    try
                    {
                        try
                        {
                            // The request stream is closed before BeginGetResponse is called, as
                            // HttpWebRequest requires the body to be complete before it sends the
                            // request.
                            requestStream = request.EndGetRequestStream(requestAsuncCallback);
                            requestStream.Write(bytes, 0, bytes.Length);
                            requestStream.Close();
                        }
                        catch (WebException wEx)
                        {
                            // An aborted request gives a silent return: the caller asked for the
                            // cancel and gets no callback.
                            if (wEx.Status == WebExceptionStatus.RequestCanceled)    // requerst was canceled = aborted: do a graceful cleanup only
                            {
                                DebugOut("Request aborted. Abort");

                                if (requestStream != null) {
                                    requestStream.Close();
                                }

                                return;
                            }

                            DebugOut("Catched Exception: {0}", wEx.Message);
                            callBack(null, wEx);
                            if (null != requestStream) {
                                requestStream.Close();
                            }
                            return;
                        }
                        catch (Exception myEx)
                        {
                            DebugOut("Catched Exception: {0}", myEx.Message);
                            callBack(null, myEx);
                            if (requestStream != null) {
                                requestStream.Close();
                            }
                            return;
                        }

                        // This runs only after a successful write, and EndGetRequestStream never
                        // returns null, so this branch is not normally reached.
                        if (null == requestStream)
                        {
                            callBack(null, null);
                            return;
                        }

                        DebugOut("Starting WebDAV HTTP request");

                        IAsyncResult responseResult = request.BeginGetResponse(asynchronousResult =>
                        {
                            try
                            {
                                Stream responseStream = null;
                                Exception myException = null;
                                HttpWebResponse response = null;
                                try
                                {
                                    response = ((HttpWebResponse)request.EndGetResponse(asynchronousResult));

                                    // Chunked responses report ContentLength -1, so they still go
                                    // through the stream reader path.
                                    if (response.ContentLength == 0)
                                    {
                                        responseString = String.Empty;
                                    }
                                    else
                                    {
                                        using (responseStream = response.GetResponseStream())
                                        {
                                            // StreamReader defaults to UTF-8 and follows a
                                            // byte-order mark; a charset set in the response
                                            // headers is not used.
                                            using (StreamReader sr4Response = new StreamReader(responseStream))
                                            {
                                                responseString = sr4Response.ReadToEnd();
                                                sr4Response.Close();
                                            }
                                        }
                                    }
                                }
                                catch (WebException wEx)      // catch WebExceptions first: if for example request was canceled gracefully (= request.Abort())
                                {
                                    if (wEx.Status == WebExceptionStatus.RequestCanceled && !timedOut)    // requerst was canceled = aborted: do a graceful cleanup only
                                    {

                                        DebugOut("Request aborted. Abort");

                                        if (responseStream != null) {
                                            responseStream.Close();
                                        }
                                        if (response != null) {
                                            response.Close();
                                        }

                                        // As with the write phase, an abort by the caller
                                        // returns without calling the callback.
                                        return;
                                    }
                                    DebugOut("Catched Exception: {0}", wEx.Message);
                                    myException = wEx;
                                    if (null == response) {
                                        response = wEx.Response as HttpWebResponse;
                                    }
                                }
                                catch (Exception myEx)
                                {
                                    DebugOut(String.Format("Catched Exception: {0}", myEx.Message));
                                    myException = myEx;
                                }

                                if (null != responseStream) {
                                    responseStream.Close();
                                }
                                if (null != response) {
                                    response.Close();
                                }

                                // Both a partial response and an exception may be passed here; the
                                // consumer in getWebDAVDriveInfo checks the exception first.
                                callBack(responseString, myException);
                            }
                            catch (Exception outerEx)
                            {
                                // Exceptions from the callback itself end up here and are only
                                // logged, so a throwing callback never reaches the caller's
                                // thread.
                                DebugOut("catched Exception: {0}", outerEx.Message);
                            }
                        }, null);
                        // A request still unanswered when the timeout passes is aborted, and the
                        // callback gets the cancel as its exception.
                        ThreadPool.RegisterWaitForSingleObject(responseResult.AsyncWaitHandle, (state, isTimedOut) =>
                        {
                            if (isTimedOut)
                            {
                                timedOut = true;
                                request.Abort();
                            }
                        }, null, timeout, true);
                    }
                    catch (Exception myEx)
                    {
                        DebugOut("catched Exception: {0}", myEx.Message);
                    }
                }, null);
            }
            catch (InvalidOperationException ioEx)
            {
                // Exceptions thrown while the request is being set up are reported through the
                // callback, but still synchronously on the caller's thread, before this method
                // returns.
                callBack(responseString, ioEx);
            }
            catch (Exception Ex)
            {
                DebugOut(String.Format("Catched Exception: {0}", Ex.Message));
                callBack(responseString, Ex);
            }

            // return the abort-caller: lambda-style, so we can return the abort-function and just leave it ...
            return () =>
            {
                try 
                {
                    if (null != request) {
                        // Abort may be called more than once and at any time: after completion it
                        // does nothing, and while the request runs it turns the pending End call
                        // into a RequestCanceled WebException.
                        request.Abort();
                    }
                }
                catch (Exception myEx)
                {
                    DebugOut(String.Format("Catched Exception: {0}", myEx.Message));
                }
            };
        }
    }
}
