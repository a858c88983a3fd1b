// Stand-in for DOTween (DG.Tweening): tweens that run over the frames, each updated on UnityEngine.PlayerLoop.Updating with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutExpo, OutCirc, InOutCirc, OutBack, InOutBack }

    public abstract class Tween
    {
        internal static readonly List<Tween> All = new();
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal event Action Killed;
        readonly Func<Action<float>> _begin;
        readonly Action _tick;
        Action<float> _apply;
        bool _active = true, _completed;

        // begin runs when the tween starts (after its delay): it reads the start value and returns the setter of an eased 0..1 position.
        internal Tween(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target; this.duration = duration; _begin = begin;
            _tick = Update;
            All.Add(this);
            PlayerLoop.Updating += _tick;
        }

        void Update()
        {
            try
            {
                if (target is UnityEngine.Object o && o == null) { Kill(); return; }
                elapsed += Time.deltaTime;
                if (elapsed < delay) return;
                var p = duration > 0 ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
                Goto(p);
                if (p >= 1f) Finish();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's callback threw and the tween was killed: " + e);
                Kill();
            }
        }

        void Goto(float p) => (_apply ??= _begin())(Evaluate(ease, p));

        void Finish()
        {
            if (_completed) return;
            _completed = true;
            onComplete?.Invoke();
            Kill();
        }

        public void Kill(bool complete = false)
        {
            if (!_active) return;
            if (complete && !_completed) { Goto(1f); Finish(); return; }
            _active = false;
            PlayerLoop.Updating -= _tick;
            All.Remove(this);
            Killed?.Invoke();
        }

        public bool IsActive() => _active;

        internal static float Evaluate(Ease ease, float t)
        {
            const double c1 = 1.70158, c2 = c1 * 1.525, c3 = c1 + 1;
            double x = t;
            return (float)(ease switch
            {
                Ease.Linear => x,
                Ease.InSine => 1 - Math.Cos(x * Math.PI / 2),
                Ease.OutSine => Math.Sin(x * Math.PI / 2),
                Ease.InOutSine => -(Math.Cos(Math.PI * x) - 1) / 2,
                Ease.InQuad => x * x,
                Ease.InOutQuad => x < .5 ? 2 * x * x : 1 - Math.Pow(-2 * x + 2, 2) / 2,
                Ease.OutExpo => x >= 1 ? 1 : 1 - Math.Pow(2, -10 * x),
                Ease.OutCirc => Math.Sqrt(1 - Math.Pow(x - 1, 2)),
                Ease.InOutCirc => x < .5 ? (1 - Math.Sqrt(1 - Math.Pow(2 * x, 2))) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * x + 2, 2)) + 1) / 2,
                Ease.OutBack => 1 + c3 * Math.Pow(x - 1, 3) + c1 * Math.Pow(x - 1, 2),
                Ease.InOutBack => x < .5 ? Math.Pow(2 * x, 2) * ((c2 + 1) * 2 * x - c2) / 2 : (Math.Pow(2 * x - 2, 2) * ((c2 + 1) * (x * 2 - 2) + c2) + 2) / 2,
                _ => x * (2 - x), // OutQuad, DOTween's default
            });
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Action<float>> begin) : base(target, duration, begin) { }

        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
            => new(target, duration, () => { var start = get(); return e => set(lerp(start, end, e)); });
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
    }

    public static class DOTween
    {
        /// <summary>
        /// Only tweens whose target is this same object are killed; DOTween's own Kill also kills
        /// tweens whose id equals the argument.
        /// </summary>
        internal static int Kill(object target, bool complete)
        {
            var found = Tween.All.FindAll(t => ReferenceEquals(t.target, target));
            foreach (var t in found) t.Kill(complete);
            return found.Count;
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => Tweener.To(null, () => from, v => onVirtualUpdate(v), to, duration, (a, b, e) => a + (b - a) * e);
        public static Tweener Vector3(Vector3 from, Vector3 to, float duration, TweenCallback<Vector3> onVirtualUpdate)
            => Tweener.To(null, () => from, v => onVirtualUpdate(v), to, duration, UnityEngine.Vector3.LerpUnclamped);
        public static Tweener Color(Color from, Color to, float duration, TweenCallback<Color> onVirtualUpdate)
            => Tweener.To(null, () => from, v => onVirtualUpdate(v), to, duration, UnityEngine.Color.LerpUnclamped);
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float e) => a + (b - a) * e;

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.To(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerp);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Tweener.To(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Tweener.To(target, () => target.sizeDelta, v => target.sizeDelta = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration, Vector2.LerpUnclamped);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
