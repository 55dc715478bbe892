// Stand-in for the browser engine library CefSharp (assembly CefSharp.Wpf): the WPF browser
// control that 022's CustomBrowserCtrl.xaml places. It draws nothing; it creates its browser
// (CefSharp.BrowserCore) when loaded and runs navigations off the UI thread, as the engine does.
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public sealed class CefSharpWebView : ContentControl, IWebBrowser
    {
        private readonly BrowserCore m_core = new BrowserCore();

        public CefSharpWebView()
        {
            Focusable = true;
            m_core.PropertyChanged += (sender, e) =>
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) { handler(this, e); }
            };
            m_core.ConsoleMessage += (sender, e) =>
            {
                EventHandler<ConsoleMessageEventArgs> handler = ConsoleMessage;
                if (handler != null) { handler(this, e); }
            };
            Loaded += (sender, e) => m_core.CreateBrowser();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public string Title
        {
            get { return m_core.Title; }
            set { m_core.Title = value; }
        }

        public string Address { get { return m_core.Address; } }
        public bool IsBrowserInitialized { get { return m_core.IsBrowserInitialized; } }
        public bool IsLoading { get { return m_core.IsLoading; } }
        public bool CanGoBack { get { return m_core.CanGoBack; } }
        public bool CanGoForward { get { return m_core.CanGoForward; } }
        public int ContentsWidth { get { return m_core.ContentsWidth; } }
        public int ContentsHeight { get { return m_core.ContentsHeight; } }

        public IRequestHandler RequestHandler
        {
            get { return m_core.RequestHandler; }
            set { m_core.RequestHandler = value; }
        }

        public ILoadHandler LoadHandler
        {
            get { return m_core.LoadHandler; }
            set { m_core.LoadHandler = value; }
        }

        public ILifeSpanHandler LifeSpanHandler
        {
            get { return m_core.LifeSpanHandler; }
            set { m_core.LifeSpanHandler = value; }
        }

        public void Stop()
        {
            m_core.Stop();
        }

        public void Load(string url)
        {
            ThreadPool.QueueUserWorkItem(state => m_core.Load(url));
        }

        public void LoadHtml(string html)
        {
            ThreadPool.QueueUserWorkItem(state => m_core.LoadHtml(html));
        }

        public void Reload()
        {
            ThreadPool.QueueUserWorkItem(state => m_core.Reload());
        }

        public void Back()
        {
            ThreadPool.QueueUserWorkItem(state => m_core.Back());
        }

        public void Forward()
        {
            ThreadPool.QueueUserWorkItem(state => m_core.Forward());
        }

        public bool TriggerMainFrameVisitor()
        {
            return m_core.TriggerMainFrameVisitor();
        }
    }
}
