// Stand-in for Odin Inspector (Sirenix): its attributes are editor-only markers with no effect at
// run time; the serialized base classes behave as their Unity bases; LinqExtensions.ForEach.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Odin's inspector enums and attributes exist here only so that attributed code compiles.
    /// Their constructor arguments are dropped, except HorizontalGroup's width.
    /// </summary>
    public enum ButtonSizes { Small, Medium, Large, Gigantic }

    public enum TitleAlignments { Left, Centered, Right, Split }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public abstract class PropertyGroupAttribute : Attribute { }

    public class BoxGroupAttribute : PropertyGroupAttribute
    {
        public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0) { }
    }

    public class FoldoutGroupAttribute : PropertyGroupAttribute
    {
        public FoldoutGroupAttribute(string groupName, float order = 0) { }
    }

    public class HorizontalGroupAttribute : PropertyGroupAttribute
    {
        public float Width;

        public HorizontalGroupAttribute(string group, float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0)
            => Width = width;
    }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
        public ButtonAttribute(string name, ButtonSizes buttonSize) { }
    }

    public sealed class DisplayAsStringAttribute : Attribute { }

    public class GUIColorAttribute : Attribute
    {
        public GUIColorAttribute(float r, float g, float b, float a = 1f) { }
    }

    public class HideLabelAttribute : Attribute { }

    public class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action, bool includeChildren = false) { }
    }

    public class ReadOnlyAttribute : Attribute { }

    public sealed class RequiredAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true) { }
    }

    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left,
            bool horizontalLine = true, bool bold = true) { }
    }

    public abstract class SerializedMonoBehaviour : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Both callbacks are empty, so only Unity's own serialization applies, unlike Odin, which
        /// serializes fields Unity cannot, such as dictionaries, here.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize() { }
        void ISerializationCallbackReceiver.OnAfterDeserialize() { }
    }

    public abstract class SerializedScriptableObject : ScriptableObject, ISerializationCallbackReceiver
    {
        void ISerializationCallbackReceiver.OnBeforeSerialize() { }
        void ISerializationCallbackReceiver.OnAfterDeserialize() { }
    }
}

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        /// <summary>Calls the action on each element, then returns the source.</summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }
    }
}
