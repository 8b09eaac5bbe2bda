// Stand-in for UnityEngine's Object, GameObject and Component: the object tree, active state, tags
// and components, run by StandIn's frame loop. No rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool IsDestroyed;
        internal bool KeepOnLoad;
        private string _name;

        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            var xNull = IsNull(x);
            var yNull = IsNull(y);
            return xNull || yNull ? xNull == yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Gives the bare name here, while Unity's ToString adds the type in parentheses after the
        /// name.
        /// </summary>
        public override string ToString() => name;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDestroyed;

        public static void Destroy(Object obj) => StandIn.QueueDestroy(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>The components of that type on active objects, in the order the objects were made.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            StandIn.Objects.Where(o => !o.IsDestroyed && o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, (position, rotation));

        /// <summary>
        /// For a child object, the whole root tree is marked as kept here. Unity applies
        /// DontDestroyOnLoad only to root objects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.Root.gameObject.KeepOnLoad = true;
        }

        internal virtual void DestroyNow() => IsDestroyed = true;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;
        private Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, (Transform)null)
        {
            AddComponent<Transform>();
            foreach (var type in components) AddComponent(type);
        }

        /// <summary>An object holding only the given transform, whose behaviours wake on the next refresh.</summary>
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            StandIn.Objects.Add(this);
            if (transform == null) return;
            transform.gameObject = this;
            Components.Add(transform);
        }

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when a tag is set that
        /// the project does not define.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => _transform ??= (Transform)Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !IsDestroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) return Components[0] = _transform = transform.BecomeRect();
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.Required) == null) AddComponent(require.Required);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour) behaviour.RefreshState();
            return component;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            RefreshHierarchy();
        }

        internal void RefreshHierarchy()
        {
            foreach (var component in Components.ToArray())
                (component as MonoBehaviour)?.RefreshState();
            foreach (var child in transform.Children.ToArray())
                child.gameObject.RefreshHierarchy();
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return GetComponents<T>().Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        /// <summary>
        /// Inactive objects are searched too here, unlike Unity, whose default GetComponentInParent
        /// skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that no object carries just gives an empty array here, while Unity throws for a
        /// tag the project does not define.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            StandIn.Objects.Where(o => !o.IsDestroyed && o.activeInHierarchy && o.tag == tag).ToArray();

        /// <summary>
        /// Only the exact name is compared, so a path such as "a/b" matches nothing here. Unity's
        /// Find follows such paths through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            StandIn.Objects.FirstOrDefault(o => !o.IsDestroyed && o.activeInHierarchy && o.name == name);

        internal override void DestroyNow()
        {
            if (IsDestroyed) return;
            foreach (var child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            foreach (var component in Components.ToArray()) component.DestroyNow();
            transform.parent?.Children.Remove(transform);
            base.DestroyNow();
            StandIn.Objects.Remove(this);
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            if (IsDestroyed) return;
            gameObject.Components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                (this as MonoBehaviour)?.RefreshState();
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        internal Transform Root => _parent == null ? this : _parent.Root;
        public Transform root => Root;
        public int childCount => Children.Count;
        public Vector3 position
        {
            // World position is the sum of local positions up the parent chain. A child at (1,0,0)
            // under a parent at (2,3,0) sits at (3,3,0) even when the parent is rotated or scaled,
            // which Unity would take into account.
            get => _parent == null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent == null ? value : value - _parent.position;
        }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// Kept apart from rotation here, so setting one leaves the other unchanged. In Unity both
        /// describe the same rotation.
        /// </summary>
        public Vector3 localEulerAngles { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// Same value as rotation whatever the parent is, unlike Unity, where localRotation is
        /// relative to the parent's rotation.
        /// </summary>
        public Quaternion localRotation { get => rotation; set => rotation = value; }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Link(parent, worldPositionStays);
            gameObject.RefreshHierarchy();
        }

        /// <summary>Moves under the parent without waking or sleeping anything.</summary>
        internal void Link(Transform parent, bool worldPositionStays)
        {
            var world = position;
            _parent?.Children.Remove(this);
            _parent = parent;
            parent?.Children.Add(this);
            if (worldPositionStays) position = world;
        }

        /// <summary>Swaps this plain transform for a RectTransform in the same place, as UI components need.</summary>
        internal RectTransform BecomeRect()
        {
            var rect = new RectTransform { gameObject = gameObject, _parent = _parent, _localPosition = _localPosition };
            rect.localScale = localScale;
            rect.localEulerAngles = localEulerAngles;
            rect.rotation = rotation;
            rect.Children.AddRange(Children);
            foreach (var child in Children) child._parent = rect;
            if (_parent != null) _parent.Children[_parent.Children.IndexOf(this)] = rect;
            IsDestroyed = true;
            return rect;
        }

        public Transform GetChild(int index) => Children[index];
        /// <summary>
        /// Looks only at direct children by exact name, while Unity's Transform.Find also follows
        /// paths such as "a/b".
        /// </summary>
        public Transform Find(string n) => Children.FirstOrDefault(c => c.name == n);
        public void SetAsFirstSibling() => MoveSibling(0);
        public void SetAsLastSibling() => MoveSibling(_parent == null ? 0 : _parent.Children.Count - 1);

        private void MoveSibling(int index)
        {
            if (_parent == null) return;
            _parent.Children.Remove(this);
            _parent.Children.Insert(index, this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        private float _anchoredZ;

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPosition.x, anchoredPosition.y, _anchoredZ);
            set
            {
                anchoredPosition = value;
                _anchoredZ = value.z;
            }
        }
    }
}
