using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Player
{
    /// <summary>
    /// Sets and reads fields by reflection, also private ones declared on base classes: scene and
    /// prefab builders set serialized fields this way, as Unity's deserializer would.
    /// </summary>
    public static class Fields
    {
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Sets an instance field; an array value is converted to the field's element type.</summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = Find(target.GetType(), field, Instance);
            f.SetValue(target, Convert(value, f.FieldType));
        }

        public static object Get(object target, string field)
        {
            return Find(target.GetType(), field, Instance).GetValue(target);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)Get(target, field);
        }

        public static void SetStatic(Type type, string field, object value)
        {
            Find(type, field, Static).SetValue(null, value);
        }

        /// <summary>
        /// What Unity's deserializer leaves in a new component: serialized arrays and lists empty,
        /// strings "", UnityEvents and [Serializable] plain objects created. Fields already set stay.
        /// </summary>
#pragma warning disable SYSLIB0050 // IsNotSerialized, IsSerializable: Unity's rules, not a formatter's
        public static void FillDefaults(object target)
        {
            for (Type t = target.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Instance))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || f.GetValue(target) != null) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<UnityEngine.SerializeField>() == null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                        f.SetValue(target, "");
                    else if (ft.IsArray)
                        f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(target, Activator.CreateInstance(ft));
                    else if (IsUnityEvent(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsSerializable && !ft.IsAbstract
                             && !(ft.Namespace ?? "").StartsWith("System")
                             && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(target, Activator.CreateInstance(ft));
                }
            }
        }

#pragma warning restore SYSLIB0050

        static bool IsUnityEvent(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            for (; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        static FieldInfo Find(Type type, string field, BindingFlags flags)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, flags);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.Name, field);
        }

        // lets builders pass e.g. a GameObject[] or a List for a field typed Animator[]
        static object Convert(object value, Type to)
        {
            if (value == null || to.IsInstanceOfType(value) || !to.IsArray || !(value is IEnumerable)) return value;
            List<object> items = new List<object>();
            foreach (object o in (IEnumerable)value) items.Add(o);
            Array a = Array.CreateInstance(to.GetElementType(), items.Count);
            for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
            return a;
        }
    }
}
