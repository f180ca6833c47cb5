// Stand-in for Unity's engine (core): UnityEngine.Object. Names, Unity's "fake null" (a destroyed
// object compares equal to null), Instantiate, Destroy, DestroyImmediate, DontDestroyOnLoad and
// FindObjectsOfType. The work is done by EngineHost.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;

        internal int _instanceId;
        internal string _name = "";
        internal bool _destroyed;
        // set while OnDisable/OnDestroy are being sent, so a second Destroy does nothing
        internal bool _destroying;

        public Object()
        {
            _instanceId = --_nextInstanceId;
        }

        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null) return component.gameObject._name;
                if (_destroyed) throw EngineHost.missing(this);
                return _name;
            }
            set
            {
                Component component = this as Component;
                if (component != null)
                    component.gameObject._name = value;
                else
                    _name = value;
            }
        }

        // A destroyed object is "null" as far as Unity's comparisons go.
        public static bool operator ==(Object x, Object y)
        {
            return compareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !compareBaseObjects(x, y);
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if ((object)otherObject == null && other != null) return false;
            return compareBaseObjects(this, otherObject);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            if (_destroyed) return "null";
            Component component = this as Component;
            string n = component != null ? component._gameObject._name : _name;
            return n + " (" + GetType().FullName + ")";
        }

        internal static bool isNull(Object o)
        {
            return (object)o == null || o._destroyed;
        }

        private static bool compareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = isNull(lhs);
            bool rhsNull = isNull(rhs);
            if (lhsNull || rhsNull) return lhsNull && rhsNull;
            return ReferenceEquals(lhs, rhs);
        }

        // A shallow copy with its own identity (for Instantiate of plain assets such as materials).
        internal Object cloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = --_nextInstanceId;
            copy._destroyed = false;
            copy._destroying = false;
            return copy;
        }

        // ---- destroying ----

        public static void Destroy(Object obj)
        {
            EngineHost.destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            EngineHost.destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.destroyImmediate(obj, false);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            EngineHost.dontDestroyOnLoad(target);
        }

        // ---- instantiating (a deep clone, as Unity's serializer makes it) ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.instantiate(original, null, false, true, position, rotation);
        }

        // ---- finding ----

        // Live scene objects that are active in the hierarchy (disabled components included), never assets.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.findObjectsOfType<T>();
        }
    }
}
