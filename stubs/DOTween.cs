// Stand-in for DOTween (DG.Tweening): real tweens that advance with the engine's frame, eased linearly:
// duration, delay, OnComplete, OnKill, SetAutoKill, SetTarget, Kill and Complete by target, sequences,
// DOTween.To and the shortcuts the scripts call. A tween whose target is destroyed is dropped.
// DOTweenVisualManager and DOTweenAnimation are plain components.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        OutCirc,
        InOutCirc,
        InBack,
        OutBack,
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal bool autoKill = true;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal abstract void Begin();
        /// <summary>Applies the tween at time t; true when it has reached its end.</summary>
        internal abstract bool Apply(float time);

        internal void Advance(float step)
        {
            if (killed || completed)
                return;
            elapsed += step;
            if (elapsed < delay)
                return;
            if (!started)
            {
                started = true;
                Begin();
            }
            if (Apply(elapsed - delay))
                Finish();
        }

        internal void Complete()
        {
            if (killed || completed)
                return;
            if (!started)
            {
                started = true;
                Begin();
            }
            Apply(float.MaxValue);
            Finish();
        }

        void Finish()
        {
            completed = true;
            if (onComplete != null)
                onComplete();
            if (autoKill)
                Kill();
        }

        internal void Kill()
        {
            if (killed)
                return;
            killed = true;
            if (onKill != null)
                onKill();
        }
    }

    public abstract class Tweener : Tween { }

    sealed class Tweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T endValue;
        readonly Func<T, T, float, T> lerp;
        T startValue;

        public Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.target = target;
        }

        internal override void Begin() { startValue = getter(); }

        internal override bool Apply(float time)
        {
            float t = duration <= 0 ? 1 : Math.Min(time / duration, 1);
            setter(lerp(startValue, endValue, t));
            return t >= 1;
        }
    }

    /// <summary>Plays its tweens one after another.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> items = new List<Tween>();
        float used;

        internal override void Begin() { }

        internal override bool Apply(float time)
        {
            float step = time == float.MaxValue ? float.MaxValue : time - used;
            used = time;
            foreach (Tween item in items)
            {
                if (item.completed)
                    continue;
                if (step == float.MaxValue)
                    item.Complete();
                else
                    item.Advance(step);
                if (!item.completed)
                    return false;
                step = step == float.MaxValue ? step : 0;
            }
            return true;
        }
    }

    public class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();

        static DOTween()
        {
            Engine.SceneCleared += () => active.Clear();
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            active.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) { active.Remove(tween); }

        internal static void Step(float step)
        {
            foreach (Tween tween in active.ToArray())
            {
                UnityEngine.Object unityTarget = tween.target as UnityEngine.Object;
                if (!ReferenceEquals(unityTarget, null) && !unityTarget)
                    tween.killed = true;
                tween.Advance(step);
            }
            active.RemoveAll(t => t.killed);
        }

        static IEnumerable<Tween> WithTarget(object target)
        {
            return active.Where(t => !t.killed && t.target != null && t.target.Equals(target)).ToArray();
        }

        /// <summary>
        /// Only tweens whose target equals targetOrId are matched here; DOTween also matches tweens
        /// by id, which this stub has no way to set.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in WithTarget(targetOrId))
            {
                if (complete)
                    tween.Complete();
                tween.Kill();
                count++;
            }
            active.RemoveAll(t => t.killed);
            return count;
        }

        internal static int Complete(object target)
        {
            Tween[] tweens = WithTarget(target).ToArray();
            foreach (Tween tween in tweens)
                tween.Complete();
            return tweens.Length;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new Tweener<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), null));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored here, so every tween moves linearly; DOTween applies the chosen ease
        /// and, when none is set, defaults to OutQuad.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        /// <summary>The tween then plays only as part of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.Remove(t);
            s.items.Add(t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { return t; }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        /// <summary>
        /// withCallbacks is ignored here; in DOTween it decides whether callbacks inside a Sequence
        /// fire as it jumps to its end.
        /// </summary>
        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target); }

        /// <summary>
        /// snapping is ignored in this stub; in DOTween, true rounds the tweened values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new Tweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, DOTween.Lerp, target));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new Tweener<float>(() => target.position.y,
                y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, DOTween.Lerp, target));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener<Quaternion>(() => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration, Quaternion.Lerp, target));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, DOTween.Lerp, target));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        /// <summary>Shakes the scale by punch and comes back to where it started.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return DOTween.Add(new Tweener<Vector3>(() => target.localScale, v => target.localScale = v, Vector3.zero, duration,
                (start, end, t) => start + punch * (float)(Math.Sin(t * Math.PI * vibrato) * (1 - t)), target));
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<float>(() => target.alpha, a => target.alpha = a, endValue, duration, DOTween.Lerp, target));
        }

        static Tweener Fade(Graphic target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener<float>(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, DOTween.Lerp, target));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration) { return Fade(target, endValue, duration); }
        public static Tweener DOFade(this Text target, float endValue, float duration) { return Fade(target, endValue, duration); }

        /// <summary>
        /// snapping is ignored here as well, as in DOMove, where DOTween would round the values.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new Tweener<Vector2>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, DOTween.Lerp, target));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new Tweener<Vector2>(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, DOTween.Lerp, target));
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new Tweener<Vector2>(() => new Vector2(target.preferredWidth, target.preferredHeight), v =>
            {
                target.preferredWidth = v.x;
                target.preferredHeight = v.y;
            }, endValue, duration, DOTween.Lerp, target));
        }
    }

    public class DOTweenVisualManager : MonoBehaviour { }

    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>
        /// DOPlay and DORewind do nothing in this stub; DOTween's DOTweenAnimation plays or rewinds
        /// the tween set up on the component.
        /// </summary>
        public void DOPlay() { }
        public void DORewind() { }
    }
}
