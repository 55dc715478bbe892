// Stand-in for the browser engine library CefSharp (assembly CefSharp): the interfaces the
// program's adaptors (001_Adaptors) implement and call. Only the members the callers use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace CefSharp
{
    public interface IWebBrowser : INotifyPropertyChanged
    {
        string Title { get; set; }
        string Address { get; }
        bool IsBrowserInitialized { get; }
        bool IsLoading { get; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        int ContentsWidth { get; }
        int ContentsHeight { get; }

        IRequestHandler RequestHandler { get; set; }
        ILoadHandler LoadHandler { get; set; }
        ILifeSpanHandler LifeSpanHandler { get; set; }

        event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        void Stop();
    }

    public sealed class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public enum NavigationType
    {
        LinkClicked,
        FormSubmitted,
        BackForward,
        Reload,
        FormResubmitted,
        Other
    }

    public interface IRequest
    {
        string Url { get; }
        string Method { get; }
        IDictionary<string, string> GetHeaders();
        void SetHeaders(IDictionary<string, string> headers);
    }

    public interface IRequestResponse
    {
        IRequest Request { get; }
    }

    /// <summary>
    /// Returning true from OnBeforeBrowse or OnBeforeResourceLoad cancels the navigation.
    /// </summary>
    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser browser, IRequest request, NavigationType navigationType, bool isRedirect);
        bool OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse);
        IContentFilterHandler OnResourceResponse(IWebBrowser browser, string url, int statusCode, string statusText, string mimeType, WebHeaderCollection headers);
    }

    public interface IContentFilterHandler
    {
        void OnResponseContent(string data, string content_type, string charset, string original_content);
        void OnResponseError(string data, string content_type, string charset);
    }

    /// <summary>
    /// OnLoadError returning true shows errorText as the page.
    /// </summary>
    public interface ILoadHandler
    {
        void OnLoadStart(IWebBrowser browser, string url, bool isMainFrame);
        IDOMVisitor OnLoadEnd(IWebBrowser browser, string url, bool isMainFrame, int httpStatusCode);
        bool OnLoadError(IWebBrowser browser, string url, int errorCode, ref string errorText);
    }

    /// <summary>
    /// OnBeforePopup returning true cancels the popup.
    /// </summary>
    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browser, string url, ref int x, ref int y, ref int width, ref int height);
    }

    public interface IDOMVisitor
    {
        void Visit(IDOMDocument document);
    }

    public interface IDOMDocument
    {
        string GetTitle();
        string GetBaseURL();
        IDOMNode GetElementById(string id);
    }

    public interface IDOMNode
    {
        string GetElementAttribute(string name);
        string GetName();
        string GetValue();
    }

    public interface ISchemeHandlerFactory
    {
        ISchemeHandler Create();
    }

    /// <summary>
    /// ProcessRequest returning true answers the request with mimeType and stream; false lets the
    /// load go on as usual.
    /// </summary>
    public interface ISchemeHandler
    {
        bool ProcessRequest(IRequest request, ref string mimeType, ref Stream stream);
    }
}
