using System;
using System.Collections.Generic;
using System.Net;

using Interfaces;

using Fendavel.CommonUtils;

namespace Adaptors
{
    /// <summary>
    /// Common part of the adaptors behind the embedded browser panels (facebook, xing, twitter,
    /// wetter): the notification state the items show, the events the browser control listens to,
    /// and the browser callbacks. A page that asks for a popup is opened in the default browser
    /// instead.
    /// </summary>
    public abstract class SocialBrowserAdaptor : ISocialBrowserAdaptor
    {
        private IConnectionInformation m_connectionInformation;
        private ICommandFactory m_commandFactory;
        private IUtilities m_utils;
        private IToolbarInteraction m_toolbarInteraction;

        private SocialBrowserNotificationType m_notification = SocialBrowserNotificationType.None;
        private IItem m_contentViewItem;

        /// <summary>
        /// The tracer; each adaptor sets it in its constructor.
        /// </summary>
        protected ITrace m_tracer;

        public event EventHandler StateChanged;
        public event EventHandler<BrowserBecameVisibleEventArgs> BrowserBecameVisible;
        public event EventHandler<RefreshBrowserEventArgs> RefreshBrowser;
        public event EventHandler ReDOMPage;
        public event EventHandler<LogEventArgs> LogChanged;
        public event EventHandler<LogEventArgs> MessageChanged;

        protected SocialBrowserAdaptor(IConnectionInformation connectionInformation, ICommandFactory commandFactory, IUtilities utils, IToolbarInteraction toolbarInteraction)
        {
            m_connectionInformation = connectionInformation;
            m_commandFactory = commandFactory;
            m_utils = utils;
            m_toolbarInteraction = toolbarInteraction;
        }

        public SocialBrowserNotificationType GetNotification()
        {
            return m_notification;
        }

        public void SetNotificationAvailability(SocialBrowserNotificationType state)
        {
            if (m_notification == state)
            {
                return;
            }
            m_notification = state;
            EventHandler handler = StateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public virtual void SetBrowserVisible()
        {
            EventHandler<BrowserBecameVisibleEventArgs> handler = BrowserBecameVisible;
            if (handler != null)
            {
                handler(this, new BrowserBecameVisibleEventArgs(true));
            }
        }

        /// <summary>
        /// Empty: the browser keeps the user agent of its settings.
        /// </summary>
        public virtual string GetUserAgent()
        {
            return String.Empty;
        }

        public abstract string GetWebsite();

        /// <summary>
        /// The page shown when GetWebsite is empty.
        /// </summary>
        public virtual string GetHttpPage()
        {
            return String.Empty;
        }

        public void SetContentViewItem(IItem item)
        {
            m_contentViewItem = item;
        }

        public virtual IDOMVisitor OnFrameLoadEnd(string url, bool isMainFrame, int httpStatusCode)
        {
            return null;
        }

        public virtual IContentFilter OnResourceResponse(string url, int status, string statusText, string mimeType, WebHeaderCollection headers)
        {
            return null;
        }

        /// <summary>
        /// The popup is opened in the default browser, the list windows are closed so it can be
        /// seen, and the popup inside the panel is cancelled (true).
        /// </summary>
        public virtual bool OnBeforePopup(string url, int x, int y, int width, int height)
        {
            m_tracer.Writeline("OnBeforePopup {0}", url);
            m_commandFactory.OpenDefaultBrowser(url)();
            m_toolbarInteraction.CloseAllButToolbar();
            return true;
        }

        public virtual bool OnBeforeSchemeRequest(string url, string scheme)
        {
            m_tracer.Writeline("OnBeforeSchemeRequest {0} {1}", scheme, url);
            return false;
        }

        public void LogEntry(string str)
        {
            m_tracer.Writeline("{0}", str);
            EventHandler<LogEventArgs> handler = LogChanged;
            if (handler != null)
            {
                handler(this, new LogEventArgs(str));
            }
        }

        /// <summary>
        /// Every navigation is reported as a message and allowed (false).
        /// </summary>
        public virtual bool OnBeforeBrowse(string title, string url, string Method, Dictionary<string, string> headers, string naigationvType, bool isRedirect)
        {
            EventHandler<LogEventArgs> handler = MessageChanged;
            if (handler != null)
            {
                handler(this, new LogEventArgs(String.Format("{0} {1} {2}", naigationvType, Method, url)));
            }
            return false;
        }

        public virtual void TriggerLoadHomePage()
        {
            m_tracer.Writeline("TriggerLoadHomePage {0}", GetWebsite());
        }

        public ITrace GetTracer()
        {
            return m_tracer;
        }

        public void FireRefreshBrowserEvent()
        {
            RaiseRefreshBrowser(false, String.Empty, false);
        }

        protected void RaiseRefreshBrowser(bool doReloadnoHome, string reloadUrlMustContainThis, bool doOnlyIfHidden)
        {
            EventHandler<RefreshBrowserEventArgs> handler = RefreshBrowser;
            if (handler != null)
            {
                handler(this, new RefreshBrowserEventArgs(doReloadnoHome, reloadUrlMustContainThis, doOnlyIfHidden));
            }
        }
    }
}
