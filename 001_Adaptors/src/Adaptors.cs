/*
 * Wraps a CefSharp browser so that its property changes, console output and request, load, popup
 * and resource callbacks reach the program as calls on an ICefSharpBrowserSignal. The wrapper
 * attaches one nested handler object as the browser's request, load and life-span handler. That
 * handler hands out short-lived proxies for content filters and DOM visitors, keeps them in
 * lock-guarded lists, and each proxy removes itself after its single callback. Close detaches
 * everything from the browser, releases any proxies still listed and then reports the wrapper to
 * its owner. A scheme handler factory and handler in the same namespace serve requests for two
 * custom URL schemes.
 */
using System.Net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

using CefSharp;

using Interfaces;

using Fendavel.CommonUtils;

namespace Adaptors
{
    /// <summary>
    /// Bridges one IWebBrowser to one ICefSharpBrowserSignal; each instance owns its request
    /// handler, and after Close it holds no browser.
    /// </summary>
    public sealed class CefSharpBrowserWrapper : ICefSharpBrowserWrapper
    {
        private ITrace _tlog;
        private ICefSharpBrowserSignal _signal;
        private IWebBrowser _browser;
        /// <summary>
        /// Set to null by Close, after its own Close has released every outstanding proxy.
        /// </summary>
        private ReqHandlerIpml _reqHandler;

        /// <summary>
        /// Holds the browser title read at construction; later title changes do not update it.
        /// </summary>
        internal String strInstanceId = String.Empty;

        /// <summary>
        /// Called once at the end of each Close call so the owner can drop this wrapper.
        /// </summary>
        private Action<CefSharpBrowserWrapper> _doDispose;

        /// <summary>
        /// Names the browser properties this wrapper reacts to; the constant names must match the
        /// PropertyChanged property names exactly, because the handler parses the string into this
        /// enum.
        /// </summary>
        enum PropertyLabel
        {
            ContentsWidth, ContentsHeight, IsBrowserInitialized,
            Title, Address, CanGoBack, CanGoForward, IsLoading,
            TooltipText
        };
        /// <summary>
        /// The iWebBrowser object must be an IWebBrowser; any other type leaves _browser null and
        /// the next line throws.
        /// </summary>
        public CefSharpBrowserWrapper(
            ITraceFactory tFactory,
            Object iWebBrowser,
            ICefSharpBrowserSignal signal,
            Action<CefSharpBrowserWrapper> doDispose,
            Settings settings
            )
        {
            _tlog = tFactory.GetDebugTracer(nameof(CefSharpBrowserWrapper));
            _signal = signal;
            _doDispose = doDispose;

            _reqHandler = new ReqHandlerIpml(tFactory, _signal, settings);

            _browser = (iWebBrowser as IWebBrowser);
            // Captured before any handler is attached, so it is the title the browser had when it
            // was handed in.
            this.strInstanceId = _browser.Title;
            // If the browser is already initialized, no later IsBrowserInitialized change will
            // arrive, so the signal is raised here instead.
            if (_browser.IsBrowserInitialized == true) { _signal.OnBrowserInitialized(); }
            // The same ReqHandlerIpml instance serves as request, load and life-span handler, so
            // all three kinds of callback share its proxy lists.
            _browser.RequestHandler = _reqHandler;
            _browser.PropertyChanged += this._browser_PropertyChanged;
            _browser.ConsoleMessage += this._browser_ConsoleMessage;
            _browser.LoadHandler = _reqHandler;
            _browser.LifeSpanHandler = _reqHandler;

            _tlog.Writeline("{0} {1}", _browser.Title, _browser.Address);
        }

        /// <summary>
        /// Tears down in order: stop loading, detach handlers and events so no further callbacks
        /// arrive, release pending proxies, then notify the owner; a second call skips both
        /// teardown blocks but still invokes _doDispose.
        /// </summary>
        public void Close()
        {
            string tt = String.Empty;

            if (this._browser != null)
            {
                tt = this._browser.Title;
                _tlog.Writeline("{0} {1}", this._browser.Title, this._browser.IsLoading);
                if (this._browser.IsLoading == true) { this._browser.Stop(); }
                // A second Stop runs unconditionally; an InvalidOperationException from it is
                // swallowed so the teardown continues.
                try { this._browser.Stop(); }
                catch (InvalidOperationException) { }
                // Handlers are cleared before _browser is nulled, because the property-changed
                // handler treats a null _browser as closed.
                this._browser.LoadHandler = null;
                this._browser.LifeSpanHandler = null;
                this._browser.RequestHandler = null;
                this._browser.PropertyChanged -= this._browser_PropertyChanged;
                this._browser.ConsoleMessage -= this._browser_ConsoleMessage;
                this._browser = null;
            }

            if (this._reqHandler != null)
            {
                this._reqHandler.Close();
            }
            this._reqHandler = null;

            // Runs after the browser and handler are gone, so the owner sees a fully detached
            // wrapper.
            this._doDispose(this);
            _tlog.Writeline("{0}", tt);
        }

