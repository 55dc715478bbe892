using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using CefSharp;
using Fendavel.CommonUtils;
using Interfaces;
using Shared.Tests;
using Xunit;

namespace Adaptors.Tests
{
    internal static class Traces
    {
        public static readonly ITraceFactory Factory = new Fake<ITraceFactory>()
            .On("GetDebugTracer", a => new Fake<ITrace>().Object).Object;
    }

    /// <summary>
    /// The engine as CefSharpAdaptor.CefInitialize leaves it: initialised, with the program's
    /// scheme handler factory on http. (CefSharpAdaptor itself takes ISettings, whose WPF-typed
    /// members Mono cannot load.)
    /// </summary>
    public sealed class EngineFixture : IDisposable
    {
        public readonly CefSharp.Settings Settings = new CefSharp.Settings { Locale = "en-GB", UserAgent = "UA-Social" };
        public ICefSharpBrowserSignal FirstSignal;

        public EngineFixture()
        {
            Fake<ICefSharpAdapter> adapter = new Fake<ICefSharpAdapter>().On("GetFirstCefSharpBrowserSignal", a => FirstSignal);
            Type factoryType = typeof(CefSharpAdaptor).Assembly.GetType("Adaptors.SchemeHandlerFactory");
            Assert.True(CEF.Initialize(Settings));
            Assert.True(CEF.RegisterScheme("http", (ISchemeHandlerFactory)Activator.CreateInstance(factoryType, Traces.Factory, adapter.Object)));
        }

        public void Dispose()
        {
            CEF.Shutdown();
        }
    }

    public sealed class BrowserTests : IClassFixture<EngineFixture>
    {
        private readonly EngineFixture m_engine;

        public BrowserTests(EngineFixture engine)
        {
            m_engine = engine;
        }

        private ICefSharpBrowserWrapper NewWrapper(BrowserCore browser, Fake<ICefSharpBrowserSignal> signal)
        {
            m_engine.FirstSignal = signal.Object;
            return new CefSharpBrowserWrapper(Traces.Factory, browser, signal.Object, w => { }, m_engine.Settings);
        }

        private static BrowserCore NewBrowser(string title)
        {
            BrowserCore browser = new BrowserCore();
            browser.Title = title;
            Assert.True(browser.CreateBrowser());
            return browser;
        }

        private static string CalledWith(Fake<ICefSharpBrowserSignal> signal, string prefix)
        {
            lock (signal.Calls) { return signal.Calls.Find(c => c.StartsWith(prefix)); }
        }

        [Fact]
        public void WeatherAdaptorBrowsesWithTheTwitterUserAgentAndMovesToItsSecondAddressOnceShown()
        {
            Fake<IUpdateCheckState> state = new Fake<IUpdateCheckState>().On("get_SocialNetwTwitterUserAgent", a => "UA-Twitter");
            Fake<IUpdateManager> updates = new Fake<IUpdateManager>().On("GetUpdateCheckState", a => state.Object);
            Fake<IUtilities> utils = new Fake<IUtilities>().On("DoOnBackgroundWorker", a => { ((Action)a[0])(); return null; });
            WetterAdaptor wetter = new WetterAdaptor(Traces.Factory, null, null, null, utils.Object, null, updates.Object);
            List<RefreshBrowserEventArgs> refreshes = new List<RefreshBrowserEventArgs>();
            wetter.RefreshBrowser += (s, e) => refreshes.Add(e);
            bool focus = false;
            wetter.BrowserBecameVisible += (s, e) => focus = e.WebviewShouldFocus;

            Assert.Equal("UA-Twitter", wetter.GetUserAgent());
            string first = wetter.GetWebsite();
            wetter.SetBrowserVisible();
            string second = wetter.GetWebsite();
            wetter.SetBrowserVisible();

            Assert.NotEqual(first, second);
            Assert.Equal(second, wetter.GetWebsite());
            Assert.Single(refreshes);
            Assert.False(refreshes[0].DoReloadnoHome);
            Assert.True(focus);

            Fake<IUpdateCheckState> empty = new Fake<IUpdateCheckState>();
            Fake<IUpdateManager> noAgent = new Fake<IUpdateManager>().On("GetUpdateCheckState", a => empty.Object);
            Assert.False(String.IsNullOrEmpty(new WetterAdaptor(Traces.Factory, null, null, null, utils.Object, null, noAgent.Object).GetUserAgent()));
        }

