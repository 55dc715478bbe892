using System;

using Interfaces;

using Fendavel.CommonUtils;

namespace Adaptors
{
    /// <summary>
    /// The xing panel ("xing").
    /// </summary>
    public sealed class XingAdaptor : SocialBrowserAdaptor
    {
        public XingAdaptor(ITraceFactory tFactory, IConnectionInformation connectionInformation, ICommandFactory commandFactory, IUtilities utils, IToolbarInteraction toolbarInteraction)
            : base(connectionInformation, commandFactory, utils, toolbarInteraction)
        {
            base.m_tracer = tFactory.GetDebugTracer(nameof(XingAdaptor));
        }

        public override string GetWebsite()
        {
            return "https://www.xing.com/";
        }
    }
}
