// Stand-in for the DOTween library (DG.Tweening): moves and punches a transform over game time,
// with the eases that the game's scripts name. The host's frame loop runs the tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public enum Ease { OutQuad, InQuad, OutElastic }

    public class Tween {
        internal static readonly List<Tween> all = new List<Tween>();
        internal Transform target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool begun;
        internal Func<Vector3> read;
        internal Action<Vector3> write;
        internal Func<Vector3, float, Vector3> value;

        internal static void StepAll(float dt) {
            foreach (Tween tween in all.ToArray())
                if (!tween.Step(dt)) all.Remove(tween);
        }

        /// <summary>One frame; false once the tween has ended or its object is destroyed.</summary>
        bool Step(float dt) {
            if (target == null) return false;
            elapsed += dt;
            if (elapsed < delay) return true;
            if (!begun) {
                begun = true;
                Vector3 start = read();
                Func<Vector3, float, Vector3> to = value;
                value = (unused, t) => to(start, t);
            }
            float t = duration <= 0 ? 1 : Math.Min((elapsed - delay) / duration, 1);
            write(value(default(Vector3), Eased(t)));
            return t < 1;
        }

        float Eased(float t) {
            switch (ease) {
                case Ease.InQuad: return t * t;
                case Ease.OutElastic:
                    return t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default: return t * (2 - t);
            }
        }

        internal static Tween Add(Transform target, float duration, Func<Vector3> read, Action<Vector3> write, Func<Vector3, float, Vector3> value) {
            Tween tween = new Tween { target = target, duration = duration, read = read, write = write, value = value };
            all.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            t.delay = delay;
            return t;
        }

        /// <summary>
        /// The recyclable flag is ignored in this stub; in DOTween it decides whether an ended
        /// tween is kept for reuse.
        /// </summary>
        public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween {
            return t;
        }
    }

    public static class ShortcutExtensions {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) {
            return Tween.Add(target, duration, () => target.position, v => target.position = v, (start, t) => start + (endValue - start) * t);
        }

        /// <summary>A shake of the scale that dies away and ends where it began.</summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) {
            // Elasticity is ignored in this stub, while DOTween uses it to set how far the punch
            // swings back past its start.
            return Tween.Add(target, duration, () => target.localScale, v => target.localScale = v,
                (start, t) => start + punch * (float)((1 - t) * Math.Sin(t * vibrato * Math.PI)));
        }
    }
}
