// Stand-in for what a Unity scene or prefab file holds: each serialized reference that the code leaves unset gets a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        // "Class.field" -> element count, for arrays that the code indexes by an enum or a fixed count.
        public static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>();
        // Components of the scene of which there is one of a kind: a field of such a type points at it.
        public static readonly List<Component> Scene = new List<Component>();
        // "Class.field" -> the components that the prefab in that GameObject field carries; it is made under EngineLoop.AssetRoot.
        public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>();
        // "Class.field" -> the Resources path of the prefab placeholder that the GameObject field holds.
        public static readonly Dictionary<string, string> PrefabFiles = new Dictionary<string, string>();
        const int maxDepth = 4;

        // Fills the serialized fields of every component under root. Call it while root is inactive, as a loading scene is.
        public static void Fill(GameObject root)
        {
            foreach (Component c in root.GetComponentsInChildren<Component>(true)) { fillComponent(c, 0); }
        }

        static void fillComponent(Component c, int depth)
        {
            if (c is Transform) { return; }
            fillFields(c, c.GetType(), c.gameObject, depth);
        }

        static void fillFields(object owner, Type type, GameObject holder, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Placeholders).Assembly) { return; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsInitOnly) { continue; }
                    object value = f.GetValue(owner);
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) { if (value == null) { f.SetValue(owner, ""); } continue; }
                    if (f.IsDefined(typeof(HideInInspector), false)) { continue; }
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if ((value as Object) == null) { f.SetValue(owner, make(ft, t.Name + "." + f.Name, f.Name, holder, depth)); }
                    }
                    else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        Array a = value as Array;
                        int size;
                        if (a == null || a.Length == 0)
                        {
                            ArraySizes.TryGetValue(t.Name + "." + f.Name, out size);
                            a = Array.CreateInstance(ft.GetElementType(), size);
                            f.SetValue(owner, a);
                        }
                        for (int i = 0; i < a.Length; i++)
                        {
                            if ((a.GetValue(i) as Object) == null) { a.SetValue(make(ft.GetElementType(), t.Name + "." + f.Name, f.Name + i, holder, depth), i); }
                        }
                    }
                    else if (value == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(owner, Activator.CreateInstance(ft));
                    }
                    else if (value == null && ft.IsArray)
                    {
                        f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (value == null && ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && depth < maxDepth)
                    {
                        object inner = Activator.CreateInstance(ft);
                        f.SetValue(owner, inner);
                        fillFields(inner, ft, holder, depth + 1);
                    }
                }
            }
        }

        static Object make(Type ft, string key, string name, GameObject holder, int depth)
        {
            Type[] carried;
            string file;
            if (ft == typeof(GameObject) && Prefabs.TryGetValue(key, out carried)) { return Prefab(name, carried); }
            if (ft == typeof(GameObject) && PrefabFiles.TryGetValue(key, out file)) { return Resources.Load(file, typeof(GameObject)); }
            if (ft == typeof(GameObject)) { return child(holder, name, false); }
            if (ft == typeof(Transform)) { return child(holder, name, false).transform; }
            if (ft == typeof(RectTransform)) { return child(holder, name, true).transform; }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                foreach (Component s in Scene) { if (s && ft.IsInstanceOfType(s)) { return s; } }
                for (Transform p = holder.transform; p != null; p = p.parent)
                {
                    Component up = p.gameObject.GetComponent(ft);
                    if (up) { return up; }
                }
                if (ft.IsAbstract || depth >= maxDepth) { return null; }
                GameObject go = child(holder, name, false);
                Component c = go.AddComponent(ft);
                fillComponent(c, depth + 1);
                return c;
            }
            if (ft.IsAbstract || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) { return null; }
            Object blank = (Object)Activator.CreateInstance(ft, true);
            blank.name = name;
            return blank;
        }

        // A prefab asset carrying the given components, its own serialized fields filled in turn.
        public static GameObject Prefab(string name, params Type[] carried)
        {
            GameObject go = child(EngineLoop.AssetRoot, name, true);
            foreach (Type t in carried) { go.AddComponent(t); }
            Fill(go);
            return go;
        }

        static GameObject child(GameObject holder, string name, bool rect)
        {
            GameObject go = new GameObject(name);
            if (rect) { go.AddComponent<RectTransform>(); }
            go.transform.SetParent(holder.transform, false);
            return go;
        }
    }
}