        public ICefSharpBrowserSignal GetSignalHandler()
        {
            return (this._signal);
        }

        // CefSharp

        private void _browser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards a browser property change to the matching signal method, reading the
            // current value from the browser; closed wrappers ignore late events.
            if (this._browser == null) { return; }
            // Names not in PropertyLabel are dropped. For example "Title" parses to
            // PropertyLabel.Title and calls OnTitle with the current title, while "TooltipText"
            // parses but falls to the default branch and signals nothing.
            if (Enum.IsDefined(typeof(PropertyLabel), e.PropertyName) == true)
            {
                PropertyLabel pl = (PropertyLabel)Enum.Parse(typeof(PropertyLabel), e.PropertyName);
                String s;
                switch (pl)
                {
                    case PropertyLabel.IsBrowserInitialized:
                        this._signal.OnBrowserInitialized();
                        break;
                    case PropertyLabel.CanGoBack:
                        this._signal.OnCanGoBack(this._browser.CanGoBack);
                        break;
                    case PropertyLabel.CanGoForward:
                        this._signal.OnCanGoForward(this._browser.CanGoForward);
                        break;
                    case PropertyLabel.IsLoading:
                        this._signal.OnIsLoading(this._browser.IsLoading);
                        break;
                    case PropertyLabel.Title:
                        s = this._browser.Title;
                        this._signal.OnTitle(s);
                        break;
                    case PropertyLabel.Address:
                        s = this._browser.Address;
                        this._signal.OnAddress(s);
                        break;
                    case PropertyLabel.ContentsWidth:
                        this._signal.OnContentsWidth(this._browser.ContentsWidth);
                        break;
                    case PropertyLabel.ContentsHeight:
                        this._signal.OnContentsHeight(this._browser.ContentsHeight);
                        break;
                    default:
                        break;
                }
            }
        }
        private void _browser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            // Every CR-LF pair is removed so a multi-line console message becomes one log entry,
            // prefixed with "CME:".
            this._signal.LogEntry(String.Format("CME:{0}", e.Message.Replace("\r\n", "")));
        }

        /// <summary>
        /// Implements the three CefSharp handler interfaces for one wrapper; each callback defers
        /// its decision to the signal, and content filters and DOM visitors returned by the signal
        /// are wrapped in proxies tracked until they finish or Close runs.
        /// </summary>
        sealed class ReqHandlerIpml : ILifeSpanHandler, ILoadHandler, IRequestHandler
        {

            private ITrace _tlog;
            private ITraceFactory _tFactory;
            private Settings _settings;
            private ICefSharpBrowserSignal _signal;

            private String _title;

            /// <summary>
            /// Guards _prList; Close sets the list to null under this lock, and every later access
            /// checks for null inside it.
            /// </summary>
            private Object _lockPRList = new Object();
            private List<ContentFilterProxy> _prList;

            /// <summary>
            /// Guards _orList in the same way as _lockPRList guards _prList.
            /// </summary>
            private Object _lockORList = new Object();
            private List<DomVisitorProxy> _orList;

            internal ReqHandlerIpml(
                ITraceFactory tFactory,
                ICefSharpBrowserSignal signal,
                Settings settings
                )
            {
                this._tFactory = tFactory;
                _tlog = tFactory.GetDebugTracer(nameof(ReqHandlerIpml));
                _signal = signal;
                _settings = settings;
                lock (_lockPRList)
                {
                    this._prList = new List<ContentFilterProxy>();
                }
                lock (_lockORList)
                {
                    this._orList = new List<DomVisitorProxy>();
                }
                _title = String.Empty;
            }

            /// <summary>
            /// Releases every proxy still waiting for a callback, so their late callbacks reach
            /// nobody, and nulls both lists so the handler methods stop creating proxies.
            /// </summary>
            internal void Close()
            {
                this._tlog.Writeline("{0} {1}", this._prList.Count, this._orList.Count);

                lock (_lockPRList)
                {
                    foreach (ContentFilterProxy pr in this._prList) { pr.Release(); }
                    this._prList.Clear();
                    // The null list is the closed marker checked by OnResourceResponse, OnLoadEnd
                    // and both Remove methods.
                    this._prList = null;
                }
                lock (_lockORList)
                {
                    foreach (DomVisitorProxy visitor in this._orList) { visitor.Release(); }
                    this._orList.Clear();
                    this._orList = null;
                }

                this._tlog.Writeline("bye");
            }

            /// <summary>
            /// Lets the signal allow or cancel a navigation; the request headers are handed over as
            /// a new Dictionary and the navigation type as its enum name.
            /// </summary>
            bool IRequestHandler.OnBeforeBrowse(IWebBrowser browser, IRequest request, NavigationType navigationType, bool isRedirect)
            {
                Dictionary<String, String> header = new Dictionary<string, string>();
                IDictionary<String, String> h = request.GetHeaders();
                foreach (KeyValuePair<String, String> pair in h)
                {
                    header.Add(pair.Key, pair.Value);
                }
                return (this._signal.OnBeforeBrowse(browser.Title, request.Url, request.Method, header, navigationType.ToString(), isRedirect));
            }

            /// <summary>
            /// Rewrites the outgoing request headers: the connection header is always set to
            /// IdConstants.KeepAlive, and the user-agent header is replaced or added only when the
            /// signal returns a non-empty override.
            /// </summary>
            bool IRequestHandler.OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse)
            {
                IRequest iRequest = requestResponse.Request;
                IDictionary<String, String> headers = iRequest.GetHeaders();
                if (headers.ContainsKey(IdConstants.ConnectionHeader) == true) { headers[IdConstants.ConnectionHeader] = IdConstants.KeepAlive; }
                else { headers.Add(IdConstants.ConnectionHeader, IdConstants.KeepAlive); }
                String ua = this._signal.GetUserAgentOverride();
                if (String.IsNullOrEmpty(ua) == false)
                {
                    if (headers.ContainsKey(IdConstants.UserAgentHeader) == true) { headers[IdConstants.UserAgentHeader] = ua; }
                    else { headers.Add(IdConstants.UserAgentHeader, ua); }
                }
                // The header dictionary is edited locally; only this call writes the changes back
                // to the request.
                iRequest.SetHeaders(headers);

                // Returns false in every case; the only effect of this method is the header
                // rewrite.
                return false;
            }

            /// <summary>
            /// Returns a ContentFilterProxy when the signal supplies a content filter for this
            /// response, otherwise null; after Close it returns null without consulting the signal.
            /// </summary>
            IContentFilterHandler IRequestHandler.OnResourceResponse(IWebBrowser browser, String url, int statusCode, String statusText, String mimeType, WebHeaderCollection headers)
            {

                IContentFilterHandler ret = null;

                lock (_lockPRList)
                {
                    if (this._prList == null) { return (ret); }
                }

                // Only responses whose MIME type does not contain IdConstants.HtmlName, compared
                // in lower case, are logged.
                if (mimeType.ToLowerInvariant().Contains(IdConstants.HtmlName) == false)
                {
                    String s = String.Format("({0}) {1} {2} [{3}] {4}", browser.Title, url, statusCode, statusText, mimeType);
                    this._signal.LogEntry(s);
                }

                IContentFilter iContentFilter = this._signal.OnResourceResponse(url, statusCode, statusText, mimeType, headers);
                if (iContentFilter != null)
                {
                    lock (_lockPRList)
                    {
                        // Checked again because Close may have run while the signal was deciding;
                        // in that case no proxy is created and null is returned.
                        if (this._prList != null)
                        {
                            // The proxy gets RemoveContentFilter as its completion action, so it
                            // drops out of _prList after its single response callback.
                            ContentFilterProxy pr = ContentFilterProxy.Create(this._tFactory, iContentFilter, this.RemoveContentFilter);
                            this._prList.Add(pr);
                            ret = pr;
                        }
                    }
                }
                return (ret);
            }

            /// <summary>
            /// Returns a DOM visitor proxy when the signal wants to inspect the loaded frame,
            /// otherwise null; after Close it returns null without logging.
            /// </summary>
            CefSharp.IDOMVisitor ILoadHandler.OnLoadEnd(IWebBrowser browser, String url, bool isMainFrame, int httpStatusCode)
            {

                lock (this._lockORList)
                {
                    if (this._orList == null) { return (null); }
                }

                String s = String.Format("({0}) {1} [{2}] {3}", browser.Title, url, isMainFrame, httpStatusCode);
                this._signal.LogEntry(s);

                CefSharp.IDOMVisitor ret = null;
                Interfaces.IDOMVisitor iDOMVisitor = this._signal.OnFrameLoadEnd(url, isMainFrame, httpStatusCode);
                if (iDOMVisitor != null)
                {
                    lock (this._lockORList)
                    {
                        // Same re-check as in OnResourceResponse, since Close may have nulled the
                        // list during the signal call.
                        if (this._orList != null)
                        {
                            DomVisitorProxy visitor = DomVisitorProxy.Create(this._tFactory, iDOMVisitor, this.RemoveVisitor);
                            this._orList.Add(visitor);
                            ret = visitor;
                        }
                    }
                }
                return (ret);
            }

            /// <summary>
            /// Replaces the error text with a page rendered by ErrorCodes for the CefSharp error
            /// code and returns true; if rendering throws ArgumentException, the text is left
            /// unchanged and false is returned.
            /// </summary>
            bool ILoadHandler.OnLoadError(IWebBrowser browser, String url, int errorCode, ref String errorText)
            {
                try
                {
                    String v = BrowserSettings.LocaleDefault;
                    // An empty Settings.Locale selects an empty locale for rendering; any other
                    // value uses BrowserSettings.LocaleDefault rather than the configured locale
                    // itself.
                    if (this._settings.Locale == String.Empty) { v = String.Empty; }
                    errorText = ErrorCodes.Render((ErrorCodes.ErrorCode)errorCode, url, v);
                    return (true);
                }
                catch (ArgumentException ex)
                {
                    _tlog.TraceException(ex);
                    return (false);
                }
            }

            /// <summary>
            /// Load starts are ignored; only load end and load errors are forwarded.
            /// </summary>
            void ILoadHandler.OnLoadStart(IWebBrowser browser, String url, bool isMainFrame)
            {
            }

            /// <summary>
            /// The popup decision and any change to the requested position and size come from the
            /// signal through the ref parameters.
            /// </summary>
            bool ILifeSpanHandler.OnBeforePopup(IWebBrowser browser, String url, ref int x, ref int y, ref int width, ref int height)
            {
                return (this._signal.OnBeforePopup(url, ref x, ref y, ref width, ref height));
            }

            private bool OnSchemeRequest(String url, String scheme)
            {
                return (this._signal.OnBeforeSchemeRequest(url, scheme));
            }

            /// <summary>
            /// Called from the proxy when it finishes; after Close the list is gone and there is
            /// nothing to remove.
            /// </summary>
            private void RemoveContentFilter(ContentFilterProxy proxy)
            {
                lock (_lockPRList) { if (this._prList != null) { this._prList.Remove(proxy); } }
            }
            /// <summary>
            /// Like RemoveContentFilter.
            /// </summary>
            private void RemoveVisitor(DomVisitorProxy visitor)
            {
                lock (_lockORList) { if (this._orList != null) { bool b = this._orList.Remove(visitor); } }
            }
        }

        /// <summary>
        /// Wraps an IContentFilter for a single response; whichever callback arrives first notifies
        /// the filter, if not yet released, and then removes the proxy from its owner's list.
        /// </summary>
        sealed class ContentFilterProxy : IContentFilterHandler
        {
            Action<ContentFilterProxy> _doDispose;
            private IContentFilter _contentFilter;

            internal ContentFilterProxy(ITraceFactory tFactory, IContentFilter contentFilter, Action<ContentFilterProxy> doDispose)
            {
                _contentFilter = contentFilter;
                _doDispose = doDispose;
            }

            internal static ContentFilterProxy Create(ITraceFactory tFactory, IContentFilter contentFilter, Action<ContentFilterProxy> doDispose)
            {
                return (new ContentFilterProxy(tFactory, contentFilter, doDispose));
            }

            /// <summary>
            /// Drops the filter so a callback after Close does not reach it; the proxy itself stays
            /// usable.
            /// </summary>
            internal void Release()
            {
                _contentFilter = null;
            }

            void IContentFilterHandler.OnResponseContent(String data, String content_type, String charset, String original_content)
            {
                // Built from content_type, charset and data, after which its data field is set to
                // original_content, so that is the content the filter receives.
                ResponseContentData responseContentData = new ResponseContentData(content_type, charset, data);
                responseContentData.data = original_content;
                // After Release the filter is null and a late callback reaches nobody.
                if (this._contentFilter != null) { this._contentFilter.NotifyResponseContent(responseContentData); }
                // Removes this proxy from _prList through RemoveContentFilter; after Close that
                // removal does nothing.
                this._doDispose(this);
            }

            void IContentFilterHandler.OnResponseError(String data, String content_type, String charset)
            {
                if (this._contentFilter != null) { this._contentFilter.NotifyResponseError(new ResponseContentData(content_type, charset, data)); }
                this._doDispose(this);
            }
        }

        /// <summary>
        /// Wraps a program-side DOM visitor for one frame; the single Visit call wraps the
        /// document, runs the visitor and then removes the proxy from the owner's list.
        /// </summary>
        sealed class DomVisitorProxy : CefSharp.IDOMVisitor
        {
            Action<DomVisitorProxy> _doDispose = null;
            private ITrace _tlog;
            Interfaces.IDOMVisitor _visitor = null;
            /// <summary>
            /// Set by Visit and written to the trace by Release, showing whether a visit happened
            /// before Close.
            /// </summary>
            private bool _visited = false;

            internal DomVisitorProxy(ITraceFactory tFactory, Interfaces.IDOMVisitor visitor, Action<DomVisitorProxy> doDispose)
            {
                this._visited = false;
                _doDispose = doDispose;
                _tlog = tFactory.GetDebugTracer(nameof(DomVisitorProxy));
                _visitor = visitor;
            }

            internal static DomVisitorProxy Create(ITraceFactory tFactory, Interfaces.IDOMVisitor visitor, Action<DomVisitorProxy> doDispose)
            {
                return (new DomVisitorProxy(tFactory, visitor, doDispose));
            }

            internal void Release()
            {
                this._tlog.Writeline("{0}", _visited);
                _visitor = null;
            }

            /// <summary>
            /// The visitor receives a DomDocumentProxy that shares this proxy's trace; logging
            /// happens after the visitor returns, and the self-removal comes last.
            /// </summary>
            void CefSharp.IDOMVisitor.Visit(CefSharp.IDOMDocument document)
            {
                this._visited = true;
                Interfaces.IDOMDocument doc = DomDocumentProxy.Create(this._tlog, document);
                _visitor.Visit(doc);
                this._tlog.Writeline("{0} {1}", document.GetTitle(), document.GetBaseURL());

                this._doDispose(this);
            }
        }

        /// <summary>
        /// Exposes a CefSharp DOM node through the program's IDOMNode interface; Close only drops
        /// the node reference.
        /// </summary>
        sealed class DomNodeProxy : Interfaces.IDOMNode
        {

            private ITrace _tlog;
            private CefSharp.IDOMNode _node = null;

            internal DomNodeProxy(ITrace tlog, CefSharp.IDOMNode node)
            {
                _tlog = tlog;
                _node = node;
            }

            internal static DomNodeProxy Create(ITrace tlog, CefSharp.IDOMNode node)
            {
                return (new DomNodeProxy(tlog, node));
            }

            void Interfaces.IDOMNode.Close()
            {
                this._tlog.Writeline("__");
                this._node = null;
            }

            /// <summary>
            /// After Close the node is null, so the NullReferenceException is caught and an empty
            /// string is returned instead.
            /// </summary>
            String Interfaces.IDOMNode.GetElementAttribute(String name)
            {
                try
                {
                    return (this._node.GetElementAttribute(name));
                }
                catch (System.NullReferenceException)
                {
                    return (String.Empty);
                }
            }
            String Interfaces.IDOMNode.GetName()
            {
                return (this._node.GetName());
            }
            String Interfaces.IDOMNode.GetValue()
            {
                return (this._node.GetValue());
            }
        }

        /// <summary>
        /// Exposes a CefSharp DOM document through the program's IDOMDocument interface; nodes it
        /// returns use the same trace.
        /// </summary>
        sealed class DomDocumentProxy : Interfaces.IDOMDocument
        {

            private ITrace _tlog;
            private CefSharp.IDOMDocument _document = null;

            internal DomDocumentProxy(ITrace tlog, CefSharp.IDOMDocument document)
            {
                _tlog = tlog;
                _document = document;
            }

            internal static DomDocumentProxy Create(ITrace tlog, CefSharp.IDOMDocument document)
            {
                return (new DomDocumentProxy(tlog, document));
            }

            void Interfaces.IDOMDocument.Close()
            {
                this._tlog.Writeline("__");
                this._document = null;
            }

            String Interfaces.IDOMDocument.GetBaseURL()
            {
                return (this._document.GetBaseURL());
            }
            /// <summary>
            /// A missing element gives null rather than an empty proxy, so callers must check the
            /// result.
            /// </summary>
            Interfaces.IDOMNode Interfaces.IDOMDocument.GetElementById(String id)
            {
                Interfaces.IDOMNode idomnode = null;
                CefSharp.IDOMNode inode = this._document.GetElementById(id);
                if (inode != null)
                {
                    idomnode = DomNodeProxy.Create(this._tlog, inode);
                }
                return (idomnode);
            }
            String Interfaces.IDOMDocument.GetTitle()
            {
                return (this._document.GetTitle());
            }
        }
    }
}

