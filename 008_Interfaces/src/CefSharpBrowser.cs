/*
 * Declares the contracts between an embedded browser engine and the rest of the program. An
 * adapter initializes and shuts down the engine, and it wraps a browser object together with a
 * signal handler. The signal interface carries callbacks from the browser to the program:
 * navigation, resource, popup and scheme events, plus layout size and state changes. Some of these
 * callbacks return a verdict or an object that handles the page further.
 */
using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;

namespace Interfaces
{
    public interface ICefSharpAdapter : IDisposable
    {
        void CefInitialize();
        void CefShutdown();
        /// <summary>
        /// The browser is typed as Object, so the adapter itself must know the engine's concrete
        /// control type.
        /// </summary>
        ICefSharpBrowserWrapper GetBrowserWrapper(Object iWebBrowser, ICefSharpBrowserSignal signal);
        ICefSharpBrowserSignal GetFirstCefSharpBrowserSignal();
    }

    public interface ICefSharpBrowserSignal
    {
        string GetUserAgentOverride();
        IDOMVisitor OnFrameLoadEnd(string url, bool isMainFrame, int httpStatusCode);
        IContentFilter OnResourceResponse(string url, int status, string statusText, string mimeType, WebHeaderCollection headers);
        /// <summary>
        /// Position and size are passed by ref, so an implementation can rewrite the popup bounds
        /// as well as return its verdict.
        /// </summary>
        bool OnBeforePopup(string url, ref int x, ref int y, ref int width, ref int height);
        bool OnBeforeSchemeRequest(string url, string scheme);
        void LogEntry(string str);
        bool OnBeforeBrowse(string title, string url, string Method, Dictionary<string,string> headers, string naigationvType, bool isRedirect);
        void OnContentsWidth(long val);
        void OnContentsHeight(long val);
        void OnBrowserInitialized();
        void OnIsLoading(bool val);
        void OnCanGoBack(bool val);
        void OnCanGoForward(bool val);
        void OnTitle(string text);
        void OnAddress(string text);
    }

    public interface ICefSharpBrowserWrapper
    {
        void Close();
        ICefSharpBrowserSignal GetSignalHandler();
    }

}
