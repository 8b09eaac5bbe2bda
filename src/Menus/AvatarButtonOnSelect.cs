/*
 * Previews an avatar while its button has focus. Keyboard or controller selection and pointer
 * hover both call Over, which asks the parent AvatarSelection to show this button's AvatarType.
 */
using Types;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Menus
{
    public class AvatarButtonOnSelect : MonoBehaviour, ISelectHandler, IPointerEnterHandler
    {
        public AvatarType AvatarType;


        private AvatarSelection _avatarSelection;
        private UnityEngine.UI.Button _button;

        public  void Awake()
        {
            // This is searched upward from the button, so the button must sit under an
            // AvatarSelection menu, and Awake must run before any select or hover event.
            _avatarSelection = GetComponentInParent<AvatarSelection>();
            _button = GetComponent<UnityEngine.UI.Button>();
        }

        private void Over()
        {
            _avatarSelection.ChangeAvatarSkin(AvatarType);
        }

        public void OnSelect(BaseEventData eventData)
        {
            Over();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Over();
        }
    }
}
