// Stand-in for Unity's engine (core): UnityEngine.Events. Listeners are kept as delegates (a target
// and a method), so Instantiate can copy them onto the clone and rebind those whose target lies in
// the cloned hierarchy. An exception in a listener is logged and the others still run.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();
        private Delegate[] _snapshot;

        protected void addListener(Delegate call)
        {
            _listeners.Add(call);
            _snapshot = null;
        }

        protected void removeListener(Delegate call)
        {
            _listeners.RemoveAll(d => d.Equals(call));
            _snapshot = null;
        }

        // The listeners as they were when Invoke began.
        protected Delegate[] listeners()
        {
            if (_snapshot == null) _snapshot = _listeners.ToArray();
            return _snapshot;
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
            _snapshot = null;
        }

        // Instantiate: a new event of the same type with the same listeners, a listener whose target
        // remap turns into another object being bound to that object.
        internal UnityEventBase cloneWith(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)EngineHost.construct(GetType());
            foreach (Delegate call in _listeners)
            {
                Delegate bound = call;
                Object target = call.Target as Object;
                if ((object)target != null)
                {
                    Object newTarget = remap(target);
                    if (!ReferenceEquals(newTarget, target)) bound = Delegate.CreateDelegate(call.GetType(), newTarget, call.Method);
                }
                copy._listeners.Add(bound);
            }
            return copy;
        }

        protected static void report(Exception e)
        {
            Debug.LogException(e);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction call) { addListener(call); }

        public void RemoveListener(UnityAction call) { removeListener(call); }

        public void Invoke()
        {
            foreach (Delegate call in listeners())
            {
                try { ((UnityAction)call)(); }
                catch (Exception e) { report(e); }
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { addListener(call); }

        public void RemoveListener(UnityAction<T0> call) { removeListener(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in listeners())
            {
                try { ((UnityAction<T0>)call)(arg0); }
                catch (Exception e) { report(e); }
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { addListener(call); }

        public void RemoveListener(UnityAction<T0, T1> call) { removeListener(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in listeners())
            {
                try { ((UnityAction<T0, T1>)call)(arg0, arg1); }
                catch (Exception e) { report(e); }
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { addListener(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate call in listeners())
            {
                try { ((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2); }
                catch (Exception e) { report(e); }
            }
        }
    }
}
