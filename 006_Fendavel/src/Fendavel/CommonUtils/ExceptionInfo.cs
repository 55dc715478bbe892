using System;

namespace Fendavel.CommonUtils
{
    /// <summary>
    /// One extra case for DoWithLambdaCatch: exceptions of this type go to the handler.
    /// </summary>
    public class ExceptionInfo
    {
        public ExceptionInfo(Type exceptionType, Action<Exception> handler)
        {
            this.ExceptionType = exceptionType;
            this.Handler = handler;
        }

        public Type ExceptionType { get; private set; }

        public Action<Exception> Handler { get; private set; }
    }

    /// <summary>
    /// One extra case for DoWithLambdaCatch&lt;TResult&gt;: the handler supplies the result.
    /// </summary>
    public class ExceptionCaseWithReturn<TResult>
    {
        public ExceptionCaseWithReturn(Type exceptionType, Func<Exception, TResult> handler)
        {
            this.ExceptionType = exceptionType;
            this.Handler = handler;
        }

        public Type ExceptionType { get; private set; }

        public Func<Exception, TResult> Handler { get; private set; }
    }
}
