// Stand-in for a prefab file: a prefab placeholder written as plain text, which Resources.Load and the start build into objects.
// One object a line, two spaces of indent a level deeper: its name, then words — a component type (the game's or Unity's),
// Type.member=value for a value the code reads (@path for an object of the prefab, @a,@b for an array of them, null for one left
// empty; Type.list[i].member=value for a list of plain objects; x,y,z,w for a Quaternion), and tag=, layer=, active=false, position=x,y,z, euler=x,y,z, scale=x,y,z.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PrefabText
    {
        // Builds the objects under EngineLoop.AssetRoot, out of the scene, then fills the references left unset.
        public static GameObject Build(string text)
        {
            GameObject root = null;
            List<GameObject> levels = new List<GameObject>();
            List<Action> references = new List<Action>();
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) { continue; }
                int depth = (raw.Length - raw.TrimStart().Length) / 2;
                string[] words = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                GameObject go = new GameObject(words[0]);
                go.transform.SetParent(depth == 0 ? EngineLoop.AssetRoot.transform : levels[depth - 1].transform, false);
                if (depth == 0) { root = go; }
                if (levels.Count > depth) { levels.RemoveRange(depth, levels.Count - depth); }
                levels.Add(go);
                bool active = true;
                foreach (string word in words.Skip(1))
                {
                    int eq = word.IndexOf('=');
                    if (eq < 0) { go.AddComponent(type(word)); continue; }
                    string key = word.Substring(0, eq), value = word.Substring(eq + 1);
                    switch (key)
                    {
                        case "tag": go.tag = value; break;
                        case "layer": go.layer = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "active": active = value != "false"; break;
                        case "position": go.transform.localPosition = (Vector3)parse(typeof(Vector3), value); break;
                        case "euler": go.transform.localRotation = Quaternion.Euler((Vector3)parse(typeof(Vector3), value)); break;
                        case "scale": go.transform.localScale = (Vector3)parse(typeof(Vector3), value); break;
                        default:
                            GameObject owner = go;
                            if (value.StartsWith("@")) { references.Add(() => set(owner, key, value)); } else { set(owner, key, value); }
                            break;
                    }
                }
                if (!active) { go.SetActive(false); }
            }
            foreach (Action a in references) { a(); }
            Placeholders.Fill(root);
            return root;
        }

        static Type type(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (t != null) { return t; }
            }
            throw new ArgumentException("prefab names an unknown component " + name);
        }

        // Type.member=value on the object's component of that type; Type.list[i].member=value on a list's i-th plain object.
        static void set(GameObject go, string key, string value)
        {
            int br = key.IndexOf('[');
            int dot = key.LastIndexOf('.', br < 0 ? key.Length - 1 : br);
            object c = go.GetComponent(type(key.Substring(0, dot)));
            string member = key.Substring(dot + 1);
            if (br >= 0) { c = element(c, member, out member); }
            FieldInfo f = c.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null && value == "null") { Placeholders.LeftEmpty.Add((c, member)); return; }
            if (f != null) { f.SetValue(c, value.StartsWith("@") ? find(go, f.FieldType, value) : parse(f.FieldType, value)); return; }
            PropertyInfo p = c.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            p.SetValue(c, parse(p.PropertyType, value));
        }

        // The list's element at the index, made (with those before it) as the list grows to it.
        static object element(object owner, string path, out string member)
        {
            int open = path.IndexOf('['), close = path.IndexOf(']');
            FieldInfo f = owner.GetType().GetField(path.Substring(0, open));
            IList list = (IList)(f.GetValue(owner) ?? Activator.CreateInstance(f.FieldType));
            f.SetValue(owner, list);
            int i = int.Parse(path.Substring(open + 1, close - open - 1), CultureInfo.InvariantCulture);
            while (list.Count <= i) { list.Add(Activator.CreateInstance(f.FieldType.GetGenericArguments()[0])); }
            member = path.Substring(close + 2);
            return list[i];
        }

        // @path: an object of the same prefab, by its path from the prefab's root (@ alone is the root); @a,@b for an array.
        static object find(GameObject go, Type t, string value)
        {
            if (t.IsArray)
            {
                string[] refs = value.Split(',');
                Array a = Array.CreateInstance(t.GetElementType(), refs.Length);
                for (int i = 0; i < refs.Length; i++) { a.SetValue(find(go, t.GetElementType(), refs[i]), i); }
                return a;
            }
            Transform root = go.transform;
            while (root.parent != EngineLoop.AssetRoot.transform) { root = root.parent; }
            Transform found = value.Length == 1 ? root : root.Find(value.Substring(1));
            if (t == typeof(GameObject)) { return found.gameObject; }
            return t == typeof(Transform) ? (object)found : found.gameObject.GetComponent(t);
        }

        static object parse(Type t, string s)
        {
            if (t == typeof(string)) { return s; }
            if (t.IsEnum) { return Enum.Parse(t, s); }
            if (t == typeof(Vector3) || t == typeof(Vector2) || t == typeof(Quaternion))
            {
                float[] v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                if (t == typeof(Quaternion)) { return new Quaternion(v[0], v[1], v[2], v[3]); }
                return t == typeof(Vector3) ? (object)new Vector3(v[0], v[1], v[2]) : new Vector2(v[0], v[1]);
            }
            if (t.IsPrimitive) { return Convert.ChangeType(s, t, CultureInfo.InvariantCulture); }
            // A wrapper such as an Obscured type: through its implicit conversion from a plain value.
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType != t)
                {
                    return m.Invoke(null, new[] { parse(m.GetParameters()[0].ParameterType, s) });
                }
            }
            throw new ArgumentException("prefab value " + s + " for " + t.Name);
        }
    }
}
