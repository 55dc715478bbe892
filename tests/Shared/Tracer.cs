using System;
using System.Collections.Generic;
using Fendavel.CommonUtils;

namespace Shared.Tests
{
    /// <summary>
    /// Tracer and trace factory in one; Lines keeps each message written. Linked into the test projects that need one.
    /// </summary>
    sealed class Tracer : ITrace, ITraceFactory
    {
        public readonly List<string> Lines = new List<string>();

        public void Writeline(string message, params object[] args) { lock (Lines) Lines.Add(message); }
        public void AssertAndWriteLine(string message, params object[] args) { lock (Lines) Lines.Add(message); }
        public void TraceException(Exception e) { lock (Lines) Lines.Add(e.Message); }

        public ITrace GetDebugTracer() { return this; }
        public ITrace GetDebugTracer(string prefix) { return this; }
        public List<string> GetDeactivatedHandlers() { return new List<string>(); }
        public event EventHandler DeactivatedHandlersChanged;
    }
}
