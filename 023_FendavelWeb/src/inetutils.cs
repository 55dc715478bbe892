/*
 * Runs one HTTP request at a time on a worker thread, over the asynchronous calls of
 * HttpWebRequest, and reports the outcome through two caller delegates. Start stores the delegates
 * and creates the terminate and done events. MakeRequest then checks for a network and, through
 * StartRequest, starts RequestThread. RequestThread arms a one-shot timeout timer and lets
 * InitRequestAndBeginResponse build the request. RespCallback and then a chain of ReadCallBack
 * calls pass a shared RequestState along and signal the done event at the end. RequestThread waits
 * on either event and raises the result, which RaiseResultEvent delivers at most once per request.
 */
using System;
using System.Text;

using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

using Fendavel.OS;
using Fendavel.MSystemHlp.Web;

namespace Fendavel.Web
{
	/// <summary>
	/// An instance keeps a single current RequestState, so a new request can only start once the
	/// previous one has signalled done. The counter's string form tags every event raised for that
	/// request.
	/// </summary>
	public class HttpRequest
	{
    #region Types
    /// <summary>
    /// The handler's return value decides whether the response body is read further or the request
    /// ends at that point.
    /// </summary>
    public delegate HttpRequest.WebCBRet WebCBEventHandler(object sender, WebCBEventArgs args);
		public delegate void ResultEventHandler(object sender, ResultEventArgs args);

		/// <summary>
		/// Continue keeps reading. StopFailed discards the prepared result, so RequestThread
		/// reports Success false with DownloadResultError.Success. StopSucceeded ends the request
		/// but keeps the prepared result.
		/// </summary>
		public enum WebCBRet
		{
			Continue,
			StopFailed,
			StopSucceeded
		}

		public class WebCBEventArgs : System.EventArgs
		{
			/// <summary>
			/// True for the call from RespCallback, made before any body bytes are read. False
			/// after the body is complete, and on the WebException path in RequestThread.
			/// </summary>
			public readonly bool IsResponseNotRead;
			public readonly string RequestCounter;
			public readonly System.Net.WebRequest Request;
			public readonly System.Net.WebResponse Response;
			/// <summary>
			/// This is the same StringBuilder that ReadCallBack appends into, so a handler sees all
			/// text decoded so far; it is empty on the first call.
			/// </summary>
			public readonly System.Text.StringBuilder RequestReadData;

			public WebCBEventArgs(bool isResponseNotRead, string requestCounter, WebRequest request, WebResponse response, StringBuilder requestReadData)
			{
				this.IsResponseNotRead = isResponseNotRead;
				this.RequestCounter = requestCounter;
				this.Request = request;
				this.Response = response;
				this.RequestReadData = requestReadData;
			}
		}

		public class ResultEventArgs : System.EventArgs
		{
			public readonly bool Success;
			public readonly WebExceptionStatus Status;
			public readonly string WebExceptionStatusMessage;
			public readonly EndHttpRequestReason Reason;
			public readonly string RequestCounter;
			public readonly DownloadResultError DownloadError;

			public ResultEventArgs(bool success, string requestCounter, DownloadResultError DownloadresErr)
			{
				Success = success;
				RequestCounter = requestCounter;
				DownloadError = DownloadresErr;
				Reason = EndHttpRequestReason.End;
				Status = WebExceptionStatus.Success;
				WebExceptionStatusMessage = string.Empty;
			}
			/// <summary>
			/// Copies the status and message of the exception and marks the download as
			/// DownloadResultError.WebException.
			/// </summary>
			public ResultEventArgs(WebException ex, string requestCounter)
			{
				RequestCounter = requestCounter;
				Success = false;
				Reason = EndHttpRequestReason.WebExcep;
				Status = ex.Status;
				WebExceptionStatusMessage = ex.Message;
				DownloadError = DownloadResultError.WebException;
			}
			public ResultEventArgs(bool success, EndHttpRequestReason reason, string requestCounter, DownloadResultError DownloadresErr)
			{
				Success = success;
				Reason = reason;
				RequestCounter = requestCounter;
				DownloadError = DownloadresErr;
				WebExceptionStatusMessage = string.Empty;
				Status = WebExceptionStatus.Success;
			}
		}
		#endregion

