// Stand-in for UnityEngine.JsonUtility, on System.Text.Json with Unity's rules: public fields and
// non-public [SerializeField] fields are written, properties are not, readonly, static, const and
// [NonSerialized] fields are skipped, and so are fields of types Unity does not serialize
// (dictionaries, interfaces, non-[Serializable] classes, engine objects). Enums are numbers; a null
// string, list or nested object is written as "", [] or a default object, down to Unity's depth of 10.
// FromJsonOverwrite fills an existing object (e.g. a ScriptableObject), leaving fields the JSON lacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        [ThreadStatic] private static int _depth;
        [ThreadStatic] private static object _overwrite;

        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            AllowTrailingCommas = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } }
        };

        /// <summary>
        /// Here a top-level array, list or primitive is read and written as plain JSON, while
        /// Unity's JsonUtility takes only a class or struct at the top level.
        /// </summary>
        public static string ToJson(object obj)
        {
            _depth = 0;
            return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), Options);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Unity refuses types derived from Object here and points to FromJsonOverwrite. This stub
        /// builds one with its constructor and runs no Awake or OnEnable.
        /// </summary>
        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, Options);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            _overwrite = objectToOverwrite;
            try { JsonSerializer.Deserialize(json, objectToOverwrite.GetType(), Options); }
            finally { _overwrite = null; }
        }

        private static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            var types = new List<Type>();
            for (var t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                if (!(t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t))) types.Insert(0, t);
            foreach (var field in types.SelectMany(t => t.GetFields(FieldFlags)))
            {
                if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || !IsSerializable(field.FieldType)) continue;
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                var property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                var type = field.FieldType;
                property.Get = o => field.GetValue(o) ?? DefaultFor(type);
                property.Set = (o, v) => field.SetValue(o, v);
                info.Properties.Add(property);
            }
            var created = info.Type;
            var create = info.CreateObject ?? (created.IsAbstract ? null : (Func<object>)(() =>
                created.GetConstructor(FieldFlags & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(created, true) : RuntimeHelpers.GetUninitializedObject(created)));
            if (create != null)
                info.CreateObject = () =>
                {
                    var target = _overwrite;
                    _overwrite = null;
                    return target ?? create();
                };
            var receiver = typeof(ISerializationCallbackReceiver).IsAssignableFrom(info.Type);
            info.OnSerializing = o =>
            {
                _depth++;
                if (receiver) ((ISerializationCallbackReceiver)o).OnBeforeSerialize();
            };
            info.OnSerialized = o => _depth--;
            if (receiver) info.OnDeserialized = o => ((ISerializationCallbackReceiver)o).OnAfterDeserialize();
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            var element = type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null) return !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(element);
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsGenericType) return false;
            if (type.IsValueType && type.Namespace == "UnityEngine" && type.Assembly == typeof(Object).Assembly) return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
        }

        private static object DefaultFor(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType) return Activator.CreateInstance(type);
            return type.IsClass && _depth < MaxDepth ? Activator.CreateInstance(type, true) : null;
        }
    }
}
