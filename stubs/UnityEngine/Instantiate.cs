// Stand-in for Unity's Object.Instantiate: clones a GameObject with its child tree and components.
// Fields are copied member-wise into fresh instances (of the game's classes, only the fields Unity
// serializes: public or [SerializeField], not readonly or [NonSerialized]); references into the
// cloned tree are remapped to the clones; arrays, lists, dictionaries and [Serializable] objects are
// copied; delegates and UnityEvents keep the fresh instance's own (listeners are not copied). Then
// the clone wakes: Awake and OnEnable run where it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, (Vector3 position, Quaternion rotation)? place)
        {
            var root = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            if (root == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                (copy as ScriptableObject)?.Message("Awake");
                (copy as ScriptableObject)?.Message("OnEnable");
                return copy;
            }
            var clone = Build(root, map);
            foreach (var pair in map) CopyFields(pair.Key, pair.Value, map);
            clone.name = root.name + "(Clone)";
            if (place == null && parent == null) clone.transform.position = root.transform.position;
            clone.transform.Link(parent, false);
            if (place != null)
            {
                clone.transform.position = place.Value.position;
                clone.transform.rotation = place.Value.rotation;
            }
            clone.RefreshHierarchy();
            return map[original];
        }

        private static GameObject Build(GameObject source, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var clone = new GameObject(source.name, transform) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) clone.SetActive(false);
            map[source] = clone;
            map[source.transform] = transform;
            foreach (var component in source.Components)
            {
                if (component is Transform) continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = clone;
                clone.Components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform.Children.ToArray()) Build(child.gameObject, map).transform.Link(transform, false);
            return clone;
        }

        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            if (source is GameObject) return;
            for (var type = source.GetType(); type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour)) continue;
                foreach (var field in type.GetFields(FieldFlags))
                {
                    if (type == typeof(Transform) && (field.Name == "Children" || field.Name == "_parent")) continue;
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) || typeof(UnityEventBase).IsAssignableFrom(field.FieldType)) continue;
                    if (type.Assembly != typeof(Object).Assembly && !Serialized(field)) continue;
                    // Serialized checks only the field, not its type, so a public dictionary,
                    // interface or non-[Serializable] class field is copied or shared here; Unity
                    // does not serialize those types, and its clone keeps its own value.
                    field.SetValue(target, Copy(field.GetValue(source), map, 0));
                }
            }
        }

        /// <summary>A field Unity serializes and so copies; the game's other fields keep the fresh instance's values.</summary>
        private static bool Serialized(FieldInfo field) =>
            !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)) &&
            (field.IsPublic || field.IsDefined(typeof(SerializeField)));

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var clone) ? clone : obj;
                case string _:
                // Structs are returned as they are, so a list they hold is shared and a reference
                // into the cloned tree is not remapped; Unity copies and remaps both.
                case ValueType _:
                    return value;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (var i = 0; i < newArray.Length; i++) newArray.SetValue(Copy(array.GetValue(i), map, depth), i);
                    return newArray;
            }
            var type = value.GetType();
            if (depth >= 10 || type.GetConstructor(Type.EmptyTypes) == null && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (value is IList list && type.IsGenericType)
            {
                var newList = (IList)Activator.CreateInstance(type);
                foreach (var item in list) newList.Add(Copy(item, map, depth + 1));
                return newList;
            }
            if (value is IDictionary dictionary && type.IsGenericType)
            {
                var newDictionary = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                    newDictionary[Copy(entry.Key, map, depth + 1)] = Copy(entry.Value, map, depth + 1);
                return newDictionary;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || value is Delegate || type.Assembly == typeof(object).Assembly) return value;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(FieldFlags))
                    field.SetValue(copy, Copy(field.GetValue(value), map, depth + 1));
            return copy;
        }
    }
}