        [Fact]
        public void PageLoadReachesTheSignalWithUserAgentOverrideKeepAliveAndDomVisitor()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            string requestText = null;
            Thread server = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StringBuilder sb = new StringBuilder();
                    byte[] buffer = new byte[4096];
                    while (sb.ToString().Contains("\r\n\r\n") == false)
                    {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n <= 0) { break; }
                        sb.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                    requestText = sb.ToString();
                    byte[] body = Encoding.UTF8.GetBytes("<html><head><title>Hello</title></head><body><span id=\"count\">3 <b>new</b></span></body></html>");
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            });
            server.IsBackground = true;
            server.Start();

            string visited = null;
            Fake<Interfaces.IDOMVisitor> visitor = new Fake<Interfaces.IDOMVisitor>().On("Visit", a =>
            {
                visited = ((Interfaces.IDOMDocument)a[0]).GetTitle() + "|" + ((Interfaces.IDOMDocument)a[0]).GetElementById("count").GetValue();
                return null;
            });
            Fake<ICefSharpBrowserSignal> signal = new Fake<ICefSharpBrowserSignal>()
                .On("GetUserAgentOverride", a => "UA-Override")
                .On("OnFrameLoadEnd", a => visitor.Object);
            BrowserCore browser = NewBrowser("page");
            ICefSharpBrowserWrapper wrapper = NewWrapper(browser, signal);

            string url = "http://127.0.0.1:" + port + "/page";
            browser.Load(url);
            server.Join(5000);
            listener.Stop();

            Assert.Contains("User-Agent: UA-Override", requestText);
            Assert.Contains("Connection: keep-alive", requestText, StringComparison.OrdinalIgnoreCase);
            Assert.NotNull(CalledWith(signal, "OnBeforeBrowse(page, " + url + ", GET"));
            Assert.NotNull(CalledWith(signal, "OnIsLoading(True)"));
            Assert.NotNull(CalledWith(signal, "OnFrameLoadEnd(" + url + ", True, 200)"));
            Assert.NotNull(CalledWith(signal, "OnTitle(Hello)"));
            Assert.Equal("OnIsLoading(False)", signal.Calls.FindLast(c => c.StartsWith("OnIsLoading")));
            Assert.Equal("Hello|3 new", visited);
            wrapper.Close();
        }

        [Fact]
        public void FailedLoadPassesTheSchemeHandlerAndShowsTheErrorPage()
        {
            Fake<ICefSharpBrowserSignal> signal = new Fake<ICefSharpBrowserSignal>();
            BrowserCore browser = NewBrowser("refused");
            ICefSharpBrowserWrapper wrapper = NewWrapper(browser, signal);

            // Port 1 on this machine takes no connections.
            string url = "http://127.0.0.1:1/none";
            browser.Load(url);

            Assert.NotNull(CalledWith(signal, "OnBeforeSchemeRequest(" + url + ", http)"));
            Assert.Equal("ERR_CONNECTION_REFUSED", browser.Title);
            Assert.NotNull(CalledWith(signal, "OnTitle(ERR_CONNECTION_REFUSED)"));
            Assert.Null(CalledWith(signal, "OnFrameLoadEnd"));
            Assert.Equal(url, browser.Address);
            wrapper.Close();
        }

        [Fact]
        public void PopupOpensTheDefaultBrowserAndStaysOutOfThePanel()
        {
            List<string> opened = new List<string>();
            Fake<ICommandFactory> commands = new Fake<ICommandFactory>()
                .On("OpenDefaultBrowser", a => (CommandDelegate)(() => opened.Add((string)a[0])));
            Fake<IToolbarInteraction> toolbar = new Fake<IToolbarInteraction>();
            FacebookAdaptor facebook = new FacebookAdaptor(Traces.Factory, null, commands.Object, null, toolbar.Object);
            Fake<ICefSharpBrowserSignal> signal = new Fake<ICefSharpBrowserSignal>()
                .On("OnBeforePopup", a => facebook.OnBeforePopup((string)a[0], (int)a[1], (int)a[2], (int)a[3], (int)a[4]));
            BrowserCore browser = NewBrowser("facebook");
            ICefSharpBrowserWrapper wrapper = NewWrapper(browser, signal);

            bool allowed = browser.OpenPopup("https://www.example.org/share", 10, 20, 300, 400);

            Assert.False(allowed);
            Assert.Equal(new[] { "https://www.example.org/share" }, opened);
            Assert.Contains("CloseAllButToolbar()", toolbar.Calls);
            Assert.Equal(String.Empty, browser.Address);
            wrapper.Close();
        }
    }
}
