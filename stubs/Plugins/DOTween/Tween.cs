// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases and the per-frame tween runner.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Runs tweens on the headless player's ticker. Every DOTween.To and DOTween.Sequence call adds
    /// the new tween to the live list, and the first addition registers Tick. Each frame, Tick
    /// moves every playing top-level tween forward by Time.deltaTime through Goto. Goto starts a
    /// tween once its delay has passed, applies the eased fraction of the current loop and fires
    /// the callbacks. A sequence drives its items by calling their Goto with its own elapsed time.
    /// </summary>
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only these five eases exist here, while DOTween's Ease enum has many more, such as the In
    /// and Out forms of each curve.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutSine, InOutCubic, InOutCirc }
    /// <summary>
    /// DOTween also has the Late and Manual update types; only these two exist here.
    /// </summary>
    public enum UpdateType { Normal, Fixed }
    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>
    /// A timeline of delay + duration * loops. Top-level tweens advance each player frame by Time.deltaTime;
    /// tweens put in a sequence follow its time. Completing a top-level tween kills it (onUpdate, onComplete, onKill).
    /// </summary>
    public abstract class Tween
    {
        public TweenCallback onUpdate, onComplete, onKill;
        internal float duration, delay, position;
        internal int loops = 1, loop;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, active = true, playing = true, complete, started;
        internal Sequence parent;
        internal UnityEngine.Object target;
        TaskCompletionSource<bool> done;

        internal float Total => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal abstract void Startup();
        internal abstract void Apply(float t);
        internal virtual void Rewind() { if (started) Apply(0); complete = false; }

        internal void Goto(float p)
        {
            p = Math.Min(p, Total);
            if (complete && p >= Total) return;
            position = p;
            if (p < delay) return;
            if (!started) { started = true; Startup(); }
            float w = p - delay;
            bool end = p >= Total;
            int l = end ? loops - 1 : duration > 0 ? (int)(w / duration) : 0;
            if (l > loop) { Apply(1); Rewind(); loop = l; }
            Apply(end ? 1 : Easing.Eval(ease, duration > 0 ? w / duration - l : 1));
            onUpdate?.Invoke();
            if (!active || !end || complete) return;
            complete = true;
            onComplete?.Invoke();
            done?.TrySetResult(true);
            if (parent == null) Kill();
        }

        void SafeGoto(float p)
        {
            try { Goto(p); }
            catch (Exception e) { Debug.LogException(e); Kill(); }
        }

        internal void Update(float dt)
        {
            if (!playing || complete || parent != null) return;
            if (target is not null && target == null) { Kill(); return; }
            SafeGoto(position + dt);
        }

        public bool IsActive() => active;
        public bool IsPlaying() => active && playing && !complete;
        public bool IsComplete() => complete;

        public void Complete()
        {
            if (!active || parent != null) return;
            // A tween that loops for ever completes its current cycle and goes on.
            if (loops >= 0) SafeGoto(Total);
            else if (started) SafeGoto(delay + (loop + 1) * duration);
        }

        public void Kill(bool complete = false)
        {
            if (complete) Complete();
            if (!active) return;
            active = playing = false;
            DOTween.live.Remove(this);
            try { onKill?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            if (this is Sequence s) foreach (var (t, _) in s.items) t.Kill();
            done?.TrySetResult(true);
        }

        public void Restart(bool includeDelay = true)
        {
            if (!active || parent != null) return;
            try { Rewind(); }
            catch (Exception e) { Debug.LogException(e); Kill(); return; }
            position = includeDelay ? 0 : delay;
            loop = 0;
            playing = true;
        }

        /// <summary>Ends when the tween completes or is killed.</summary>
        public Task AsyncWaitForCompletion()
        {
            if (!active || complete) return Task.CompletedTask;
            done ??= new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            return done.Task;
        }
    }

    /// <summary>A tween of one value; its start value is read when it starts (after its delay).</summary>
    public sealed class Tweener : Tween
    {
        readonly Func<bool, Action<float>> setup;
        Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Func<bool, Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }

        internal override void Startup() => apply = setup(relative);
        internal override void Apply(float t) => apply(t);
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(Tween t, float at)> items = new List<(Tween, float)>();
        float lastStart;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) { lastStart = duration; return Insert(lastStart, t); }
        public Sequence Join(Tween t) => Insert(lastStart, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        Sequence Insert(float at, Tween t)
        {
            DOTween.live.Remove(t);
            t.parent = this;
            items.Add((t, at));
            duration = Math.Max(duration, at + t.Total);
            return this;
        }

        internal override void Startup() { }

        internal override void Apply(float f)
        {
            float p = f * duration;
            foreach (var (t, at) in items) if (p >= at && t.active) t.Goto(f == 1f ? float.MaxValue : p - at);
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var t = items[i].t;
                t.Rewind();
                t.position = 0;
                t.loop = 0;
            }
            complete = false;
        }
    }

    static class Easing
    {
        internal static float Eval(Ease e, float x) => e switch
        {
            Ease.Linear => x,
            Ease.InOutSine => -(MathF.Cos(MathF.PI * x) - 1) / 2,
            Ease.InOutCubic => x < 0.5f ? 4 * x * x * x : 1 - MathF.Pow(2 - 2 * x, 3) / 2,
            Ease.InOutCirc => x < 0.5f ? (1 - MathF.Sqrt(1 - 4 * x * x)) / 2 : (MathF.Sqrt(1 - MathF.Pow(2 - 2 * x, 2)) + 1) / 2,
            _ => 1 - (1 - x) * (1 - x),
        };
    }

    public static class DOTween
    {
        internal static readonly List<Tween> live = new List<Tween>();
        static bool ticking;

        // A fresh player world (HeadlessPlayer.Reset) drops the old tweens without callbacks and the ticker.
        static DOTween() => HeadlessPlayer.Resetting += () => { live.Clear(); ticking = false; };

        internal static T Add<T>(T t) where T : Tween
        {
            if (!ticking) HeadlessPlayer.RegisterTicker(Tick);
            ticking = true;
            live.Add(t);
            return t;
        }

        static void Tick()
        {
            foreach (var t in live.ToArray()) t.Update(Time.deltaTime);
        }

        internal static Tweener Value<T>(UnityEngine.Object target, DOGetter<T> get, DOSetter<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
            => Add(new Tweener(target, duration, relative =>
            {
                var s = get();
                var e = relative ? add(s, end) : end;
                return f => set(f == 1f ? e : lerp(s, e, f));
            }));

        /// <summary>
        /// Only float, Vector2 and Vector3 overloads of To exist here; DOTween also offers others,
        /// such as for Color and int.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Value(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Value(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Value(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        public static Sequence Sequence() => Add(new Sequence());
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        // The headless player runs one fixed-step loop, so every update type advances by Time.deltaTime.
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween => t;
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t.active) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    }
}
