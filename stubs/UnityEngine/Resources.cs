// Part of the stand-in for the Unity engine: Resources (objects the host registers, text files beside the program) and TextAsset.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] mBytes;

        public string text { get { return Encoding.UTF8.GetString(mBytes); } }

        internal static TextAsset FromFile(string file)
        {
            return new TextAsset { mBytes = File.ReadAllBytes(file), name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The object registered under the path (a prefab's component when a component type is asked for), else a text
        /// asset read from Resources/&lt;path&gt;.&lt;any extension&gt; beside the program, else null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!Engine.resources.TryGetValue(path, out Object asset) && typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                asset = ReadText(path);
                if ((object)asset != null) Engine.resources[path] = asset;
            }
            if (asset is T found) return found;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return (T)(object)go.GetComponent(typeof(T));
            return null;
        }

        static TextAsset ReadText(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir, name + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            string file = Array.Find(files, f => Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : TextAsset.FromFile(file);
        }

        /// <summary>Scene objects of the type, inactive ones too; prefabs are left out.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.Find<T>(true).ToArray(); }
    }
}
