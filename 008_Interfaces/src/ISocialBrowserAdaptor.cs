/*
 * Program-side counterpart of the browser callbacks. It answers frame loads, resource responses,
 * popups, scheme requests and navigations, and it supplies the user agent, website and page. Its
 * events tell the view about state changes, visibility, refresh, re-reading the page DOM, and log
 * and message text.
 */
using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Media.Effects;


namespace Interfaces
{
    public interface ISocialBrowserAdaptor
    {
        event EventHandler StateChanged;
        event EventHandler<BrowserBecameVisibleEventArgs> BrowserBecameVisible;

        event EventHandler<RefreshBrowserEventArgs> RefreshBrowser;

        event EventHandler ReDOMPage;

        SocialBrowserNotificationType GetNotification();
        void SetNotificationAvailability(SocialBrowserNotificationType state);

        void SetBrowserVisible();
        String GetUserAgent();
        String GetWebsite();
        String GetHttpPage();

        void SetContentViewItem(IItem item);

        IDOMVisitor OnFrameLoadEnd(string url, bool isMainFrame, int httpStatusCode);
        IContentFilter OnResourceResponse(string url, int status, string statusText, string mimeType, WebHeaderCollection headers);
        /// <summary>
        /// Unlike ICefSharpBrowserSignal.OnBeforePopup, position and size arrive by value here, so
        /// this method cannot change the popup bounds.
        /// </summary>
        bool OnBeforePopup(string url, int x, int y, int width, int height);
        bool OnBeforeSchemeRequest(string url, string scheme);
        void LogEntry(string str);
        bool OnBeforeBrowse(string title, string url, string Method, Dictionary<string, string> headers, string naigationvType, bool isRedirect);

        event EventHandler<LogEventArgs> LogChanged;
        event EventHandler<LogEventArgs> MessageChanged;

        void TriggerLoadHomePage();
        ITrace GetTracer();
        void FireRefreshBrowserEvent();
    }
}