    #region Internal vars
    /// <summary>
    /// Each BeginRead asks for at most this many bytes. A 3000-byte body needs at least three
    /// reads, plus a final read that returns 0 to end the chain.
    /// </summary>
    const int BUFFER_SIZE = 1024;

    private bool _bDebugHTTPReqquest = false;

		private string _CallerID;

		/// <summary>
		/// Set by Stop and by the timeout callback. It stays set until Start creates a new event,
		/// so StartRequest declines new requests until then.
		/// </summary>
		private ManualResetEvent _heventTerminateThread = null;
		private int _RequestCounter = 0;
		private event WebCBEventHandler WebCBEvent;
		private event ResultEventHandler ResultEvent;
		/// <summary>
		/// Guards _bHasResult, so the timeout timer and RequestThread cannot both deliver a result.
		/// </summary>
		private object _lock_RaiseResult = new object();

		private RequestState _myRequestState;
		private HttpWebRequest _LatestReq;

		private IAsyncResult _asyncResult;
		/// <summary>
		/// Reset when a request starts and set by the callbacks when it ends. MakeRequest reads it
		/// to tell whether the previous request is still running.
		/// </summary>
		private ManualResetEvent _HTTPRequestAllDone = null;



		#endregion

		/// <summary>
		/// The handler is copied to a local first, so it cannot change between the null check and
		/// the call. If the handler throws, or none is set, the result is Continue.
		/// </summary>
		private WebCBRet RaiseWebCBEvent(WebCBEventArgs args)
		{
			WebCBRet ret = WebCBRet.Continue;
			WebCBEventHandler tmpCb = this.WebCBEvent;
			try
			{
				if (tmpCb != null)
					ret = tmpCb(this, args);
			}
			catch (Exception) { }
			return ret;
		}

		/// <summary>
		/// Only the first call after MakeRequest reset _bHasResult reaches the handler; later calls
		/// for the same request are dropped. For example, a timeout result raised first suppresses
		/// the result RequestThread raises afterwards.
		/// </summary>
		private void RaiseResultEvent(ResultEventArgs args)
		{
			lock (this._lock_RaiseResult)
			{
				if (!this._bHasResult)
				{
					ResultEventHandler tmpRes = this.ResultEvent;
					try
					{
						if (tmpRes != null)
							tmpRes(this, args);
					}
					catch (Exception) { }
				}
				this._bHasResult = true; //Raise it only one time.
			}
		}



		
		#region Public Props
    public bool AllowAutoRedirect { get; set; }
    public string UserAgent { get; set; }
    public enum HTTP_VERB { GET, POST };
    public HTTP_VERB Method { get; set; }
    public int ReadTimeout { get; set; }  //in secs
    /// <summary>
    /// ASCIIEncoding turns every non-ASCII character into '?', so PostDataRaw is needed for other
    /// bytes.
    /// </summary>
    public string PostData { set {
        if( value != null )
        {
          ASCIIEncoding enc = new ASCIIEncoding();
          _postData = enc.GetBytes( value );
        }
        else
          _postData = null;
        }
    }

    /// <summary>
    /// Shares its backing field with PostData, so whichever of the two was set last is sent.
    /// </summary>
    public byte[] PostDataRaw { get { return this._postData; } set { this._postData = value; } }
    public bool UseSystemDefaultProxy { get; set; }
    public bool DontUseProxy { get; set; }
    public Encoding ResponseCharset { get; set; }
    public bool KeepAlive { get; set; }
    public string ContentType { get; set; }
    public int RequestCounterValue { get { return _RequestCounter; } set { _RequestCounter = value; } }
    /// <summary>
    /// The default 0 leaves the ServicePoint connection limit unchanged.
    /// </summary>
    public int ServicePoint_ConnectionLimit { get; set; }
    public WebHeaderCollection AdditionalHeaders { get; set; }

		#endregion

