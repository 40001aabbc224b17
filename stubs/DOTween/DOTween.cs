// Stand-in for DOTween (namespace DG.Tweening): tweens and sequences run by the engine stand-in's frame loop
// (Engine.Updating). A tween takes its start value when it begins, moves to its end value over its duration (game
// time, or unscaled time after SetUpdate(true)), lands exactly on it, then its OnComplete runs; a sequence runs its
// parts one after another. A tween whose target was destroyed is dropped without callbacks. Part of the UI
// stand-in (see README); not DOTween's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The easings the game names, and the default OutQuad. Flash runs straight (its blinks are not drawn).</summary>
    public enum Ease { Linear, InSine, OutSine, OutQuad, Flash }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        static DOTween()
        {
            Engine.Updating += Update;
        }

        public static Sequence Sequence() => new Sequence();

        /// <summary>Completes the running tweens whose target is the given object; returns how many.</summary>
        public static int Complete(object target)
        {
            Tween[] found = Running(target);
            foreach (Tween t in found)
                t.Finish();
            return found.Length;
        }

        internal static void Add(Tween t) => running.Add(t);
        internal static Tween[] Running(object target) => running.Where(t => !t.dead && t.owner == null && Equals(t.target, target)).ToArray();

        /// <summary>Engine.Reset: the world is gone, and its tweens with it.</summary>
        internal static void Clear() => running.Clear();

        static void Update()
        {
            foreach (Tween t in running.ToArray())
                if (!t.dead && t.owner == null)
                    t.Goto(t.elapsed + (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
            running.RemoveAll(t => t.dead);
        }
    }

    public abstract class Tween
    {
        internal readonly object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, started, dead;
        internal Sequence owner;
        internal TweenCallback onComplete;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.Add(this);
        }

        protected abstract void Begin();
        protected abstract void Apply(float position);

        /// <summary>Moves to a time from the start (capped at the duration); at the end it completes.</summary>
        internal void Goto(float position)
        {
            if (dead)
                return;
            if (target is UnityEngine.Object o && o == null)
            {
                dead = true;
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed = Math.Min(position, duration);
            Apply(elapsed);
            if (elapsed >= duration && !dead)
            {
                dead = true;
                onComplete?.Invoke();
            }
        }

        internal void Finish() => Goto(duration);

        /// <summary>Puts the target back to the start value and drops the tween.</summary>
        internal void Rewind()
        {
            if (started && !dead)
                Apply(0f);
            dead = true;
        }
    }

    /// <summary>A tween of one value: begin() reads the start value and returns the setter for an eased 0..1.</summary>
    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> set;

        internal Tweener(object target, float duration, Func<Action<float>> begin) : base(target, duration)
        {
            this.begin = begin;
        }

        protected override void Begin() => set = begin();

        protected override void Apply(float position)
        {
            float t = duration <= 0f ? 1f : position / duration;
            switch (ease)
            {
                case Ease.InSine:
                    t = 1f - (float)Math.Cos(t * Math.PI / 2);
                    break;
                case Ease.OutSine:
                    t = (float)Math.Sin(t * Math.PI / 2);
                    break;
                case Ease.OutQuad:
                    t *= 2f - t;
                    break;
            }
            set(t);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> parts = new List<KeyValuePair<float, Tween>>();

        internal Sequence() : base(null, 0f)
        {
        }

        /// <summary>Adds a tween after the parts so far. A sequence that has begun, or a tween that has, cannot be
        /// joined: the tween then runs on its own.</summary>
        public Sequence Append(Tween t)
        {
            if (started || t.started || t.owner != null || t == this)
                return this;
            t.owner = this;
            parts.Add(new KeyValuePair<float, Tween>(duration, t));
            duration += t.duration;
            return this;
        }

        protected override void Begin()
        {
        }

        protected override void Apply(float position)
        {
            foreach (var part in parts.ToArray())
                if (position >= part.Key)
                    part.Value.Goto(position - part.Key);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>True: the tween runs on unscaled time (it plays while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play from the frame after they are made; this only hands the tween back.</summary>
        public static T Play<T>(this T t) where T : Tween => t;

        /// <summary>Jumps to the end value; the callbacks run.</summary>
        public static void Complete(this Tween t) => t.Finish();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = Vector3.Lerp(from, endValue, t);
            });

        /// <summary>The scale swings round its start value vibrato times (shrinking if fadeOut) and ends on it.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true) =>
            new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = from + Vector3.one *
                    (t >= 1f ? 0f : strength * (float)Math.Sin(t * vibrato * 2 * Math.PI) * (fadeOut ? 1f - t : 1f));
            }).SetEase(Ease.Linear);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.localPosition.x;
                return t => target.localPosition = new Vector3(Mathf.Lerp(from, endValue, t), target.localPosition.y, target.localPosition.z);
            });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t => target.localPosition = new Vector3(target.localPosition.x, Mathf.Lerp(from, endValue, t), target.localPosition.z);
            });

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                Color from = target.color;
                return t => target.color = new Color(from.r, from.g, from.b, Mathf.Lerp(from.a, endValue, t));
            });

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.alpha;
                return t => target.alpha = Mathf.Lerp(from, endValue, t);
            });

        /// <summary>Completes the running tweens of this target; returns how many.</summary>
        public static int DOComplete(this Component target) => DOTween.Complete(target);

        /// <summary>Puts the running tweens of this target back to their start values and drops them; returns how many.</summary>
        public static int DORewind(this Component target)
        {
            Tween[] found = DOTween.Running(target);
            foreach (Tween t in found)
                t.Rewind();
            return found.Length;
        }
    }
}
