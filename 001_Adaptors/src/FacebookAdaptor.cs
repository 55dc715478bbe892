using System;

using Interfaces;

using Fendavel.CommonUtils;

namespace Adaptors
{
    /// <summary>
    /// The facebook panel ("facebook").
    /// </summary>
    public sealed class FacebookAdaptor : SocialBrowserAdaptor
    {
        public FacebookAdaptor(ITraceFactory tFactory, IConnectionInformation connectionInformation, ICommandFactory commandFactory, IUtilities utils, IToolbarInteraction toolbarInteraction)
            : base(connectionInformation, commandFactory, utils, toolbarInteraction)
        {
            base.m_tracer = tFactory.GetDebugTracer(nameof(FacebookAdaptor));
        }

        public override string GetWebsite()
        {
            return "https://www.facebook.com/";
        }

        public static void WriteHere(string text, ITrace trace)
        {
            trace.Writeline("{0}", text);
        }
    }
}
