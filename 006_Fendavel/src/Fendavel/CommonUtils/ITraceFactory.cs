/*
 * Contract for handing out tracers and exposing the list of deactivated tracers with its change
 * event.
 */
using System;
using System.Collections.Generic;

namespace Fendavel.CommonUtils
{
    public interface ITraceFactory
    {
        ITrace GetDebugTracer();
        ITrace GetDebugTracer(string prefix);

        List<string> GetDeactivatedHandlers();
        event EventHandler DeactivatedHandlersChanged;
    }
}
