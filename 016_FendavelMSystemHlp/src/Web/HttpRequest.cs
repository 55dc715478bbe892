/*
 * Runs one HTTP GET or POST at a time on its own thread and reports through two caller callbacks:
 * a progress callback that can inspect or stop the exchange once headers arrive and again after
 * the body is read, and a result callback delivered at most once per Start. Start spawns
 * RequestThread, which arms a one-shot timeout timer, sends the request, then blocks until a
 * terminate event (Stop or timeout) or a done event set by the asynchronous callbacks. The
 * callbacks leave the outcome in a shared RequestState. RequestThread reports it, and its finally
 * block tears everything down so Start can run again.
 */
#define DEBUGOUT
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.Web
{
    public class HttpRequest : IDisposable
    {
        // Allocate a global buffer for reading streaming data.
        // This is the buffer capacity at one time. If the streaming data is
        // larger than this capacity, it will be read several times.
        private const int BUFFER_SIZE = 1024;  // 1 Kbyte

        /// <summary>
        /// Only copied into each RequestState when a request is built; nothing in this class reads
        /// it afterwards.
        /// </summary>
        private bool _bDebugHTTPReqquest;
        private string _CallerID;

        /// <summary>
        /// Incremented on each StartRequest
        /// </summary>
        private int _RequestCounter;
        /// <summary>
        /// Shared between RequestThread and the asynchronous response and read callbacks; replaced
        /// per request and disposed and nulled in RequestThread's finally block.
        /// </summary>
        private RequestState _myRequestState;
        /// <summary>
        /// Non-null exactly while a request is in progress, which is how Start refuses overlapping
        /// calls. Stop or the timeout timer set it, and RequestThread closes and nulls it when it
        /// exits.
        /// </summary>
        private ManualResetEvent _heventTerminateThread;
        /// <summary>
        /// Set by RespCallback or ReadCallBack once the exchange has ended in any way, including
        /// early stops and exceptions. That wakes RequestThread to report the result.
        /// </summary>
        private ManualResetEvent _HTTPRequestAllDone;
        /// <summary>
        /// Reset by Start and set by the first RaiseResultEvent, so later results for the same
        /// request (for example a timeout racing a completion) are dropped.
        /// </summary>
        private bool _bHasResult;
        private byte[] _postData;
        private volatile bool _disposed;

        public bool AllowAutoRedirect { get; set; }
        public string UserAgent { get; set; }
        public HTTP_VERB Method { get; set; }
        /// <summary>
        /// Timeout for entire request in seconds
        /// </summary>
        public int ReadTimeout { get; set; }
        /// <summary>
        /// Write-only and encoded as ASCII, so characters outside ASCII become '?'. For example,
        /// "a=1&amp;b=ü" becomes 7 bytes ending in 0x3F. Setting null clears the body, and
        /// PostDataRaw shares the same buffer.
        /// </summary>
        public string PostData { set 
       { 
           if (value != null)
           {
               ASCIIEncoding encoding = new ASCIIEncoding();
               _postData = encoding.GetBytes(value);
           }
           else
               _postData = null;
       } }
        /// <summary>
        /// The body is written only when this is non-null, whatever Method is. Its Length becomes
        /// the Content-Length.
        /// </summary>
        public byte[] PostDataRaw { get { return _postData; } set { _postData = value; } }
        /// <summary>
        /// When true, no proxy is applied to the request, so it keeps the framework default.
        /// DontUseProxy takes precedence over this.
        /// </summary>
        public bool UseSystemDefaultProxy { get; set; }
        public bool DontUseProxy { get; set; }
        /// <summary>
        /// Used to create the per-request decoder on the first body chunk; UTF-8 is used when this
        /// is null.
        /// </summary>
        public System.Text.Encoding ResponseCharset { get; set; }
        public bool KeepAlive { get; set; }
        public string ContentType { get; set; }
        /// <summary>
        /// Returned by the progress callback. Continue proceeds, StopSucceeded ends the exchange
        /// and keeps the pending success or WebException result, and StopFailed ends it and makes
        /// the result a failure.
        /// </summary>
        public enum WebCBRet
        {
            Continue,
            StopFailed,
            StopSucceeded
        }
        /// <summary>
        /// Incremented before each request and passed as a string to every event; a caller may
        /// overwrite it between requests.
        /// </summary>
        public int RequestCounterValue { get { return _RequestCounter; } set { _RequestCounter = value; } }
        /// <summary>
        /// Zero leaves the service point's connection limit untouched; any other value is applied
        /// to the target's service point.
        /// </summary>
        public int ServicePoint_ConnectionLimit { get; set; }
        /// <summary>
        /// Each name/value pair is copied into the request headers one at a time; a header the
        /// request rejects is traced and skipped.
        /// </summary>
        public System.Net.WebHeaderCollection AdditionalHeaders { get; set; }
        /// <summary>
        /// StopSucceeded is what a normal, fully read response reports, and
        /// DownloadResultError2SystemErrorCode maps it to SUCCESS, as it does Success.
        /// </summary>
        public enum DownloadResultError
        {
            Success = 0,
            WebException,
            Timeout,
            NotFound,
            NoInet,
            NullReference,
            StopSucceeded,
            CallerBreak,
            UnknownError,
        };

        /// <summary>
        /// IsResponseNotRead is true on the call made after headers arrive (RequestReadData still
        /// empty) and false after the body has been read or after a WebException thrown on the
        /// request thread.
        /// </summary>
        public class WebCBEventArgs : EventArgs
        {
            public readonly bool IsResponseNotRead;
            public readonly string RequestCounter;
            public readonly System.Net.WebRequest Request;
            public readonly System.Net.WebResponse Response;
            public readonly StringBuilder RequestReadData;
            public WebCBEventArgs(bool isResponseNotRead, string requestCounter, System.Net.WebRequest request, System.Net.WebResponse response,StringBuilder requestReadData)
            {
                IsResponseNotRead = isResponseNotRead;
                RequestCounter = requestCounter;
                Request = request;
                Response = response;
                RequestReadData = requestReadData;
            }
        }
        /// <summary>
        /// The callback returns a value, so exceptions it throws are traced and treated as Continue
        /// by RaiseWebCBEvent.
        /// </summary>
        public delegate WebCBRet WebCBEventHandler(object sender, WebCBEventArgs args);
        private event WebCBEventHandler _WebCBEvent;
        /// <summary>
        /// A handler exception does not stop the request; the default Continue is returned. With
        /// several subscribers, a multicast delegate yields only the last handler's return value.
        /// </summary>
        private WebCBRet RaiseWebCBEvent(WebCBEventHandler WebCBEvent, WebCBEventArgs args)
        {
            WebCBRet ret=WebCBRet.Continue;
            try
            {
                if (WebCBEvent != null)
                {
                    ret = WebCBEvent(this, args);
                }//if
            }
            catch (Exception ex)
            {
                TraceException("RaiseWebCBEvent Exception: ", ex);
            }
            return ret;
        }//RaiseWebCBEvent

        /// <summary>
        /// End is also used for failures reported by RequestThread when a callback cleared the
        /// pending result, so check Success and DownloadError rather than Reason alone.
        /// </summary>
        public enum EndHttpRequestReason
        {
            undef,
            End,
            WebExcep,
            Timeout,
            NoNetwork,
            Excep
        };
        public enum HTTP_VERB
        {
            GET,
            POST,
        };
        /// <summary>
        /// Success, Reason and DownloadError are filled in independently by each constructor, so
        /// combinations such as Success false with DownloadResultError.Success occur.
        /// </summary>
        public class ResultEventArgs : EventArgs
        {
            public readonly bool Success;
            public readonly System.Net.WebExceptionStatus Status;
            public readonly String WebExceptionStatusMessage;
            public readonly EndHttpRequestReason Reason;

            public readonly string RequestCounter;
            public readonly DownloadResultError DownloadError;
            public ResultEventArgs(bool success, string requestCounter, DownloadResultError DownloadresErr)
            {
                Success = success;
                RequestCounter = requestCounter;
                DownloadError = DownloadresErr;
                Reason = HttpRequest.EndHttpRequestReason.End;
                Status = System.Net.WebExceptionStatus.Success;
                WebExceptionStatusMessage = String.Empty;
            }
            /// <summary>
            /// Keeps the WebException's status and message; Reason and DownloadError are fixed to
            /// the WebException values.
            /// </summary>
            public ResultEventArgs(System.Net.WebException ex, string requestCounter)
            {
                RequestCounter = requestCounter;
                Success = false;
                Reason = HttpRequest.EndHttpRequestReason.WebExcep;
                Status = ex.Status;
                WebExceptionStatusMessage = ex.Message; 
                DownloadError = HttpRequest.DownloadResultError.WebException;
            }
            /// <summary>
            /// Status is always Success here and the message is empty; only the WebException
            /// constructor fills those.
            /// </summary>
            public ResultEventArgs(bool success, EndHttpRequestReason reason, string requestCounter, DownloadResultError DownloadresErr)
            {
                Success = success;
                Reason = reason;
                RequestCounter = requestCounter;
                DownloadError = DownloadresErr;
                WebExceptionStatusMessage = String.Empty;
                Status = System.Net.WebExceptionStatus.Success;
            }
        };
        /// <summary>
        /// The result handler receives exactly one of these per request: success, WebException,
        /// timeout, no network or exception.
        /// </summary>
        public delegate void ResultEventHandler(object sender, ResultEventArgs args);
        private event ResultEventHandler _ResultEvent;
        /// <summary>
        /// Serialises result delivery between RequestThread, the timeout timer and the delayed
        /// no-network and exception threads.
        /// </summary>
        private object _lock_RaiseResult = new object();



        /// <summary>
        /// The handler runs while the lock is held, so a handler that waits on another result
        /// delivery for the same object would block.
        /// </summary>
        private void RaiseResultEvent(ResultEventHandler ResultEvent, ResultEventArgs args)
        {
            lock (_lock_RaiseResult)
            {
                // if there is event already dispatched then do not dispatch the event
                if (!_bHasResult)
                {
                    try
                    {
                        if (ResultEvent != null)
                            ResultEvent(this, args);
                    }
                    catch (Exception ex)
                    {
                        TraceException("RaiseResultEvent Exception: ", ex);
                    }
                }
                // Set even when there is no handler or it threw, so a late result cannot be
                // delivered after a failed first one.
                _bHasResult = true;
            }
        }//RaiseWebResult

        public class ProxyEventArgs : EventArgs
        {
            public readonly InternetProxySettings.Error Error;

            public ProxyEventArgs(InternetProxySettings.Error error)
            {
                Error = error;
            }
        };
        public delegate void ProxyEventHandler(object sender, ProxyEventArgs args);
        public event ProxyEventHandler ProxyEvent;

        /// <summary>
        /// Raise event for new proxy settings
        /// </summary>
        /// <param name="args"></param>
        private void RaiseProxyEvent(ProxyEventArgs args)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot cause
            // a null invocation.
            ProxyEventHandler evt = ProxyEvent;
            try
            {
                if (evt != null)
                    evt(this, args);
            }
            catch (Exception ex)
            {
                TraceException("RaiseProxyEvent Exception: ", ex);
            }
        }//RaiseProxyEvent


        /// <summary>
        /// Returns false only when disposed or while a previous request is still running. Once past
        /// that guard it returns true, and failures, including no network, are reported through
        /// resultEvent instead. A non-null-reference exception would propagate.
        /// </summary>
        public bool Start(WebCBEventHandler webCB,
                 ResultEventHandler resultEvent,
                 String CallerID,
                 System.Uri ReqUri,
                 InternetProxySettings UserProxySettings
                  )
        {//Start
            // _heventTerminateThread stays non-null until RequestThread's finally block runs, so a
            // new Start succeeds only after the previous request's result has been raised and
            // cleanup has finished.
            if (_disposed || null != _heventTerminateThread)
            {
                return false;
            }
 
            bool bRet = false;
            _CallerID = CallerID;
            _bHasResult = false;
            // Counter increments before use, so the first request after construction gets the id
            // "1".
            _RequestCounter++;
            string id = _RequestCounter.ToString();

            try
            {
                // Only a coarse check for any usable interface; an unreachable host still reaches
                // the request path and fails there.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    bRet = StartRequestThread(
                          webCB
                        , resultEvent
                        , id
                        , ReqUri
                        , UserProxySettings);
                    // Overwrites StartRequestThread's return value, so Start reports true even if
                    // starting the thread failed; that failure was already raised as an
                    // UnknownError result.
                    bRet = true;
                }
                else
                {
                    // The result is raised on a background thread after about one second, so
                    // resultEvent is never invoked from inside Start. No request thread or events
                    // are created on this path, so Start can be called again at once.
                    Thread t = new Thread(new ThreadStart(() =>
                    {
                        System.Threading.Thread.Sleep(1000);
                        RaiseResultEvent(resultEvent
                                         , new ResultEventArgs(false
                                                             , EndHttpRequestReason.NoNetwork
                                                             , id.ToString()
                                                             , DownloadResultError.NoInet));
                    }
                                         ));
                    t.IsBackground = true;
                    t.Name = "RaiseResultEvent1";
                    t.Start();
                    bRet = true;
                }
            }
            catch (NullReferenceException ex)
            {
                // Reported like the no-network case: delayed on a background thread, as an
                // Excep/NullReference result.
                TraceException("MakeRequest Exception: ", ex);

                Thread t = new Thread(new ThreadStart(() =>
                     {
                         System.Threading.Thread.Sleep(1000);
                         RaiseResultEvent(resultEvent
                                          , new ResultEventArgs(false
                                                              , EndHttpRequestReason.Excep
                                                              , id.ToString()
                                                              , DownloadResultError.NullReference));
                     }
                                     ));
                t.IsBackground = true;
                t.Name = "RaiseResultEvent2";
                t.Start();
                bRet = true;
            }
            return bRet;
        }//Start
        /// <summary>
        /// Sets the terminate event, which makes RequestThread stop waiting and clean up, aborting
        /// the request via RequestState.Dispose. No result is raised for a Stop unless the request
        /// had already completed. It does nothing when no request is running.
        /// </summary>
        public void Stop()
        {
            if (_heventTerminateThread != null)
                _heventTerminateThread.Set();
        }//Stop



        /// <summary>
        /// Defaults: GET, redirects followed, 12-second timeout, keep-alive, UTF-8 decoding,
        /// form-urlencoded content type and the default proxy behaviour.
        /// </summary>
        public HttpRequest()
        {//ctor
            UserAgent = null;
            Method = HTTP_VERB.GET;
            AllowAutoRedirect = true;
            // In seconds; RequestThread multiplies it by 1000 for the timer. For example, 12
            // becomes 12000 ms, 0 fires the timeout at once, and a negative value makes the Timer
            // constructor throw, which is reported as UnknownError.
            ReadTimeout = 12;
            PostDataRaw = null;
            UseSystemDefaultProxy = false;
            DontUseProxy = false;
            ResponseCharset = System.Text.Encoding.UTF8;
            KeepAlive = true; 
            ContentType = "application/x-www-form-urlencoded";
            AdditionalHeaders = null;
        }
        /// <summary>
        /// After this, Start always returns false.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the explicit path calls Stop; the finalizer path just marks the object disposed and
        /// leaves the events alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Stop();
                }

                _disposed = true;
            }
        }


        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method 
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~HttpRequest()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Takes effect for requests started afterwards, because the flag is copied into each
        /// RequestState when it is built.
        /// </summary>
        public void EnableDebugHttpRequest(System.Boolean On)
        {//On
            _bDebugHTTPReqquest = On;
        }//On
        /// <gist>
        /// async GetResponse callback, async read on responsestream is settet in case of succes
        /// </gist>
        /// <param name="asynchronousResult"></param>
        private void RespCallback(IAsyncResult asynchronousResult)
        {
            // Presets the outcome to success/StopSucceeded. Later steps only replace it with
            // WebException args or clear it to null, which RequestThread turns into a failure
            // result.
            RequestState myRequestState = (RequestState)asynchronousResult.AsyncState;
            myRequestState.ResultEventArgs = new ResultEventArgs(true
                                                                , EndHttpRequestReason.End
                                                                , myRequestState.RequestCounter
                                                                , DownloadResultError.StopSucceeded);
            try
            {
                System.Net.WebRequest myWebRequest = myRequestState.request;
                try
                {
                    // EndGetResponse throws WebException for HTTP error statuses too. In that case
                    // ex.Response still carries the server's reply, so the progress callback and
                    // body read proceed with it.
                    myRequestState.response =
                              myWebRequest.EndGetResponse(asynchronousResult);
                }
                catch (WebException ex)
                {
                    // Keeps the error response and marks the result as a WebException. If the body
                    // is still read (Continue), this WebException result is what gets reported at
                    // the end.
                    myRequestState.response = ex.Response;
                    myRequestState.ResultEventArgs = new ResultEventArgs(ex, myRequestState.RequestCounter);
                    // No response at all (DNS failure, connection refused and so on): nothing to
                    // show the callback, so the exchange ends here with the WebException result.
                    if (ex.Response == null)
                    {
                        if (_HTTPRequestAllDone != null)
                            _HTTPRequestAllDone.Set();
                        return;
                    }
                }//catch
                // First progress call: headers and status are available and RequestReadData is
                // still empty, so the handler can decide whether the body is worth reading.
                WebCBEventArgs argsCb = new WebCBEventArgs(true
                                                         , myRequestState.RequestCounter
                                                         , myWebRequest
                                                         , myRequestState.response
                                                         , myRequestState.requestData);
                WebCBRet ret = RaiseWebCBEvent(_WebCBEvent, argsCb);
                // StopFailed clears the pending result so RequestThread reports a failure;
                // StopSucceeded leaves the preset or WebException result in place. Both signal
                // completion without reading the body.
                if (WebCBRet.StopFailed == ret)
                {
                    myRequestState.ResultEventArgs = null;
                    if (_HTTPRequestAllDone != null)
                        _HTTPRequestAllDone.Set();
                }
                else if (WebCBRet.StopSucceeded == ret)
                {
                    // The response object stays open until RequestState.Dispose closes it in
                    // RequestThread's cleanup.
                    if (_HTTPRequestAllDone != null)
                        _HTTPRequestAllDone.Set();
                }
                else
                {
                    {
                        // Read the response into a Stream object.
                        Stream responseStream = myRequestState.response.GetResponseStream();
                        // Stored so ReadCallBack and RequestState.Dispose can reach the stream;
                        // each read fills at most BUFFER_SIZE bytes of bufferRead.
                        myRequestState.responseStream = responseStream;
                        // Begin the reading of the contents of the HTML page and return to the caller
                        responseStream.BeginRead(myRequestState.bufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), myRequestState);
                    }
                }//else
            }//try outer
            catch (Exception ex)
            {
                // Any other failure, for example from GetResponseStream or BeginRead, becomes a
                // null result, which RequestThread reports as a failure.
                TraceException("RespCallback handled Except: ", ex);
                myRequestState.ResultEventArgs = null;
                if (_HTTPRequestAllDone != null)
                    _HTTPRequestAllDone.Set();
            }
        }

        /// <gist>
        /// async responsestream read callback. If all data is read succesfully, the result event will set.
        /// </gist>
        private void ReadCallBack(IAsyncResult asyncResult)
        {
            // Each callback handles one chunk and, if more may follow, issues the next BeginRead
            // with the same state, so reads are strictly sequential and bufferRead can be reused.
            RequestState myRequestState = (RequestState)asyncResult.AsyncState;
            Stream responseStream = myRequestState.responseStream;
            try
            {
                // Zero bytes means end of stream; any positive count is appended and another read
                // is started.
                Int32 read = responseStream.EndRead(asyncResult);
                if (read > 0)
                {
                    try
                    {
                        // The encoding is resolved on every chunk, but only the first chunk's
                        // choice matters, since the decoder is created once per request.
                        var enc = Encoding.UTF8;
                        if (ResponseCharset != null)
                            enc = ResponseCharset;
                        // One Decoder per request keeps incomplete multi-byte sequences between
                        // chunks. For example, if a three-byte UTF-8 character is split 1+2 across
                        // two reads, the first GetChars holds the leading byte and the next call
                        // emits the whole character.
                        if (myRequestState.decoder == null)
                            myRequestState.decoder = enc.GetDecoder();
                        // GetMaxCharCount gives an upper bound for this chunk plus any bytes the
                        // decoder carried over; charCount is the number actually produced.
                        char[] chars = new char[enc.GetMaxCharCount(read)];
                        int charCount = myRequestState.decoder.GetChars(myRequestState.bufferRead, 0, read, chars, 0);
                        // The text accumulates in requestData, the same StringBuilder handed to
                        // the progress callback.
                        myRequestState.requestData.Append(chars, 0, charCount);
                        // Continue reading data until responseStream.EndRead returns 0.
                        responseStream.BeginRead(myRequestState.bufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), myRequestState);
                    }//try 
                    catch (Exception ex)
                    {
                        TraceException("ReadCallBack handled Except: ", ex);
                        myRequestState.ResultEventArgs = null;
                        if (_HTTPRequestAllDone != null)
                            _HTTPRequestAllDone.Set();
                    }
                }//if
                else
                {
                    // No more data to read.
                    WebCBEventArgs argsCb = new WebCBEventArgs(false
                                                             , myRequestState.RequestCounter
                                                             , myRequestState.request
                                                             , myRequestState.response
                                                             , myRequestState.requestData);
                    // Second progress call, with IsResponseNotRead false and the complete decoded
                    // body in RequestReadData.
                    WebCBRet ret = RaiseWebCBEvent(_WebCBEvent, argsCb);
                    // Only StopFailed changes the outcome. Continue and StopSucceeded keep the
                    // result set in RespCallback, which is StopSucceeded for a normal response or
                    // WebException for an error response.
                    if (WebCBRet.StopFailed == ret)
                    {
                        myRequestState.ResultEventArgs = null;
                    }
                    else
                    {
                        // myRequestState.ResultEventArgs reported with myRequestState.response in RespCallback()
                    }
                    // Completion is signalled on every end-of-stream path so RequestThread stops
                    // waiting.
                    if (_HTTPRequestAllDone != null)
                        _HTTPRequestAllDone.Set();
                }
            }//try
            catch (Exception ex)
            {
                // Failures from EndRead, including a stream closed by cleanup after Stop or a
                // timeout, end here as a null result and a completion signal.
                TraceException("handled Except. in Inpix ReadCallBack : {0}", ex);
                myRequestState.ResultEventArgs = null;
                if (_HTTPRequestAllDone != null)
                    _HTTPRequestAllDone.Set();
            }
        }//ReadCallBack

        /// <summary>
        /// Runs once on a timer thread, ReadTimeout seconds after the request thread started. It
        /// only competes with a normal completion through RaiseResultEvent's first-result-wins
        /// flag.
        /// </summary>
        private void _timer_TimeoutCb(Object state)
        {
            // Fields are read into locals first because RequestThread's finally block may null
            // them at any moment.
            ManualResetEvent heventTerminate = _heventTerminateThread;
            ResultEventHandler resultEvent = _ResultEvent;
            // Null means the request already finished and cleaned up, so no timeout is reported.
            if (heventTerminate == null)
                return;
            try
            {
                // Setting the terminate event makes RequestThread stop waiting and dispose the
                // request state, which aborts the request.
                heventTerminate.Set();
            }
            catch (ObjectDisposedException)
            {
                // The event was closed between the null check and Set, so the request already
                // finished; no timeout result is raised.
                return;
            }
            // Uses the counter's current value rather than the id captured at Start, so the id
            // differs if RequestCounterValue was changed meanwhile.
            RaiseResultEvent(resultEvent
                             , new ResultEventArgs(false
                                                 , EndHttpRequestReason.Timeout
                                                 , _RequestCounter.ToString()
                                                 , DownloadResultError.Timeout
                             ));
        }//_timer_TimeoutCb


        /// <summary>
        /// Owns one request from start to cleanup. The finally block runs on every path, including
        /// the early return, and releasing _heventTerminateThread there is what lets Start accept
        /// the next request.
        /// </summary>
        private void RequestThread(String id, System.Uri ReqUri, InternetProxySettings UserProxySettings)
        {
            DateTime dtProcStart = DateTime.Now;

            Timer timer = null;
            try
            {
                // Stop may already have been called before this thread ran; then nothing is sent
                // and only cleanup happens.
                if (_heventTerminateThread.WaitOne(0, false))
                {
                    return;
                }

                // The timer starts before the request is built, so the timeout also covers
                // connecting and writing the POST body.
                timer = new Timer(new TimerCallback(_timer_TimeoutCb), null, 1000 * ReadTimeout, System.Threading.Timeout.Infinite);

                // Runs synchronously up to BeginGetResponse, including the POST body write;
                // exceptions from it reach the catch blocks below.
                InitRequestAndBeginResponse(id, ReqUri, UserProxySettings);
                
                WaitHandle[] waitHandles = new WaitHandle[2];
                waitHandles[0] = _heventTerminateThread;
                waitHandles[1] = _HTTPRequestAllDone;
                // Wait for second thread to signal either time out (false) or completion (true).
                TimeSpan wait = new TimeSpan(0, 0, 0, 0, -1);
                // A TimeSpan of -1 ms waits without limit, so only the terminate event (Stop or
                // the timer) or the done event ends the wait.
                int res = WaitHandle.WaitAny(waitHandles, wait, false);
                // Only completion (index 1) reports here. Index 0 means Stop or the timer; a
                // timeout result was already raised by the timer, and a Stop yields none.
                if ((res != 0) && (1 == res))
                {
                    // Null means a callback hit StopFailed or an exception, reported as a failed
                    // result with DownloadResultError.Success and reason End.
                    if (_myRequestState.ResultEventArgs != null)
                    {
                        RaiseResultEvent(_ResultEvent, _myRequestState.ResultEventArgs);
                    }
                    else
                    {
                        RaiseResultEvent(_ResultEvent, new ResultEventArgs(false
                                                                          , EndHttpRequestReason.End
                                                                          , _myRequestState.RequestCounter
                                                                          , DownloadResultError.Success));
                    }
                }

            }
            catch (WebException ex)
            {
                // Reached for WebExceptions thrown synchronously, for example while writing the
                // POST body. The error response, if any, is handed to the progress callback before
                // the result.
                TraceException("RequestThread: Error, unexpected exception {0}", ex);
                _myRequestState.response = ex.Response;

                // RequestReadData is still empty here because no body has been read.
                WebCBEventArgs argsCb = new WebCBEventArgs(false
                                                         , _myRequestState.RequestCounter
                                                         , _myRequestState.request
                                                         , _myRequestState.response
                                                         , _myRequestState.requestData);
                RaiseWebCBEvent(_WebCBEvent, argsCb);
                // The id captured at Start is used, not the current counter.
                RaiseResultEvent(_ResultEvent, new ResultEventArgs(ex, id.ToString()));
            }//catch
            catch (Exception ex)
            {
                // Covers everything else, such as an invalid Timer period or a URI whose request
                // type is not HttpWebRequest.
                TraceException(" RequestThread handled Except. ", ex);
                RaiseResultEvent(_ResultEvent, new ResultEventArgs(false
                                                                  , EndHttpRequestReason.Excep
                                                                  , id.ToString()
                                                                  , DownloadResultError.UnknownError));
            }//catch
            finally
            {
                // Disposing the timer first keeps it from firing after the events below are gone;
                // a callback already running is handled by the null and ObjectDisposedException
                // checks in _timer_TimeoutCb.
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
                // Aborts the request and closes the response and stream, which also ends any read
                // still pending after Stop or a timeout.
                if (_myRequestState != null)
                {
                    _myRequestState.Dispose();
                    _myRequestState = null;
                }
                // Nulling this is the signal Start checks before allowing another request.
                if (_heventTerminateThread != null)
                {
                    _heventTerminateThread.Close();
                    _heventTerminateThread = null;
                }
                if (_HTTPRequestAllDone != null)
                {
                    _HTTPRequestAllDone.Close();
                    _HTTPRequestAllDone = null;
                }
                // Handlers are dropped so the next Start must supply its own and the callers'
                // objects are not kept alive.
                _WebCBEvent = null;
                _ResultEvent = null;

            }//finally
        }//RequestThread
        /// <summary>
        /// Builds the request from the current property values, so changing properties while a
        /// request runs affects only later requests. It ends by starting the asynchronous response
        /// with the shared RequestState.
        /// </summary>
        private void InitRequestAndBeginResponse(String id, System.Uri ReqUri, InternetProxySettings UserProxySettings)
        {
            // A fresh RequestState per request; RespCallback and ReadCallBack get it back through
            // AsyncState.
            _myRequestState = new RequestState();
            _myRequestState.dateTimeStart = DateTime.Now;
            // The cast requires an http or https URI; other schemes throw InvalidCastException,
            // reported as UnknownError by RequestThread.
            HttpWebRequest myHttpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(ReqUri);
            // assign the web request to the request state object
            _myRequestState.request = myHttpWebRequest;
            //set initial state
            _myRequestState.ResultEventArgs = null;
            _myRequestState.RequestCounter = id.ToString();

            // Method becomes the verb text through the enum name, so GET and POST map directly.
            myHttpWebRequest.KeepAlive = KeepAlive;
            if (UserAgent != null)
                myHttpWebRequest.UserAgent = UserAgent;
            myHttpWebRequest.Method = Method.ToString();
            myHttpWebRequest.AllowAutoRedirect = AllowAutoRedirect;
            // WebHeaderCollection enumerates header names, and the indexer returns the value,
            // comma-joined if a name has several.
            if (AdditionalHeaders != null)
            {
                foreach (string hdr in AdditionalHeaders)
                {
                    try
                    {
                        myHttpWebRequest.Headers.Add(hdr, AdditionalHeaders[hdr]);
                    }
                    catch (Exception ex)
                    {
                        TraceException($"InitRequestAndBeginResponse: could not add additional header {hdr.ToString()}, Exception: ",ex);
                    }
                }
            }

            _myRequestState.bDebugHTTPReqquest = _bDebugHTTPReqquest;
            // Proxy setup is skipped if Stop came in while the request was being built; the
            // request is still sent afterwards.
            if (!_heventTerminateThread.WaitOne(0, false))
            {
                // Precedence: DontUseProxy first, then UseSystemDefaultProxy; otherwise the
                // caller's UserProxySettings decide, and a null UserProxySettings leaves the
                // default proxy in place.
                if (DontUseProxy)
                {
                    myHttpWebRequest.Proxy = null;
                }
                else
                {
                    if (!UseSystemDefaultProxy)
                    {
                        if (UserProxySettings != null)
                        {
                            // Snapshot of the caller's settings taken before GenerateWebProxy4
                            // runs, so any change it makes can be detected by comparing string
                            // forms.
                            InternetProxySettings oldProxy = new InternetProxySettings();
                            oldProxy.AutoconfigUrl = UserProxySettings.AutoconfigUrl;
                            oldProxy.AutoDiscoveryFlags = UserProxySettings.AutoDiscoveryFlags;
                            oldProxy.Flags = UserProxySettings.Flags;
                            oldProxy.UseSameServerForAllProtocols = UserProxySettings.UseSameServerForAllProtocols;
                            oldProxy.ProxyServer = UserProxySettings.ProxyServer;
                            oldProxy.ProxyServerHttp = UserProxySettings.ProxyServerHttp;
                            oldProxy.ProxyServerHttps = UserProxySettings.ProxyServerHttps;
                            oldProxy.ProxyServerFtp = UserProxySettings.ProxyServerFtp;
                            oldProxy.ProxyServerSocks = UserProxySettings.ProxyServerSocks;
                            oldProxy.ProxyBypass = UserProxySettings.ProxyBypass;
                            oldProxy.UseLocalBypass = UserProxySettings.UseLocalBypass;
                            oldProxy.AutoconfigSecondaryUrl = UserProxySettings.AutoconfigSecondaryUrl;
                            oldProxy.AutoconfigReloadDelayMins = UserProxySettings.AutoconfigReloadDelayMins;
                            oldProxy.AutoconfigLastDetectTime = UserProxySettings.AutoconfigLastDetectTime;
                            oldProxy.AutoconfigLastDetectUrl = UserProxySettings.AutoconfigLastDetectUrl;
                            oldProxy.LastError = UserProxySettings.LastError;

                            // Builds the proxy for this URI from the caller's settings.
                            IWebProxy proxy = UserProxySettings.GenerateWebProxy4(ReqUri);
                            myHttpWebRequest.Proxy = proxy;
                            // ProxyEvent is raised only when the settings' string form changed
                            // during proxy generation; its args carry LastError.
                            if (oldProxy.ToString() != UserProxySettings.ToString())
                            {
                                try { RaiseProxyEvent(new ProxyEventArgs(UserProxySettings.LastError)); }
                                catch (Exception) { }
                            }
                        }
                    }
                }
            }
            // Applied to the ServicePoint shared by every request to the same host, not just this
            // one.
            if (ServicePoint_ConnectionLimit != 0)
            {
                myHttpWebRequest.ServicePoint.ConnectionLimit = ServicePoint_ConnectionLimit;
            }
            //post string-data writing
            if ((!_heventTerminateThread.WaitOne(0, false))
                && (_postData != null))
            {
                // The body is written synchronously on this thread before the response is
                // requested, so a slow upload is bounded only by the timeout timer.
                myHttpWebRequest.ContentLength = _postData.Length;
                myHttpWebRequest.ContentType = ContentType;
                Stream requestStream = myHttpWebRequest.GetRequestStream();
                requestStream.Write(_postData, 0, _postData.Length);
                requestStream.Close();
            }
            // Returns at once; RespCallback runs on a thread-pool thread when headers arrive or
            // the request fails.
            myHttpWebRequest.BeginGetResponse(new AsyncCallback(RespCallback), _myRequestState);
        }
       
        /// <summary>
        /// Callers must have checked that no request is running, because it overwrites both events
        /// and both handler fields unconditionally.
        /// </summary>
        private bool StartRequestThread(WebCBEventHandler webCB,
                 ResultEventHandler resultEvent,
                 String id,
                 System.Uri ReqUri,
                 InternetProxySettings UserProxySettings
                  )
        {//Start
            bool bRet = false;
            try
            {
                // Both events exist before the thread starts, since RequestThread waits on them
                // immediately.
                _heventTerminateThread = new ManualResetEvent(false);
                _HTTPRequestAllDone = new ManualResetEvent(false);
                _WebCBEvent = webCB;
                _ResultEvent = resultEvent;
                // The thread is not marked as background, so it keeps the process alive until the
                // request ends.
                Thread thReq = new Thread(new ThreadStart(() =>
                     {
                        this.RequestThread(id, ReqUri, UserProxySettings);// pass in requestId, id is for relativ events only
                     }
                     ));
                // The thread name is the caller id followed by "Rq", to tell request threads
                // apart.
                thReq.Name = _CallerID + "Rq";
                thReq.Start();
                bRet = true;
            }//try
            catch (Exception ex)
            {
                // Here the failure result is raised synchronously on the calling thread, unlike
                // the delayed results in Start.
                TraceException("StartRequest handled Except. http request", ex);
                RaiseResultEvent(resultEvent, new ResultEventArgs(false
                                                                , EndHttpRequestReason.Excep
                                                                , id.ToString()
                                                                , DownloadResultError.UnknownError));
            }
            return bRet;
        }
        /// <summary>
        /// Folds the download outcome into system error codes. Success and StopSucceeded become
        /// SUCCESS, and WebException and Timeout both become host-unreachable, so callers cannot
        /// tell those two apart from the code alone.
        /// </summary>
        public static SystemErrorCodes DownloadResultError2SystemErrorCode(DownloadResultError ec)
        {
            SystemErrorCodes syserr = SystemErrorCodes.SUCCESS;
            switch (ec)
            {
                case DownloadResultError.Success:
                    syserr = SystemErrorCodes.SUCCESS;
                    break;
                // Every WebException, including HTTP error statuses such as 404, maps here;
                // NotFound is not produced by this class itself.
                case DownloadResultError.WebException:
                    syserr = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
                    break;
                case DownloadResultError.Timeout:
                    syserr = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
                    break;
                case DownloadResultError.NotFound:
                    syserr = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
                    break;
                case DownloadResultError.NoInet:
                    syserr = SystemErrorCodes.ERROR_NO_NETWORK;
                    break;
                case DownloadResultError.NullReference:
                    syserr = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                    break;
                // StopSucceeded is the normal outcome of a fully read response.
                case DownloadResultError.StopSucceeded:
                    syserr = SystemErrorCodes.SUCCESS;
                    break;
                case DownloadResultError.CallerBreak:
                    syserr = SystemErrorCodes.ERROR_CANCELLED;
                    break;
                case DownloadResultError.UnknownError:
                    syserr = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    break;
                // Covers values cast from integers outside the enum.
                default:
                    syserr = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    break;
            }//switch
            return syserr;
        }//DownloadResultError2SystemErrorCode


        /// <summary>
        /// Calls survive compilation because this file defines DEBUGOUT at the top.
        /// </summary>
        [Conditional("DEBUGOUT")]
        private void DebugOut(string str)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("HtRq<");
            sb.Append(_CallerID);
            sb.Append(">");
            sb.Append(str);
            OutputHelper.WriteLine(sb.ToString());   
       }
        /// <summary>
        /// Only the exception's message is logged, without its type or stack trace.
        /// </summary>
        [Conditional("DEBUGOUT")]
        private void TraceException(string str, Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("HtRq<");
            sb.Append(_CallerID);
            sb.Append(">");
            sb.Append(str);
            sb.Append(ex.Message.ToString());
            OutputHelper.WriteLine(sb.ToString());
       }
        /// <summary>
        /// Calls are compiled only where EXT_DEBUGOUT is defined; this file does not define it.
        /// </summary>
        [Conditional("EXT_DEBUGOUT")]
        private void ExtDebugout(string str)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("HttpRequest<");
            sb.Append(_CallerID);
            sb.Append(">");
            sb.Append(str);
            OutputHelper.WriteLine(sb.ToString());
 
        }

        /// <summary>
        /// Feststellen ob das WebResult über einen Proxyserver abgefragt wurde
        /// </summary>
        /// <param name="req">erstellter Http-Request</param>
        /// <returns>true wenn über Proxyserver läuft</returns>
        public bool IsResultViaProxy(System.Net.HttpWebRequest req)
        {
            // Any exception, including a null req, yields false.
            bool bRet = false;
            try
            {
                // Any non-null Proxy counts as via-proxy, even one that would bypass this URI.
                if (req.Proxy != null)
                    bRet = true;
                else
                {
                    // With no proxy object on the request, the process-wide default decides, based
                    // on whether it bypasses the request's URI.
                    IWebProxy defProxy = WebRequest.DefaultWebProxy;
                    if (defProxy != null && req != null)
                    {
                        if (false == defProxy.IsBypassed(req.RequestUri))
                            bRet = true;
                        else
                            bRet = false;
                    }
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }//_IsResultViaProxy

        /// <summary>
        /// Per-request state passed to the asynchronous callbacks through AsyncState and disposed
        /// by RequestThread when the request ends.
        /// </summary>
        private class RequestState : IDisposable
        {
            /// <summary>
            /// Collects the decoded response body across all reads; the progress callback sees this
            /// same instance.
            /// </summary>
            internal System.Text.StringBuilder requestData;
            /// <summary>
            /// Reused for every BeginRead, which is safe only because reads are chained one after
            /// another.
            /// </summary>
            internal byte[] bufferRead;
            /// <summary>
            /// Created lazily on the first body chunk, so it persists across chunks within one
            /// request.
            /// </summary>
            internal Decoder decoder;
            internal WebRequest request;
            internal WebResponse response;
            internal Stream responseStream;
            internal bool bDebugHTTPReqquest;
            /// <summary>
            /// Outcome to report when the done event is set; null means report a failure.
            /// </summary>
            internal ResultEventArgs ResultEventArgs;
            /// <summary>
            /// Holds the request's id string as produced by Start.
            /// </summary>
            internal string RequestCounter;//our own id, Summing up each StartRequest call
            internal DateTime dateTimeStart;
            private volatile bool _disposed;
    
            /// <summary>
            /// decoder, response and ResultEventArgs are not set here and start null.
            /// </summary>
            internal RequestState()
            {//ctor
                bDebugHTTPReqquest = false;
                bufferRead = new byte[BUFFER_SIZE];
                requestData = new StringBuilder("");
                request = null;
                responseStream = null;
                RequestCounter = string.Empty;
                dateTimeStart = DateTime.MinValue;
            }

            public void Dispose()
            {//Dispose
                Dispose(true);
                GC.SuppressFinalize(this);
            }//Dispose

            /// <summary>
            /// Aborting the request first interrupts any pending response or read, then stream and
            /// response are closed. Each field is nulled so repeated cleanup is harmless.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {//disposing
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // The finalizer path skips all of this, because these objects are managed.
                        if (request != null)
                        {
                            request.Abort();
                            request = null;
                        }
                        if (responseStream != null)
                        {
                            responseStream.Close();
                            responseStream = null;
                        }
                        if (response != null)
                        {
                            response.Close();
                            response = null;
                        } 
                        bufferRead = null;
                    }

                    _disposed = true;
                }
 
            }//disposing

            // Use C# destructor syntax for finalization code.
            // This destructor will run only if the Dispose method 
            // does not get called.
            // It gives your base class the opportunity to finalize.
            // Do not provide destructors in types derived from this class.
            ~RequestState()
            {
                // Do not re-create Dispose clean-up code here.
                // Calling Dispose(false) is optimal in terms of
                // readability and maintainability.
                Dispose(false);
            }
        }
    };


}//ns
