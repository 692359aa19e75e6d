// A small replacement for DOTween, which no registry here serves, with only the members the game's
// scripts call. An updater behaviour made on first use advances the tweens every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InBack, OutBack }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool relative;
        internal bool started;
        internal bool killed;
        internal TweenCallback onComplete;

        /// <summary>Stops the tween without completing it.</summary>
        public void Kill()
        {
            killed = true;
            DOTween.running.Remove(this);
        }

        public bool IsActive() => !killed;

        public Tween Play() => this;

        /// <summary>Moves the tween to its local time; returns true once it has completed.</summary>
        internal bool Goto(float time)
        {
            if (killed) return true;
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed = Mathf.Clamp(time, 0f, duration);
            Apply(duration > 0f ? DOTween.Evaluate(ease, elapsed / duration) : 1f);
            if (killed || time < duration) return killed;
            killed = true;
            onComplete?.Invoke();
            return true;
        }

        /// <summary>Reads the start value, when the tween starts rather than when it is made.</summary>
        internal virtual void Startup() { }

        internal abstract void Apply(float t);
    }

    public class Tweener : Tween
    {
        private readonly Action startup;
        private readonly Action<float> apply;

        internal Tweener(float duration, Action startup, Action<float> apply)
        {
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup() => startup?.Invoke();
        internal override void Apply(float t) => apply?.Invoke(t);
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> parts = new List<(float, Tween, TweenCallback)>();
        private readonly HashSet<int> done = new HashSet<int>();
        private float lastStart;

        internal Sequence() => ease = Ease.Linear;

        private Sequence Insert(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null) DOTween.running.Remove(tween);
            parts.Add((at, tween, callback));
            duration = Math.Max(duration, at + (tween?.duration ?? 0f));
            return this;
        }

        public Sequence Append(Tween tween)
        {
            lastStart = duration;
            return Insert(duration, tween, null);
        }

        /// <summary>Starts with the last appended part.</summary>
        public Sequence Join(Tween tween) => Insert(lastStart, tween, null);

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) => Insert(duration, null, callback);

        internal override void Apply(float t)
        {
            float time = t * duration;
            for (int i = 0; i < parts.Count; i++)
            {
                (float at, Tween tween, TweenCallback callback) = parts[i];
                if (time < at || done.Contains(i)) continue;
                if (callback != null)
                {
                    done.Add(i);
                    callback();
                }
                // The last step passes the end exactly, so every part lands on its end value.
                else if (tween.Goto(t >= 1f ? float.MaxValue : time - at))
                {
                    done.Add(i);
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        private static GameObject updater;

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        public static Sequence Sequence() => Run(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Run(new Tweener(duration, () => start = getter(), t => setter(start + (endValue - start) * t)));
        }

        internal static T Run<T>(T tween) where T : Tween
        {
            if (updater == null)
            {
                updater = new GameObject("[DOTween]");
                updater.AddComponent<TweenUpdater>();
            }
            running.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in running.ToArray())
            {
                if (tween.killed) continue;
                tween.Goto(tween.elapsed + deltaTime);
                if (tween.killed) running.Remove(tween);
            }
        }

        internal static void Kill(object target)
        {
            foreach (Tween tween in running.Where(t => t.target == target).ToList()) tween.Kill();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InBack: return t * t * ((back + 1f) * t - back);
                case Ease.OutBack: return 1f + (t - 1f) * (t - 1f) * ((back + 1f) * (t - 1f) + back);
                default: return t;
            }
        }
    }

    /// <summary>Advances the tweens by each frame's time.</summary>
    internal class TweenUpdater : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Run(new Tweener(delay, null, null)).OnComplete(callback);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        /// <summary>Time scale is always 1 here, so scaled and unscaled time are the same.</summary>
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween => tween;

        public static T SetRelative<T>(this T tween) where T : Tween
        {
            tween.relative = true;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Make<T>(object target, float duration, Func<T> getter, Action<T> setter, T end, Func<T, T, T> add, Func<T, T, float, T> lerp)
        {
            T start = default, to = end;
            Tweener tweener = null;
            tweener = new Tweener(duration, () =>
            {
                start = getter();
                if (tweener.relative) to = add(start, end);
            }, t => setter(lerp(start, to, t)));
            tweener.target = target;
            return DOTween.Run(tweener);
        }

        private static Tweener Make(Transform target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 end) =>
            Make(target, duration, getter, setter, end, (a, b) => a + b, Vector3.LerpUnclamped);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Make(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Make(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Make(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Make(target, duration, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z),
                endValue, (a, b) => a + b, (a, b, t) => a + (b - a) * t);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Make(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, (a, b) => a + b, (a, b, t) => a + (b - a) * t);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            Make(target, duration, () => target.localRotation, q => target.localRotation = q, endValue, (a, b) => a * b, Quaternion.SlerpUnclamped);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            target.DOLocalRotateQuaternion(Quaternion.Euler(endValue), duration);

        /// <summary>Rises by jumpPower above the straight path in each jump and lands on endValue.</summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = default;
            var tweener = new Tweener(duration, () => start = target.position, t =>
            {
                float phase = t * numJumps % 1f;
                float lift = t >= 1f ? 0f : 4f * jumpPower * phase * (1f - phase);
                target.position = Vector3.LerpUnclamped(start, endValue, t) + Vector3.up * lift;
            });
            tweener.target = target;
            return DOTween.Run(tweener);
        }

        /// <summary>Shakes around the start with falling strength and ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            Vector3 start = default;
            var tweener = new Tweener(duration, () => start = target.localPosition, t =>
            {
                Vector3 offset = t >= 1f ? Vector3.zero : UnityEngine.Random.insideUnitSphere * strength * (1f - t);
                target.localPosition = start + offset;
            });
            tweener.target = target;
            tweener.ease = Ease.Linear;
            return DOTween.Run(tweener);
        }

        public static void DOKill(this Component target) => DOTween.Kill(target);
    }
}
