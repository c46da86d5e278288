// Stand-in for what a Unity scene or prefab file holds: each serialized reference that the code leaves unset gets a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
        // "Class.field" -> the Resources path of the prefab placeholder that the GameObject field holds (for an array, one a comma, by index).
        public static readonly Dictionary<string, string> PrefabFiles = new Dictionary<string, string>();
        // "Class.field" -> the components that the placeholder of that field (or each element) carries beside the field's own type.
        // "Class.field" -> the names of an array's element placeholders (else field name and index).
        public static readonly Dictionary<string, string[]> ElementNames = new Dictionary<string, string[]>();
        public static readonly Dictionary<string, Type[]> Carries = new Dictionary<string, Type[]>();
        // "Class.field" (or "Class.*Suffix") -> the Resources path of a prefab placeholder whose copy is that field's placeholder.
        public static readonly Dictionary<string, string> Templates = new Dictionary<string, string>();
        // Fields that a prefab file leaves empty on purpose (Type.field=null): no placeholder for them.
        public static readonly HashSet<(object, string)> LeftEmpty = new HashSet<(object, string)>();
        // "Class.field" -> the GameObject field of Class whose object holds the field's placeholder (or each element's): a panel's contents.
        public static readonly Dictionary<string, string> Under = new Dictionary<string, string>();
        // "Class.field" -> the method of Class that the field's Toggle (or each element's) calls with itself when its value changes.
        public static readonly Dictionary<string, string> OnValueChanged = new Dictionary<string, string>();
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
            string prefix = c.GetType().Name + ".";
            foreach (string key in Under.Keys.Concat(OnValueChanged.Keys).Distinct().Where(k => k.StartsWith(prefix)))
            {
                object v = c.GetType().GetField(key.Substring(prefix.Length)).GetValue(c);
                Object[] list = v as Object[] ?? new[] { (Object)v };
                for (int i = 0; i < list.Length; i++)
                {
                    Object o = list[i];
                    string s;
                    // Under a GameObject field, or each element under the same element of a GameObject[] field.
                    object under = Under.TryGetValue(key, out s) ? c.GetType().GetField(s).GetValue(c) : null;
                    if (o && under != null) { (o as GameObject ?? ((Component)o).gameObject).transform.SetParent((under as GameObject ?? ((GameObject[])under)[i]).transform, false); }
                    UI.Toggle t = o as UI.Toggle;
                    if (t && OnValueChanged.TryGetValue(key, out s)) { t.m_Target = c; t.m_Handler = s; }
                }
            }
        }

        static void fillFields(object owner, Type type, GameObject holder, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Placeholders).Assembly) { return; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsInitOnly || LeftEmpty.Contains((owner, f.Name))) { continue; }
                    object value = f.GetValue(owner);
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) { if (value == null) { f.SetValue(owner, ""); } continue; }
                    if (f.IsDefined(typeof(HideInInspector), false)) { continue; }
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if ((value as Object) == null) { f.SetValue(owner, make(ft, t.Name + "." + f.Name, f.Name, holder, depth, 0)); }
                    }
                    else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        Array a = value as Array;
                        int size;
                        if (a == null || a.Length == 0)
                        {
                            size = sizeOf(t.Name, f.Name);
                            a = Array.CreateInstance(ft.GetElementType(), size);
                            f.SetValue(owner, a);
                        }
                        string[] names;
                        ElementNames.TryGetValue(t.Name + "." + f.Name, out names);
                        for (int i = 0; i < a.Length; i++)
                        {
                            if ((a.GetValue(i) as Object) == null) { a.SetValue(make(ft.GetElementType(), t.Name + "." + f.Name, names != null ? names[i] : f.Name + i, holder, depth, i), i); }
                        }
                    }
                    else if (value == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(owner, Activator.CreateInstance(ft));
                    }
                    else if (ft.IsArray && (value == null || ((Array)value).Length == 0))
                    {
                        int size;
                        size = sizeOf(t.Name, f.Name);
                        Array a = Array.CreateInstance(ft.GetElementType(), size);
                        if (ft.GetElementType() == typeof(string)) { for (int i = 0; i < size; i++) { a.SetValue("", i); } }
                        f.SetValue(owner, a);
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

        // An array's placeholder count: by "Class.field", else by "Class.*" (every array of that class).
        static int sizeOf(string type, string field)
        {
            int size;
            return ArraySizes.TryGetValue(type + "." + field, out size) || ArraySizes.TryGetValue(type + ".*", out size) ? size : 0;
        }

        static Object make(Type ft, string key, string name, GameObject holder, int depth, int index)
        {
            Type[] carried;
            string file;
            if (ft == typeof(GameObject) && Prefabs.TryGetValue(key, out carried)) { return Prefab(name, carried); }
            if (ft == typeof(GameObject) && PrefabFiles.TryGetValue(key, out file)) { return Resources.Load(file.Split(',')[Math.Min(index, file.Split(',').Length - 1)], typeof(GameObject)); }
            if (!typeof(Component).IsAssignableFrom(ft) && ft != typeof(GameObject)) { return blank(ft, name); }
            if (!typeof(Transform).IsAssignableFrom(ft) && ft != typeof(GameObject))
            {
                foreach (Component s in Scene) { if (s && ft.IsInstanceOfType(s)) { return s; } }
                for (Transform p = holder.transform; p != null; p = p.parent)
                {
                    Component up = p.gameObject.GetComponent(ft);
                    if (up) { return up; }
                }
                if (ft.IsAbstract || depth >= maxDepth) { return null; }
            }
            string template = Templates.Keys.FirstOrDefault(k => k == key || (k.Contains("*") && key.StartsWith(k.Substring(0, k.IndexOf('*'))) && key.EndsWith(k.Substring(k.IndexOf('*') + 1))));
            GameObject go = template != null ? copy(Templates[template], holder, name) : child(holder, name, ft == typeof(RectTransform));
            Type[] more;
            if (Carries.TryGetValue(key, out more)) { foreach (Type m in more) { fillComponent(go.AddComponent(m), depth + 1); } }
            if (ft == typeof(GameObject)) { return go; }
            if (typeof(Transform).IsAssignableFrom(ft)) { return go.transform; }
            Component c = go.GetComponent(ft) ?? go.AddComponent(ft);
            fillComponent(c, depth + 1);
            return c;
        }

        static Object blank(Type ft, string name)
        {
            if (ft.IsAbstract || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) { return null; }
            Object o = (Object)Activator.CreateInstance(ft, true);
            o.name = name;
            return o;
        }

        // A prefab asset carrying the given components, its own serialized fields filled in turn.
        public static GameObject Prefab(string name, params Type[] carried)
        {
            GameObject go = child(EngineLoop.AssetRoot, name, true);
            foreach (Type t in carried) { go.AddComponent(t); }
            Fill(go);
            return go;
        }

        static GameObject copy(string path, GameObject holder, string name)
        {
            GameObject go = Object.Instantiate((GameObject)Resources.Load(path, typeof(GameObject)), holder.transform);
            go.name = name;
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
