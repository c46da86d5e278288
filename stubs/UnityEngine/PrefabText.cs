// Stand-in for a prefab file: a prefab placeholder written as plain text, which Resources.Load and the start build into objects.
// One object a line, two spaces of indent a level deeper: its name, then words — a component type (the game's or Unity's),
// Type.member=value for a value the code reads (@path for an object of the prefab, null for one left empty), and tag=, layer=, active=false, position=x,y,z, euler=x,y,z, scale=x,y,z.
using System;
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

        // Type.member=value on the object's component of that type.
        static void set(GameObject go, string key, string value)
        {
            int dot = key.LastIndexOf('.');
            Component c = go.GetComponent(type(key.Substring(0, dot)));
            string member = key.Substring(dot + 1);
            FieldInfo f = c.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null && value == "null") { Placeholders.LeftEmpty.Add((c, member)); return; }
            if (f != null) { f.SetValue(c, value.StartsWith("@") ? find(go, f.FieldType, value) : parse(f.FieldType, value)); return; }
            PropertyInfo p = c.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            p.SetValue(c, parse(p.PropertyType, value));
        }

        // @path: an object of the same prefab, by its path from the prefab's root (@ alone is the root).
        static object find(GameObject go, Type t, string value)
        {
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
            if (t == typeof(Vector3) || t == typeof(Vector2))
            {
                float[] v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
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
