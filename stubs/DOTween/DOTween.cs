// Stand-in for DOTween (DG.Tweening): fades and moves that run on the engine's time, with Kill, DOKill
// and OnComplete; a tween whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        public bool active { get; internal set; } = true;

        public void Kill() => active = false;
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() => StandIn.Player.AfterReset += () => tweens.Clear();

        internal static Tweener To(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var tween = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static int Kill(UnityEngine.Object target)
        {
            var killed = tweens.Where(t => t.active && t.target == target).ToList();
            killed.ForEach(t => t.Kill());
            return killed.Count;
        }

        /// <summary>Moves every running tween on by the frame's time.</summary>
        public static void Step(float deltaTime)
        {
            foreach (var tween in tweens.ToList())
            {
                if (!tween.active || tween.target == null) { tween.active = false; continue; }
                tween.elapsed += deltaTime;
                // Progress here is linear, while DOTween's default ease is OutQuad, so values in
                // this stub change at an even rate instead of slowing near the end.
                float t = tween.duration <= 0 ? 1 : Math.Min(1, tween.elapsed / tween.duration);
                tween.apply(t);
                if (t >= 1) { tween.active = false; tween.onComplete?.Invoke(); }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class ShortcutExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static int DOKill(this Component target) => DOTween.Kill(target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.To(target, duration, t => { var c = target.color; c.a = Mathf.Lerp(start, endValue, t); target.color = c; });
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float start = target.volume;
            return DOTween.To(target, duration, t => target.volume = Mathf.Lerp(start, endValue, t));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.position;
            return DOTween.To(target, duration, t => target.position = Vector3.Lerp(start, endValue, t));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localPosition;
            return DOTween.To(target, duration, t => target.localPosition = Vector3.Lerp(start, endValue, t));
        }
    }
}
