// Stand-in for the DOTween tweening library (DG.Tweening): a small working tween engine. Tweens
// are advanced every frame by a DontDestroyOnLoad behaviour of its own with scaled time (delayed
// calls may ignore the time scale); they start after their delay, run OnStart and then read their
// start value, ease, loop (Restart or Yoyo), fire OnStepComplete and OnComplete, and are killed
// when their target is destroyed (safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core { }
namespace DG.Tweening.Core.Easing { }
namespace DG.Tweening.Core.Enums { }
namespace DG.Tweening.Plugins { }
namespace DG.Tweening.Plugins.Core { }
namespace DG.Tweening.Plugins.Core.PathCore { }
namespace DG.Tweening.Plugins.Options { }

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D }
    public enum RotateMode { Fast }
    public enum Ease { Linear, InExpo, OutExpo, InCirc, OutQuad, InOutCubic, OutBack, InOutBack, InBounce, OutBounce, InOutBounce }

    public class Tween
    {
        internal object target;
        internal float duration, delay, waited, elapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, playing = true, started, killed;
        internal float lookAhead = -1;
        internal TweenCallback onStart, onStepComplete, onComplete;
        internal Action setup;
        internal Action<float> apply;

        /// <summary>
        /// Pause and Play return nothing in this stub, whereas DOTween's own Pause and Play return
        /// the tween so that calls can be chained.
        /// </summary>
        public void Pause() { playing = false; }
        public void Play() { playing = true; }
        public bool IsPlaying() { return playing && !killed; }

        /// <summary>Advances by dt; returns -1 while running, else the time left over.</summary>
        internal float Advance(float dt)
        {
            if (killed) return 0;
            if (!playing) return -1;
            if (waited < delay)
            {
                waited += dt;
                if (waited < delay) return -1;
                dt = waited - delay;
            }
            if (!started)
            {
                started = true;
                if (onStart != null) onStart();
                if (setup != null) setup();
                if (killed) return 0;
            }
            return Run(dt);
        }

        internal virtual float Run(float dt)
        {
            elapsed += dt;
            while (duration <= 0 || elapsed >= duration)
            {
                loopsDone++;
                Apply(1, loopsDone - 1);
                elapsed = duration > 0 ? elapsed - duration : 0;
                if (onStepComplete != null) onStepComplete();
                if (killed) return 0;
                if (loops >= 0 && loopsDone >= loops) { Complete(); return elapsed; }
                if (duration <= 0) return -1;
            }
            Apply(elapsed / duration, loopsDone);
            return -1;
        }

        private void Apply(float t, int loop)
        {
            if (apply == null) return;
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            apply(Easing.Evaluate(ease, back ? 1 - t : t));
        }

        internal void Complete()
        {
            killed = true;
            if (onComplete != null) onComplete();
        }

        /// <summary>Jumps to the end, as a kill that completes.</summary>
        internal virtual void Finish()
        {
            if (killed) return;
            if (!started) { started = true; if (onStart != null) onStart(); if (setup != null) setup(); }
            if (apply != null) apply(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0 : 1);
            Complete();
        }
    }

    public class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private int index;

        /// <summary>Plays the tween after the ones appended before it.</summary>
        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add(t);
            return this;
        }

        /// <summary>
        /// A sequence's own loops, ease and OnStepComplete are never used, because this override
        /// plays each appended tween once in turn and then completes. In DOTween a sequence can
        /// loop and be eased as a whole.
        /// </summary>
        internal override float Run(float dt)
        {
            while (index < items.Count)
            {
                float left = items[index].Advance(dt);
                if (left < 0) return -1;
                index++;
                dt = left;
            }
            Complete();
            return dt;
        }

        internal override void Finish()
        {
            for (; index < items.Count; index++) items[index].Finish();
            if (!killed) Complete();
        }
    }

    internal static class Easing
    {
        public static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.OutBack: return 1 + (s + 1) * Mathf.Pow(t - 1, 3) + s * Mathf.Pow(t - 1, 2);
                case Ease.InOutBack:
                    return t < 0.5f ? Mathf.Pow(2 * t, 2) * ((s2 + 1) * 2 * t - s2) / 2
                        : (Mathf.Pow(2 * t - 2, 2) * ((s2 + 1) * (t * 2 - 2) + s2) + 2) / 2;
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        private static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    /// <summary>The behaviour that advances the tweens every frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (Tween t in DOTween.tweens.ToArray())
            {
                UnityEngine.Object target = t.target as UnityEngine.Object;
                if (!ReferenceEquals(target, null) && !target) t.killed = true;
                try { t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { t.killed = true; UnityEngine.Debug.LogException(e); }
            }
            DOTween.tweens.RemoveAll(t => t.killed);
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;

        /// <summary>
        /// In this stub the three arguments are ignored, so recycling, safe mode and log level stay
        /// fixed, and tweens are still killed when their targets are destroyed. In DOTween these
        /// arguments set those options. Passing null here only makes the runner object.
        /// </summary>
        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly) { Add<Tween>(null); }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!runner)
            {
                if (!ReferenceEquals(runner, null)) tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            if (tween != null) tweens.Add(tween);
            return tween;
        }

        internal static Tweener To(object target, float duration, Action setup, Action<float> apply)
        {
            return Add(new Tweener { target = target, duration = duration, setup = setup, apply = apply });
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        /// <summary>
        /// Only the tween's target is matched here, whereas DOTween's Kill also kills tweens whose
        /// id equals the argument.
        /// </summary>
        public static int Kill(object target, bool complete = false) { return KillWhere(t => ReferenceEquals(t.target, target), complete); }
        public static int KillAll(bool complete = false) { return KillWhere(t => true, complete); }

        private static int KillWhere(Predicate<Tween> match, bool complete)
        {
            List<Tween> found = tweens.FindAll(t => !t.killed && match(t));
            tweens.RemoveAll(t => found.Contains(t));
            foreach (Tween t in found) { if (complete) t.Finish(); t.killed = true; }
            return found.Count;
        }

        public static int PauseAll() { foreach (Tween t in tweens) t.Pause(); return tweens.Count; }
        public static int PlayAll() { foreach (Tween t in tweens) t.Play(); return tweens.Count; }

        public static List<Tween> TweensByTarget(object target, bool playingOnly)
        {
            return tweens.FindAll(t => !t.killed && ReferenceEquals(t.target, target) && (!playingOnly || t.playing));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// This does nothing in this stub, while DOTween marks the tween for recycling.
        /// </summary>
        public static T SetRecyclable<T>(this T t) where T : Tween { return t; }
        /// <summary>Path tweens: the target turns toward the path a little ahead of it.</summary>
        public static T SetLookAt<T>(this T t, float lookAhead) where T : Tween { t.lookAhead = lookAhead; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.To(null, duration, null, e => onVirtualUpdate(from + (to - from) * e));
        }

        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tweener t = DOTween.To(null, 0, null, null);
            t.delay = delay;
            t.unscaled = ignoreTimeScale;
            t.onComplete = callback;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Move(Transform t, float duration, bool local, Func<Vector3, Vector3> end)
        {
            Vector3 from = Vector3.zero, to = Vector3.zero;
            return DOTween.To(t, duration, () => { from = local ? t.localPosition : t.position; to = end(from); }, e =>
            {
                Vector3 p = from + (to - from) * e;
                if (local) t.localPosition = p; else t.position = p;
            });
        }

        /// <summary>
        /// No move shortcut in this stub reads the snapping argument, while DOTween rounds the
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return Move(t, duration, false, s => endValue); }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Move(t, duration, false, s => new Vector3(endValue, s.y, s.z)); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Move(t, duration, false, s => new Vector3(s.x, endValue, s.z)); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return Move(t, duration, true, s => endValue); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Move(t, duration, true, s => new Vector3(endValue, s.y, s.z)); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Move(t, duration, true, s => new Vector3(s.x, endValue, s.z)); }
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) { return Move(t, duration, true, s => new Vector3(s.x, s.y, endValue)); }

        private static Tweener Turn(Transform t, float duration, bool local, Func<Quaternion> end)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.identity;
            return DOTween.To(t, duration, () => { from = local ? t.localRotation : t.rotation; to = end(); }, e =>
            {
                Quaternion q = Quaternion.SlerpUnclamped(from, to, e);
                if (local) t.localRotation = q; else t.rotation = q;
            });
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return Turn(t, duration, false, () => Quaternion.Euler(endValue)); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return Turn(t, duration, true, () => Quaternion.Euler(endValue)); }
        public static Tweener DOLookAt(this Transform t, Vector3 towards, float duration) { return Turn(t, duration, false, () => Quaternion.LookRotation(towards - t.position)); }

        /// <summary>Random turns up to the strength, vibrato times a second, dying down to the start.</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90)
        {
            Quaternion from = Quaternion.identity;
            // randomness is ignored in this stub, and each offset is a uniform random share of the
            // strength on each axis. In DOTween, randomness limits how far each shake's direction
            // may turn.
            Vector3[] shakes = new Vector3[Math.Max(2, (int)(vibrato * duration)) + 1];
            for (int i = 1; i < shakes.Length - 1; i++)
                shakes[i] = new Vector3(strength.x * UnityEngine.Random.Range(-1f, 1f), strength.y * UnityEngine.Random.Range(-1f, 1f), strength.z * UnityEngine.Random.Range(-1f, 1f));
            Tweener tween = DOTween.To(t, duration, () => from = t.localRotation, e =>
            {
                float at = e * (shakes.Length - 1);
                int i = Math.Min((int)at, shakes.Length - 2);
                Vector3 shake = shakes[i] + (shakes[i + 1] - shakes[i]) * (at - i);
                t.localRotation = from * Quaternion.Euler(shake * (1 - e));
            });
            tween.ease = Ease.Linear;
            return tween;
        }

        /// <summary>From the current position through the waypoints: Catmull-Rom or straight.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // resolution, pathMode and gizmoColor are ignored in this stub. In DOTween, resolution
            // sets how finely a curved path is sampled, and gizmoColor colours the path's gizmo.
            Vector3[] points = null;
            float[] lengths = null;
            Tweener tween = null;
            Func<float, Vector3> at = e =>
            {
                float total = lengths[lengths.Length - 1], goal = e * total;
                int i = 1;
                while (i < lengths.Length - 1 && lengths[i] < goal) i++;
                float span = lengths[i] - lengths[i - 1];
                float u = span > 0 ? (goal - lengths[i - 1]) / span : 1;
                Vector3 p0 = points[Math.Max(0, i - 2)], p1 = points[i - 1], p2 = points[i], p3 = points[Math.Min(points.Length - 1, i + 1)];
                if (pathType == PathType.Linear) return p1 + (p2 - p1) * u;
                return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
            };
            tween = DOTween.To(t, duration, () =>
            {
                points = new Vector3[path.Length + 1];
                points[0] = t.position;
                Array.Copy(path, 0, points, 1, path.Length);
                lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
            }, e =>
            {
                if (lengths[lengths.Length - 1] <= 0) return;
                Vector3 p = at(Mathf.Clamp01(e));
                if (tween.lookAhead >= 0)
                {
                    Vector3 ahead = at(Mathf.Clamp01(e + 0.01f + tween.lookAhead / 10)) - p;
                    if (ahead.magnitude > 1e-3f) t.rotation = Quaternion.LookRotation(ahead);
                }
                t.position = p;
            });
            return tween;
        }

        public static Tweener DOFade(this AudioSource a, float endValue, float duration)
        {
            float from = 0;
            return DOTween.To(a, duration, () => from = a.volume, e => a.volume = from + (endValue - from) * e);
        }
    }
}
