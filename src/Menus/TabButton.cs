/*
 * Styles a tab as active or inactive. Awake caches the Button, its Image, the Image on the first
 * child as the icon and that icon's starting scale. SetButtonOn swaps in the on sprite and colour,
 * makes the button non-interactable and enlarges the icon by 0.1 on each axis. SetButtonOff undoes
 * all of this. Selection events enlarge or restore the icon in the same way.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public class TabButton : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Color _tabOnColor = Color.red;
        [SerializeField] private Color _tabOffColor = Color.white;
        
        [SerializeField] private Sprite _tabOnSprite;
        [SerializeField] private Sprite _tabOffSprite;

        private Button _button;
        private Image _image;
        private Image _icon;
        private Vector3 _iconScale;

        public Button Button => _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _image = GetComponent<Image>();
            // The first child must carry an Image, which is used as the icon.
            _icon = transform.GetChild(0).GetComponent<Image>();
            _iconScale = _icon.transform.localScale;
        }

        private void ChangeColor(Color color)
        {
            // ColorBlock is a struct, so it is copied, changed and assigned back before the button
            // sees the new colour.
            var colors = Button.colors;
            colors.normalColor = color;
            Button.colors = colors;
        }

        public void SetButtonOn()
        {
            _image.sprite = _tabOnSprite;
            ChangeColor(_tabOnColor);
            _button.interactable = false;
            _icon.rectTransform.localScale = new Vector2(_iconScale.x + 0.1f,_iconScale.y + 0.1f);
        }

        public void SetButtonOff()
        {
            _image.sprite = _tabOffSprite;
            ChangeColor(_tabOffColor);
            _button.interactable = true;
            _icon.rectTransform.localScale = new Vector2(_iconScale.x,_iconScale.y);
        }
        
        public void OnSelect(BaseEventData eventData)
        {
            _icon.rectTransform.localScale = new Vector2(_iconScale.x + 0.1f,_iconScale.y + 0.1f);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            _icon.rectTransform.localScale = new Vector2(_iconScale.x,_iconScale.y);
        }
    }
}
