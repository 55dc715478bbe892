// Stand-in for the browser engine library CefSharp (assembly CefSharp): one browser without a
// screen. It renders nothing; it keeps the state the program reads (address, title, loading,
// back/forward history) and calls the handlers the program sets, in the engine's order:
// OnBeforeBrowse, OnLoadStart, OnBeforeResourceLoad, a registered scheme handler or the network,
// OnResourceResponse with its content filter, OnLoadEnd with its DOM visitor, or OnLoadError.
// CefSharp.Wpf.CefSharpWebView places one of these on the screen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace CefSharp
{
    public sealed class BrowserCore : IWebBrowser
    {
        // Chromium's network error numbers, as OnLoadError reports them.
        private const int ERR_ABORTED = -3;
        private const int ERR_FAILED = -2;
        private const int ERR_TIMED_OUT = -7;
        private const int ERR_CONNECTION_REFUSED = -102;
        private const int ERR_NAME_NOT_RESOLVED = -105;
        private const int ERR_INVALID_URL = -300;
        private const int ERR_UNKNOWN_URL_SCHEME = -302;

        private const string BlankAddress = "about:blank";

        private sealed class Entry
        {
            internal string Url;
            internal string Html;
        }

        private readonly object m_navigationLock = new object();
        private readonly List<Entry> m_history = new List<Entry>();
        private int m_historyIndex = -1;

        private string m_title = String.Empty;
        private string m_address = String.Empty;
        private bool m_isBrowserInitialized;
        private bool m_isLoading;
        private volatile bool m_stopRequested;

        private HtmlDocument m_document;
        private IDOMVisitor m_mainFrameVisitor;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public string Title
        {
            get { return m_title; }
            set
            {
                if (m_title == value) { return; }
                m_title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string Address
        {
            get { return m_address; }
        }

        public bool IsBrowserInitialized
        {
            get { return m_isBrowserInitialized; }
        }

        public bool IsLoading
        {
            get { return m_isLoading; }
        }

        public bool CanGoBack
        {
            get { lock (m_history) { return m_historyIndex > 0; } }
        }

        public bool CanGoForward
        {
            get { lock (m_history) { return m_historyIndex < m_history.Count - 1; } }
        }

        /// <summary>
        /// Nothing is laid out, so the content has no size.
        /// </summary>
        public int ContentsWidth
        {
            get { return 0; }
        }

        public int ContentsHeight
        {
            get { return 0; }
        }

        public IRequestHandler RequestHandler { get; set; }
        public ILoadHandler LoadHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <summary>
        /// Creates the browser once the engine runs; false while CEF is not initialised.
        /// </summary>
        public bool CreateBrowser()
        {
            if (CEF.IsInitialized == false) { return false; }
            if (m_isBrowserInitialized) { return true; }
            m_isBrowserInitialized = true;
            RaisePropertyChanged("IsBrowserInitialized");
            return true;
        }

        /// <summary>
        /// Throws InvalidOperationException before the browser is created.
        /// </summary>
        public void Stop()
        {
            if (m_isBrowserInitialized == false) { throw new InvalidOperationException("The browser is not created."); }
            m_stopRequested = true;
        }

        public void Load(string url)
        {
            Navigate(new Entry { Url = url }, NavigationType.Other, true);
        }

        public void LoadHtml(string html)
        {
            Navigate(new Entry { Url = BlankAddress, Html = html }, NavigationType.Other, true);
        }

        public void Reload()
        {
            Entry entry = CurrentEntry(0);
            if (entry != null) { Navigate(entry, NavigationType.Reload, false); }
        }

        public void Back()
        {
            Entry entry = CurrentEntry(-1);
            if (entry != null && Navigate(entry, NavigationType.BackForward, false)) { MoveInHistory(-1); }
        }

        public void Forward()
        {
            Entry entry = CurrentEntry(1);
            if (entry != null && Navigate(entry, NavigationType.BackForward, false)) { MoveInHistory(1); }
        }

        /// <summary>
        /// A page asks for a new window (a link with a target, window.open). The life-span handler
        /// may cancel it; there is no second window here, so an allowed popup loads in this browser.
        /// </summary>
        public bool OpenPopup(string url, int x, int y, int width, int height)
        {
            ILifeSpanHandler handler = LifeSpanHandler;
            if (handler != null && handler.OnBeforePopup(this, url, ref x, ref y, ref width, ref height)) { return false; }
            Load(url);
            return true;
        }

        /// <summary>
        /// Runs the DOM visitor the load handler gave for the main frame again over the current
        /// page; false when there is none.
        /// </summary>
        public bool TriggerMainFrameVisitor()
        {
            IDOMVisitor visitor = m_mainFrameVisitor;
            HtmlDocument document = m_document;
            if (visitor == null || document == null) { return false; }
            visitor.Visit(document);
            return true;
        }

        private Entry CurrentEntry(int offset)
        {
            lock (m_history)
            {
                int i = m_historyIndex + offset;
                if (i < 0 || i >= m_history.Count) { return null; }
                return m_history[i];
            }
        }

        private void MoveInHistory(int offset)
        {
            lock (m_history) { m_historyIndex += offset; }
            RaisePropertyChanged("CanGoBack");
            RaisePropertyChanged("CanGoForward");
        }

        /// <summary>
        /// Returns false when a handler cancelled the navigation.
        /// </summary>
        private bool Navigate(Entry entry, NavigationType navigationType, bool addToHistory)
        {
            lock (m_navigationLock)
            {
                m_stopRequested = false;
                Request request = new Request(entry.Url, "GET");
                Settings settings = CEF.CurrentSettings;
                if (settings != null && String.IsNullOrEmpty(settings.UserAgent) == false) { request.Headers["User-Agent"] = settings.UserAgent; }
                if (settings != null && String.IsNullOrEmpty(settings.Locale) == false) { request.Headers["Accept-Language"] = settings.Locale; }

                IRequestHandler requestHandler = RequestHandler;
                if (requestHandler != null && requestHandler.OnBeforeBrowse(this, request, navigationType, false)) { return false; }

                if (addToHistory)
                {
                    lock (m_history)
                    {
                        m_history.RemoveRange(m_historyIndex + 1, m_history.Count - m_historyIndex - 1);
                        m_history.Add(entry);
                        m_historyIndex = m_history.Count - 1;
                    }
                }
                m_address = entry.Url;
                RaisePropertyChanged("Address");
                SetLoading(true);
                m_mainFrameVisitor = null;

                ILoadHandler loadHandler = LoadHandler;
                if (loadHandler != null) { loadHandler.OnLoadStart(this, entry.Url, true); }

                int statusCode = 200;
                string statusText = "OK";
                string mimeType = "text/html";
                string charset = "utf-8";
                WebHeaderCollection headers = new WebHeaderCollection();
                string body = entry.Html;
                int errorCode = 0;

                if (body == null)
                {
                    requestHandler = RequestHandler;
                    if (requestHandler != null && requestHandler.OnBeforeResourceLoad(this, new RequestResponse(request))) { errorCode = ERR_ABORTED; }
                    else { errorCode = Fetch(request, ref statusCode, ref statusText, ref mimeType, ref charset, headers, ref body); }
                }
                if (m_stopRequested) { errorCode = ERR_ABORTED; }

                if (errorCode != 0)
                {
                    string errorText = String.Empty;
                    loadHandler = LoadHandler;
                    bool show = loadHandler != null && loadHandler.OnLoadError(this, entry.Url, errorCode, ref errorText);
                    m_document = new HtmlDocument(entry.Url, show ? errorText : String.Empty);
                    Title = m_document.GetTitle();
                    SetLoading(false);
                    return true;
                }

                requestHandler = RequestHandler;
                IContentFilterHandler filter = requestHandler != null ? requestHandler.OnResourceResponse(this, entry.Url, statusCode, statusText, mimeType, headers) : null;
                if (filter != null) { filter.OnResponseContent(body, mimeType, charset, body); }

                m_document = new HtmlDocument(entry.Url, body);
                string title = m_document.GetTitle();
                Title = String.IsNullOrEmpty(title) ? entry.Url : title;

                loadHandler = LoadHandler;
                if (loadHandler != null)
                {
                    IDOMVisitor visitor = loadHandler.OnLoadEnd(this, entry.Url, true, statusCode);
                    if (visitor != null)
                    {
                        m_mainFrameVisitor = visitor;
                        visitor.Visit(m_document);
                    }
                }
                SetLoading(false);
                return true;
            }
        }

        /// <summary>
        /// A scheme handler registered for the address's scheme answers first; else the request
        /// goes to the network. Returns 0 or a network error number.
        /// </summary>
        private static int Fetch(Request request, ref int statusCode, ref string statusText, ref string mimeType, ref string charset, WebHeaderCollection headers, ref string body)
        {
            Uri uri;
            if (Uri.TryCreate(request.Url, UriKind.Absolute, out uri) == false) { return ERR_INVALID_URL; }

            ISchemeHandlerFactory factory = CEF.GetSchemeHandlerFactory(uri.Scheme);
            if (factory != null)
            {
                string handlerMimeType = String.Empty;
                Stream stream = null;
                if (factory.Create().ProcessRequest(request, ref handlerMimeType, ref stream))
                {
                    mimeType = handlerMimeType;
                    using (StreamReader reader = new StreamReader(stream ?? new MemoryStream(), Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    return 0;
                }
            }

            WebRequest webRequest;
            try
            {
                webRequest = WebRequest.Create(uri);
            }
            catch (NotSupportedException)
            {
                return ERR_UNKNOWN_URL_SCHEME;
            }
            webRequest.Method = request.Method;
            HttpWebRequest httpRequest = webRequest as HttpWebRequest;
            foreach (KeyValuePair<string, string> header in request.GetHeaders())
            {
                if (httpRequest != null && String.Equals(header.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) { httpRequest.UserAgent = header.Value; }
                else if (httpRequest != null && String.Equals(header.Key, "Connection", StringComparison.OrdinalIgnoreCase)) { httpRequest.KeepAlive = String.Equals(header.Value, "keep-alive", StringComparison.OrdinalIgnoreCase); }
                else if (WebHeaderCollection.IsRestricted(header.Key) == false) { webRequest.Headers[header.Key] = header.Value; }
            }

            WebResponse response;
            try
            {
                response = webRequest.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    switch (ex.Status)
                    {
                        case WebExceptionStatus.NameResolutionFailure: return ERR_NAME_NOT_RESOLVED;
                        case WebExceptionStatus.ConnectFailure: return ERR_CONNECTION_REFUSED;
                        case WebExceptionStatus.Timeout: return ERR_TIMED_OUT;
                        default: return ERR_FAILED;
                    }
                }
                // An HTTP error status still delivers the server's page.
                response = ex.Response;
            }

            using (response)
            {
                HttpWebResponse httpResponse = response as HttpWebResponse;
                if (httpResponse != null)
                {
                    statusCode = (int)httpResponse.StatusCode;
                    statusText = httpResponse.StatusDescription;
                    if (String.IsNullOrEmpty(httpResponse.CharacterSet) == false) { charset = httpResponse.CharacterSet; }
                }
                string contentType = response.ContentType ?? String.Empty;
                int semicolon = contentType.IndexOf(';');
                mimeType = (semicolon < 0 ? contentType : contentType.Substring(0, semicolon)).Trim();
                headers.Add(response.Headers);
                Encoding encoding = Encoding.UTF8;
                try { encoding = Encoding.GetEncoding(charset); }
                catch (ArgumentException) { }
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                {
                    body = reader.ReadToEnd();
                }
            }
            return 0;
        }

        private void SetLoading(bool loading)
        {
            m_isLoading = loading;
            RaisePropertyChanged("IsLoading");
            if (loading == false)
            {
                RaisePropertyChanged("CanGoBack");
                RaisePropertyChanged("CanGoForward");
            }
        }

        private void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
    }
}
