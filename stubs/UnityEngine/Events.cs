// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        // Calls set in the view (Unity's persistent calls): a target and a public method's name.
        internal readonly List<(Object target, string method, object argument)> persistentCalls = new List<(Object, string, object)>();

        protected void Add(Delegate listener) => listeners.Add(listener);

        protected void Remove(Delegate listener)
        {
            int index = listeners.LastIndexOf(listener);
            if (index >= 0)
            {
                listeners.RemoveAt(index);
            }
        }

        public void RemoveAllListeners() => listeners.Clear();

        protected void InvokeAll(params object[] args)
        {
            // Persistent calls here get only their stored argument or none, never the arguments
            // passed to Invoke, unlike Unity's dynamic persistent calls. As in Unity, they run
            // before the runtime listeners.
            foreach (var (target, method, argument) in persistentCalls.ToArray())
            {
                if (target != null)
                {
                    System.Reflection.MethodInfo info = argument == null ? target.GetType().GetMethod(method, Type.EmptyTypes) : target.GetType().GetMethod(method, new[] { argument.GetType() });
                    Engine.Guard(() => info.Invoke(target, argument == null ? null : new[] { argument }));
                }
            }
            foreach (Delegate listener in listeners.ToArray())
            {
                Engine.Guard(() => listener.DynamicInvoke(args));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }
}
