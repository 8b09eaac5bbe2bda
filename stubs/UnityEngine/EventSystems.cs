// Stand-in for UnityEngine.EventSystems: the current event system and its selection, and the
// pointer and selection handler interfaces.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        private GameObject _selected;

        public static EventSystem current { get => _current ? _current : null; set => _current = value; }
        public GameObject currentSelectedGameObject => _selected ? _selected : null;
        public bool alreadySelecting { get; private set; }

        /// <summary>
        /// With no OnDisable here, a disabled event system stays current; Unity moves current to
        /// another enabled one, or to null.
        /// </summary>
        protected void OnEnable()
        {
            if (_current == null) _current = this;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting || selected == _selected) return;
            alreadySelecting = true;
            var data = new BaseEventData(this);
            // Handlers on disabled components are called here; Unity skips components that are not
            // active and enabled.
            if (_selected) foreach (var h in _selected.GetComponents<IDeselectHandler>()) h.OnDeselect(data);
            _selected = selected;
            if (_selected) foreach (var h in _selected.GetComponents<ISelectHandler>()) h.OnSelect(data);
            alreadySelecting = false;
        }
    }

    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        /// <summary>
        /// A plain property in this stub; in Unity it reads and sets the event system's current
        /// selection.
        /// </summary>
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public enum InputButton { Left, Right, Middle }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public interface IMoveHandler : IEventSystemHandler { }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, System.Collections.Generic.List<RaycastResult> resultAppendList);
    }

    public abstract class BaseInputModule : UIBehaviour { }
    public abstract class PointerInputModule : BaseInputModule { }
}
