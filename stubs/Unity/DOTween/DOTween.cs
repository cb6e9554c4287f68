// Stand-in for DOTween (DG.Tweening): tweens and sequences run on the engine's frame loop and
// really move, scale and rotate transforms over their duration (eases: Linear and the default
// OutQuad). A tween whose transform is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad
    }

    public static class DOTween
    {
        static List<Tween> running = new List<Tween>();

        public static Sequence Sequence()
        {
            Sequence seq = new Sequence();
            running.Add(seq);
            return seq;
        }

        internal static void Add(Tween t)
        {
            running.Add(t);
        }

        // A tween taken into a sequence is run by the sequence.
        internal static void Remove(Tween t)
        {
            running.Remove(t);
        }

        // Called once a frame by the engine.
        internal static void Step(float dt)
        {
            foreach (Tween t in running.ToArray())
            {
                if (!t.killed)
                {
                    t.Goto(t.elapsed + dt);
                }
            }
            running.RemoveAll(t => t.killed);
        }
    }

    public abstract class Tween
    {
        internal float elapsed;
        internal bool killed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        internal abstract float Duration { get; }

        // Moves the tween to this time; completes it at its end.
        internal abstract void Goto(float time);

        internal void Complete()
        {
            killed = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public class Tweener : Tween
    {
        Transform target;
        float duration;
        Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(Transform target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTween.Add(this);
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal override void Goto(float time)
        {
            if (target == null)
            {
                killed = true;
                return;
            }
            elapsed = time;
            if (apply == null)
            {
                // The start value is taken when the tween starts.
                apply = begin();
            }
            float t = duration <= 0 ? 1 : Mathf.Clamp01(time / duration);
            apply(ease == Ease.Linear ? t : t * (2 - t));
            if (t >= 1)
            {
                Complete();
            }
        }
    }

    public class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        List<Item> items = new List<Item>();
        float duration;

        internal Sequence()
        {
        }

        internal override float Duration
        {
            get { return duration; }
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            items.Add(new Item { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.Duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        /// <summary>
        /// Unlike DOTween, this stub never reads an ease set on a sequence and plays each item at
        /// its own time. In DOTween, an ease set on a sequence reshapes the sequence's whole
        /// timeline.
        /// </summary>
        internal override void Goto(float time)
        {
            elapsed = time;
            foreach (Item item in items)
            {
                if (item.done || time < item.at)
                {
                    continue;
                }
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                }
                else
                {
                    item.tween.Goto(time - item.at);
                    item.done = item.tween.killed;
                }
            }
            if (time >= duration)
            {
                Complete();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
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
        // Stops the tween where it is; its complete callback does not run.
        public static void Kill(this Tween t)
        {
            // Unlike DOTween's Kill, which has an optional complete argument that completes the
            // tween first when true, this stub takes no complete argument.
            t.killed = true;
        }
    }

    /// <summary>
    /// The DO... shortcuts on Transform.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return t => target.localPosition = Vector3.Lerp(from, endValue, t);
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.localPosition.x;
                return t => target.localPosition = new Vector3(from + (endValue - from) * t, target.localPosition.y, target.localPosition.z);
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.position;
                return t => target.position = Vector3.Lerp(from, endValue, t);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 to = new Vector3(endValue, endValue, endValue);
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = Vector3.Lerp(from, to, t);
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion from = target.rotation;
                Quaternion to = Quaternion.Euler(endValue);
                return t => target.rotation = Quaternion.Slerp(from, to, t);
            });
        }
    }
}
