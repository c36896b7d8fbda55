// Replacement for DOTween (DG.Tweening): the shortcuts the game uses, advanced on game time by the engine stand-in's frame hook.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear = 1, InCubic = 8, InOutCubic = 10, InOutExpo = 19 }

    public enum ScrambleMode { None = 0, Numerals = 4 }

    public abstract class Tween
    {
        internal Component target;
        internal float duration, delay, elapsed;
        /// <summary>
        /// New tweens use Linear here unless SetEase is called, while DOTween's default ease is
        /// OutQuad. Only the four easings listed exist.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal bool paused, started;
        internal int createdFrame;
        internal abstract void Begin();
        internal abstract void Apply(float t);   // t in 0..1 (eased); Apply(1) sets the exact end value
    }

    public class Tweener : Tween
    {
        readonly Action begin;
        readonly Action<float> apply;
        internal Tweener(Action begin, Action<float> apply) { this.begin = begin; this.apply = apply; }
        internal override void Begin() => begin();
        internal override void Apply(float t) => apply(t);
    }

    internal static class Tweens
    {
        static readonly List<Tween> active = new List<Tween>();
        static bool hooked;

        internal static Tweener Add<T>(Component target, float duration, Func<T> get, Action<T> set, Func<T, float, T> at)
        {
            if (!hooked) { hooked = true; Engine.AddFrameHook(Advance); Engine.Resetting += active.Clear; }
            T from = default;
            var tween = new Tweener(() => from = get(), t => set(at(from, t)));
            tween.target = target;
            tween.duration = duration;
            tween.createdFrame = Engine.Frame;
            active.Add(tween);
            return tween;
        }

        static void Advance(float dt)
        {
            foreach (var tw in active.ToArray())
            {
                if (!active.Contains(tw) || tw.paused || tw.createdFrame == Engine.Frame) continue;
                if (tw.target == null) { active.Remove(tw); continue; }
                tw.elapsed += dt;
                if (tw.elapsed < tw.delay) continue;
                if (!tw.started) { tw.started = true; tw.Begin(); }
                float t = tw.duration <= 0 ? 1 : Math.Min(1f, (tw.elapsed - tw.delay) / tw.duration);
                if (t < 1) { tw.Apply(Eased(tw.ease, t)); continue; }
                Complete(tw);
            }
        }

        internal static void Complete(Tween tw)
        {
            active.Remove(tw);
            if (!tw.started) { tw.started = true; tw.Begin(); }
            tw.Apply(1);
            if (tw.onComplete != null) Engine.Guard(() => tw.onComplete());
        }

        static float Eased(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InCubic: return t * t * t;
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InOutExpo: return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                default: return t;
            }
        }

        internal static List<Tween> Of(Component target) => active.Where(t => ReferenceEquals(t.target, target)).ToList();
        internal static void Kill(Tween tw) => active.Remove(tw);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class ShortcutExtensions
    {
        static float L(float a, float b, float t) => a + (b - a) * t;
        static Vector3 L(Vector3 a, Vector3 b, float t) => new Vector3(L(a.x, b.x, t), L(a.y, b.y, t), L(a.z, b.z, t));

        /// <summary>
        /// Each shortcut that takes a snapping argument ignores it here. In DOTween, passing true
        /// rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Tweens.Add(target, duration, () => target.position, v => target.position = v, (a, t) => L(a, endValue, t));
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweens.Add(target, duration, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), (a, t) => L(a, endValue, t));
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweens.Add(target, duration, () => target.localScale, v => target.localScale = v, (a, t) => L(a, endValue, t));
        // Shakes the scale by punch and ends at the scale it started from.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Tweens.Add(target, duration, () => target.localScale, v => target.localScale = v,
                (a, t) => t >= 1 ? a : a + punch * ((float)Math.Sin(t * Math.PI * vibrato) * (1 - t)));

        public static int DOKill(this Component target, bool complete = false)
        {
            var list = Tweens.Of(target);
            foreach (var tw in list) if (complete) Tweens.Complete(tw); else Tweens.Kill(tw);
            return list.Count;
        }
        public static int DOPause(this Component target) { var list = Tweens.Of(target); list.ForEach(t => t.paused = true); return list.Count; }
        public static int DOPlay(this Component target) { var list = Tweens.Of(target); list.ForEach(t => t.paused = false); return list.Count; }
    }

    public static class DOTweenModuleUI
    {
        static float L(float a, float b, float t) => a + (b - a) * t;
        static Vector2 L(Vector2 a, Vector2 b, float t) => new Vector2(L(a.x, b.x, t), L(a.y, b.y, t));

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Tweens.Add(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, (a, t) => L(a, endValue, t));
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Tweens.Add(target, duration, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), (a, t) => L(a, endValue, t));
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Tweens.Add(target, duration, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), (a, t) => L(a, endValue, t));
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Tweens.Add(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, (a, t) => L(a, endValue, t));
        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Tweens.Add(target, duration, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, (a, t) => L(a, endValue, t));
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            Tweens.Add(target, duration, () => target.fillAmount, v => target.fillAmount = v, (a, t) => L(a, endValue, t));
        // The text changes to the end value when the tween completes.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            Tweens.Add(target, duration, () => target.text, v => target.text = v, (a, t) => t >= 1 ? endValue : a);
    }
}
