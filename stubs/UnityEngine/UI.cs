// Stand-in for UnityEngine.UI: graphics draw nothing and hold their values; a Button clicks through
// OnPointerClick and OnSubmit as Unity's does, when it is active and interactable; Toggle, Slider,
// Dropdown and Scrollbar raise onValueChanged when their value changes. A GraphicRaycaster finds
// the pointed object (Input.Point) and the objects above it that hold an active raycast-target
// graphic, when they lie under the raycaster. Navigation without explicit neighbours picks the
// nearest selectable in that direction, as Unity's automatic navigation does. A vertical layout group
// stacks its children.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        private static readonly Material DefaultMaterial = new Material(null) { name = "Default UI Material" };
        private Material _material;

        /// <summary>As in Unity, a graphic without a material of its own has the shared default one.</summary>
        public virtual Material material { get => _material ?? DefaultMaterial; set => _material = value; }
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        /// <summary>
        /// SetNativeSize does nothing in this stub; Unity's resizes the RectTransform to the
        /// sprite's pixel size.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Shadow : UIBehaviour { }

    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var hits = new List<RaycastResult>();
            for (var t = Input.Pointed ? Input.Pointed.transform : null; t != null; t = t.parent)
            {
                var graphic = t.GetComponent<Graphic>();
                if (graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget) hits.Add(new RaycastResult { gameObject = t.gameObject });
                if (t != transform) continue;
                resultAppendList.AddRange(hits);
                return;
            }
        }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public Color selectedColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        /// <summary>
        /// Every colour is white in this stub, whereas Unity's default block tints the highlighted,
        /// pressed, selected and disabled states.
        /// </summary>
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white,
            disabledColor = Color.white, selectedColor = Color.white, colorMultiplier = 1f, fadeDuration = 0.1f
        };
    }

    public struct Navigation
    {
        public enum Mode { None, Horizontal, Vertical, Automatic, Explicit }

        private Mode? _mode;

        /// <summary>Automatic unless set; a selectable with None is never navigated to.</summary>
        public Mode mode { get => _mode ?? Mode.Automatic; set => _mode = value; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Navigation navigation { get; set; }
        public SpriteState spriteState { get; set; }

        public virtual bool IsInteractable() => interactable;

        /// <summary>
        /// Here an explicit neighbour wins in any mode, a null one falls back to the search, and
        /// this selectable's own mode is ignored. Unity uses only the explicit neighbour, even a
        /// null one, in Explicit mode, and otherwise searches only along axes that the mode allows.
        /// </summary>
        public Selectable FindSelectableOnUp() => navigation.selectOnUp ?? FindSelectable(new Vector3(0, 1, 0));
        public Selectable FindSelectableOnDown() => navigation.selectOnDown ?? FindSelectable(new Vector3(0, -1, 0));
        public Selectable FindSelectableOnLeft() => navigation.selectOnLeft ?? FindSelectable(new Vector3(-1, 0, 0));
        public Selectable FindSelectableOnRight() => navigation.selectOnRight ?? FindSelectable(new Vector3(1, 0, 0));

        /// <summary>The active interactable selectable that lies most nearly ahead in that direction.</summary>
        public Selectable FindSelectable(Vector3 direction)
        {
            Selectable best = null;
            var bestScore = 0f;
            foreach (var other in FindObjectsOfType<Selectable>())
            {
                if (other == this || !other.IsActive() || !other.IsInteractable() || other.navigation.mode == Navigation.Mode.None) continue;
                var d = other.transform.position - transform.position;
                var dot = d.x * direction.x + d.y * direction.y;
                if (dot <= 0) continue;
                var score = dot / (d.x * d.x + d.y * d.y);
                if (score > bestScore)
                {
                    best = other;
                    bestScore = score;
                }
            }
            return best;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Any pointer button presses the button in this stub; Unity's Button ignores all but the
        /// left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Press();

        public virtual void OnSubmit(BaseEventData eventData) => Press();

        private void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool _isOn;

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// As with Button, any pointer button flips the toggle here, while Unity's Toggle needs the
        /// left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Flip();

        public virtual void OnSubmit(BaseEventData eventData) => Flip();

        private void Flip()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        private float _value;

        public virtual float value
        {
            get => _value;
            set
            {
                // The value is always clamped to 0..1, because this stub has no minValue, maxValue
                // or wholeNumbers, which Unity's Slider applies.
                var v = Mathf.Clamp01(value);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        private float _value;

        public float value
        {
            get => _value;
            set
            {
                var v = Mathf.Clamp01(value);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    /// <summary>Lays its active children out in a column, spacing apart, each frame.</summary>
    public class VerticalLayoutGroup : UIBehaviour
    {
        public float spacing { get; set; }

        /// <summary>
        /// Children move down by spacing alone; Unity's group also adds each child's height, the
        /// padding and the alignment.
        /// </summary>
        private void LateUpdate()
        {
            var y = 0f;
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(0, y, 0);
                y -= spacing;
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public float horizontalNormalizedPosition { get; set; }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class DropdownEvent : UnityEvent<int> { }

        [System.Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) => this.text = text;
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        private int _value;

        public int value
        {
            get => _value;
            set
            {
                if (options.Count == 0) return;
                var v = Mathf.Clamp(value, 0, options.Count - 1);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetValueWithoutNotify(int input) => _value = options.Count == 0 ? 0 : Mathf.Clamp(input, 0, options.Count - 1);

        public void AddOptions(List<string> options) => this.options.AddRange(options.Select(o => new OptionData(o)));

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }

        /// <summary>
        /// RefreshShownValue does nothing here; Unity's updates the caption to show the current
        /// option.
        /// </summary>
        public void RefreshShownValue() { }

        /// <summary>
        /// Clicking or submitting never opens an option list here, unlike Unity's Dropdown.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnSubmit(BaseEventData eventData) { }
    }
}
