/*
 * Wraps one HttpRequest at a time and reports its outcome through InpixResult: whether it
 * succeeded and whether the answer came through an HTTP proxy. Proxy errors from the request are
 * relayed through InpixProxyChange. Start stops any earlier request and builds a new one under
 * _lock_HttpRequest, records the send time and passes two private callbacks to it. The content
 * callback checks the content type and records proxy use. The result callback raises InpixResult
 * and then calls Stop, which disposes the request. Defining DEBUG_OUT here keeps the Debugout
 * calls compiled in.
 */
#define DEBUG_OUT

using System;
using System.Net;

namespace Fendavel.MSystemHlp.Web
{
    public class InpixRequest : IDisposable
    {
        #region Public Members
        public delegate void InpixProxyChangeEventHandler(object sender, ProxyChangeEventArgs e);
        public event InpixProxyChangeEventHandler InpixProxyChange;
        /// <summary>
        /// Copies the event to a local so a handler removed between the null check and the call
        /// cannot cause a null invocation; handler exceptions are caught and only logged.
        /// </summary>
        private void RaiseInpixProxyChange(InternetProxySettings.Error error, InternetProxySettings userProxySettings)
        {
            InpixProxyChangeEventHandler handler = InpixProxyChange;
            try
            {
                if (handler != null)
                {
                    handler(this, new ProxyChangeEventArgs(error, userProxySettings));
                }
            }
            catch (Exception e)
            {
                Debugout(String.Format("RaiseInpixProxyChange Exception: {0}", e.ToString()));
            }
        }

        public class ProxyChangeEventArgs : EventArgs
        {
            public readonly InternetProxySettings.Error Error;
            public readonly InternetProxySettings UserProxySettings;

            public ProxyChangeEventArgs(InternetProxySettings.Error error, InternetProxySettings userProxySettings)
            {
                this.Error = error;
                this.UserProxySettings = userProxySettings;
            }
        }

        public delegate void InpixResultEventHandler(object sender, InpixResultEventArgs e);
        public event InpixResultEventHandler InpixResult;
        /// <summary>
        /// Same pattern as RaiseInpixProxyChange; when the result arguments are null, the caller
        /// passes "0" as requestCounter.
        /// </summary>
        private void RaiseInpixResult(bool found, bool OnlineViaHTTPProxy, HttpRequest.EndHttpRequestReason reason, string requestCounter, DateTime requestSendTime)
        {
            InpixResultEventHandler handler = InpixResult;
            try
            {
                if (handler != null)
                {
                    handler(this, new InpixResultEventArgs(found, OnlineViaHTTPProxy, reason, requestCounter, requestSendTime));
                }
            }
            catch (Exception e)
            {
                Debugout(String.Format("RaiseInpixResult Exception: {0}", e.ToString()));
            }
        }

        public class InpixResultEventArgs : EventArgs
        {
            public readonly bool Found;
            public readonly bool OnlineViaHTTPProxy;
            public readonly HttpRequest.EndHttpRequestReason Reason;
            public readonly string RequestCounter;
            public readonly DateTime RequestSendTime;

            internal InpixResultEventArgs(bool found, bool onlineViaHTTPProxy, HttpRequest.EndHttpRequestReason reason, string requestCounter, DateTime requestSendTime)
            {
                Found = found;
                OnlineViaHTTPProxy = onlineViaHTTPProxy;
                Reason = reason;
                RequestCounter = requestCounter;
                RequestSendTime = requestSendTime;
            }
        }

        /// <summary>
        /// In seconds and copied into each new HttpRequest by Start, so a change takes effect only
        /// on the next Start; both constructors default it to 12.
        /// </summary>
        public int ReadTimeout { get; set; }
        /// <summary>
        /// Copied to HttpRequest.RequestCounterValue on each Start.
        /// </summary>
        public int RequestCounter { get; set; }

        /// <summary>
        /// Has its own lock because HttpRequest_ProxyEvent reads it on the request's callback
        /// thread while other threads may set it; Start reads it once per request.
        /// </summary>
        public InternetProxySettings UserProxySettings
        {
            get
            {
                lock (_lock_UserProxySettings)
                {
                    return _UserProxySettings;
                }
            }

            set
            {
                lock (_lock_UserProxySettings)
                {
                    _UserProxySettings = value;
                }
            }
        }
        /// <summary>
        /// Holds DateTime.MinValue until the first Start, then the local time taken just before
        /// each request starts.
        /// </summary>
        public DateTime RequestSendTime
        {
            get
            {
                return _requestSendTime;
            }
        }

        #endregion Public Members

        #region Private and Protected Members
        private HttpRequest _HttpRequest;

        /// <summary>
        /// Serializes Start, Stop and the proxy check in the content callback, since all three read
        /// or replace _HttpRequest.
        /// </summary>
        object _lock_HttpRequest = new object();
        /// <summary>
        /// Reset to false by each Start and set only by the content callback, so it stays false if
        /// that callback never reaches the proxy check.
        /// </summary>
        private bool _OnlineViaHTTPProxy;

        object _lock_UserProxySettings = new object();
        private InternetProxySettings _UserProxySettings;

        DateTime _requestSendTime = DateTime.MinValue;
        #endregion Private and Protected Members

        #region Constructor, Dispose
        public InpixRequest(int requestCounter)
        {
            ReadTimeout = 12;
            this.RequestCounter = requestCounter;
        }

