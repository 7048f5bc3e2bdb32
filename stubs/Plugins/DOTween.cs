// Stand-in for DG.Tweening (DOTween): the shortcuts the scripts call, run over scaled game time by a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A running tween. Start values are read when it starts (after its delay), it eases with OutQuad
    /// (DOTween's default), ends exactly on the end value and then calls OnComplete.
    /// </summary>
    public abstract class Tween
    {
        public object target;
        internal float delay, duration, elapsed;
        internal bool speedBased, started, active = true;
        internal TweenCallback onComplete;
        private Action<float> _apply;

        internal Tween(object target, float duration) { this.target = target; this.duration = duration; DOTween.Add(this); }

        /// <summary>Reads the start values; returns the distance (for speed-based durations) and the setter for 0..1.</summary>
        internal abstract (float distance, Action<float> apply) Startup();

        private void Start()
        {
            started = true;
            var (distance, apply) = Startup();
            _apply = apply;
            if (speedBased) duration = duration <= 0 ? 0 : distance / duration;
        }

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal void Step(float dt)
        {
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            if (!started) Start();
            elapsed += dt;
            if (elapsed >= duration - 1e-5f) Complete(); // frame times summed in float fall short of a whole second, as WaitForSeconds allows
            else { float t = elapsed / duration; _apply(t * (2f - t)); }
        }

        /// <summary>Jumps to the end value and runs OnComplete (as DOTween does).</summary>
        public void Complete()
        {
            if (!active) return;
            active = false;
            DOTween.Remove(this);
            if (TargetGone) return;
            if (!started) Start();
            _apply(1f);
            if (onComplete != null)
            {
                try { onComplete(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public void Kill(bool complete = false)
        {
            if (complete) Complete();
            active = false;
            DOTween.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<(float, Action<float>)> _startup;
        internal Tweener(object target, float duration, Func<(float, Action<float>)> startup) : base(target, duration) { _startup = startup; }
        internal override (float distance, Action<float> apply) Startup() => _startup();
    }

    public sealed class Sequence : Tween
    {
        private readonly Func<(float, Action<float>)> _startup;
        internal Sequence(object target, float duration, Func<(float, Action<float>)> startup) : base(target, duration) { _startup = startup; }
        internal override (float distance, Action<float> apply) Startup() => _startup();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        /// <summary>The duration argument becomes units per second.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (!t.started) t.speedBased = isSpeedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    /// <summary>Runs the tweens each frame by the scaled Time.deltaTime.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() { DOTween.Tick(Time.deltaTime); }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenComponent _runner;

        internal static void Add(Tween t)
        {
            if (_runner == null)
            {
                // First use, or the scene was reset: earlier tweens belonged to the old scene.
                _tweens.Clear();
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<DOTweenComponent>();
            }
            _tweens.Add(t);
        }

        internal static void Remove(Tween t) { _tweens.Remove(t); }

        internal static void Tick(float dt)
        {
            foreach (var t in _tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetGone) { t.active = false; _tweens.Remove(t); continue; }
                t.Step(dt);
            }
        }

        private static List<Tween> Of(object target) => _tweens.FindAll(t => t.active && ReferenceEquals(t.target, target));

        /// <summary>Kills the target's tweens; with complete they first jump to their ends and run OnComplete.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            if (complete) n = Complete(targetOrId);
            foreach (var t in Of(targetOrId)) { t.Kill(); n++; }
            return n;
        }

        /// <summary>Sends the target's tweens to their ends and runs their OnComplete (withCallbacks is for Sequence-internal callbacks, of which there are none).</summary>
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            if (targetOrId == null) return 0;
            var list = Of(targetOrId);
            foreach (var t in list) t.Complete();
            return list.Count;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        private static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            new Tweener(target, duration, () =>
            {
                Vector3 s = get();
                return ((end - s).magnitude, t => set(t >= 1f ? end : Lerp(s, end, t)));
            });

        private static Tweener F(object target, Func<float> get, Action<float> set, float end, float duration) =>
            new Tweener(target, duration, () =>
            {
                float s = get();
                return (Mathf.Abs(end - s), t => set(t >= 1f ? end : s + (end - s) * t));
            });

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        /// <summary>Tweens localPosition.x only; y and z keep their current values.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            F(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, Vector3.one * endValue, duration);

        /// <summary>Euler angles by the shortest way per axis (RotateMode.Fast), ending on Quaternion.Euler(endValue).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                Vector3 s = target.eulerAngles;
                var d = new Vector3(Mathf.DeltaAngle(s.x, endValue.x), Mathf.DeltaAngle(s.y, endValue.y), Mathf.DeltaAngle(s.z, endValue.z));
                return (d.magnitude, t => target.rotation = Quaternion.Euler(t >= 1f ? endValue : s + d * t));
            });

        /// <summary>Moves to endValue in a straight line while hopping numJumps times jumpPower high on world Y.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            new Sequence(target, duration, () =>
            {
                Vector3 s = target.position;
                int jumps = Mathf.Max(1, numJumps);
                return ((endValue - s).magnitude, t =>
                {
                    if (t >= 1f) { target.position = endValue; return; }
                    float f = t * jumps % 1f;
                    target.position = Lerp(s, endValue, t) + Vector3.up * (jumpPower * 4f * f * (1f - f));
                });
            });

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            F(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            F(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            F(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            F(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);

        /// <summary>Completes the component's tweens (OnComplete runs); returns how many.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
    }
}
