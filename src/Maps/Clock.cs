/*
 * Drives a clock face made of a radial fill and a rotating hand, split into 240 slices that make
 * one full turn. IncrementClock adds slices and then either tweens or snaps the fill and hand to
 * the new total, and Reset puts both back to zero. A paused, endlessly yoyoing colour tween makes
 * the radial pulse toward the slow colour while the slow effect is on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Maps
{
    public class Clock : MonoBehaviour
    {
        [SerializeField] private Image _radial;
        [SerializeField] private Image _clockHand;

        [SerializeField] private Color _slowColor;
        
        public const int TimeSlices = 240;
        private float _sliceSize;
        private float _currentSlice;

        private Tweener _colorTweener;

        public Image RealTimeRadial;
        public Image RealTimeClockHandle;
        
        void Start () {
            _sliceSize = 1f / TimeSlices;
            _currentSlice = 0;
            _colorTweener = _radial.DOColor(_slowColor, 1.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).Pause();
        }

        public void IncrementClock(int slices, float time = 0)
        {
            _currentSlice += slices;
            // Clamped to one full turn, e.g. 230 plus 20 slices stops at 240, which gives fill 1
            // and a hand at -360 degrees.
            if (_currentSlice > TimeSlices)
            {
                _currentSlice = TimeSlices;
            }

            var endValue = _currentSlice * _sliceSize;

            if (time > 0)
            {
                // This is DOTween's global default, so it also applies to any later tween that
                // does not set its own ease.
                DOTween.defaultEaseType = Ease.Linear;
                DOTween.To(() => _radial.fillAmount, x => _radial.fillAmount = x, endValue, time);
                _clockHand.transform.DORotate(new Vector3(0, 0, -360 * _currentSlice / TimeSlices), time);
            }
            else
            {
                _radial.fillAmount = endValue;
                _clockHand.transform.rotation = Quaternion.Euler(0,0,-360 * endValue);
            }
        }

        public void Reset()
        {
            _radial.fillAmount = 0;
            _clockHand.transform.rotation = Quaternion.Euler(Vector3.zero);
            _currentSlice = 0;
        }

        public void SetSlowEffect(bool value)
        {
            if (value)
            {
                _colorTweener.Play();
            }
            else
            {
                _colorTweener.Rewind();
                _colorTweener.Pause();
            }
        }
    }
}
