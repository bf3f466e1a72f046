// Stand-in for Unity's Resources and TextAsset: text files beside the program, blank art, prefabs the host gives.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Object> s_Art = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// In this stub only prefabs the host gave and text files are listed, so other asset types
        /// give an empty array; Unity returns every asset of the asked type in the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string folder = path.TrimEnd('/');
            if (typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                foreach (KeyValuePair<string, GameObject> kv in s_Prefabs)
                {
                    int slash = kv.Key.LastIndexOf('/');
                    if ((slash < 0 ? string.Empty : kv.Key.Substring(0, slash)) == folder)
                    {
                        found.Add((T)(Object)kv.Value);
                    }
                }
            }
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                string dir = Path.Combine(Root, folder);
                if (Directory.Exists(dir))
                {
                    string[] files = Directory.GetFiles(dir);
                    Array.Sort(files, StringComparer.Ordinal);
                    foreach (string file in files)
                    {
                        found.Add((T)(Object)ReadText(file));
                    }
                }
            }
            return found.ToArray();
        }

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        private static Object Load(string path, Type type)
        {
            GameObject prefab;
            if (type.IsAssignableFrom(typeof(GameObject)) && s_Prefabs.TryGetValue(path, out prefab) && prefab != null)
            {
                return prefab;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null)
                {
                    // In this stub each call reads the file again and gives a new TextAsset; Unity
                    // gives back the asset it has already loaded.
                    return ReadText(file);
                }
            }
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            // In this stub a blank asset comes back for any path asked as such a type, even where
            // no such resource exists; Unity returns null for a missing resource.
            return Placeholder(path, type);
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            return files.Length > 0 ? files[0] : null;
        }

        private static TextAsset ReadText(string file)
        {
            TextAsset asset = new TextAsset(File.ReadAllText(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        // A blank asset of the asked type (or of its first concrete engine subtype), the same one for the same path.
        private static Object Placeholder(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object asset;
            if (s_Art.TryGetValue(key, out asset))
            {
                return asset;
            }
            Type concrete = type;
            if (concrete.IsAbstract)
            {
                concrete = null;
                foreach (Type t in typeof(Object).Assembly.GetTypes())
                {
                    if (type.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null
                        && (concrete == null || string.CompareOrdinal(t.Name, concrete.Name) < 0))
                    {
                        concrete = t;
                    }
                }
                if (concrete == null)
                {
                    return null;
                }
            }
            asset = (Object)Activator.CreateInstance(concrete);
            int slash = path.LastIndexOf('/');
            asset.name = slash < 0 ? path : path.Substring(slash + 1);
            s_Art[key] = asset;
            return asset;
        }
    }
}