    #region Delegates
    public delegate void ProxyEventHandler(object sender, ProxyEventArgs args); 
    public class ProxyEventArgs : System.EventArgs
    {
      public readonly InternetProxySettings.Error Error;
      public ProxyEventArgs( InternetProxySettings.Error error)
      {
        this.Error = error;
      }
    }

    /// <summary>
    /// Raised from InitRequestAndBeginResponse when building the proxy alters the user's proxy
    /// settings.
    /// </summary>
    public event ProxyEventHandler ProxyEvent;

    #endregion

    #region Internal Data
    private bool _bHasResult = false;

    private byte[] _postData = null;
    #endregion



    /// <summary>
    /// Must run before MakeRequest, because the events do not exist until this point. Calling it
    /// again replaces both events, which clears an earlier terminate signal.
    /// </summary>
    public bool Start(WebCBEventHandler webCB, ResultEventHandler resultEvent, string CallerID)
		{
			this.WebCBEvent = webCB;
			this.ResultEvent = resultEvent;
			this._CallerID = CallerID;

			this._heventTerminateThread = new ManualResetEvent(false);
			this._heventTerminateThread.Reset();

			this._HTTPRequestAllDone = new ManualResetEvent(false);
			this._HTTPRequestAllDone.Reset();

			return true;
		}

		/// <summary>
		/// Signals the terminate event. A running RequestThread then aborts the request without
		/// raising a result of its own.
		/// </summary>
		public bool Stop()
		{
      if (_heventTerminateThread != null)
      {
        _heventTerminateThread.Set();
      }
			return true;
		}

    /// <summary>
    /// ReadTimeout 12 gives a 12-second limit, which RequestThread turns into 12000 ms.
    /// </summary>
    public HttpRequest()
		{
			this.UserAgent = null;
			this.Method = HTTP_VERB.GET;
			this.AllowAutoRedirect = true;
			this.ReadTimeout = 12;
			this.PostDataRaw = null;
			this.UseSystemDefaultProxy = false;
			this.DontUseProxy = false;
			this.ResponseCharset = Encoding.UTF8;
			this.KeepAlive = true;
			this.ContentType = "application/x-www-form-urlencoded";
			this.AdditionalHeaders = null;

		}

		/// <summary>
		/// Each call increments the counter, so the third call tags its events "3". Returns true
		/// only if a worker thread was started. When the previous request is still running, it
		/// returns false and raises no event.
		/// </summary>
		public bool MakeRequest(Uri ReqUri, InternetProxySettings UserProxySettings)
		{
			_bHasResult = false;
			bool ret = false;
			this._RequestCounter++;
			string id = this._RequestCounter.ToString();
			try
			{
				bool bNetworkAvail = NetworkInterface.GetIsNetworkAvailable();
				if (bNetworkAvail)
				{		
					// If Start was never called, the done event is null and this line throws
					// NullReferenceException; the catch below reports that as a NullReference
					// result.
					if (this._HTTPRequestAllDone.WaitOne(0, false) || this._LatestReq == null)
						ret = StartRequest(id, ReqUri, UserProxySettings);
				}
				else
				{
					// Without a network, the NoNetwork result arrives about one second later on a
					// background thread, while this method has already returned false.
					new System.Threading.Thread(delegate()
					{
						System.Threading.Thread.Sleep(1000);
						RaiseResultEvent(new ResultEventArgs(false, EndHttpRequestReason.NoNetwork, id.ToString(), DownloadResultError.NoInet));
					})
					{ IsBackground=true, Name = "RaiseResultEvent1"}.Start();
				}
			}
			catch (System.NullReferenceException)
			{
				new System.Threading.Thread(delegate()
				{
					System.Threading.Thread.Sleep(1000);
					RaiseResultEvent(new ResultEventArgs(false, EndHttpRequestReason.Excep, id.ToString(), DownloadResultError.NullReference));
				}){ IsBackground=true, Name = "RaiseResultEvent2" }.Start();
			}
			return ret;
		}

		public void EnableDebugHttpRequest(bool On)
		{
			this._bDebugHTTPReqquest = On;
		}

