/*
 * A clickable emoji button that grows to 1.2 scale on hover, returns to 1 when the pointer leaves,
 * and shrinks briefly when clicked. Pointer events are not handled here: they are passed to
 * EmojiCanvas.Instance, which then calls On, Off or Click.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Network
{
    [RequireComponent(typeof(Button))]
    public class Emoji : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [HideInInspector] public Button Button;
        [HideInInspector] public RectTransform RectTransform;
        public Types.EmojiType Type;
        /// <summary>
        /// Which of the mood's texts the emoji says.
        /// </summary>
        public int TextNumber;
        /// <summary>
        /// Set by On and cleared by Off, so that ClickAnimation returns to the scale that matches
        /// the hover state.
        /// </summary>
        private bool _hovering;

        private void Awake()
        {
            // RequireComponent guarantees the Button exists on this object.
            Button = GetComponent<Button>();
            RectTransform = GetComponent<RectTransform>();
        }

        public void On()
        {
            transform.DOScale(1.2f, 0.2f);
            _hovering = true;
        }

        public void Off()
        {
            transform.DOScale(1f, 0.2f);
            _hovering = false;
        }

        public void Click()
        {
            StartCoroutine(ClickAnimation());
        }

        private IEnumerator ClickAnimation()
        {
            transform.DOScale(0.9f, 0.1f);
            // Waits until the 0.1 s shrink tween ends before tweening back to the hover or rest
            // size.
            yield return new WaitForSeconds(0.1f);
            
            if (_hovering)
            {
                On();
            }
            else
            {
                Off();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            EmojiCanvas.Instance.SetCurrentSelected(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            EmojiCanvas.Instance.SetCurrentSelected(null);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            EmojiCanvas.Instance.ClickCurrentButton();
        }
    }
}
