/*
 * Last menu before play: comic images fade in, the loading label slides up from y -900 to its
 * placed position, and when that slide completes the "Main - 2D" scene loads asynchronously. Only
 * AnimateIn does anything; the other menu members are empty.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Menus
{
    public class LoadingScreen : MonoBehaviour, IGameMenu
    {
        [SerializeField] private RectTransform  _loadingLabel;
        [SerializeField] private GameObject     _feedbackButton;
        [SerializeField] private GameObject     _discordButton;
        [SerializeField] private Image[]        _comic;

        private const float AnimateInTime = 0.5f;
        private Vector2 _loadingLabelEndPos;

        public void AnimateIn()
        {
            _feedbackButton.SetActive(false);
            _discordButton.SetActive(false);
            
            foreach (var image in _comic)
            {
                // Alpha starts at zero and tweens to opaque white over 0.5 s.
                image.color = new Color(1, 1, 1, 0); 
                image.DOColor(Color.white, AnimateInTime);
                image.gameObject.SetActive(true);
            }

            // The end position is the label's current anchored position, read each call.
            _loadingLabelEndPos = _loadingLabel.anchoredPosition;
            _loadingLabel.anchoredPosition = new Vector2(_loadingLabelEndPos.x, -900);

            _loadingLabel.DOAnchorPos(_loadingLabelEndPos, AnimateInTime)
                .OnComplete(LoadGameScene);
            
            _loadingLabel.gameObject.SetActive(true);
        }

        private void LoadGameScene()
        {
            // Default single mode replaces the loaded scenes.
            SceneManager.LoadSceneAsync("Main - 2D");
        }
        
        // EMPTY METHODS
        public void AnimateOut(IGameMenu newMenu)   { }
        public void AnimateOutBack(IGameMenu prevMenu) { }
        public void AnimateInBack()                 { }
        public void SetMenuActive(bool isActive)    { }
        public void OnBackButtonClicked()           { }
    }
}
