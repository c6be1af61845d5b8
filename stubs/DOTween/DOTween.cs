// Replacement for DOTween (not DOTween's code): linear float tweens, ticked once a frame with Time.deltaTime
// by one behaviour that survives scene loads. Finished and killed tweens drop out.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal bool killed;

        internal abstract void Tick(float deltaTime);
    }

    public class Tweener : Tween
    {
        private readonly Func<float> getter;
        private readonly Action<float> setter;
        private readonly float duration;
        private float startValue;
        private float endValue;
        private float delay;
        private float elapsed;
        private bool started;
        public Action onComplete;

        internal Tweener(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        public Tweener SetTarget(object target)
        {
            this.target = target;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>
        /// Complete sets the end value and runs OnComplete first.
        /// </summary>
        public void Kill(bool complete = false)
        {
            killed = true;
            if (complete)
            {
                setter(endValue);
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Rewinds towards the new end, from the current value when snapStartValue is set.
        /// </summary>
        public Tweener ChangeEndValue(float newEndValue, bool snapStartValue)
        {
            endValue = newEndValue;
            if (snapStartValue)
            {
                startValue = getter();
                started = true;
            }

            elapsed = 0;
            return this;
        }

        /// <summary>
        /// Starts from the getter's value once the delay has passed; the last step sets the end value exactly.
        /// </summary>
        internal override void Tick(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay) return;
            if (!started)
            {
                startValue = getter();
                started = true;
            }

            var done = elapsed - delay >= duration;
            // Every tween in this stub moves linearly, unlike DOTween, whose tweens use an OutQuad
            // ease unless another ease is set.
            setter(done ? endValue : startValue + (endValue - startValue) * (elapsed - delay) / duration);
            if (done)
            {
                killed = true;
                onComplete?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static GameObject runner;

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                runner.AddComponent<TweenRunner>();
                UnityEngine.Object.DontDestroyOnLoad(runner);
            }

            var tween = new Tweener(getter, setter, endValue, duration);
            tweens.Add(tween);
            return tween;
        }

        public static bool IsTweening(object target)
        {
            return TweensByTarget(target).Count > 0;
        }

        public static List<Tween> TweensByTarget(object target)
        {
            return tweens.FindAll(tween => !tween.killed && Equals(tween.target, target));
        }

        internal static void Tick(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.killed) tween.Tick(deltaTime);
            }

            tweens.RemoveAll(tween => tween.killed);
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Tick(Time.deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, alpha => target.alpha = alpha, endValue, duration).SetTarget(target);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Placeholder, only so that the namespace can be used.
    /// </summary>
    public struct FloatOptions
    {
    }
}
