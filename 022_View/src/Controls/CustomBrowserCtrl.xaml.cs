/*
 * Hosts a browser view, webView, in a WPF user control and connects it to two adapters set through
 * dependency properties. ISocialBrowserAdaptor supplies the addresses, the user agent and logging,
 * and makes the navigation decisions. ICefSharpAdapter builds a wrapper that reports browser
 * events back through the ICefSharpBrowserSignal methods at the end of the class. Callbacks that
 * need an answer are run synchronously on the dispatcher with Dispatcher.Invoke. Notifications are
 * queued with BeginInvoke and written into the bindable IsLoading, CanGoBack and CanGoForeward
 * properties. Loaded creates the wrapper and subscribes to the adaptor events once, and Unloaded
 * closes and drops the wrapper so that the next Loaded builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net;
using Interfaces;
using Fendavel.CommonUtils;
using View.Helper;

namespace View.Controls
{
    public sealed partial class CustomBrowserCtrl : UserControl, ICefSharpBrowserSignal
    {
        /// <summary>
        /// Created on Loaded only while null, and closed and cleared on Unloaded, so each load that
        /// follows an unload gets a fresh wrapper.
        /// </summary>
        private ICefSharpBrowserWrapper _browserWrapper;
        /// <summary>
        /// Stays true until the first Loaded has subscribed to the adaptor events, so a Loaded that
        /// follows an unload does not subscribe the same handlers a second time.
        /// </summary>
        private bool _init = true;
        private string _title;
        /// <summary>
        /// TraceLine skips tracing while this is null.
        /// </summary>
        private ITrace _trace;

        public CustomBrowserCtrl()
        {
            _browserWrapper = null;
            Loaded += CustomBrowserCtrl_Loaded;
            Unloaded += CustomBrowserCtrl_Unloaded;

            // The four commands are built before InitializeComponent, and each Executed handler
            // acts directly on webView.
            CommandHome = new CommandHandler();
            CommandHome.Executed += CommandHome_Executed;

            CommandRefresh = new CommandHandler();
            CommandRefresh.Executed += CommandRefresh_Executed;

            CommandBack = new CommandHandler();
            CommandBack.Executed += CommandBack_Executed;

            CommandForeward = new CommandHandler();
            CommandForeward.Executed += CommandForeward_Executed;
            InitializeComponent();
        }

        public static readonly DependencyProperty AdaptorProperty =
            DependencyProperty.Register("Adaptor", typeof(ISocialBrowserAdaptor), typeof(CustomBrowserCtrl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CefSharpAdapterProperty =
            DependencyProperty.Register("CefSharpAdapter", typeof(ICefSharpAdapter), typeof(CustomBrowserCtrl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(CustomBrowserCtrl));

        public static readonly DependencyProperty CanGoBackProperty =
            DependencyProperty.Register("CanGoBack", typeof(bool), typeof(CustomBrowserCtrl));

        public static readonly DependencyProperty CanGoForewardProperty =
            DependencyProperty.Register("CanGoForeward", typeof(bool), typeof(CustomBrowserCtrl));

        public string Title
        {
            get => _title;
            set => _title = value;
        }

        public CommandHandler CommandHome { get; set; }

        public CommandHandler CommandRefresh { get; set; }

        public CommandHandler CommandBack { get; set; }

        public CommandHandler CommandForeward { get; set; }

        public CommandHandler CommandGo { get; set; }

        public ISocialBrowserAdaptor Adaptor
        {
            get => (ISocialBrowserAdaptor)GetValue(AdaptorProperty);
            set
            {
                SetValue(AdaptorProperty, value);
                // Bindings and XAML set the value through SetValue and bypass this setter, which
                // is why Loaded also fetches the tracer.
                _trace = ((ISocialBrowserAdaptor)GetValue(AdaptorProperty)).GetTracer();
            }
        }

        public ICefSharpAdapter CefSharpAdapter
        {
            get => (ICefSharpAdapter)GetValue(CefSharpAdapterProperty);
            set => SetValue(CefSharpAdapterProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public bool CanGoBack
        {
            get => (bool)GetValue(CanGoBackProperty);
            set => SetValue(CanGoBackProperty, value);
        }

        public bool CanGoForeward
        {
            get => (bool)GetValue(CanGoForewardProperty);
            set => SetValue(CanGoForewardProperty, value);
        }

        // Window.Closing is not available to a UserControl, so the browser wrapper is closed on Unloaded.
        private void CustomBrowserCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // LogEntry only queues the message on the dispatcher, so this call does not wait for
            // the adaptor.
            LogEntry("CBC Unloaded");
            if (_browserWrapper != null)
                _browserWrapper.Close();
            // Cleared so that the next Loaded creates a new wrapper through CefSharpAdapter.
            _browserWrapper = null;
        }

        /// <summary>
        /// Returns the configured website, or the HTTP page when no website is configured.
        /// </summary>
        private string GetInitialAddress(out bool usingHttp)
        {
            // Example: GetWebsite returns "" → GetHttpPage() is used and usingHttp is true, so
            // Load passes the result to LoadHtml as markup instead of navigating to it.
            usingHttp = false;
            var homepage = Adaptor.GetWebsite();
            if (string.IsNullOrEmpty(homepage))
            {
                homepage = Adaptor.GetHttpPage();
                usingHttp = true;
            }
            return homepage;
        }

        private void CommandHome_Executed(object sender, EventArgs e)
        {
            // Ignored until the browser has initialized, and the adaptor is told about the
            // home-page load before the navigation starts.
            if (webView.IsBrowserInitialized)
            {
                Adaptor.TriggerLoadHomePage();
                Load();
            }
        }

        private void CommandRefresh_Executed(object sender, EventArgs e)
        {
            // Reload is called on the view without checking whether the browser has initialized.
            webView.Reload();
        }

        private void CommandBack_Executed(object sender, EventArgs e)
        {
            // The CanGoBack and CanGoForward guards keep the buttons harmless when there is no
            // history in that direction.
            if (webView.CanGoBack)
                webView.Back();
        }

        private void CommandForeward_Executed(object sender, EventArgs e)
        {
            if (webView.CanGoForward)
                webView.Forward();
        }

        private void Load()
        {
            bool usingHttp;
            // The out flag decides whether the returned string is a URL to navigate to or HTML to
            // render.
            var initialAddress = GetInitialAddress(out usingHttp);

            if (usingHttp)
                webView.LoadHtml(initialAddress);
            else
                webView.Load(initialAddress);
        }

        private void CustomBrowserCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_browserWrapper == null)
            {
                // Title is copied into the view before the wrapper is created from it.
                webView.Title = Title;
                
                // Passes this control as the signal sink, so the wrapper's callbacks arrive at the
                // ICefSharpBrowserSignal methods below.
                _browserWrapper = CefSharpAdapter.GetBrowserWrapper(webView, this);
            }

            if (_init)
            {
                Adaptor.BrowserBecameVisible += Adaptor_BrowserBecameVisible;

                Adaptor.RefreshBrowser += Adaptor_RefreshBrowser;

                Adaptor.ReDOMPage += Adaptor_ReDOMPage;

                // The tracer is fetched again here because a bound Adaptor never ran the CLR
                // setter.
                _trace = Adaptor.GetTracer();

                _init = false;

                // The home page is loaded now only if the browser is already initialized and still
                // has no address; otherwise OnBrowserInitialized queues the load later.
                if (webView.IsBrowserInitialized)
                {
                    if (string.IsNullOrEmpty(webView.Address))
                    {
                        Adaptor.TriggerLoadHomePage();
                        Load();
                    }
                }
            }
        }

        private void Adaptor_ReDOMPage(object sender, EventArgs e)
        {
            LogEntry("Adaptor_ReDOMPage");
            // Asks the view to run its main-frame DOM visitor again when the adaptor requests it.
            var result = webView.TriggerMainFrameVisitor();
        }

        private void Adaptor_RefreshBrowser(object sender, RefreshBrowserEventArgs e)
        {
            if (webView.IsBrowserInitialized == false)
                return;

            bool load = true;

            if (e.DoReloadnoHome)
            {
                if (webView.Address.ToLower().Contains(e.ReloadUrlMustContainThis))
                    load = false;
            }

            bool initUsingHttp = false;
            string initialAddress = string.Empty;

            LogEntry("Adaptor_RefreshBrowser");
            if (load)
            {
                // Invoke is synchronous, so initialAddress and initUsingHttp are filled before the
                // branch below reads them.
                Dispatcher.Invoke(delegate
                {
                    Adaptor.TriggerLoadHomePage();

                    initialAddress = GetInitialAddress(out initUsingHttp);
                });
            }
            else
                Dispatcher.BeginInvoke(new Action(BorderTapped));

            // The address is checked again because the page may have navigated since the first
            // test; if it no longer matches, initialAddress is still empty.
            if (load == false && webView.Address.ToLower().Contains(e.ReloadUrlMustContainThis))
                webView.Reload();
            else if (initUsingHttp)
                webView.LoadHtml(initialAddress);
            else
                webView.Load(initialAddress);
        }

        private void Adaptor_BrowserBecameVisible(object sender, BrowserBecameVisibleEventArgs e)
        {
            if (webView.IsBrowserInitialized == false)
                return;

            // Focus is requested only when the event asks for it, and the results of both focus
            // calls are logged.
            if (e.WebviewShouldFocus == false)
            {
                LogEntry("e.WebviewShouldFocus is false");
                return;
            }

            // Keyboard.Focus returns the element that actually received keyboard focus, and that
            // element is logged.
            var kbd = Keyboard.Focus(webView);

            LogEntry("Keyboard.Focus(bv) = " + kbd);

            var b = webView.Focus();
            LogEntry("bv.Focus() = " + b);
        }

        void BorderTapped()
        {
            Adaptor.TriggerLoadHomePage();
        }

        private void LoadHomePage()
        {
            // The adaptor is notified even before the browser is ready, but navigation happens
            // only once the browser has initialized.
            Adaptor.TriggerLoadHomePage();
            if (webView.IsBrowserInitialized == false)
                return;
            Load();
        }

        private void SetIsLoading(bool val)
        {
            // Runs on the dispatcher thread through OnIsLoading, because dependency properties may
            // only be set on the thread that owns the control.
            IsLoading = val;
        }

        public string GetUserAgentOverride()
        {
            string str = null;
            // Invoke blocks the calling thread until the adaptor answers on the UI thread, and
            // whatever it returns, null included, is passed back.
            Dispatcher.Invoke(delegate { str = Adaptor.GetUserAgent(); });
            return str;
        }

        public IDOMVisitor OnFrameLoadEnd(string url, bool isMainFrame, int httpStatusCode)
        {
            IDOMVisitor visitor = null;
            // The visitor is chosen by the adaptor on the UI thread and returned to the wrapper
            // after Invoke completes.
            Dispatcher.Invoke(delegate
            {
                visitor = Adaptor.OnFrameLoadEnd(url, isMainFrame, httpStatusCode);
            });
            return visitor;
        }

        public IContentFilter OnResourceResponse(string url, int status, string statusText, string mimeType, WebHeaderCollection headers)
        {
            IContentFilter filter = null;
            // A null filter comes back if the adaptor returns none.
            Dispatcher.Invoke(delegate
            {
                filter = Adaptor.OnResourceResponse(url, status, statusText, mimeType, headers);
            });
            return filter;
        }

        public bool OnBeforePopup(string url, ref int x, ref int y, ref int width, ref int height)
        {
            bool retVal = false;
            // The values are copied into locals because ref parameters cannot be captured by an
            // anonymous method. The adaptor sees these copies, and x, y, width and height keep
            // their incoming values.
            int popupX = x;
            int popupY = y;
            int popupWidth = width;
            int popupHeight = height;
            Dispatcher.Invoke(delegate
            {
                retVal = Adaptor.OnBeforePopup(url, popupX, popupY, popupWidth, popupHeight);
            });
            return retVal;
        }

        public bool OnBeforeSchemeRequest(string url, string scheme)
        {
            // The comparison is exact and case-sensitive: "http" and "https" go to the adaptor and
            // return true whatever it answers, while any other scheme returns false without asking
            // it.
            if (scheme == "http" || scheme == "https")
            {
                Dispatcher.Invoke(new Action(() => { bool gc = Adaptor.OnBeforeSchemeRequest(url, scheme); }));
                return true;
            }

            return false;
        }

        public void LogEntry(string str)
        {
            // Queued with BeginInvoke, so this can be called from any thread without waiting, and
            // the messages reach the adaptor in dispatcher order.
            var task = Dispatcher.BeginInvoke(new Action(() => { Adaptor.LogEntry(str); }));
        }

        public bool OnBeforeBrowse(string title, string url, string Method, Dictionary<string, string> headers, string naigationvType, bool isRedirect)
        {
            bool retVal = false;
            // The adaptor's answer decides whether the navigation proceeds, and the call waits for
            // it on the UI thread.
            Dispatcher.Invoke(delegate { retVal = Adaptor.OnBeforeBrowse(title, url, Method, headers, naigationvType, isRedirect); });
            
            return retVal;
        }

        /// <summary>
        /// Content width and height notifications are accepted and ignored.
        /// </summary>
        public void OnContentsWidth(long val) { }

        public void OnContentsHeight(long val) { }

        private void TraceLine(string fmt, params object[] args)
        {
            if (_trace != null)
                _trace.Writeline(fmt, args);
        }

        public void OnBrowserInitialized()
        {
            TraceLine(string.Format("OnBrowserInitialized response received"));
            // After initialization with no address set, the home-page load is queued on the
            // dispatcher.
            if (string.IsNullOrEmpty(webView.Address))
            {
                var task = Dispatcher.BeginInvoke(new Action(LoadHomePage));
            }
        }
        public void OnIsLoading(bool val)
        {
            TraceLine("Notified OnIsLoading with {0}", val);
            Dispatcher.BeginInvoke(new Action(() => { SetIsLoading(val); }), null);
        }
        public void OnCanGoBack(bool val)
        {
            // Queued to the dispatcher so that the bindable property is set on its owning thread.
            Dispatcher.BeginInvoke(new Action(() => { CanGoBack = val; }), null);
            TraceLine("Notified OnCanGoBack with {0}", val);
        }
        public void OnCanGoForward(bool val)
        {
            Dispatcher.BeginInvoke(new Action(() => { CanGoForeward = val; }), null);
            TraceLine("Notified OnCanGoForward with {0}", val);
        }
        public void OnTitle(string text)
        {
            // Title and address changes are only logged and traced; they are not written into any
            // property.
            Dispatcher.BeginInvoke(new Action(() => { Adaptor.LogEntry(string.Format("OnTitle to '{0}'", text)); }), null);
            TraceLine("Notified OnTitle with {0}", text);
        }
        public void OnAddress(string text)
        {
            Dispatcher.BeginInvoke(new Action(() => { Adaptor.LogEntry(string.Format("OnAddress to '{0}'", text)); }), null);
            TraceLine("Notified OnAddress with {0}", text);
        }
    }
}
