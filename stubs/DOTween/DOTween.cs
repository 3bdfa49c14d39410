// Stand-in for DOTween (DG.Tweening): transform tweens run over game time by a hidden
// MonoBehaviour that the engine updates each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only these two eases exist here; DOTween defines many more.
    /// </summary>
    public enum Ease { Linear, OutExpo }

    public delegate void TweenCallback();

    public class Tweener
    {
        internal Transform target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 start, end;
        internal float duration, delay, elapsed;
        internal bool started, from;
        /// <summary>
        /// A tween given no SetEase runs linearly here, as Linear is the enum's first value;
        /// DOTween's own default ease is OutQuad.
        /// </summary>
        internal Ease ease;
        internal TweenCallback onComplete;

        /// <summary>Advances the tween; true once it has reached its end.</summary>
        internal bool Update(float deltaTime)
        {
            if (!target) return true;
            elapsed += deltaTime;
            if (elapsed < delay) return false;
            if (!started)
            {
                started = true;
                if (!from) start = getter();
            }
            float t = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
            float eased = ease == Ease.OutExpo && t < 1 ? 1 - (float)Math.Pow(2, -10 * t) : t;
            setter(Vector3.Lerp(start, end, eased));
            if (t < 1) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public class TweenManager : MonoBehaviour
    {
        static TweenManager instance;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenManager>();
            }
            var tween = new Tweener { target = target, getter = getter, setter = setter, end = end, duration = duration };
            instance.tweens.Add(tween);
            return tween;
        }

        void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
                if (tween.Update(Time.deltaTime)) tweens.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => TweenManager.Add(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => TweenManager.Add(target, () => target.position,
                v => target.position = new Vector3(v.x, target.position.y, target.position.z), new Vector3(endValue, 0, 0), duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => TweenManager.Add(target, () => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Starts from the given value, set at once, and ends at the tween's end value.</summary>
        public static Tweener From(this Tweener t, float fromValue)
        {
            t.from = true;
            t.start = Vector3.one * fromValue;
            t.setter(t.start);
            return t;
        }

        public static Tweener SetEase(this Tweener t, Ease ease) { t.ease = ease; return t; }
        public static Tweener SetDelay(this Tweener t, float delay) { t.delay = delay; return t; }
        public static Tweener OnComplete(this Tweener t, TweenCallback action) { t.onComplete = action; return t; }
    }
}
