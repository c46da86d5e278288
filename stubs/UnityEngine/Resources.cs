// Stand-in for UnityEngine.Resources and TextAsset: assets read from the folder Resources/ beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        // A missing asset is null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (!cache.TryGetValue(key, out asset) || !asset)
            {
                // Only TextAsset and GameObject load in this stub; any other type gives null,
                // unlike Unity, whose Resources.Load also loads textures, audio clips and other
                // asset kinds.
                asset = systemTypeInstance == typeof(TextAsset) ? loadText(path) : systemTypeInstance == typeof(GameObject) ? loadPrefab(path) : null;
                cache[key] = asset;
            }
            return asset;
        }

        // The assets of that type in the folder and its subfolders.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) { return list.ToArray(); }
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Object asset = Load(Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/'), systemTypeInstance);
                if (asset != null) { list.Add(asset); }
            }
            return list.ToArray();
        }

        // Loaded assets stay cached: nothing here tracks whether they are still used.
        public static void UnloadUnusedAssets() { }

        internal static void clear() { cache.Clear(); }

        // The project's settings of that kind (Resources/ProjectSettings.txt, "kind name value" a line): name -> value.
        internal static Dictionary<string, string> ProjectSettings(string kind)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(root, "ProjectSettings.txt")))
            {
                string[] words = line.Split(' ');
                if (words[0] == kind) { settings[words[1]] = words[2]; }
            }
            return settings;
        }

        // Resources/<path>.<any extension>.
        static TextAsset loadText(string path)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path));
            if (!Directory.Exists(dir)) { return null; }
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path)) { return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) }; }
            }
            return null;
        }

        // A prefab placeholder: Resources/<path>.prefab, a text file that PrefabText builds.
        static GameObject loadPrefab(string path)
        {
            string file = Path.Combine(root, path + ".prefab");
            if (!File.Exists(file)) { return null; }
            GameObject prefab = PrefabText.Build(File.ReadAllText(file));
            prefab.name = Path.GetFileName(path);
            return prefab;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true).ReadToEnd(); } }
    }
}
