namespace Fendavel.CommonUtils
{
    public sealed partial class DebugHelper
    {
        DebugHelper(DebugOutHandler handler, string prefix, ITraceFactory tFactory)
        {
            this.OutHandler = handler;
            this.OutHandlerDeactivated = new DebugOutHandler((msg, args) => { });
            this.prefix = prefix;
            this.tFactory = tFactory;
            this.CheckHandlerDeactivation(tFactory.GetDeactivatedHandlers());
            tFactory.DeactivatedHandlersChanged += tFactory_DeactivatedHandlersChanged;
        }
    }
}
