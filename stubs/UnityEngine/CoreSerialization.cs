// Stand-in for Unity's serializer rule (which fields Unity keeps), shared by Instantiate and JsonUtility.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedData
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]>[] cache = { new Dictionary<Type, FieldInfo[]>(), new Dictionary<Type, FieldInfo[]>() };
        const int maxDepth = 10;

        // The fields Unity serializes, base class first: public and not [NonSerialized], or [SerializeField]; not readonly; of a type
        // Unity serializes. With engineState, every such field that an engine stand-in declares, which stands for state Unity keeps natively.
        internal static FieldInfo[] Fields(Type type, bool engineState)
        {
            FieldInfo[] fields;
            if (cache[engineState ? 1 : 0].TryGetValue(type, out fields)) { return fields; }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                int at = 0;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool kept = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || (engineState && t.Assembly == engine);
                    if (kept && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType)) { list.Insert(at++, f); }
                }
            }
            return cache[engineState ? 1 : 0][type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            // Type.IsPrimitive also holds for IntPtr and UIntPtr, so this stub keeps fields of
            // those types, which Unity's serializer skips.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
            if (t.IsArray) { return t.GetArrayRank() == 1 && isElement(t.GetElementType()); }
            if (isList(t)) { return isElement(t.GetGenericArguments()[0]); }
            if (t.IsValueType && t.Assembly == engine) { return true; }
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static bool isList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool isElement(Type t) { return !t.IsArray && !isList(t) && IsSerializable(t); }

        internal static object NewInstance(Type t)
        {
            bool hasConstructor = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return hasConstructor ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType(), true)) { f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, 0)); }
        }

        // A serialized value as Unity's copy gives it: references into the copied hierarchy point at the copies, others stay;
        // classes, arrays and lists are copied element by element; a null string, array, list or class comes back empty.
        static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
            {
                if (t == typeof(string)) { return ""; }
                if (typeof(Object).IsAssignableFrom(t) || depth > maxDepth) { return null; }
                if (t.IsArray) { return Array.CreateInstance(t.GetElementType(), 0); }
                v = NewInstance(t);
            }
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) { Object copy; return map.TryGetValue(o, out copy) ? copy : o; }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Assembly == engine)) { return v; }
            IList list = v as IList;
            if (list != null)
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList r = t.IsArray ? Array.CreateInstance(e, list.Count) : (IList)NewInstance(t);
                for (int i = 0; i < list.Count; i++)
                {
                    object x = Copy(list[i], e, map, depth + 1);
                    if (t.IsArray) { r[i] = x; } else { r.Add(x); }
                }
                return r;
            }
            object n = NewInstance(t);
            foreach (FieldInfo f in Fields(t, true)) { f.SetValue(n, Copy(f.GetValue(v), f.FieldType, map, depth + 1)); }
            return n;
        }
    }
}
