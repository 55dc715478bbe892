using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Startup.Tests
{
    /// <summary>
    /// Plays any interface: members named in Members answer, the others return defaults.
    /// </summary>
    internal sealed class Fake<T> : RealProxy where T : class
    {
        public readonly Dictionary<string, Func<object[], object>> Members = new Dictionary<string, Func<object[], object>>();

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
            object ret = null;
            Func<object[], object> answer;
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            if (Members.TryGetValue(call.MethodName, out answer)) { ret = answer(call.Args); }
            else if (returnType.IsValueType && returnType != typeof(void)) { ret = Activator.CreateInstance(returnType); }
            return new ReturnMessage(ret, call.Args, call.ArgCount, call.LogicalCallContext, call);
        }
    }
}
