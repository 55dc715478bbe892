using System;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

using Fendavel.MSystemHlp.OS;

namespace Fendavel.MSystemHlp.Web
{
    public class HttpSession : IDisposable
    {
        #region PRIVATE_MEMBERS

        private AutoResetEvent m_navigCompleteMutex = new AutoResetEvent(false);
        private HttpFile m_httpFile;
        private object m_RequestEngineLock = new object();
        private HttpRequest m_req = null;
        private string m_label;
        private volatile bool _disposed;

        #endregion PRIVATE_MEMBERS

        #region DISPOSABLE_IMPLEMENTATION

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {

                    if (m_req != null)
                    {
                        m_req.Dispose();
                        m_req = null;     // used to assure thread safety
                    }

                    if (m_navigCompleteMutex != null)
                    {
                        m_navigCompleteMutex.Close();
                        m_navigCompleteMutex = null;
                    }
                }

                this._disposed = true;
            }
        }

        ~HttpSession()
        {
            Dispose(false);
        }

        #endregion DISPOSABLE_IMPLEMENTATION

        #region NAVIGATION_CALLBACK

        /// <summary>
        /// Interface for Callback function on OnNavigate.
        /// </summary>
        public interface ISessionNavigateCB
        {
            void OnNavigate_PreRequest(HttpFile httpFile);
            void OnNavigate_PostRequest(HttpFile httpFile);
        }
        private ISessionNavigateCB m_pcSessionNavigateCB = null;
        private void SignalNavigate_PreRequest(HttpFile httpFile)
        {
            if (m_pcSessionNavigateCB != null)
            {
                m_pcSessionNavigateCB.OnNavigate_PreRequest(httpFile);
            }
        }
        private void SignalNavigate_PostRequest(HttpFile httpFile)
        {
            if (m_pcSessionNavigateCB != null)
            {
                m_pcSessionNavigateCB.OnNavigate_PostRequest(httpFile);
            }
        }

        /// <summary>
        /// Optional call before StartNavigate method to set the callback
        /// that is notified before and after the request is started.
        /// </summary>
        /// <param name="pcSessionNavigateCB">Pointer to the class implementing \c ISessionNavigateCB</param>
        public void SetSessionNavigateCB(ISessionNavigateCB pcSessionNavigateCB)
        {
            m_pcSessionNavigateCB = pcSessionNavigateCB;
        }
        #endregion NAVIGATION_CALLBACK

        #region NAVIGATION_RESULT

        /// <summary>
        /// Interface for Callback functions on succeeding and failing remote results.
        /// </summary>
        public delegate void HttpSessionResultEventHandler(object sender, HttpSessionResultEventArgs e);
        public event HttpSessionResultEventHandler HttpSessionResult;
        internal void RaiseHttpSessionResult(bool bSuccess, string strLabel, HttpFile httpFile)
        {
            HttpSessionResultEventHandler HttpResult = this.HttpSessionResult;
            try
            {
                if (HttpResult != null)
                {
                    HttpResult(this, new HttpSessionResultEventArgs(bSuccess, strLabel, httpFile));
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Parameters passed to the callback function on succeeding remote result.
        /// </summary>
        public class HttpSessionResultEventArgs : EventArgs
        {
            public readonly bool Success;
            public readonly string Label;
            public readonly HttpFile HttpFile;

            internal HttpSessionResultEventArgs(bool bSuccess, string strLabel, HttpFile httpFile)
            {
                Success = bSuccess;
                Label = strLabel;
                this.HttpFile = httpFile;
            }
        }

        #endregion NAVIGATION_RESULT
        #region PUBLIC_METHODS

        /// <summary>
        /// Start a web request
        /// </summary>
        /// <param name="nVerb"><see cref="HttpRequest.HTTP_VERB"/></param>
        /// <param name="strUrl">Standard URL string</param>
        /// <param name="strUserAgent">Setting string of user-agent-header</param>
        /// <param name="strLabel">Setting label of this request</param>
        /// <param name="contentType"></param>
        /// <param name="postData"></param>
        /// <param name="additionalHeaders"></param>
        /// <param name="ReadTimeout">Timeout of request [sec]</param>
        /// <param name="proxySettings">InternetProxySettings if used</param>
        /// <param name="bDontUseProxy">dont use it/them</param>
        /// <returns><see cref="SystemErrorCodes"/></returns>
        public SystemErrorCodes StartNavigate(HttpRequest.HTTP_VERB nVerb, string strUrl, string strUserAgent, string strLabel,
            string contentType, byte[] postData, WebHeaderCollection additionalHeaders, int ReadTimeout, InternetProxySettings proxySettings, bool bDontUseProxy, Encoding responseCharset, bool keepAlive = true)
        {
            SystemErrorCodes ret_val = SystemErrorCodes.SUCCESS;
            if (string.IsNullOrEmpty(strUrl))
            {
                ret_val = SystemErrorCodes.ERROR_INVALID_ADDRESS;
            }
            else
            {
                Uri uri;
                if (false == ConvertToUri(strUrl, out uri))
                {
                    ret_val = SystemErrorCodes.ERROR_INVALID_ADDRESS;
                }
                else
                {
                    if (ReadTimeout < 0)
                    {
                        ret_val = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                    }
                    else
                    {
                        bool bResult = false;
                        if (m_req == null)
                        {
                            bResult = Monitor.TryEnter(m_RequestEngineLock);
                        }
                        if ((m_req == null) && (bResult))
                        // since m_req != null means a client navigation is ongoing, we only proceed if it is null
                        {
                            m_req = new HttpRequest();
                            m_httpFile = new HttpFile();
                            m_label = strLabel;
                            m_req.UserAgent = strUserAgent;
                            m_req.AllowAutoRedirect = false;
                            m_req.Method = nVerb;
                            m_req.ReadTimeout = ReadTimeout;     // number of seconds to wait for the response
                            m_req.ContentType = contentType;
                            m_req.PostDataRaw = postData;
                            m_req.AdditionalHeaders = additionalHeaders;
                            m_req.DontUseProxy = bDontUseProxy;
                            m_req.ResponseCharset = responseCharset;
                            m_req.KeepAlive = keepAlive;

                            SignalNavigate_PreRequest(m_httpFile);
                            if (false == m_req.Start(      // if returns false -> no request will be made
                               new HttpRequest.WebCBEventHandler(this.WebCBEventHandler), new HttpRequest.ResultEventHandler(this.ResultEventHandler), strLabel, uri, proxySettings))
                            {
                                ret_val = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
                                m_req.Dispose();
                                m_req = null;
                            }
                            SignalNavigate_PostRequest(m_httpFile);

                        }
                        else
                        {
                            ret_val = SystemErrorCodes.ERROR_OPEN_FILES;
                        }
                        if (bResult)
                        {
                            Monitor.Exit(m_RequestEngineLock);
                        }
                    }
                }
            }
            return ret_val;
        }

        /// <summary>
        /// Stop Request
        /// </summary>
        public void StopNavigate()
        {
            HttpRequest req = Interlocked.Exchange(ref m_req, null);     // used to assure thread safety
            if (req != null)
            {
                req.Dispose();
            }
        }
        /// <summary>
        /// Start a web request and wait until both success or error are reported. 
        /// </summary>
        /// <returns><see cref="HttpFile"/> HttpFile.NavigateCode is the value of an enum of type 
        /// <see cref="SystemErrorCodes"/></returns>       
        public HttpFile Navigate(HttpRequest.HTTP_VERB nVerb, string strUrl, string strUserAgent, string strLabel,
            string contentType, byte[] postData, WebHeaderCollection additionalHeaders, int ReadTimeout, InternetProxySettings proxySettings, bool bDontUseProxy, Encoding responseCharset, bool keepAlive = true)
        {
            HttpFile httpFile = new HttpFile();
            httpFile.StatusCode = HttpStatusCode.BadRequest;
            httpFile.IsFinished = true;

            if ((m_req == null) && (Monitor.TryEnter(m_RequestEngineLock)))
            {
                // since m_req != null means a client navigation is ongoing, we only proceed if it is null
                if (m_navigCompleteMutex != null)
                {
                    m_navigCompleteMutex.Reset();
                }
                else
                {
                    m_navigCompleteMutex = new AutoResetEvent(false);
                }

                HttpSessionResult += HttpRequestResult;   // subscribe to the result event

                httpFile.NavigateCode = StartNavigate(nVerb, strUrl, strUserAgent, strLabel, contentType, postData, additionalHeaders, ReadTimeout,
                     proxySettings, bDontUseProxy, responseCharset, keepAlive);

                if (httpFile.NavigateCode == SystemErrorCodes.SUCCESS)
                {
                    try
                    {
                        if (m_navigCompleteMutex != null)
                        {
                            TimeSpan TimeOut = new TimeSpan(0, 0, ReadTimeout + 10);
                            if (false == m_navigCompleteMutex.WaitOne(TimeOut, false))
                            {
                                httpFile.NavigateCode = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
                            }
                            else
                            {
                                httpFile = m_httpFile;
                            }
                        }
                        else
                        {
                            httpFile.NavigateCode = SystemErrorCodes.ERROR_INVALID_HANDLE;
                        }
                    }

                    catch (ArgumentNullException)
                    {
                        httpFile.NavigateCode = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                    }
                    catch (NotSupportedException)
                    {
                        httpFile.NavigateCode = SystemErrorCodes.ERROR_INVALID_STATE;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        httpFile.NavigateCode = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                    }
                    catch (AbandonedMutexException)
                    {
                        httpFile.NavigateCode = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    }
                    catch (ArgumentException)
                    {
                        httpFile.NavigateCode = SystemErrorCodes.ERROR_INVALID_PARAMETER;
                    }
                    catch (InvalidOperationException)
                    {
                        httpFile.NavigateCode = SystemErrorCodes.ERROR_INVALID_STATE;
                    }
                }
                Monitor.Exit(m_RequestEngineLock);
            }
            else
            {
                httpFile.NavigateCode = SystemErrorCodes.ERROR_OPEN_FILES;
            }

            HttpSessionResult -= HttpRequestResult;   // unsubscribe

            return httpFile;
        }
        #endregion PUBLIC_METHODS

        #region PRIVATE_METHODS

        private void HttpRequestResult(object sender, HttpSessionResultEventArgs e)
        {
            if (m_navigCompleteMutex != null)
            {
                m_navigCompleteMutex.Set();
            }
        }
        private bool ConvertToUri(string strUri, out Uri uri)
        {
            bool ret_val = true;
            uri = null;
            try
            {
                uri = new Uri(strUri);
            }
            catch (ArgumentNullException e)
            {
                Debugout("ArgumentNullException:" + e.Message);
                ret_val = false;
            }
            catch (UriFormatException e)
            {
                Debugout("UriFormatException:" + e.Message);
                ret_val = false;
            }
            return ret_val;
        }
        private HttpRequest.WebCBRet WebCBEventHandler(
                object sender, HttpRequest.WebCBEventArgs args)
        {
            HttpRequest.WebCBRet ret_val = HttpRequest.WebCBRet.Continue;
            try
            {
                if (!args.IsResponseNotRead)        // HEAD, GET, OPTIONS or TRACE response
                {
                    HttpWebResponse resp = (HttpWebResponse)args.Response;
                    if (resp != null)
                    {
                        m_httpFile.StatusCode = resp.StatusCode;
                        m_httpFile.Content = args.RequestReadData.ToString();
                        Debugout(" ==> StatusCode: " + resp.StatusCode + " ");     // HTTP status code such as  HttpStatusCode.OK, HttpStatusCode.Redirect
                    }
                    else
                    {
                        ret_val = HttpRequest.WebCBRet.StopFailed;
                    }
                }
            }
            catch (Exception e)
            {
                Debugout("HttpSession: WebCBEventHandler exception: " + e);
                ret_val = HttpRequest.WebCBRet.StopFailed;
            }
            return ret_val;
        }

        private void ResultEventHandler(object sender, HttpRequest.ResultEventArgs args)
        {
#if DEBUG_OUT
            string strReason = string.Empty;
#endif
            HttpRequest req = Interlocked.Exchange(ref m_req, null);     // used to assure thread safety
            if (req != null)
            {
                req.Dispose();
            }

            m_httpFile.IsFinished = true;
            bool bSuccess = false;
            if (args.Success)
            {
                m_httpFile.NavigateCode = SystemErrorCodes.SUCCESS;
                bSuccess = true;
#if DEBUG_OUT
                strReason = "Success";
#endif
            }
            else
            {
                m_httpFile.WebStatus = args.Status;
                m_httpFile.WebExceptionStatusMessage = args.WebExceptionStatusMessage;

                switch (args.Reason)
                {
                    case HttpRequest.EndHttpRequestReason.Timeout:
                        m_httpFile.NavigateCode = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
#if DEBUG_OUT
                        strReason = "Timeout";
#endif
                        break;
                    case HttpRequest.EndHttpRequestReason.NoNetwork:
                        m_httpFile.NavigateCode = SystemErrorCodes.ERROR_NO_NETWORK;
#if DEBUG_OUT
                        strReason = "NoNetwork";
#endif
                        break;
                    case HttpRequest.EndHttpRequestReason.WebExcep:
                        m_httpFile.NavigateCode = WebExcpStatusToSystemErrorCode(args.Status);
#if DEBUG_OUT
                        strReason = "WebExcep";
#endif
                        break;

                    case HttpRequest.EndHttpRequestReason.undef:
                    case HttpRequest.EndHttpRequestReason.End:
                    case HttpRequest.EndHttpRequestReason.Excep:
                    default:
                        m_httpFile.NavigateCode = SystemErrorCodes.ERROR_INVALID_FUNCTION;
#if DEBUG_OUT
                        strReason = "undef,End,Excep";
#endif
                        break;
                }
#if DEBUG_OUT
                strReason = "\nReason: " + strReason +
                    "\nWebStatus: " + args.Status.ToString() +
                    "\nWebExceptionStatusMessage: " + args.WebExceptionStatusMessage;
#endif
            }

#if DEBUG_OUT
            Debugout("Label: " + args.Label + "; " +
                "ProxyMode: " + args.ProxyMode + "; \n" +
                strReason + "\n" +
                "NavigateCode: " + m_httpFile.NavigateCode.ToString());
#endif

            RaiseHttpSessionResult(bSuccess, m_label, m_httpFile);
        }

        /// <summary>
        /// convert WebExceptionStatus to SystemErrorCode
        /// Note! Problem here is that the WebExceptionStatus do not map exactly onto the SystemError codes so we make an approximation
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private static SystemErrorCodes WebExcpStatusToSystemErrorCode(WebExceptionStatus status)
        {
            SystemErrorCodes ret_val = SystemErrorCodes.SUCCESS;
            switch (status)
            {
                case WebExceptionStatus.CacheEntryNotFound:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_CONNECTION_ABORTED;
                    break;
                case WebExceptionStatus.ConnectFailure:
                    ret_val = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
                    break;
                case WebExceptionStatus.ConnectionClosed:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_CONNECTION_ABORTED;
                    break;
                case WebExceptionStatus.KeepAliveFailure:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_CONNECTION_ABORTED;
                    break;
                case WebExceptionStatus.MessageLengthLimitExceeded:
                    ret_val = SystemErrorCodes.ERROR_MORE_DATA;
                    break;
                case WebExceptionStatus.NameResolutionFailure:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_NAME_NOT_RESOLVED;
                    break;
                case WebExceptionStatus.Pending:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_REQUEST_PENDING;
                    break;
                case WebExceptionStatus.PipelineFailure:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_CONNECTION_ABORTED;
                    break;
                case WebExceptionStatus.ProtocolError:
                    ret_val = SystemErrorCodes.RPC_S_PROTOCOL_ERROR;
                    break;
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_NAME_NOT_RESOLVED;
                    break;
                case WebExceptionStatus.ReceiveFailure:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_CONNECTION_ABORTED;
                    break;
                case WebExceptionStatus.RequestCanceled:
                    ret_val = SystemErrorCodes.ERROR_CANCELLED;
                    break;
                case WebExceptionStatus.RequestProhibitedByCachePolicy:
                    ret_val = SystemErrorCodes.ERROR_ACCESS_DENIED;
                    break;
                case WebExceptionStatus.RequestProhibitedByProxy:
                    ret_val = SystemErrorCodes.ERROR_ACCESS_DENIED;
                    break;
                case WebExceptionStatus.SecureChannelFailure:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_SEC_CERT_CN_INVALID;
                    break;
                case WebExceptionStatus.SendFailure:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_CONNECTION_ABORTED;
                    break;
                case WebExceptionStatus.ServerProtocolViolation:
                    ret_val = SystemErrorCodes.ERROR_HTTP_INVALID_SERVER_RESPONSE;
                    break;
                case WebExceptionStatus.Success:
                    ret_val = SystemErrorCodes.SUCCESS;
                    break;
                case WebExceptionStatus.Timeout:
                    ret_val = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
                    break;
                case WebExceptionStatus.TrustFailure:
                    ret_val = SystemErrorCodes.ERROR_INTERNET_SEC_CERT_CN_INVALID;
                    break;
                case WebExceptionStatus.UnknownError:
                    ret_val = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                    break;
            }
            return ret_val;
        }

        [System.Diagnostics.Conditional("DEBUG_OUT")]
        private void Debugout(string str)
        {
            OutputHelper.WriteLine("web: HttpSession<" + m_label + ">:" + str);
        }

        [System.Diagnostics.Conditional("EXT_DEBUG_OUT")]
        private void ExtDebugout(string str)
        {
            OutputHelper.WriteLine("web: HttpSession<" + m_label + ">:" + str);
        }
        #endregion PRIVATE_METHODS
    }
    public class HttpFile
    {
        public HttpFile()
        {
            this.IsFinished = false;
            this.Content = string.Empty;
        }
        public HttpStatusCode StatusCode { get; set; }
        public SystemErrorCodes NavigateCode { get; set; }
        public WebExceptionStatus WebStatus { get; set; }
        public string WebExceptionStatusMessage { get; set; }
        public string Content { get; set; }
        public bool IsFinished { get; set; }
    }
}
