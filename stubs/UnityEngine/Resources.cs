// Stand-in for the Unity engine (not the real engine): Resources.Load from the Resources folder next to the program, TextAsset and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.Rendering.PostProcessing;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    /// <summary>Loads Resources/&lt;path&gt;.&lt;ext&gt;: .json/.txt as TextAsset, .mat as Material, .asset as PostProcessProfile; the same object for the same file.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string want = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir))
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(file), want, StringComparison.OrdinalIgnoreCase)) continue;
                Object obj = loadFile(file);
                if (obj != null && systemTypeInstance.IsInstanceOfType(obj)) return obj;
            }
            return null;
        }

        static Object loadFile(string file)
        {
            if (loaded.TryGetValue(file, out Object cached) && cached != null) return cached;
            string name = Path.GetFileNameWithoutExtension(file);
            Object obj;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": case ".txt": obj = new TextAsset(File.ReadAllText(file)); break;
                // Makes an empty Material whatever the file holds, and .asset an empty
                // PostProcessProfile, unlike Unity, which loads the saved settings.
                case ".mat": obj = new Material(); break;
                case ".asset": obj = new PostProcessProfile(); break;
                default: return null;
            }
            obj.name = name;
            loaded[file] = obj;
            return obj;
        }
    }

    /// <summary>Public fields only (not properties), read and written by System.Text.Json.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Only public fields are read and written here, unlike Unity's JsonUtility, which also
        /// handles private fields marked SerializeField.
        /// </summary>
        static readonly JsonSerializerOptions compact = options(false), pretty = options(true);

        static JsonSerializerOptions options(bool indented) => new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = indented,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object) return;
                        for (int i = info.Properties.Count - 1; i >= 0; i--)
                            if (info.Properties[i].AttributeProvider is PropertyInfo) info.Properties.RemoveAt(i);
                    }
                }
            }
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, compact);
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);
    }
}
