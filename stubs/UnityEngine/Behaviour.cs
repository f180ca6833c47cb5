// Stand-in for Unity's engine (core): Behaviour (enabled), MonoBehaviour (Invoke by name on scaled
// time, coroutines, print), ScriptableObject, and the coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool _enabled = true;

        // Enabling or disabling an awakened MonoBehaviour on an active object sends OnEnable/OnDisable.
        public bool enabled
        {
            get { return _enabled; }
            set { EngineHost.setEnabled(this, value); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _enabledSent;
        internal int _enabledInPass;
        internal bool _started;
        internal List<Coroutine> _coroutines;
        internal EngineHost.Messages _messages;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // ---- Invoke by name, on scaled time ----

        public void Invoke(string methodName, float time)
        {
            EngineHost.invoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.invoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineHost.cancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.cancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineHost.isInvoking(this, methodName);
        }

        // ---- coroutines ----

        // Runs the routine at once up to its first yield. They stop when the object is deactivated
        // or destroyed, not when the behaviour is disabled.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine logs an error and gives null in this stub, whereas Unity throws a
            // NullReferenceException with the message "routine is null".
            if (routine == null)
            {
                Debug.LogError("routine is null");
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + _gameObject._name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            if (_coroutines == null) _coroutines = new List<Coroutine>();
            _coroutines.Add(coroutine);
            EngineHost._coroutines.Add(coroutine);
            coroutine.step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            EngineHost.stopCoroutines(this);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        // Field initialisers run, then Awake and OnEnable, as in Unity.
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = createQuietly(type);
            EngineHost.Messages messages = EngineHost.messagesFor(type);
            EngineHost.call(instance, messages.Awake, null);
            EngineHost.call(instance, messages.OnEnable, null);
            return instance;
        }

        internal static ScriptableObject createQuietly(Type type)
        {
            ScriptableObject instance = (ScriptableObject)EngineHost.construct(type);
            EngineHost._scriptableObjects.Add(instance);
            return instance;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A running coroutine; yield it from another coroutine to wait until it ends.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Child }

        internal readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        internal bool _done;
        internal Wait _wait;
        internal int _resumeFrame;
        internal double _due;
        private List<Coroutine> _waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        // Runs up to the next yield and notes what it waits for.
        internal void step()
        {
            if (_done) return;
            _wait = Wait.None;
            bool more;
            try
            {
                more = _routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                finish();
                return;
            }
            if (_done) return;
            if (!more)
            {
                finish();
                return;
            }
            object yielded = _routine.Current;
            int frame = Time._frameCount;
            if (yielded is WaitForSeconds seconds)
            {
                _wait = Wait.Seconds;
                _due = Time._time + seconds._seconds;
                _resumeFrame = frame + 1;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                _wait = Wait.EndOfFrame;
                _resumeFrame = EngineHost._inEndOfFrame ? frame + 1 : frame;
            }
            else if (yielded is Coroutine || yielded is IEnumerator)
            {
                Coroutine child = yielded as Coroutine ?? _owner.StartCoroutine((IEnumerator)yielded);
                if (child == null || child._done)
                {
                    _wait = Wait.NextFrame;
                    _resumeFrame = frame + 1;
                }
                else
                {
                    _wait = Wait.Child;
                    if (child._waiters == null) child._waiters = new List<Coroutine>();
                    child._waiters.Add(this);
                }
            }
            else
            {
                _wait = Wait.NextFrame;
                _resumeFrame = frame + 1;
            }
        }

        // Ended: whoever waits for it goes on at once.
        private void finish()
        {
            _done = true;
            if (_owner._coroutines != null) _owner._coroutines.Remove(this);
            if (_waiters == null) return;
            foreach (Coroutine waiter in _waiters)
            {
                if (!waiter._done && waiter._wait == Wait.Child) waiter.step();
            }
        }
    }
}
