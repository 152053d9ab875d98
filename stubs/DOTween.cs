// Stand-in for DOTween (DG.Tweening): the tweens and sequences that src/ calls, played in game
// time by the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
    public enum Ease { Linear, InOutSine }

    public delegate void TweenCallback();

    /// <summary>
    /// Moves nothing by itself: alone it is a pause in a sequence.
    /// </summary>
    public class Tween {
        internal float duration, elapsed;
        internal Sequence parent;
        internal bool killed;
        Ease ease;

        internal bool dead => killed || parent != null && parent.dead;

        public Tween SetEase(Ease ease) {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// Plays on by deltaTime; returns the time left over once finished, or -1 while running.
        /// </summary>
        internal virtual float Step(float deltaTime) {
            elapsed += deltaTime;
            float t = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
            Apply(ease == Ease.InOutSine ? (1 - MathF.Cos(MathF.PI * t)) / 2 : t);
            return elapsed >= duration ? elapsed - duration : -1;
        }

        internal virtual void Apply(float t) { }

        public void Kill() {
            killed = true;
        }

        internal void Restart() {
            elapsed = 0;
        }
    }

    /// <summary>
    /// Moves a value from where it is when it starts to the end value.
    /// </summary>
    public class Tweener : Tween {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 end;
        Vector3 start;
        bool started;

        internal Tweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            DOTween.playing.Add(this);
        }

        internal override void Apply(float t) {
            if (!started) {
                started = true;
                start = getter();
            }
            setter(start + (end - start) * t);
        }
    }

    /// <summary>
    /// Plays its tweens, pauses and callbacks in order, as many times as its loops.
    /// </summary>
    public class Sequence : Tween {
        readonly List<object> steps = new List<object>();
        int index, loops = 1, loop;

        public Sequence Append(Tween tween) {
            DOTween.playing.Remove(tween);
            tween.parent = this;
            steps.Add(tween);
            return this;
        }

        public Sequence AppendInterval(float interval) {
            return Append(new Tween { duration = interval });
        }

        public Sequence AppendCallback(TweenCallback callback) {
            steps.Add(callback);
            return this;
        }

        public Sequence SetLoops(int loops) {
            this.loops = loops;
            return this;
        }

        /// <summary>
        /// A sequence plays from the frame it is made.
        /// </summary>
        public Sequence Play() {
            return this;
        }

        internal override float Step(float deltaTime) {
            while (!dead) {
                if (index == steps.Count) {
                    if (++loop >= loops)
                        return deltaTime;
                    index = 0;
                    foreach (Tween tween in steps.OfType<Tween>())
                        tween.Restart();
                    continue;
                }
                if (steps[index] is Tween step) {
                    deltaTime = step.Step(deltaTime);
                    if (deltaTime < 0)
                        return -1;
                }
                else
                    ((TweenCallback)steps[index])();
                index++;
            }
            return -1;
        }
    }

    public static class DOTween {
        internal static readonly List<Tween> playing = new List<Tween>();

        public static Sequence Sequence() {
            Sequence sequence = new Sequence();
            playing.Add(sequence);
            return sequence;
        }

        /// <summary>
        /// Kills every tween, even one that is being played.
        /// </summary>
        public static void Clear() {
            foreach (Tween tween in playing)
                tween.killed = true;
            playing.Clear();
        }

        internal static void Update(float deltaTime) {
            foreach (Tween tween in playing.ToList())
                if (tween.dead || tween.Step(deltaTime) >= 0)
                    playing.Remove(tween);
        }
    }

    public static class ShortcutExtensions {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) {
            return new Tweener(() => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return new Tweener(() => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) {
            return new Tweener(() => new Vector3(target.orthographicSize, 0, 0), v => target.orthographicSize = v.x, new Vector3(endValue, 0, 0), duration);
        }
    }
}
