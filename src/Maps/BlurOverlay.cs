/*
 * Fades a blur sprite in and out with DOTween, while the Image on this object decides whether the
 * overlay catches pointer clicks. Show and Hide share one tweener and kill it before starting
 * their own fade, so a newer call cuts off a fade still running. The culling objects are switched
 * off only after the blur is fully opaque and switched back on as soon as hiding starts, so they
 * are never hidden while the blur is see-through.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Maps
{
    [RequireComponent(typeof(Image))]
    public class BlurOverlay : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _blurSprite;
        [SerializeField] private Image _image;

        private readonly Color _visibleColor = new Color(1, 1, 1, 1);
        private readonly Color _invisibleColor = new Color(1, 1, 1, 0);

        private const float ShowSpeed = .25f;
        private const float HideSpeed = .25f;

        private Tweener _tweener;

        public GameObject[] _cullingObjects;

        void Start ()
        {
            _image.raycastTarget = false;
            _blurSprite.gameObject.SetActive(false);
            _blurSprite.color = _invisibleColor;
        }

        public void Show(bool onClick)
        {
            _tweener.Kill();
            // With onClick true the Image catches raycasts, which blocks clicks on whatever lies
            // under it until Hide.
            _image.raycastTarget = onClick;
            _blurSprite.gameObject.SetActive(true);
            _tweener = _blurSprite.DOColor(_visibleColor, ShowSpeed).OnComplete(() =>
            {
                ShowCullingObject(false);
            });
        }

        public void Hide()
        {
            _tweener.Kill();
            _image.raycastTarget = false;
            ShowCullingObject(true);
            _tweener = _blurSprite.DOColor(_invisibleColor, HideSpeed).OnComplete(() =>
            {
                _blurSprite.gameObject.SetActive(false);
            });
        }

        public void ShowCullingObject(bool value)
        {
            foreach (var cullingObject in _cullingObjects)
            {
                cullingObject.SetActive(value);
            }
        }
    }
}