		/// <summary>
		/// Bundles everything one request needs and travels as AsyncState from BeginGetResponse
		/// through every BeginRead.
		/// </summary>
		private class RequestState
		{
			internal StringBuilder requestData;

			internal byte[] bufferRead;

			internal WebRequest request;

			internal WebResponse response;

			internal Stream responseStream;

			internal Decoder decoder;

			internal bool bDebugHTTPReqquest;

			internal event WebCBEventHandler WebCBEvent;

			/// <summary>
			/// The result prepared by the callbacks. Null tells RequestThread to report a failure.
			/// </summary>
			internal ResultEventArgs ResultEventArgs;
			internal string RequestCounter;
			internal DateTime dateTimeStart;

			internal RequestState(WebCBEventHandler webCB)
			{
				WebCBEvent = webCB;
				bDebugHTTPReqquest = false;

				bufferRead = new byte[BUFFER_SIZE];
				requestData = new StringBuilder("");
				request = null;
				responseStream = null;
				this.RequestCounter = string.Empty;
				this.dateTimeStart = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Starts from a success result. A WebException that still carries a response, such as a
		/// 404 page, replaces it with the exception's result but goes on to the handler and the
		/// body. Without a response, the request ends at once with the WebException result.
		/// </summary>
		private void RespCallback(IAsyncResult asynchronousResult)
		{
			RequestState myRequestState = (RequestState)asynchronousResult.AsyncState;

			myRequestState.ResultEventArgs = new ResultEventArgs(true, EndHttpRequestReason.End, myRequestState.RequestCounter, DownloadResultError.StopSucceeded);

			try
			{
				// End the Asynchronous response.
				WebRequest myHttpWebRequest = myRequestState.request;

				try
				{
					myRequestState.response = myHttpWebRequest.EndGetResponse(asynchronousResult);
				}
				catch (WebException ex)
				{
					// Error 404 is handled in the WebCB
					myRequestState.response = ex.Response;
					myRequestState.ResultEventArgs = new ResultEventArgs(ex, myRequestState.RequestCounter);

					if (ex.Response == null)
					{
						this._HTTPRequestAllDone.Set();
						return;
					}
				}

				// This is the first handler call, made before any body bytes are read.
				WebCBEventArgs eventArgs = new WebCBEventArgs(true, myRequestState.RequestCounter, myHttpWebRequest, myRequestState.response, myRequestState.requestData);
				WebCBRet ret = RaiseWebCBEvent(eventArgs);
				if (WebCBRet.StopFailed == ret)
				{
					myRequestState.ResultEventArgs = null;
					this._HTTPRequestAllDone.Set();
					return; //stop request
				}
				else if (WebCBRet.StopSucceeded == ret)
				{
					this._HTTPRequestAllDone.Set();
					return; //stop request
				}

				Stream responseStream = myRequestState.response.GetResponseStream();
				myRequestState.responseStream = responseStream;

				// Begin reading contents of the response data.
				IAsyncResult asyncResult =
						(IAsyncResult)responseStream.BeginRead(
							myRequestState.bufferRead,
							0,
							BUFFER_SIZE,
							new AsyncCallback(ReadCallBack),
							myRequestState
						);
			}
			catch
			{
				// Any other failure clears the result, so RequestThread reports Success false.
				myRequestState.ResultEventArgs = null;
				this._HTTPRequestAllDone.Set();
			}
		}

		/// <summary>
		/// Each completed read decodes its bytes, appends them and starts the next read; this
		/// continues until a read returns 0. All three handler answers at the end signal done, and
		/// only StopFailed clears the prepared result.
		/// </summary>
		private void ReadCallBack(IAsyncResult asyncResult)
		{
			RequestState myRequestState = (RequestState)asyncResult.AsyncState;
			Stream responseStream = myRequestState.responseStream;

			try
			{
				// Read the response data.
				int read = responseStream.EndRead(asyncResult);


				// data available
				if (read > 0)
				{
					try
					{
						string str;
						Encoding enc = Encoding.UTF8;
						if (this.ResponseCharset != null)
							enc = this.ResponseCharset;
						
                        // Blocks go through one decoder per request, so a multi-byte character split
                        // across two blocks stays whole. ResponseCharset null falls back to
                        // UTF-8.
                        if (myRequestState.decoder == null)
                            myRequestState.decoder = enc.GetDecoder();
                        char[] chars = new char[myRequestState.decoder.GetCharCount(myRequestState.bufferRead, 0, read)];
                        // charCount is used rather than chars.Length to cut the string, so only
                        // the characters actually produced are appended.
                        int charCount = myRequestState.decoder.GetChars(myRequestState.bufferRead, 0, read, chars, 0);
                        str = new string(chars, 0, charCount);

                        // Retrieve the response.
                        myRequestState.requestData.Append(str);

						// read next block of data
						responseStream.BeginRead(
							myRequestState.bufferRead,
							0,
							BUFFER_SIZE,
							new AsyncCallback(ReadCallBack),
							myRequestState
						);
					}
					catch (Exception)
					{
						// A failure while decoding or starting the next read closes the stream and
						// reports a failure.
						responseStream.Close();
						myRequestState.ResultEventArgs = null;
						this._HTTPRequestAllDone.Set();
					}
				}
				// no more data available
				else
				{
					// A read of 0 bytes means the body is complete. The handler is called a second
					// time, now with IsResponseNotRead false.
					responseStream.Close();
					WebCBEventArgs eventArgs = new WebCBEventArgs(false, myRequestState.RequestCounter, myRequestState.request, myRequestState.response, myRequestState.requestData);
					WebCBRet ret = RaiseWebCBEvent(eventArgs);
					if (WebCBRet.StopFailed == ret)
					{
						myRequestState.ResultEventArgs = null;
						this._HTTPRequestAllDone.Set();
					}
					else if (WebCBRet.StopSucceeded == ret)
					{
						this._HTTPRequestAllDone.Set();
					}
					else
					{
						this._HTTPRequestAllDone.Set();
					}
				}
			}
			catch (Exception)
			{
				responseStream.Close();
				myRequestState.ResultEventArgs = null;
				this._HTTPRequestAllDone.Set();
			}
		}

		/// <summary>
		/// Reads the current RequestState, so it throws NullReferenceException until a request has
		/// been built.
		/// </summary>
		public HttpWebRequest GetRequest()
		{
			return (HttpWebRequest)this._myRequestState.request;
		}

		#region first approach without windows message queue
		/// <summary>
		/// Setting the terminate event makes RequestThread abort the request. The Timeout result
		/// raised here wins over any later result for the same request.
		/// </summary>
		private void _timer_TimeoutCb(object state)
		{
      this._heventTerminateThread.Set();
      RaiseResultEvent(new ResultEventArgs(false, EndHttpRequestReason.Timeout, _myRequestState.RequestCounter, DownloadResultError.Timeout));
		}

		/// <summary>
		/// The timer fires once, after ReadTimeout seconds (12 gives 12000 ms), and measures the
		/// whole request, not single reads. The wait itself is unbounded, so one of the two events
		/// must end it.
		/// </summary>
		private void RequestThread(string id, Uri ReqUri, InternetProxySettings UserProxySettings)
		{
			DateTime dtNow = DateTime.Now;
			System.Threading.TimerCallback    timeCback = null;
			System.Threading.Timer            timer = null;

			try
			{
				if (!this._heventTerminateThread.WaitOne(0, false))
				{
					timeCback = new System.Threading.TimerCallback(_timer_TimeoutCb);
					timer = new System.Threading.Timer(timeCback, null, 1000 * ReadTimeout, -1);

					InitRequestAndBeginResponse(id, ReqUri, UserProxySettings);
					WaitHandle[] waitHandles = new WaitHandle[] { this._heventTerminateThread, this._HTTPRequestAllDone };
					TimeSpan maxWaitTime = new TimeSpan(0, 0, 0, 0, System.Threading.Timeout.Infinite);
					int iWaitRet = WaitHandle.WaitAny(waitHandles, maxWaitTime, false);

					// Index 0 follows the order of waitHandles: terminate was signalled by Stop or
					// the timeout.
					if (0 == iWaitRet)
					{ //this._heventTerminateThread is signaled
						_myRequestState.request.Abort();
						this._HTTPRequestAllDone.Reset();
					}
					else if (1 == iWaitRet)
					{ //this._HTTPRequestAllDone is signaled
						// The request is aborted even after success, then the prepared result is
						// raised, or a failure if it was cleared.
						_myRequestState.request.Abort();
						if (_myRequestState.ResultEventArgs != null)
							RaiseResultEvent(_myRequestState.ResultEventArgs);
						else
							RaiseResultEvent(new ResultEventArgs(false, EndHttpRequestReason.End, _myRequestState.RequestCounter, DownloadResultError.Success));
					}
				}
			}
			catch (WebException ex)
			{
				// Catches WebExceptions thrown synchronously, for example while writing the POST
				// body. The handler sees the error response, if any, before the WebException
				// result is raised.
				_myRequestState.response = ex.Response;
				WebCBEventArgs eventArgs = new WebCBEventArgs(false, _myRequestState.RequestCounter, _myRequestState.request, _myRequestState.response, _myRequestState.requestData);
				RaiseWebCBEvent(eventArgs);
				RaiseResultEvent(new ResultEventArgs(ex, id.ToString()));
			}
			catch (Exception)
			{
				RaiseResultEvent(new ResultEventArgs(false, EndHttpRequestReason.Excep, id.ToString(), DownloadResultError.UnknownError));
			}
			// Disposing the timer stops further timeout callbacks once the request has ended.
			if (timer != null)
        timer.Dispose();
      timer = null;
		}

		/// <summary>
		///   initialize the WebRequest and start call back
		/// </summary>
		/// <param name="ReqUri"></param>
		/// <param name="UserProxySettings"></param>
		private void InitRequestAndBeginResponse(string id, Uri ReqUri, InternetProxySettings UserProxySettings)
		{
			// A fresh RequestState is built for each request. It gets a copy of the current web
			// callback and the id string.
			_myRequestState = new RequestState(this.WebCBEvent);
			_myRequestState.dateTimeStart = DateTime.Now;
			this._LatestReq = (HttpWebRequest)HttpWebRequest.Create(ReqUri); 
			_myRequestState.request = this._LatestReq;

			_myRequestState.ResultEventArgs = null;
			_myRequestState.RequestCounter = id.ToString();

			this._LatestReq.KeepAlive = this.KeepAlive;

			if (this.UserAgent != null)
			{
				this._LatestReq.UserAgent = this.UserAgent;
			}

			this._LatestReq.Method = this.Method.ToString();
			this._LatestReq.AllowAutoRedirect = this.AllowAutoRedirect;
			if (this.AdditionalHeaders != null)
			{
				// A header that the request's collection rejects is skipped without affecting the
				// other headers.
				foreach (string strKey in this.AdditionalHeaders)
				{
					try
					{
						this._LatestReq.Headers.Add(strKey, this.AdditionalHeaders[strKey]);
					}
					catch (Exception) { }
				}
			}

			int localReadTimeout = this.ReadTimeout;

			_myRequestState.bDebugHTTPReqquest = this._bDebugHTTPReqquest;

			// DontUseProxy wins and sends the request directly. With UseSystemDefaultProxy the
			// request's default proxy is left unchanged. Otherwise the user settings build the
			// proxy, and with no settings nothing is changed.
			if (this.DontUseProxy)
			{
				this._LatestReq.Proxy = null;
			}
			else if (!this.UseSystemDefaultProxy)
			{
				if (UserProxySettings != null)
				{
					//fix for #26815
					InternetProxySettings iProxySet=new InternetProxySettings();
					iProxySet.AutoconfigUrl = UserProxySettings.AutoconfigUrl;
					iProxySet.AutoDiscoveryFlags = UserProxySettings.AutoDiscoveryFlags;
					iProxySet.Flags = UserProxySettings.Flags;
					iProxySet.UseSameServerForAllProtocols = UserProxySettings.UseSameServerForAllProtocols;
					iProxySet.ProxyServer = UserProxySettings.ProxyServer;
					iProxySet.ProxyServerHttp = UserProxySettings.ProxyServerHttp;
					iProxySet.ProxyServerHttps = UserProxySettings.ProxyServerHttps;
					iProxySet.ProxyServerFtp = UserProxySettings.ProxyServerFtp;
					iProxySet.ProxyServerSocks = UserProxySettings.ProxyServerSocks;
					iProxySet.ProxyBypass = UserProxySettings.ProxyBypass;
					iProxySet.UseLocalBypass = UserProxySettings.UseLocalBypass;
					iProxySet.AutoconfigSecondaryUrl = UserProxySettings.AutoconfigSecondaryUrl;
					iProxySet.AutoconfigReloadDelayMins = UserProxySettings.AutoconfigReloadDelayMins;
					iProxySet.AutoconfigLastDetectTime = UserProxySettings.AutoconfigLastDetectTime;
					iProxySet.AutoconfigLastDetectUrl = UserProxySettings.AutoconfigLastDetectUrl;
					iProxySet.LastError = UserProxySettings.LastError;

					this._LatestReq.Proxy = UserProxySettings.GenerateWebProxy4(ReqUri);

					// A different ToString text means the settings were altered, and ProxyEvent
					// reports their LastError. Any exception from the handler is ignored.
					if (iProxySet.ToString() != UserProxySettings.ToString())
					{
						try
						{
							ProxyEventArgs eventArgs = new ProxyEventArgs(UserProxySettings.LastError);
							RaiseProxyEvent(eventArgs);

						}
						catch (Exception)
						{
						}
					}
				}
			}

			if (this.ServicePoint_ConnectionLimit != 0)
			{
				this._LatestReq.ServicePoint.ConnectionLimit = this.ServicePoint_ConnectionLimit;
			}

			// The body is written synchronously before BeginGetResponse, and ContentLength is set
			// before the stream is opened. Exceptions from here propagate to RequestThread.
			if (this._postData != null)
			{
				this._LatestReq.ContentLength = this._postData.Length;
				this._LatestReq.ContentType = this.ContentType;
				Stream writeStream = this._LatestReq.GetRequestStream();
				writeStream.Write(this._postData, 0, this._postData.Length);
				writeStream.Close();
			}
			this._asyncResult = this._LatestReq.BeginGetResponse(new AsyncCallback(RespCallback), _myRequestState);
		}

		/// <summary>
		///     create thread for HttpRequest-Task and handle all exceptions of the "GetResponse"
		/// </summary>
		/// <param name="ReqUri"></param>
		/// <param name="UserProxySettings"></param>
		private bool StartRequest(string id, Uri ReqUri, InternetProxySettings UserProxySettings)
		{
			bool ret = false;
			try
			{
				// Declines to start while the terminate event is set; this is logged and no result
				// is raised.
				if (!this._heventTerminateThread.WaitOne(0, false))
				{
					// Resetting done before the thread starts makes MakeRequest refuse overlapping
					// calls at once. The thread is a foreground thread, so it keeps the process
					// alive until it finishes.
					this._HTTPRequestAllDone.Reset();
					new System.Threading.Thread(delegate() { this.RequestThread(id, ReqUri, UserProxySettings); }) { Name = this._CallerID+"Rq"}.Start();
					ret = true;
				}
				else
					Fendavel.OS.OutputHelper.WriteLine("HttpRequest: <<StartAlive already running");
			}
			catch (Exception)
			{
				this.RaiseResultEvent(new ResultEventArgs(false, EndHttpRequestReason.Excep, id.ToString(), DownloadResultError.UnknownError));
			}
			return ret;
		}
		#endregion

    public enum EndHttpRequestReason
    {
      undef,
      End,
      WebExcep,
      Timeout,
      NoNetwork,
      Excep
    }

    /// <summary>
    /// Both WebException and Timeout map to ERROR_HOST_UNREACHABLE, and both Success and
    /// StopSucceeded map to ERROR_SUCCESS. Any value not listed maps to ERROR_INVALID_FUNCTION.
    /// </summary>
    public static Fendavel.OS.SystemErrorCodes DownloadResultError2SystemErrorCode(DownloadResultError ec)
    {
      SystemErrorCodes ret = SystemErrorCodes.ERROR_SUCCESS;
      switch (ec)
      {
        case DownloadResultError.Success:
          ret = SystemErrorCodes.ERROR_SUCCESS;
          break;
        case DownloadResultError.WebException:
          ret = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
          break;
        case DownloadResultError.Timeout:
          ret = SystemErrorCodes.ERROR_HOST_UNREACHABLE;
          break;
        case DownloadResultError.NotFound:
          ret = SystemErrorCodes.ERROR_FILE_NOT_FOUND;
          break;
        case DownloadResultError.NoInet:
          ret = SystemErrorCodes.ERROR_NO_NETWORK;
          break;
        case DownloadResultError.NullReference:
          ret = SystemErrorCodes.ERROR_INVALID_PARAMETER;
          break;
        case DownloadResultError.StopSucceeded:
          ret = SystemErrorCodes.ERROR_SUCCESS;
          break;
        case DownloadResultError.CallerBreak:
          ret = SystemErrorCodes.ERROR_CANCELLED;
          break;
        case DownloadResultError.UnknownError:
          ret = SystemErrorCodes.ERROR_INVALID_FUNCTION;
          break;
        default:
          ret = SystemErrorCodes.ERROR_INVALID_FUNCTION;
          break;
      }
      return ret;
    }

		#region helper
		/// <summary>
		/// trace info
		/// </summary>
		/// <param name="str"></param>
		[System.Diagnostics.Conditional("TRACE_ON")]
		private void Trace(string str)
		{
			// The Conditional attribute removes calls unless TRACE_ON is defined. Output looks
			// like "HttpRequest<id>text", with _CallerID as the id.
			StringBuilder strBuild = new StringBuilder();
			strBuild.Append("HttpRequest<");
			strBuild.Append(this._CallerID);
			strBuild.Append(">");
			strBuild.Append(str);
			Fendavel.OS.OutputHelper.WriteLine(strBuild.ToString());
		}

		[System.Diagnostics.Conditional("EXT_TRACEON")]
		private void ExtTrace(string str)
		{
			// Same format as Trace, but only compiled into calls when EXT_TRACEON is defined.
			StringBuilder strBuild = new StringBuilder();
			strBuild.Append("HttpRequest<");
			strBuild.Append(this._CallerID);
			strBuild.Append(">");
			strBuild.Append(str);
			Fendavel.OS.OutputHelper.WriteLine(strBuild.ToString());
		}

    /// <summary>
    /// A request with its own Proxy counts as proxied even if that proxy would bypass the URI. When
    /// Proxy is null, the URI is checked against WebRequest.DefaultWebProxy. A null req throws
    /// inside the try and yields false.
    /// </summary>
    public bool IsResultViaProxy(HttpWebRequest req)
    {
      bool ret = false;
      try
      {
        if (req.Proxy != null)
        { // proxymode is set individually
          ret = true;
        }
        else
        { //use the global proxy
          IWebProxy prox = WebRequest.DefaultWebProxy;
          if (prox != null && req != null && !prox.IsBypassed(req.RequestUri))
            ret = true;
        }
      }
      catch (System.Exception)
      {
        ret = false;
      }
      return ret;
    }

    #region Enums
    public enum DownloadResultError
    {
      Success,        //DR_OK
      WebException,
      Timeout,        //DR_TIMEOUT
      NotFound,
      NoInet,         //DR_NOINET
      NullReference,  //if WebRequest is NULL
      StopSucceeded,
      CallerBreak,
      UnknownError
    }
    #endregion

		/// <summary>
		/// Exceptions from the ProxyEvent handler are swallowed, so building the request goes on.
		/// </summary>
		private void RaiseProxyEvent(ProxyEventArgs args)
		{
			ProxyEventHandler tmpResultEvent = this.ProxyEvent;
			try
			{
				if (tmpResultEvent != null)
					tmpResultEvent(this, args);
			}
			catch (Exception) { }
		}
		#endregion
	}
}
