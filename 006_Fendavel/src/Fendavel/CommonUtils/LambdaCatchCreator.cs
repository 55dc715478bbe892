using System;

namespace Fendavel.CommonUtils
{
    /// <summary>
    /// Creates DoWithLambdaCatch delegates.
    /// </summary>
    public static class LambdaCatchCreator
    {
        /// <summary>
        /// The catcher runs the action; an exception matching one of the extra cases goes to that
        /// case's handler, any other exception is traced and swallowed.
        /// </summary>
        public static DoWithLambdaCatch CreateTraceCatcher(ITrace tracer)
        {
            return (act, moreCases) =>
            {
                try
                {
                    act();
                }
                catch (Exception e)
                {
                    foreach (ExceptionInfo info in moreCases)
                    {
                        if (info.ExceptionType.IsInstanceOfType(e))
                        {
                            info.Handler(e);
                            return;
                        }
                    }
                    tracer.TraceException(e);
                }
            };
        }
    }
}
