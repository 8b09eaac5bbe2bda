// Stand-in for DOTween (DG.Tweening) with its UI and Sprite modules (DOTweenModuleUI,
// DOTweenModuleSprite): tweens run on the stand-in frame loop (StandIn's ticker, after LateUpdate) by
// Time.deltaTime. A tween plays at once unless paused, waits its delay, takes its start value from
// its target when it starts, moves linearly to its end value (every Ease is linear), loops as set
// (-1 = forever), and at its end sets the end value exactly, calls OnComplete and dies. A tween whose
// target object is destroyed dies silently. Snapping is not applied.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease { Linear, InOutSine, OutQuad, InOutQuad, OutCubic, OutQuint, InOutQuint, InExpo, OutExpo, InBack, OutBack, InOutBack, OutBounce }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast }

    public enum ScrambleMode { None, All }

    public abstract class ABSSequentiable { }

    public abstract class Tween : ABSSequentiable
    {
        internal object Target;
        internal float Duration;
        internal float Delay;
        internal int Loops = 1;
        internal LoopType LoopType;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal bool Active = true;
        internal bool Playing = true;
        private bool _started;
        private float _waited;
        private float _elapsed;

        /// <summary>Takes the start value from the target.</summary>
        protected abstract void Begin();

        /// <summary>Sets the target to the value at this many start-to-end spans from the start.</summary>
        protected abstract void Apply(float position);

        internal void Advance(float delta)
        {
            if (Target is UnityEngine.Object target && !target)
            {
                Active = false;
                return;
            }
            if (!Active || !Playing) return;
            _waited += delta;
            if (_waited < Delay) return;
            if (!_started)
            {
                _started = true;
                Begin();
                delta = _waited - Delay;
            }
            _elapsed += delta;
            var done = Loops >= 0 && _elapsed >= Loops * Duration;
            if (done) Show(Math.Max(Loops - 1, 0), 1f);
            else if (Duration <= 0) Show(0, 1f);
            else Show((int)(_elapsed / Duration), _elapsed / Duration - (int)(_elapsed / Duration));
            onUpdate?.Invoke();
            if (done) Finish();
        }

        internal void Complete()
        {
            if (!Active) return;
            if (!_started)
            {
                _started = true;
                Begin();
            }
            // An endless tween completes at the end of the loop it is in.
            Show(Loops >= 0 ? Math.Max(Loops - 1, 0) : Duration > 0 ? (int)(_elapsed / Duration) : 0, 1f);
            Finish();
        }

        internal void Rewind(bool includeDelay)
        {
            Playing = false;
            if (includeDelay) _waited = 0;
            if (!_started) return;
            _elapsed = 0;
            Apply(0);
        }

        private void Finish()
        {
            Active = false;
            onComplete?.Invoke();
        }

        private void Show(int loop, float part)
        {
            switch (LoopType)
            {
                case LoopType.Yoyo:
                    Apply(loop % 2 == 0 ? part : 1 - part);
                    break;
                case LoopType.Incremental:
                    Apply(loop + part);
                    break;
                default:
                    Apply(part);
                    break;
            }
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _end;
        private readonly Func<T, T, float, T> _lerp;
        private T _start;

        internal ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            Target = target;
            _getter = getter;
            _setter = setter;
            _end = end;
            Duration = duration;
            _lerp = lerp;
            DOTween.Add(this);
        }

        protected override void Begin() => _start = _getter();

        protected override void Apply(float position) => _setter(position == 1f ? _end : _lerp(_start, _end, position));
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static int _resets = -1;

        /// <summary>Kept only; every ease is linear here.</summary>
        public static Ease defaultEaseType = Ease.OutQuad;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(null, getter, setter, endValue, duration, Lerp);

        /// <summary>The tweens playing now; one that loops forever is not counted, as it never ends.</summary>
        public static int TotalPlayingTweens() => Tweens.Count(t => t.Active && t.Playing && t.Loops >= 0);

        /// <summary>The tweens of that target (playing ones only, if asked), or null when there are none.</summary>
        public static List<Tween> TweensByTarget(object target, bool playingOnly = false)
        {
            var tweens = Tweens.Where(t => t.Active && t.Target == target && (!playingOnly || t.Playing)).ToList();
            return tweens.Count > 0 ? tweens : null;
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * t;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        internal static Color Lerp(Color a, Color b, float t) =>
            new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));

        // Hooks the frame loop again after each fresh start of the player (StandIn.Reset clears it).
        internal static void Add(Tween tween)
        {
            if (_resets != StandIn.Resets)
            {
                _resets = StandIn.Resets;
                Tweens.Clear();
                StandIn.AddTicker(_ => Update());
            }
            Tweens.Add(tween);
        }

        private static void Update()
        {
            foreach (var tween in Tweens.ToArray()) tween.Advance(Time.deltaTime);
            Tweens.RemoveAll(t => !t.Active);
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.Active;
        public static bool IsPlaying(this Tween t) => t.IsActive() && t.Playing;

        /// <summary>Kills the tween; with complete it first goes to its end and calls OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.IsActive()) return;
            if (complete) t.Complete();
            t.Active = false;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.IsActive()) t.Playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.IsActive()) t.Playing = true;
            return t;
        }

        /// <summary>Goes back to the start value and pauses.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t.IsActive()) t.Rewind(includeDelay);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t.IsActive()) t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t.IsActive()) t.onUpdate = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.IsActive()) t.Delay = delay;
            return t;
        }

        /// <summary>Kept only; every ease is linear here.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!t.IsActive()) return t;
            t.Loops = loops;
            t.LoopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new ValueTweener<Vector3>(target, () => target.position, v => target.position = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new ValueTweener<float>(target, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, DOTween.Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Turns the Euler angles straight to the end angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new ValueTweener<Vector3>(target, () => target.localEulerAngles, v =>
            {
                // The mode argument is ignored, and the angles are interpolated as plain numbers.
                // So 350 to 10 turns 340 degrees back through 180, where DOTween's RotateMode.Fast
                // takes the 20-degree short way.
                target.localEulerAngles = v;
                target.rotation = Quaternion.Euler(v);
            }, endValue, duration, DOTween.Lerp);

        /// <summary>Kills the target's tweens (with complete, each goes to its end first); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var tweens = DOTween.TweensByTarget(target) ?? new List<Tween>();
            foreach (var tween in tweens) tween.Kill(complete);
            return tweens.Count;
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            new ValueTweener<float>(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, DOTween.Lerp);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new ValueTweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false) =>
            new ValueTweener<Vector3>(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            new ValueTweener<float>(target, () => target.anchoredPosition.x,
                x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, DOTween.Lerp);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            new ValueTweener<float>(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, DOTween.Lerp);

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new ValueTweener<Vector2>(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new ValueTweener<Vector2>(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new ValueTweener<Vector2>(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, DOTween.Lerp);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration, DOTween.Lerp);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            new ValueTweener<float>(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, DOTween.Lerp);

        /// <summary>Writes the end text over the start text from the left; nothing is scrambled.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            new ValueTweener<string>(target, () => target.text, s => target.text = s, endValue, duration, (a, b, t) =>
            {
                // richTextEnabled is ignored, and tags count as letters, so a text part-way
                // through may cut a tag in two. DOTween keeps tags whole when that flag is set.
                var shown = Math.Clamp((int)(b.Length * t), 0, b.Length);
                return b.Substring(0, shown) + (a.Length > shown ? a.Substring(shown) : "");
            });
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration, DOTween.Lerp);
    }
}
