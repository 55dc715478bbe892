using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Shared.Tests
{
    /// <summary>
    /// Plays any interface: members named in Members answer, the others return defaults; Calls
    /// records each call as "name(arg, ...)". One file, linked into each test project that plays interfaces.
    /// </summary>
    internal sealed class Fake<T> : RealProxy where T : class
    {
        public readonly Dictionary<string, Func<object[], object>> Members = new Dictionary<string, Func<object[], object>>();
        public readonly List<string> Calls = new List<string>();

        public Fake() : base(typeof(T)) { }

        public T Object { get { return (T)GetTransparentProxy(); } }

        public Fake<T> On(string name, Func<object[], object> answer)
        {
            Members[name] = answer;
            return this;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            lock (Calls) { Calls.Add(call.MethodName + "(" + String.Join(", ", call.Args) + ")"); }
            object ret = null;
            Func<object[], object> answer;
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            if (Members.TryGetValue(call.MethodName, out answer)) { ret = answer(call.Args); }
            else if (returnType.IsValueType && returnType != typeof(void)) { ret = Activator.CreateInstance(returnType); }
            return new ReturnMessage(ret, call.Args, call.ArgCount, call.LogicalCallContext, call);
        }
    }
}
