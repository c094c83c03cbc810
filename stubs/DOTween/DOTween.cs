// Stands in for DOTween (DG.Tweening): the tweens, Transform shortcuts, settings and easings that src/ calls.
// Tweens capture their start value when they start (after the delay) and move it over game time;
// the engine ticks them once a frame through DOTween.ManualUpdate. A tween whose target is destroyed dies quietly.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    /// <summary>
    /// Only nine of DOTween's many easings exist here, and OutQuad is reached through the default
    /// branch of Easing.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InExpo, OutExpo, InBack, OutBack }

    public class Tween
    {
        internal object target, id;
        internal Func<bool> gone;          // extra "owner destroyed" test for DOTween.To tweens
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, speedBased, started, active = true;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal Action begin;             // captures the start value
        internal Action<float> apply;      // sets the value for an eased fraction (may overshoot 0..1)
        internal Func<float> span;         // distance start->end, for speed-based tweens

        internal bool Dead() => (target is UnityEngine.Object o && o == null) || (gone != null && gone());

        internal void Tick(float dt)
        {
            if (Dead()) { active = false; return; }
            if (!started)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                Begin();
                if (!active) return;
            }
            elapsed += dt;
            Goto();
        }

        void Begin()
        {
            started = true;
            begin();
            if (speedBased && span != null) duration = duration > 0 ? span() / duration : 0;
            onStart?.Invoke();
        }

        void Goto()
        {
            bool done = loops >= 0 && elapsed >= duration * loops;
            int loop = 0;
            float local = 1;
            if (done) loop = loops - 1;
            else if (duration > 0)
            {
                if (loops < 0) elapsed %= 2 * duration;
                loop = (int)(elapsed / duration);
                local = elapsed / duration - loop;
            }
            bool back = loopType == LoopType.Yoyo && (loop & 1) == 1;
            apply(Easing(ease, back ? 1 - local : local));
            onUpdate?.Invoke();
            if (done && active) { active = false; onComplete?.Invoke(); }
        }

        internal void Stop(bool complete)
        {
            if (!active) return;
            if (complete && !Dead())
            {
                if (!started) Begin();
                if (!active) return;
                if (loops < 0) loops = 1;
                elapsed = float.MaxValue;
                Goto();
            }
            active = false;
        }

        static float Easing(Ease e, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.InExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: t -= 1; return 1 + c3 * t * t * t + c1 * t * t;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public sealed class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> live = new List<Tween>();

        internal static Tweener Make(object target, float duration, Action begin, Action<float> apply, Func<float> span)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply, span = span };
            live.Add(t);
            return t;
        }

        // A DOTween.To tween has no target; if its setter belongs to a Unity object, it dies with it.
        static Func<bool> Owner(Delegate d) => d.Target is UnityEngine.Object o ? () => o == null : null;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float s = 0;
            var t = Make(null, duration, () => s = getter(), f => setter(s + (endValue - s) * f), () => Math.Abs(endValue - s));
            t.gone = Owner(setter);
            return t;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int s = 0;
            var t = Make(null, duration, () => s = getter(), f => setter((int)Math.Round(s + (endValue - s) * f)), () => Math.Abs(endValue - s));
            t.gone = Owner(setter);
            return t;
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            float s = 0;
            var t = Make(null, duration, () => s = getter().a, f => { Color c = getter(); c.a = s + (endValue - s) * f; setter(c); }, () => Math.Abs(endValue - s));
            t.gone = Owner(setter);
            return t;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in live.ToArray())
                if (t.active && targetOrId != null && (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Stop(complete); n++; }
            return n;
        }

        /// <summary>
        /// This ticks every live tween. In DOTween, ManualUpdate advances only tweens set to
        /// UpdateType.Manual, while the others run on their own each frame. Tweens with
        /// SetUpdate(true) get the unscaled delta.
        /// </summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in live.ToArray())
            {
                if (!t.active) continue;
                try { t.Tick(t.unscaled ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { t.active = false; Debug.LogException(e); }
            }
            live.RemoveAll(t => !t.active);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : Math.Max(1, loops); return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.Stop(complete);
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(Transform tr, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d, bool snap)
        {
            Vector3 s = default;
            return DOTween.Make(tr, d, () => s = get(), f =>
            {
                Vector3 v = s + (end - s) * f;
                set(snap ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v);
            }, () => (end - s).magnitude);
        }

        // Tweens one axis (0 x, 1 y, 2 z) and leaves the others as they are at each step.
        static Tweener Axis(Transform tr, Func<Vector3> get, Action<Vector3> set, int axis, float end, float d, bool snap)
        {
            float s = 0;
            return DOTween.Make(tr, d, () => { Vector3 v = get(); s = axis == 0 ? v.x : axis == 1 ? v.y : v.z; }, f =>
            {
                Vector3 v = get();
                float x = s + (end - s) * f;
                if (snap) x = MathF.Round(x);
                if (axis == 0) v.x = x; else if (axis == 1) v.y = x; else v.z = x;
                set(v);
            }, () => Math.Abs(end - s));
        }

        static float Turn(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

        /// <summary>
        /// No span is passed, so SetSpeedBased has no effect on rotations in this stub. In DOTween,
        /// a speed-based rotation reads its duration as degrees per second.
        /// </summary>
        static Tweener Rotate(Transform tr, bool local, Vector3 end, float d, RotateMode mode)
        {
            Vector3 s = default, delta = default;
            Quaternion q = default;
            return DOTween.Make(tr, d, () =>
            {
                q = local ? tr.localRotation : tr.rotation;
                s = local ? tr.localEulerAngles : tr.eulerAngles;
                delta = mode == RotateMode.LocalAxisAdd ? end : mode == RotateMode.FastBeyond360 ? end - s
                    : new Vector3(Turn(end.x - s.x), Turn(end.y - s.y), Turn(end.z - s.z));
            }, f =>
            {
                if (mode == RotateMode.LocalAxisAdd)
                {
                    Quaternion r = q * Quaternion.Euler(delta * f);
                    if (local) tr.localRotation = r; else tr.rotation = r;
                }
                else if (local) tr.localEulerAngles = s + delta * f;
                else tr.eulerAngles = s + delta * f;
            }, null);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => V3(t, () => t.position, v => t.position = v, endValue, duration, snapping);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => Axis(t, () => t.position, v => t.position = v, 0, endValue, duration, snapping);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration, snapping);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => V3(t, () => t.localScale, v => t.localScale = v, endValue, duration, false);
        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
            => Axis(t, () => t.localScale, v => t.localScale = v, 0, endValue, duration, false);
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, false, endValue, duration, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, true, endValue, duration, mode);

        // Shakes the scale vibrato times a second around the start, fading out; elasticity scales the swing below it.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 s = default;
            float cycles = Math.Max(1, (int)Math.Round(vibrato * duration));
            elasticity = Math.Clamp(elasticity, 0f, 1f);
            return DOTween.Make(t, duration, () => s = t.localScale, f =>
            {
                float w = MathF.Sin(f * cycles * 2 * MathF.PI);
                if (w < 0) w *= elasticity;
                t.localScale = s + punch * (w * (1 - f));
            }, null);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
