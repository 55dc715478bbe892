/*
 * Delegate types for running an action on a dispatcher, and for running an action or function with
 * extra exception cases.
 */
using Common;
using System;

namespace Common
{
	public delegate void DoOnDispatcherDelegate(Action act);
}

namespace Fendavel.CommonUtils
{
    public delegate void DoWithLambdaCatch(Action act, params ExceptionInfo[] moreCases);

    public delegate TResult DoWithLambdaCatch<TResult>(Func<TResult> act, params ExceptionCaseWithReturn<TResult>[] moreCases);
}
