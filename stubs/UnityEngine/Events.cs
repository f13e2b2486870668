// Stand-in for the game engine's UnityEvent: persistent calls (what the inspector sets, copied with
// the object) and runtime listeners (AddListener, not copied).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object objectArgument;
        public string stringArgument;
        public float floatArgument;
        public int intArgument;
        public bool hasArgument;
        public bool useObjectArgument;

        /// <summary>
        /// Picks the first public instance method with this name and parameter count, whatever its
        /// parameter types; Unity's persistent calls also match the stored argument's type.
        /// </summary>
        internal MethodInfo Method(int argumentCount)
            => target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == argumentCount);

        internal void Invoke(object[] dynamicArguments)
        {
            if (target == null) return;
            object[] args = !hasArgument ? dynamicArguments
                : useObjectArgument ? new object[] { objectArgument } : new[] { Convert(Method(1).GetParameters()[0].ParameterType) };
            try { Method(args.Length).Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        object Convert(Type type)
            => type == typeof(string) ? stringArgument : type == typeof(float) ? floatArgument
             : type == typeof(bool) ? intArgument != 0 : (object)intArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<Delegate> runtimeCalls = new List<Delegate>();

        /// <summary>What the inspector sets: a public method of target, with a fixed argument or the event's own.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            var call = new PersistentCall { target = target, methodName = methodName, hasArgument = argument != null };
            switch (argument)
            {
                case Object o: call.objectArgument = o; call.useObjectArgument = true; break;
                case string s: call.stringArgument = s; break;
                case float f: call.floatArgument = f; break;
                case int i: call.intArgument = i; break;
                case bool b: call.intArgument = b ? 1 : 0; break;
            }
            int count = argument != null ? 1 : DynamicArgumentCount;
            if (call.Method(count) == null) throw new ArgumentException($"{target.GetType().Name} has no public {methodName} taking {count} argument(s)");
            m_PersistentCalls.Add(call);
        }

        protected abstract int DynamicArgumentCount { get; }
        protected void AddCall(Delegate call) => runtimeCalls.Add(call);
        protected void RemoveCall(Delegate call) => runtimeCalls.Remove(call);

        protected void InvokeAll(object[] arguments)
        {
            foreach (var call in m_PersistentCalls.ToList()) call.Invoke(arguments);
            foreach (var call in runtimeCalls.ToList()) call.DynamicInvoke(arguments);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        protected override int DynamicArgumentCount => 0;
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(new object[0]);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        protected override int DynamicArgumentCount => 1;
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }
}
