/*
 * Contract for a tracer that writes formatted lines, checked lines and exceptions.
 */
using System;

namespace Fendavel.CommonUtils
{
    public interface ITrace
    {
        void Writeline(string message, params object[] args);

        void AssertAndWriteLine(string message, params object[] args);

        void TraceException(Exception e);
    }
}