namespace Adaptors
{
    /// <summary>
    /// Gives CefSharp a new SchemeHandler for each request, all sharing one trace factory and
    /// adapter.
    /// </summary>
    internal sealed class SchemeHandlerFactory : CefSharp.ISchemeHandlerFactory
    {
        private ITraceFactory _tFactory;
        private ICefSharpAdapter _adaptor;
        public SchemeHandlerFactory(ITraceFactory tFactory, ICefSharpAdapter adaptor)
        {
            this._tFactory = tFactory;
            this._adaptor = adaptor;
        }
        public CefSharp.ISchemeHandler Create()
        {
            return (new SchemeHandler(this._tFactory, this._adaptor));
        }
    }

    /// <summary>
    /// Answers requests for the registered custom schemes; only the open-data scheme produces
    /// content.
    /// </summary>
    internal sealed class SchemeHandler : CefSharp.ISchemeHandler
    {
        private ITrace _tlog = null;
        private ICefSharpAdapter _adaptor;

        public SchemeHandler(ITraceFactory tFactory, ICefSharpAdapter adaptor)
        {
            this._tlog = tFactory.GetDebugTracer(nameof(SchemeHandler));
            this._adaptor = adaptor;
        }
        /// <summary>
        /// Returns true only for the open-data scheme, with stream and mimeType set; for all other
        /// schemes the ref arguments are left untouched and false is returned.
        /// </summary>
        public bool ProcessRequest(CefSharp.IRequest request, ref String mimeType, ref Stream stream)
        {
            Uri url = new Uri(request.Url);
            // Segments splits the path; for a path of /a/b.html they are "/", "a/" and "b.html",
            // so the last entry is the final path part.
            String[] segs = url.Segments;
            if (url.Scheme == SchemeConstants.CustomScheme)
            {
                String req = segs[segs.Length - 1];
                this._tlog.Writeline("{0} {1}", url.ToString(), req.ToString());
                // Only the first browser signal the adapter reports is told about the request; its
                // return value is not used, and with no signal nothing is notified.
                ICefSharpBrowserSignal signal = this._adaptor.GetFirstCefSharpBrowserSignal();
                if (signal != null)
                {
                    signal.OnBeforeSchemeRequest(url.ToString(), url.Scheme);
                }
            }
            else if (url.Scheme == SchemeConstants.OptDataScheme)
            {
                // A fixed HTML page, encoded as UTF-8 into a new MemoryStream that the caller
                // receives through the stream argument.
                String str = "<html><body>Open Data Schemes (data:[<MIME-type>][;charset=<encoding>][;base64],<data>)</body></html>";
                Byte[] bytes = Encoding.UTF8.GetBytes(str);

                stream = new MemoryStream(bytes);
                mimeType = MIMEHeaders.MIMEhtml;
                return (true);
            }
            else
            {
                // Other schemes are only logged with their last path segment.
                String req = segs[segs.Length - 1];
                this._tlog.Writeline("{0} {1}", url.ToString(), req.ToString());
            }
            return (false);
        }
    }
}
