// Stand-in for Unity's engine (core): EngineHost, the player's handle on the engine (not a Unity
// API). It holds the world: objects, the message lifecycle (Awake, OnEnable, Start, Update, ...),
// the frame loop in simulated time, Invoke and coroutines, deferred destroys, scene loading with
// deferred awakening, Resources, layers and keyboard input. Cloner below is Instantiate's deep
// clone, made the way Unity's serializer copies an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        private const BindingFlags INSTANCE = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Bumped by every change of objects, components, activity or parents; caches check it.
        internal static int _version;
        // every GameObject (scene objects and assets) in creation order; destroyed ones until compacted
        internal static List<GameObject> _objects = new List<GameObject>();
        // awakened scene behaviours in awakening order, and those whose Start is still due
        internal static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        internal static List<Coroutine> _coroutines = new List<Coroutine>();
        internal static List<ScriptableObject> _scriptableObjects = new List<ScriptableObject>();
        internal static List<KeyValuePair<string, Object>> _resources = new List<KeyValuePair<string, Object>>();
        internal static string[] _layerNames = new string[32];
        internal static bool _inEndOfFrame;

        private static List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static List<PendingDestroy> _destroys = new List<PendingDestroy>();
        private static Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static int _deferDepth;
        private static int _assetDepth;
        private static string _pendingScene;
        private static LoadSceneMode _pendingSceneMode;
        private static bool _destroyedSinceCompact;
        private static Dictionary<Type, Array> _found = new Dictionary<Type, Array>();
        private static int _foundVersion = -1;

        private static readonly Dictionary<Type, Messages> _messageCache = new Dictionary<Type, Messages>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methodCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> _sendMessageCache = new Dictionary<(Type, string, Type), MethodInfo>();

        static EngineHost()
        {
            resetLayerNames();
        }

        // ================================================================ the host API

        // Hooks of other stand-in parts and of the game side, run at the end of Reset.
        public static event Action OnReset;

        public static Action<LogType, string> Log = (type, message) =>
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);

        public static int ErrorCount { get; private set; }

        public static bool QuitRequested { get; private set; }

        public static string ActiveSceneName { get; private set; } = "";

        // Application.dataPath.
        public static string DataPath { get; set; } = defaultDataPath();

        // A fresh world: every object goes (scene objects, DontDestroyOnLoad ones and assets, with no
        // messages sent), resources, scenes, layer names, input, time and counters are cleared.
        public static void Reset()
        {
            foreach (GameObject go in _objects)
            {
                go._destroyed = true;
                foreach (Component c in go._components) c._destroyed = true;
            }
            foreach (ScriptableObject so in _scriptableObjects) so._destroyed = true;
            _objects = new List<GameObject>();
            _behaviours = new List<MonoBehaviour>();
            _pendingStart = new List<MonoBehaviour>();
            _coroutines = new List<Coroutine>();
            _scriptableObjects = new List<ScriptableObject>();
            _resources = new List<KeyValuePair<string, Object>>();
            _invokes = new List<InvokeEntry>();
            _destroys = new List<PendingDestroy>();
            _scenes = new Dictionary<string, Action>();
            _found = new Dictionary<Type, Array>();
            _version++;
            _deferDepth = 0;
            _assetDepth = 0;
            _inEndOfFrame = false;
            _pendingScene = null;
            _destroyedSinceCompact = false;
            resetLayerNames();
            Time.reset();
            Input.reset();
            Screen.reset();
            QualitySettings.reset();
            Cursor.reset();
            ErrorCount = 0;
            QuitRequested = false;
            ActiveSceneName = "";
            DataPath = defaultDataPath();
            if (OnReset != null) OnReset();
        }

        public static void RegisterScene(string name, Action build)
        {
            _scenes[name] = build;
        }

        // path as Resources.Load gets it, without extension
        public static void RegisterResource(string path, Object asset)
        {
            _resources.Add(new KeyValuePair<string, Object>(path, asset));
        }

        public static void SetLayerName(int layer, string name)
        {
            _layerNames[layer] = name;
        }

        // using (EngineHost.BuildingAssets()) { ... }: every GameObject made inside is an asset (a
        // prefab): never awakened, updated or found, kept over scene loads.
        public static IDisposable BuildingAssets()
        {
            return new AssetScope();
        }

        // Loads at once (start-up): destroys the roots not kept over loads, runs the builder.
        public static void LoadScene(string name)
        {
            loadScene(name, LoadSceneMode.Single);
        }

        public static void Step()
        {
            Time.beginFrame();
            startPass();
            while (Time.nextFixedStep())
            {
                Time._inFixedStep = true;
                messagePass(Pass.FixedUpdate);
                try
                {
                    Physics.Simulate(Time._fixedDeltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                Time._inFixedStep = false;
            }
            startPass();
            Input.latch();
            messagePass(Pass.Update);
            invokePass();
            coroutinePass();
            messagePass(Pass.LateUpdate);
            postRenderPass();
            guiPass();
            endOfFramePass();
            destroyPass();
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                _pendingScene = null;
                loadScene(scene, _pendingSceneMode);
            }
            compact();
        }

        // seconds * 60 frames
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.FRAME);
            for (int i = 0; i < frames; i++) Step();
        }

        // Live scene objects (no assets), in creation order.
        public static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in _objects)
            {
                if (!go._destroyed && !go._isAsset) list.Add(go);
            }
            return list;
        }

        // ---- keyboard ----

        // Held or released from the next frame on.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
                Input._held.Add(key);
            else
                Input._held.Remove(key);
        }

        // Down for exactly the next frame.
        public static void TapKey(KeyCode key)
        {
            Input._tapped.Add(key);
        }

        // One IMGUI KeyDown event per character, for the next OnGUI.
        public static void TypeText(string text)
        {
            foreach (char c in text) QueueKeyEvent(KeyCode.None, c);
        }

        public static void QueueKeyEvent(KeyCode key, char character)
        {
            Input._queuedEvents.Add(new Event { type = EventType.KeyDown, keyCode = key, character = character });
        }

        // ================================================================ objects

        internal static void register(GameObject go)
        {
            go._isAsset = _assetDepth > 0;
            _objects.Add(go);
            _version++;
        }

        // every GameObject; the caller skips destroyed ones
        internal static List<GameObject> liveObjects()
        {
            return _objects;
        }

        internal static MissingReferenceException missing(Object o)
        {
            return new MissingReferenceException("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.\n"
                + "Your script should either check if it is null or you should not destroy the object.");
        }

        // new T() for a component or plain object, field initialisers included; a throwing
        // constructor throws its own exception.
        internal static object construct(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static Component addComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go._transform is RectTransform)) toRectTransform(go);
                return go._transform;
            }
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (required.m_Type0 != null && !hasComponent(go, required.m_Type0)) addComponent(go, required.m_Type0);
            }
            Component component = (Component)construct(type);
            component._gameObject = go;
            go._components.Add(component);
            _version++;
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && !go._isAsset && _deferDepth == 0 && go.activeInHierarchy) enableBehaviour(behaviour);
            return component;
        }

        private static bool hasComponent(GameObject go, Type type)
        {
            foreach (Component c in go._components)
            {
                if (type.IsInstanceOfType(c)) return true;
            }
            return false;
        }

        // AddComponent<RectTransform>() turns the object's Transform into a RectTransform.
        private static void toRectTransform(GameObject go)
        {
            Transform old = go._transform;
            RectTransform rect = new RectTransform();
            rect._gameObject = go;
            rect._localPosition = old._localPosition;
            rect._localRotation = old._localRotation;
            rect._localScale = old._localScale;
            rect._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rect;
            foreach (Transform child in old._children)
            {
                child._parent = rect;
                rect._children.Add(child);
            }
            go._components[0] = rect;
            go._transform = rect;
            old._destroyed = true;
            _version++;
        }

        internal static void setActive(GameObject go, bool value)
        {
            if (go._activeSelf == value) return;
            bool wasActive = go.activeInHierarchy;
            go._activeSelf = value;
            _version++;
            activityChanged(go, wasActive);
        }

        // Links the transform under parent (or makes it a root) and says whether it was active.
        internal static bool reparent(Transform t, Transform parent)
        {
            bool wasActive = t._gameObject.activeInHierarchy;
            if (t._parent != null) t._parent._children.Remove(t);
            t._parent = parent;
            if (parent != null) parent._children.Add(t);
            _version++;
            return wasActive;
        }

        // Sends what a change of activeInHierarchy calls for.
        internal static void activityChanged(GameObject go, bool wasActive)
        {
            if (go._isAsset) return;
            bool active = go.activeInHierarchy;
            if (active && !wasActive)
                activateTree(go);
            else if (!active && wasActive)
                deactivateTree(go);
        }

        // go became active in the hierarchy: Awake (the first time) then OnEnable for its behaviours,
        // then the same for its active children.
        private static void activateTree(GameObject go)
        {
            if (go._isAsset) return;
            foreach (Component c in go._components.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) return;
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour != null && !behaviour._destroyed && !behaviour._destroying) enableBehaviour(behaviour);
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) return;
                if (!child._destroyed && child._parent == go._transform && child._gameObject._activeSelf) activateTree(child._gameObject);
            }
        }

        // go is no longer active in the hierarchy: OnDisable, and coroutines stop.
        private static void deactivateTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour == null || behaviour._destroyed) continue;
                stopCoroutines(behaviour);
                if (behaviour._enabledSent)
                {
                    behaviour._enabledSent = false;
                    call(behaviour, messagesOf(behaviour).OnDisable, null);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (!child._destroyed && child._gameObject._activeSelf) deactivateTree(child._gameObject);
            }
        }

        // Awake once (also when disabled), then OnEnable when enabled. Inside a scene builder the
        // first awakening waits until the builder returns.
        private static void enableBehaviour(MonoBehaviour behaviour)
        {
            if (!behaviour._awoken)
            {
                if (_deferDepth > 0) return;
                behaviour._awoken = true;
                _behaviours.Add(behaviour);
                _pendingStart.Add(behaviour);
                call(behaviour, messagesOf(behaviour).Awake, null);
                if (behaviour._destroyed || !behaviour._gameObject.activeInHierarchy) return;
            }
            if (behaviour._enabled && !behaviour._enabledSent)
            {
                behaviour._enabledSent = true;
                behaviour._enabledInPass = _passId;
                call(behaviour, messagesOf(behaviour).OnEnable, null);
            }
        }

        internal static void setEnabled(Behaviour b, bool value)
        {
            if (b._enabled == value) return;
            b._enabled = value;
            MonoBehaviour behaviour = b as MonoBehaviour;
            if (behaviour == null || !behaviour._awoken || behaviour._destroyed || !behaviour._gameObject.activeInHierarchy) return;
            if (value && !behaviour._enabledSent)
            {
                behaviour._enabledSent = true;
                behaviour._enabledInPass = _passId;
                call(behaviour, messagesOf(behaviour).OnEnable, null);
            }
            else if (!value && behaviour._enabledSent)
            {
                behaviour._enabledSent = false;
                call(behaviour, messagesOf(behaviour).OnDisable, null);
            }
        }

        // A clone made by Instantiate awakens after its fields are copied.
        internal static void awakenClone(GameObject root)
        {
            if (!root._isAsset && _deferDepth == 0 && root.activeInHierarchy) activateTree(root);
        }

        internal static void dontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component) go = ((Component)target)._gameObject;
            if (Object.isNull(go)) return;
            if (go._transform._parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go._dontDestroyOnLoad = true;
        }

        // Live scene objects of type T on objects active in the hierarchy.
        internal static T[] findObjectsOfType<T>() where T : Object
        {
            if (_foundVersion != _version)
            {
                _found.Clear();
                _foundVersion = _version;
            }
            Array cached;
            if (!_found.TryGetValue(typeof(T), out cached))
            {
                List<T> list = new List<T>();
                foreach (GameObject go in _objects)
                {
                    if (go._destroyed || go._isAsset || !go.activeInHierarchy) continue;
                    T asT = go as T;
                    if (asT != null) list.Add(asT);
                    foreach (Component c in go._components)
                    {
                        T found = c as T;
                        if ((object)found != null) list.Add(found);
                    }
                }
                cached = list.ToArray();
                _found[typeof(T)] = cached;
            }
            return (T[])cached.Clone();
        }

        // ---- destroying ----

        // At the end of the frame, or t seconds (game time) from now.
        internal static void destroy(Object obj, float t)
        {
            if (Object.isNull(obj) || obj._destroying) return;
            if (isAssetPart(obj))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            _destroys.Add(new PendingDestroy { target = obj, due = t > 0f ? Time._time + t : double.NegativeInfinity });
        }

        internal static void destroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (Object.isNull(obj)) return;
            if (!allowDestroyingAssets && isAssetPart(obj))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            destroyNow(obj);
        }

        // Outside BuildingAssets scopes prefabs are not to be destroyed.
        private static bool isAssetPart(Object obj)
        {
            if (_assetDepth > 0) return false;
            GameObject go = obj as GameObject;
            if ((object)go == null && obj is Component) go = ((Component)obj)._gameObject;
            return (object)go != null && go._isAsset;
        }

        private static void destroyNow(Object obj)
        {
            if (Object.isNull(obj) || obj._destroying) return;
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                destroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + ((Transform)obj)._gameObject._name
                    + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
            }
            else if (obj is Component)
            {
                destroyComponent((Component)obj);
            }
            else
            {
                // Any other object, a ScriptableObject among them, is only marked destroyed here,
                // and no OnDisable or OnDestroy is sent; Unity sends both to a ScriptableObject
                // that is destroyed.
                obj._destroyed = true;
            }
        }

        // OnDisable (if it was active), OnDestroy (if it was ever awakened) for it and its
        // children, then they are gone.
        private static void destroyGameObject(GameObject go)
        {
            markTree(go, true, false);
            if (!go._isAsset && go.activeInHierarchy) deactivateTree(go);
            sendDestroyTree(go);
            Transform t = go._transform;
            if (t._parent != null) t._parent._children.Remove(t);
            markTree(go, false, true);
            _version++;
            _destroyedSinceCompact = true;
        }

        private static void markTree(GameObject go, bool destroying, bool destroyed)
        {
            if (destroying) go._destroying = true;
            if (destroyed) go._destroyed = true;
            foreach (Component c in go._components)
            {
                if (destroying) c._destroying = true;
                if (destroyed)
                {
                    c._destroyed = true;
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour != null) stopCoroutines(behaviour);
                }
            }
            foreach (Transform child in go._transform._children) markTree(child._gameObject, destroying, destroyed);
        }

        private static void sendDestroyTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour != null && behaviour._awoken && !behaviour._destroyed) call(behaviour, messagesOf(behaviour).OnDestroy, null);
            }
            foreach (Transform child in go._transform._children.ToArray()) sendDestroyTree(child._gameObject);
        }

        /// <summary>
        /// This stub does not check RequireComponent, so a component that another component on the
        /// object requires is still removed. Unity refuses to remove it and logs an error naming
        /// the component that depends on it.
        /// </summary>
        private static void destroyComponent(Component component)
        {
            component._destroying = true;
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                stopCoroutines(behaviour);
                if (behaviour._enabledSent)
                {
                    behaviour._enabledSent = false;
                    call(behaviour, messagesOf(behaviour).OnDisable, null);
                }
                if (behaviour._awoken) call(behaviour, messagesOf(behaviour).OnDestroy, null);
            }
            component._gameObject._components.Remove(component);
            component._destroyed = true;
            _version++;
            _destroyedSinceCompact = true;
        }

        // ================================================================ messages

        internal sealed class Messages
        {
            internal MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit, OnPostRender;
        }

        internal static Messages messagesFor(Type type)
        {
            Messages messages;
            if (_messageCache.TryGetValue(type, out messages)) return messages;
            messages = new Messages
            {
                Awake = findMethod(type, "Awake"),
                OnEnable = findMethod(type, "OnEnable"),
                Start = findMethod(type, "Start"),
                Update = findMethod(type, "Update"),
                FixedUpdate = findMethod(type, "FixedUpdate"),
                LateUpdate = findMethod(type, "LateUpdate"),
                OnGUI = findMethod(type, "OnGUI"),
                OnDisable = findMethod(type, "OnDisable"),
                OnDestroy = findMethod(type, "OnDestroy"),
                OnApplicationQuit = findMethod(type, "OnApplicationQuit"),
                OnPostRender = findMethod(type, "OnPostRender")
            };
            _messageCache[type] = messages;
            return messages;
        }

        private static Messages messagesOf(MonoBehaviour behaviour)
        {
            if (behaviour._messages == null) behaviour._messages = messagesFor(behaviour.GetType());
            return behaviour._messages;
        }

        // A parameterless method of that name, whatever its access, on the type or a base class.
        internal static MethodInfo findMethod(Type type, string name)
        {
            MethodInfo method;
            if (_methodCache.TryGetValue((type, name), out method)) return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                method = t.GetMethod(name, INSTANCE, null, Type.EmptyTypes, null);
                if (method != null) break;
            }
            _methodCache[(type, name)] = method;
            return method;
        }

        // SendMessage's receiver: a method taking the value, else one taking nothing.
        internal static MethodInfo findMessage(Type type, string name, object value)
        {
            Type valueType = value == null ? null : value.GetType();
            MethodInfo found;
            if (_sendMessageCache.TryGetValue((type, name, valueType), out found)) return found;
            MethodInfo withValue = null, withNothing = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && withValue == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(INSTANCE))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && withValue == null
                        && (valueType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(valueType)))
                        withValue = m;
                    else if (ps.Length == 0 && withNothing == null)
                        withNothing = m;
                }
            }
            found = withValue ?? withNothing;
            _sendMessageCache[(type, name, valueType)] = found;
            return found;
        }

        // Calls a message; an exception is logged and the frame goes on.
        internal static object call(object target, MethodInfo method, object[] args)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static void log(LogType type, string message)
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) ErrorCount++;
            if (Log != null) Log(type, message);
        }

        internal static void quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour behaviour in _behaviours.ToArray())
            {
                if (!behaviour._destroyed && behaviour._gameObject.activeInHierarchy) call(behaviour, messagesOf(behaviour).OnApplicationQuit, null);
            }
        }

        // ================================================================ Invoke and coroutines

        private sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal double due;
            internal double repeatRate;
            internal bool cancelled;
        }

        internal static void invoke(MonoBehaviour owner, string name, float time, float repeatRate)
        {
            MethodInfo method = findMethod(owner.GetType(), name);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            _invokes.Add(new InvokeEntry { owner = owner, name = name, method = method, due = Time._time + time, repeatRate = repeatRate });
        }

        internal static void cancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (InvokeEntry entry in _invokes)
            {
                if (ReferenceEquals(entry.owner, owner) && (name == null || entry.name == name)) entry.cancelled = true;
            }
        }

        internal static bool isInvoking(MonoBehaviour owner, string name)
        {
            foreach (InvokeEntry entry in _invokes)
            {
                if (!entry.cancelled && ReferenceEquals(entry.owner, owner) && entry.name == name) return true;
            }
            return false;
        }

        internal static void stopCoroutines(MonoBehaviour owner)
        {
            if (owner._coroutines == null) return;
            foreach (Coroutine coroutine in owner._coroutines) coroutine._done = true;
            owner._coroutines.Clear();
        }

        // ================================================================ the frame

        private enum Pass { FixedUpdate, Update, LateUpdate, OnGUI }

        // Start, just before a behaviour's first update, once it is enabled and active.
        private static void startPass()
        {
            for (int i = 0; i < _pendingStart.Count; i++)
            {
                MonoBehaviour behaviour = _pendingStart[i];
                if (behaviour._destroyed || behaviour._started || !behaviour._enabled || !behaviour._gameObject.activeInHierarchy) continue;
                behaviour._started = true;
                IEnumerator routine = call(behaviour, messagesOf(behaviour).Start, null) as IEnumerator;
                if (routine != null && !behaviour._destroyed && behaviour._gameObject.activeInHierarchy) behaviour.StartCoroutine(routine);
            }
            _pendingStart.RemoveAll(b => b._destroyed || b._started);
        }

        // Counts the message passes; a behaviour enabled during a pass is left out of it.
        private static int _passId = 1;

        // Enabled, started behaviours on active objects; those added or enabled meanwhile wait for
        // the next pass, as in Unity.
        private static void messagePass(Pass pass)
        {
            List<MonoBehaviour> list = _behaviours;
            int count = list.Count;
            int passId = ++_passId;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour behaviour = list[i];
                if (behaviour._destroyed || !behaviour._started || !behaviour._enabled || !behaviour._gameObject.activeInHierarchy) continue;
                if (behaviour._enabledInPass == passId) continue;
                Messages messages = messagesOf(behaviour);
                MethodInfo method = pass == Pass.Update ? messages.Update
                    : pass == Pass.FixedUpdate ? messages.FixedUpdate
                    : pass == Pass.LateUpdate ? messages.LateUpdate
                    : messages.OnGUI;
                if (method != null) call(behaviour, method, null);
            }
        }

        private static void invokePass()
        {
            double now = Time._time + 1e-9;
            int count = _invokes.Count;
            for (int i = 0; i < count; i++)
            {
                InvokeEntry entry = _invokes[i];
                if (entry.cancelled) continue;
                if (entry.owner._destroyed)
                {
                    entry.cancelled = true;
                    continue;
                }
                if (entry.due > now) continue;
                if (entry.repeatRate > 0)
                    entry.due += entry.repeatRate;
                else
                    entry.cancelled = true;
                call(entry.owner, entry.method, null);
            }
        }

        // yield null and WaitForSeconds resume here, after Update.
        private static void coroutinePass()
        {
            int frame = Time._frameCount;
            double now = Time._time + 1e-9;
            for (int i = 0; i < _coroutines.Count; i++)
            {
                Coroutine coroutine = _coroutines[i];
                if (coroutine._done || coroutine._resumeFrame > frame) continue;
                if (coroutine._wait == Coroutine.Wait.NextFrame || (coroutine._wait == Coroutine.Wait.Seconds && coroutine._due <= now)) coroutine.step();
            }
        }

        private static void endOfFramePass()
        {
            _inEndOfFrame = true;
            int frame = Time._frameCount;
            for (int i = 0; i < _coroutines.Count; i++)
            {
                Coroutine coroutine = _coroutines[i];
                if (!coroutine._done && coroutine._wait == Coroutine.Wait.EndOfFrame && coroutine._resumeFrame <= frame) coroutine.step();
            }
            _inEndOfFrame = false;
        }

        // OnPostRender for the behaviours on objects with an enabled camera.
        private static void postRenderPass()
        {
            foreach (Camera camera in findObjectsOfType<Camera>())
            {
                if (!camera._enabled || camera._destroyed) continue;
                foreach (Component c in camera._gameObject._components.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour == null || behaviour._destroyed || !behaviour._started || !behaviour._enabled) continue;
                    call(behaviour, messagesOf(behaviour).OnPostRender, null);
                }
            }
        }

        // OnGUI once for each queued key event (Event.current), then once for Repaint.
        private static void guiPass()
        {
            // OnGUI never gets a Layout event here. Unity calls OnGUI with a Layout event before
            // each key event and before the Repaint.
            List<Event> events = Input._queuedEvents;
            Input._queuedEvents = new List<Event>();
            foreach (Event e in events)
            {
                Event.current = e;
                messagePass(Pass.OnGUI);
            }
            Event.current = new Event { type = EventType.Repaint };
            messagePass(Pass.OnGUI);
            Event.current = null;
        }

        private sealed class PendingDestroy
        {
            internal Object target;
            internal double due;
        }

        private static void destroyPass()
        {
            for (int round = 0; round < 100 && _destroys.Count > 0; round++)
            {
                double now = Time._time + 1e-9;
                List<PendingDestroy> due = _destroys.FindAll(d => d.due <= now);
                if (due.Count == 0) break;
                _destroys.RemoveAll(d => d.due <= now);
                foreach (PendingDestroy d in due) destroyNow(d.target);
            }
        }

        private static void compact()
        {
            if (_destroyedSinceCompact)
            {
                _objects.RemoveAll(go => go._destroyed);
                _behaviours.RemoveAll(b => b._destroyed);
                _scriptableObjects.RemoveAll(so => so._destroyed);
                _destroyedSinceCompact = false;
            }
            _coroutines.RemoveAll(c => c._done);
            _invokes.RemoveAll(e => e.cancelled);
        }

        // ================================================================ scenes

        internal static void requestScene(string name, LoadSceneMode mode)
        {
            _pendingScene = name;
            _pendingSceneMode = mode;
        }

        private static void loadScene(string name, LoadSceneMode mode)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in _objects.ToArray())
                {
                    if (!go._destroyed && !go._isAsset && go._transform._parent == null && !go._dontDestroyOnLoad) destroyNow(go);
                }
                ActiveSceneName = name;
            }
            _deferDepth++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _deferDepth--;
            }
            if (_deferDepth == 0) awakenAll();
            compact();
        }

        // After a builder: Awake then OnEnable for every behaviour not yet awakened on an object
        // active in the hierarchy, as Unity does after loading a scene.
        private static void awakenAll()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._destroyed || go._isAsset || !go.activeInHierarchy) continue;
                foreach (Component c in go._components.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour != null && !behaviour._destroyed && go.activeInHierarchy) enableBehaviour(behaviour);
                }
            }
        }

        private sealed class AssetScope : IDisposable
        {
            private bool _disposed;

            internal AssetScope()
            {
                _assetDepth++;
            }

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                _assetDepth--;
            }
        }

        // ================================================================ helpers

        // Unity's built-in layers; the player names the others.
        private static void resetLayerNames()
        {
            _layerNames = new string[32];
            _layerNames[0] = "Default";
            _layerNames[1] = "TransparentFX";
            _layerNames[2] = "Ignore Raycast";
            _layerNames[4] = "Water";
            _layerNames[5] = "UI";
        }

        private static string defaultDataPath()
        {
            return Path.Combine(Directory.GetCurrentDirectory(), "Game_Data").Replace('\\', '/');
        }
    }

    // Instantiate's deep clone, made as Unity's serializer copies: new component instances (their
    // field initialisers run), then the serialized fields copied: public or [SerializeField],
    // not static, const, readonly or [NonSerialized], of a type Unity serializes; properties never.
    // References to objects inside the cloned hierarchy go to their clones, others stay; arrays and
    // lists are copied element by element; [Serializable] plain objects are copied deeply; UnityEvents
    // get the same listeners, rebound to the clone when their target was cloned. The stand-ins' own
    // components (Rigidbody, Collider, Image, ...) have all their fields copied, as Unity copies
    // its built-in components whole.
    internal sealed class Cloner
    {
        private const BindingFlags INSTANCE = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly _stubs = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldPlan[]> _plans = new Dictionary<Type, FieldPlan[]>();
        // "leave the copy's field as its initialiser made it"
        private static readonly object SKIP = new object();

        private struct FieldPlan
        {
            internal FieldInfo field;
            // a stand-in's own field: copied whatever it is
            internal bool whole;
        }

        private readonly Dictionary<object, object> _map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        private readonly List<Component> _originals = new List<Component>();
        private readonly List<Component> _copies = new List<Component>();
        private readonly Func<Object, Object> _remap;

        private Cloner()
        {
            _remap = remap;
        }

        internal static Object instantiate(Object original, Transform parent, bool worldPositionStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Cloner cloner = new Cloner();
            GameObject source = original as GameObject;
            if ((object)source == null && original is Component) source = ((Component)original)._gameObject;
            if ((object)source == null) return cloner.cloneAsset(original);

            GameObject root = cloner.cloneTree(source);
            for (int i = 0; i < cloner._originals.Count; i++) cloner.copyComponent(cloner._originals[i], cloner._copies[i]);
            root._name = source._name + "(Clone)";

            Transform t = root._transform;
            Transform s = source._transform;
            if (parent != null)
            {
                EngineHost.reparent(t, parent);
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (worldPositionStays)
                {
                    t.position = s.position;
                    t.rotation = s.rotation;
                }
            }
            else
            {
                t._localPosition = placed ? position : s.position;
                t._localRotation = placed ? rotation : s.rotation;
            }
            // the copied active flags were set behind the caches' back
            EngineHost._version++;
            EngineHost.awakenClone(root);
            return original is GameObject ? root : (Object)cloner._map[original];
        }

        // The new objects and components, linked as the originals are; fields come after.
        private GameObject cloneTree(GameObject source)
        {
            GameObject go = new GameObject(source._name, source._transform is RectTransform);
            go._activeSelf = source._activeSelf;
            go._layer = source._layer;
            go._tag = source._tag;
            _map[source] = go;
            pair(source._transform, go._transform);
            for (int i = 1; i < source._components.Count; i++)
            {
                Component original = source._components[i];
                Component copy = (Component)EngineHost.construct(original.GetType());
                copy._gameObject = go;
                go._components.Add(copy);
                pair(original, copy);
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject childCopy = cloneTree(child._gameObject);
                childCopy._transform._parent = go._transform;
                go._transform._children.Add(childCopy._transform);
            }
            return go;
        }

        private void pair(Component original, Component copy)
        {
            _map[original] = copy;
            _originals.Add(original);
            _copies.Add(copy);
        }

        private void copyComponent(Component original, Component copy)
        {
            Transform t = original as Transform;
            if (t != null)
            {
                Transform ct = (Transform)copy;
                ct._localPosition = t._localPosition;
                ct._localRotation = t._localRotation;
                ct._localScale = t._localScale;
                if (t is RectTransform) ((RectTransform)ct).copyRectFrom((RectTransform)t);
                return;
            }
            Behaviour behaviour = original as Behaviour;
            if (behaviour != null) ((Behaviour)copy)._enabled = behaviour._enabled;
            Animator animator = original as Animator;
            if (animator != null)
            {
                ((Animator)copy).copyFrom(animator);
                return;
            }
            copyFields(original, copy, original.GetType());
        }

        private Object cloneAsset(Object original)
        {
            ScriptableObject so = original as ScriptableObject;
            Object copy = so != null ? cloneScriptableObject(so, true) : original.cloneShallow();
            copy._name = original._name + "(Clone)";
            return copy;
        }

        internal ScriptableObject cloneScriptableObject(ScriptableObject original, bool awaken)
        {
            ScriptableObject copy = ScriptableObject.createQuietly(original.GetType());
            copyFields(original, copy, original.GetType());
            copy._name = original._name;
            if (awaken)
            {
                EngineHost.Messages messages = EngineHost.messagesFor(copy.GetType());
                EngineHost.call(copy, messages.Awake, null);
                EngineHost.call(copy, messages.OnEnable, null);
            }
            return copy;
        }

        private Object remap(Object o)
        {
            object copy;
            return _map.TryGetValue(o, out copy) ? (Object)copy : o;
        }

        private void copyFields(object from, object to, Type type)
        {
            foreach (FieldPlan plan in plansFor(type))
            {
                object value = copyValue(plan.field.GetValue(from), plan.field.FieldType, plan.whole, 0);
                if (value != SKIP) plan.field.SetValue(to, value);
            }
        }

        private object copyValue(object value, Type declared, bool whole, int depth)
        {
            if (value == null)
            {
                if (whole || typeof(Object).IsAssignableFrom(declared)) return null;
                // after Unity's deserializer these are never null
                if (declared == typeof(string)) return "";
                if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
                if (isList(declared)) return EngineHost.construct(declared);
                // A null plain [Serializable] object in a script field stays as the copy's
                // initialiser made it, which can be null; Unity's deserializer puts a new instance
                // in that field.
                return SKIP;
            }
            Object obj = value as Object;
            if ((object)obj != null) return remap(obj);
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            UnityEventBase unityEvent = value as UnityEventBase;
            if (unityEvent != null) return unityEvent.cloneWith(_remap);
            if (type.IsArray)
            {
                Array array = (Array)value;
                Type elementType = type.GetElementType();
                if (array.Rank != 1) return whole ? value : SKIP;
                if (isFlat(elementType)) return array.Clone();
                Array arrayCopy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = copyValue(array.GetValue(i), elementType, whole, depth + 1);
                    arrayCopy.SetValue(element == SKIP ? null : element, i);
                }
                return arrayCopy;
            }
            if (isList(type))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList listCopy = (IList)EngineHost.construct(type);
                foreach (object item in (IList)value)
                {
                    object element = copyValue(item, elementType, whole, depth + 1);
                    listCopy.Add(element == SKIP ? null : element);
                }
                return listCopy;
            }
            // other collections and system objects of the stand-ins stay as initialised
            if (isSystem(type)) return whole ? SKIP : value;
            if (type.IsValueType)
            {
                if (isFlat(type)) return value;
                // value is already a boxed copy; its serialized fields are copied in place
                copyFields(value, value, type);
                return value;
            }
            if (depth > 10) return SKIP;
            object done;
            if (whole && _map.TryGetValue(value, out done)) return done;
            // The copy is made from the value's runtime type, so a derived object held in a field
            // of a base type stays derived. Unity's serializer, without SerializeReference, builds
            // the field's declared type and drops the derived fields.
            object plainCopy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? EngineHost.construct(type)
                : RuntimeHelpers.GetUninitializedObject(type);
            if (whole) _map[value] = plainCopy;
            copyFields(value, plainCopy, type);
            return plainCopy;
        }

        private static FieldPlan[] plansFor(Type type)
        {
            FieldPlan[] plans;
            if (_plans.TryGetValue(type, out plans)) return plans;
            List<FieldPlan> list = new List<FieldPlan>();
            for (Type t = type; t != null && !isEngineCore(t); t = t.BaseType)
            {
                bool whole = t.Assembly == _stubs;
                foreach (FieldInfo f in t.GetFields(INSTANCE))
                {
                    if (f.IsInitOnly || f.IsLiteral || isNonSerialized(f) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!whole && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && serializable(f.FieldType))) continue;
                    list.Add(new FieldPlan { field = f, whole = whole });
                }
            }
            plans = list.ToArray();
            _plans[type] = plans;
            return plans;
        }

        // The engine's own bases, whose state the cloner sets itself.
        private static bool isEngineCore(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)
                || t == typeof(StateMachineBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(Animator);
        }

        // What Unity serializes in a script's field.
        private static bool serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return hasSerializable(t);
            if (t.IsArray) return t.GetArrayRank() == 1 && serializableElement(t.GetElementType());
            if (isList(t)) return serializableElement(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || t.IsPointer || isSystem(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.Assembly == _stubs || hasSerializable(t);
        }

#pragma warning disable SYSLIB0050 // the flags Unity's serializer goes by, not formatter serialization
        // [Serializable] on the type itself (it is not inherited)
        private static bool hasSerializable(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static bool isNonSerialized(FieldInfo f)
        {
            return (f.Attributes & FieldAttributes.NotSerialized) != 0;
        }
#pragma warning restore SYSLIB0050

        private static bool serializableElement(Type t)
        {
            return !t.IsArray && !isList(t) && serializable(t);
        }

        private static bool isList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool isSystem(Type t)
        {
            return t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        // Copied by plain assignment: primitives, enums, strings and the stand-ins' structs (Vector3, Color, ...).
        private static bool isFlat(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Assembly == _stubs);
        }
    }
}
