// Stand-in for Unity's engine (core): UnityEngine.GameObject (components, active flag, layer, tag,
// Find, SendMessage) and SendMessageOptions.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        // the Transform is always the first component
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroyOnLoad;
        internal int _layer;
        internal string _tag = "Untagged";

        private int _activeVersion = -1;
        private bool _activeCache;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            init(name, false);
        }

        public GameObject(string name, params Type[] components)
        {
            init(name, Array.IndexOf(components, typeof(RectTransform)) >= 0);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        // Made by Instantiate: no awakening, the transform kind follows the original's.
        internal GameObject(string name, bool rectTransform)
        {
            init(name, rectTransform);
        }

        private void init(string name, bool rectTransform)
        {
            _name = name;
            _transform = rectTransform ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineHost.register(this);
        }

        public Transform transform
        {
            get
            {
                if (_destroyed) throw EngineHost.missing(this);
                return _transform;
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Unlike Unity, this stub does not check the layer setter's value or the object's state.
        /// Any int is stored here, while Unity logs an error for a layer outside 0 to 31. On a
        /// destroyed object, layer, tag, activeSelf and activeInHierarchy still return the stored
        /// values here, while Unity throws MissingReferenceException.
        /// </summary>
        public int layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_activeVersion == EngineHost._version) return _activeCache;
                Transform parent = _transform._parent;
                bool active = _activeSelf && (parent == null || parent._gameObject.activeInHierarchy);
                _activeCache = active;
                _activeVersion = EngineHost._version;
                return active;
            }
        }

        public void SetActive(bool value)
        {
            if (_destroyed) throw EngineHost.missing(this);
            EngineHost.setActive(this, value);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (_destroyed) throw EngineHost.missing(this);
            return EngineHost.addComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            if (_destroyed) throw EngineHost.missing(this);
            foreach (Component c in _components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            if (_destroyed) throw EngineHost.missing(this);
            List<T> list = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T found) list.Add(found);
            }
            return list.ToArray();
        }

        // Depth-first, self first. Without includeInactive, objects inactive in the hierarchy are
        // skipped (nothing at all when this object is inactive). Disabled behaviours are found.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (_destroyed) throw EngineHost.missing(this);
            if (!includeInactive && !activeInHierarchy) return default(T);
            return findInChildren<T>(this, includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (_destroyed) throw EngineHost.missing(this);
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy) collectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        // Self first, then up the parents; only objects active in the hierarchy.
        public T GetComponentInParent<T>()
        {
            if (_destroyed) throw EngineHost.missing(this);
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!t._gameObject.activeInHierarchy) continue;
                foreach (Component c in t._gameObject._components)
                {
                    if (c is T found) return found;
                }
            }
            return default(T);
        }

        private static T findInChildren<T>(GameObject go, bool includeInactive)
        {
            foreach (Component c in go._components)
            {
                if (c is T found) return found;
            }
            foreach (Transform child in go._transform._children)
            {
                if (!includeInactive && !child._gameObject._activeSelf) continue;
                T found = findInChildren<T>(child._gameObject, includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        private static void collectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            foreach (Component c in go._components)
            {
                if (c is T found) list.Add(found);
            }
            foreach (Transform child in go._transform._children)
            {
                if (!includeInactive && !child._gameObject._activeSelf) continue;
                collectInChildren(child._gameObject, includeInactive, list);
            }
        }

        // ---- messages ----

        // Calls the method on every MonoBehaviour of this object that has it, enabled or not.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (_destroyed) throw EngineHost.missing(this);
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour == null || behaviour._destroyed) continue;
                MethodInfo method = EngineHost.findMessage(behaviour.GetType(), methodName, value);
                if (method == null) continue;
                received = true;
                EngineHost.call(behaviour, method, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- finding ----

        // An active scene object by name, or by path ("Parent/Child", "/Root/Child").
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in EngineHost.liveObjects())
            {
                if (go._destroyed || go._isAsset || go._name != path[path.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go._transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t._parent;
                    match = t != null && t._gameObject._name == path[i];
                }
                if (match && (!fromRoot || t._parent == null)) return go;
            }
            return null;
        }

        /// <summary>
        /// A tag that was never defined gives null in this stub, unlike Unity, which throws a
        /// UnityException saying the tag is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineHost.liveObjects())
            {
                if (!go._destroyed && !go._isAsset && go._tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }
    }
}
