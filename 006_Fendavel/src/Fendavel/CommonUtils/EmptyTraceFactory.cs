using System;
using System.Collections.Generic;

namespace Fendavel.CommonUtils
{
    /// <summary>
    /// Trace factory whose tracers write nothing; no tracer is ever deactivated.
    /// </summary>
    public sealed class EmptyTraceFactory : ITraceFactory
    {
        public ITrace GetDebugTracer()
        {
            return this.GetDebugTracer(string.Empty);
        }

        public ITrace GetDebugTracer(string prefix)
        {
            return DebugHelper.Create(prefix, this);
        }

        public List<string> GetDeactivatedHandlers()
        {
            return new List<string>();
        }

        public event EventHandler DeactivatedHandlersChanged
        {
            add
            {
            }
            remove
            {
            }
        }
    }
}
