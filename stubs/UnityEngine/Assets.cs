// Stand-in for UnityEngine's assets: Sprite, Material, Shader, TextAsset, ScriptableObject and
// Resources, which reads the files under StandIn.ResourcesPath. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out var id)) Ids[name] = id = Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

        /// <summary>
        /// Only the float properties are copied here, since that is all this class keeps; Unity's
        /// copy constructor also takes the source's shader and every other property.
        /// </summary>
        public Material(Material source)
        {
            name = source?.name;
            if (source != null) foreach (var pair in source._floats) _floats[pair.Key] = pair.Value;
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public float GetFloat(string name) => _floats.TryGetValue(Shader.PropertyToID(name), out var v) ? v : 0f;
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) => this.text = text;

        public string text { get; }
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            instance.Message("Awake");
            instance.Message("OnEnable");
            return instance;
        }

        internal void Message(string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = GetType(); type != typeof(ScriptableObject); type = type.BaseType)
            {
                var method = type.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method == null) continue;
                method.Invoke(this, null);
                return;
            }
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type) =>
            Files(Path.GetDirectoryName(path), Path.GetFileName(path)).Select(f => Read(f, type)).FirstOrDefault(o => o != null);

        public static T[] LoadAll<T>(string path) where T : Object =>
            Files(path, "*").Select(f => Read(f, typeof(T))).OfType<T>().ToArray();

        private static IEnumerable<string> Files(string folder, string name)
        {
            var dir = Path.Combine(StandIn.ResourcesPath, folder ?? "");
            if (!Directory.Exists(dir)) return Enumerable.Empty<string>();
            return Directory.GetFiles(dir, name + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal);
        }

        private static Object Read(string file, Type type)
        {
            // Any type that TextAsset cannot be assigned to gives null in this stub, so sprites,
            // prefabs and other assets never load, while Unity's Resources returns them.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }
}
