using System;

using Fendavel.CommonUtils;
using Xunit;

namespace Foundation.Tests
{
    public class CommonUtilsTests
    {
        /// <summary>
        /// Every element of the argument list is tested, also when the list comes as one array.
        /// </summary>
        [Fact]
        public void ParameterTester_NullElementThrows()
        {
            ParameterTester.TestObjectArgumentsOnNull(new object(), "a");
            Assert.Throws<ArgumentNullException>(() => ParameterTester.TestObjectArgumentsOnNull(new object[] { new object(), null }));
            Assert.Throws<ArgumentNullException>(() => ParameterTester.TestStringArgumentsOnNullOrEmpty("a", ""));
        }

        /// <summary>
        /// The providers' catcher traces and swallows a failure; an extra case takes its own
        /// exception type instead.
        /// </summary>
        [Fact]
        public void TraceCatcher_TracesAndSwallows_ExtraCaseTakesItsType()
        {
            TraceRecorder tracer = new TraceRecorder();
            DoWithLambdaCatch catcher = LambdaCatchCreator.CreateTraceCatcher(tracer);

            catcher(() => { throw new InvalidOperationException("x"); });
            Assert.IsType<InvalidOperationException>(tracer.Traced);

            Exception handled = null;
            tracer.Traced = null;
            catcher(() => { throw new TimeoutException(); }, new ExceptionInfo(typeof(TimeoutException), e => handled = e));
            Assert.IsType<TimeoutException>(handled);
            Assert.Null(tracer.Traced);
        }

        /// <summary>
        /// The prefix is written as it is, also when it holds braces.
        /// </summary>
        [Fact]
        public void DebugTracer_PrefixWithBracesIsWrittenAsItIs()
        {
            string written = null;
            ITrace tracer = TraceFactory.Create((message, args) => written = message).GetDebugTracer("{0} ");

            tracer.Writeline("hello");
            Assert.EndsWith("] {0} hello", written);
        }

        private class TraceRecorder : ITrace
        {
            public Exception Traced;

            public void Writeline(string message, params object[] args)
            {
            }

            public void AssertAndWriteLine(string message, params object[] args)
            {
            }

            public void TraceException(Exception e)
            {
                Traced = e;
            }
        }
    }
}