        public InpixRequest()
        {
            ReadTimeout = 12;
            this.RequestCounter = 0;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private volatile bool _disposed;

        /// <summary>
        /// Detaches the proxy handler before disposing the request; the finalizer path (disposing
        /// false) touches no managed objects.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_HttpRequest != null)
                    {
                        _HttpRequest.ProxyEvent -= HttpRequest_ProxyEvent;
                        _HttpRequest.Dispose();
                        _HttpRequest = null;
                    }
                }
                _disposed = true;
            }
        }

        ~InpixRequest()
        {
            Dispose(false);
        }
        #endregion Constructor, Dispose

        private HttpRequest.WebCBRet HttpRequest_WebCBEvent(
            object sender, HttpRequest.WebCBEventArgs args)
        {
            HttpRequest.WebCBRet ret_val = HttpRequest.WebCBRet.StopSucceeded;

            // Once disposed, the callback answers StopFailed without touching the request.
            if (_disposed)
            {
                return HttpRequest.WebCBRet.StopFailed;
            }
            // Only an unread response is type-checked, and the check is a substring match:
            // "text/html" fails, while "image/gif" with extra parameters passes.
            if (args.IsResponseNotRead && !args.Response.ContentType.Contains("image/gif"))
            {
                Debugout("RespCallback. ContentType of Response not expected: " + args.Response.ContentType.ToString());
                ret_val = HttpRequest.WebCBRet.StopFailed;
            }
            else
            {
                try
                {
                    lock (_lock_HttpRequest)
                    {
                        // If Stop has already set _HttpRequest to null, the resulting exception is
                        // caught and logged, and _OnlineViaHTTPProxy keeps its earlier value.
                        _OnlineViaHTTPProxy = _HttpRequest.IsResultViaProxy((HttpWebRequest)args.Request);
                    }
                }
                catch (Exception e)
                {
                    Debugout(String.Format("HttpRequest_WebCBEvent Exception: {0}", e.ToString()));
                }
            }
            return ret_val;
        }

        private void HttpRequest_ResultEvent(object sender, HttpRequest.ResultEventArgs args)
        {
            // Results that arrive after Dispose are dropped without raising InpixResult.
            if (_disposed)
            {
                return;
            }
            // Null arguments are reported as not found, with reason undef and counter "0".
            if (args == null)
            {
                RaiseInpixResult(false, _OnlineViaHTTPProxy, HttpRequest.EndHttpRequestReason.undef, "0", _requestSendTime);
            }
            else
            {
                RaiseInpixResult(args.Success, _OnlineViaHTTPProxy, args.Reason, args.RequestCounter, _requestSendTime);
            }
            // Runs after the event so handlers see the result before the request that raised it is
            // stopped and disposed.
            Stop();
        }

        private void HttpRequest_ProxyEvent(object sender, HttpRequest.ProxyEventArgs args)
        {
            // Pairs the request's proxy error with the current user proxy settings.
            RaiseInpixProxyChange(args.Error, UserProxySettings);
        }

        /// <summary>
        /// Start the HttpRequest
        /// </summary>
        /// <returns></returns>
        public bool Start(IInpixRequestCB iInpixRequestCB, Uri uri, string Label, string ProgName)
        {
            bool ret_val = false;
            lock (_lock_HttpRequest)
            {
                // Monitor locks are reentrant, so Stop can take _lock_HttpRequest again here. Any
                // earlier request is stopped and disposed, keeping at most one live.
                Stop();
                _HttpRequest = new HttpRequest();
                // For example, ProgName "Tool" and Label "A" give "Mozilla/4.0 (compatible; Tool
                // A)".
                _HttpRequest.UserAgent = String.Format("Mozilla/4.0 (compatible; {0} {1})", ProgName, Label);
                _HttpRequest.RequestCounterValue = RequestCounter;
                _HttpRequest.ServicePoint_ConnectionLimit = 20;
                _HttpRequest.ReadTimeout = ReadTimeout;     // number of seconds to wait for the response
                _HttpRequest.KeepAlive = false;
                _HttpRequest.ProxyEvent += HttpRequest_ProxyEvent;
                // With a null callback, UseSystemDefaultProxy keeps HttpRequest's own default;
                // otherwise IsRasOnline decides it.
                if (iInpixRequestCB != null)
                {
                    _HttpRequest.UseSystemDefaultProxy = iInpixRequestCB.IsRasOnline();
                }
                _OnlineViaHTTPProxy = false;
                // Taken before Start, so every InpixResult for this request reports this time.
                _requestSendTime = System.DateTime.Now;
                ret_val = _HttpRequest.Start(      // if returns false -> no request will be made
                   HttpRequest_WebCBEvent, HttpRequest_ResultEvent, Label, uri, UserProxySettings);
            }
            return ret_val;
        }

        public void Stop()
        {
            lock (_lock_HttpRequest)
            {
                // Does nothing when no request exists, so repeated calls, including the one from
                // HttpRequest_ResultEvent, are harmless. The handler is detached first so proxy
                // events raised while stopping are not forwarded.
                if (_HttpRequest != null)
                {
                    _HttpRequest.ProxyEvent -= HttpRequest_ProxyEvent;
                    _HttpRequest.Stop();
                    _HttpRequest.Dispose();
                    _HttpRequest = null;
                }
            }
        }

        [System.Diagnostics.Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("ii: " + str);
        }
    }
}
