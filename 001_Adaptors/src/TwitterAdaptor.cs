using System;

using Interfaces;

using Fendavel.CommonUtils;

namespace Adaptors
{
    /// <summary>
    /// The twitter panel ("twitter"); it browses with the twitter user agent of the update state.
    /// </summary>
    public sealed class TwitterAdaptor : SocialBrowserAdaptor
    {
        private string m_userAgent;

        public TwitterAdaptor(ITraceFactory tFactory, IConnectionInformation connectionInformation, ICommandFactory commandFactory, IUtilities utils, IToolbarInteraction toolbarInteraction, IUpdateManager updateManager)
            : base(connectionInformation, commandFactory, utils, toolbarInteraction)
        {
            base.m_tracer = tFactory.GetDebugTracer(nameof(TwitterAdaptor));
            m_userAgent = updateManager.GetUpdateCheckState().SocialNetwTwitterUserAgent;
        }

        public override string GetUserAgent()
        {
            return m_userAgent;
        }

        public override string GetWebsite()
        {
            return "https://twitter.com/";
        }
    }
}
