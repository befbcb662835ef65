// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T...>, UnityAction delegates, persistent calls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>A listener without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A listener with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener with two arguments.</summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A listener with three arguments.</summary>
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>
    /// A call kept with the event, as the engine keeps the calls set in the editor: a public method of the target
    /// with no argument or with one constant argument. Copied by Instantiate, a target inside the copied tree
    /// pointing at its copy.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object[] arguments = new object[0];

        /// <summary>The target's public instance method of that name that takes the arguments.</summary>
        internal static MethodInfo Find(Type type, string method, int count) =>
            type.GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == count);

        internal void Invoke()
        {
            if (target != null)
            {
                Find(target.GetType(), method, arguments.Length)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
        }
    }

    /// <summary>
    /// Keeps the listeners of an event: persistent calls (serialized, run first) and runtime listeners (not
    /// copied by Instantiate).
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        [NonSerialized]
        private List<Delegate> calls = new List<Delegate>();

        private List<Delegate> Calls => calls ?? (calls = new List<Delegate>());

        protected void Add(Delegate call) => Calls.Add(call);

        protected void Remove(Delegate call) => Calls.Remove(call);

        /// <summary>Runs the persistent calls, then hands out the runtime listeners to call.</summary>
        protected Delegate[] Snapshot()
        {
            Delegate[] runtime = Calls.ToArray();
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                call.Invoke();
            }
            return runtime;
        }

        /// <summary>
        /// Stand-in only: adds a persistent call, as the editor would to a scene object (a public method of the
        /// target, with no argument or one constant argument).
        /// </summary>
        public void StandInAddPersistentCall(Object target, string method, params object[] arguments)
        {
            if (PersistentCall.Find(target.GetType(), method, arguments.Length) == null)
            {
                throw new ArgumentException(target.GetType().Name + " has no public method " + method + " with " + arguments.Length + " argument(s).");
            }
            persistentCalls.Add(new PersistentCall { target = target, method = method, arguments = arguments });
        }

        public void RemoveAllListeners() => Calls.Clear();
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    /// <summary>An event with two arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }

    /// <summary>An event with three arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}
