// Stand-in for the Unity engine's player loop: a headless frame loop on one main thread with its SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class HeadlessPlayer
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Action> tickers = new List<Action>();
        static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        static readonly List<(Object owner, double at, Action action)> timers = new List<(Object, double, Action)>();
        static readonly PlayerContext context = new PlayerContext();
        static Thread mainThread;

        static HeadlessPlayer() => Attach();

        /// <summary>Makes the calling thread the player's main thread (its awaits continue between frames).</summary>
        public static void Attach()
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public static IEnumerable<GameObject> SceneRoots => roots.ToArray();
        public static bool HasQuit { get; internal set; }
        public static bool Quitting { get; internal set; }
        /// <summary>Raised by Reset so other stand-ins drop their static state.</summary>
        public static event Action Resetting;

        public static void RegisterTicker(Action tick) => tickers.Add(tick);

        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.timeD + delay));
        internal static void After(float delay, Object owner, Action action) => timers.Add((owner, Time.timeD + delay, action));

        public static void Step(int frames = 1) { for (var i = 0; i < frames && !HasQuit; i++) Frame(); }

        /// <summary>Runs frames for that much game time; frames with nothing posted pause briefly so real I/O can progress.</summary>
        public static void RunFor(float seconds)
        {
            var end = Time.timeD + seconds - 1e-9;
            while (Time.timeD < end && !HasQuit) { Frame(); Idle(2); }
        }

        /// <summary>Steps frames until the condition holds or the real-time timeout passes.</summary>
        public static bool WaitUntil(Func<bool> condition, float timeoutSeconds)
        {
            var until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (true)
            {
                if (Check(condition)) return true;
                if (DateTime.UtcNow > until || HasQuit) return Check(condition);
                Frame();
                Idle(2);
            }
        }

        static bool Check(Func<bool> c) { try { return c(); } catch (Exception e) { Debug.LogException(e); return false; } }

        static void Idle(int ms) { if (context.queue.IsEmpty) context.signal.WaitOne(ms); }

        /// <summary>Runs a command line of the player (see shared/DESIGN.md) and returns what it printed.</summary>
        public static string Execute(string commandLine) { Attach(); return Commands.Execute(commandLine); }

        /// <summary>Reads commands until `quit`, end of input or the application quits; frames run while no line is waiting.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            Attach();
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() => { string l; while ((l = input.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true };
            reader.Start();
            while (!HasQuit)
            {
                if (lines.TryTake(out var line))
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    var text = Execute(line.Trim());
                    if (!string.IsNullOrEmpty(text)) { output.Write(text.EndsWith("\n") ? text : text + "\n"); output.Flush(); }
                }
                else if (lines.IsCompleted) { Application.Quit(); if (!HasQuit) Quit(); }
                else { var t = DateTime.UtcNow; Frame(); var rest = 16 - (int)(DateTime.UtcNow - t).TotalMilliseconds; if (rest > 0) context.signal.WaitOne(rest); }
            }
        }

        internal static void Quit()
        {
            if (HasQuit) return;
            Quitting = true;
            foreach (var b in behaviours.ToArray()) if (!b.destroyed) b.Send("OnApplicationQuit");
            Application.RaiseQuitting();
            HasQuit = true;
        }

        /// <summary>A fresh world for tests: destroys every object and clears the player's state.</summary>
        public static void Reset()
        {
            Attach();
            foreach (var r in roots.ToArray()) Object.DestroyImmediate(r);
            roots.Clear(); behaviours.Clear(); tickers.Clear(); destroyQueue.Clear(); timers.Clear();
            while (context.queue.TryDequeue(out _)) { }
            HasQuit = Quitting = false;
            Time.Reset();
            Input.Clear();
            Physics.HitObject = null;
            Application.ResetState();
            Resources.ResetCache();
            AssetBundle.UnloadAllAssetBundles(true);
            Resetting?.Invoke();
        }

        static void Frame()
        {
            if (Thread.CurrentThread != mainThread) Attach();
            Time.Advance();
            Input.BeginFrame();
            context.RunPosted();
            var list = behaviours.ToArray();
            foreach (var b in list)
                if (!b.started && b.onEnabled && !b.destroyed)
                {
                    b.started = true;
                    if (b.Send("Start") is System.Collections.IEnumerator e) b.StartCoroutine(e);
                }
            foreach (var b in list) if (b.started && b.onEnabled && !b.destroyed) b.Send("Update");
            foreach (var b in list) foreach (var c in b.coroutines.ToArray()) if (!c.endOfFrame && c.Due) c.Advance();
            foreach (var t in timers.Where(t => t.at <= Time.timeD).ToArray())
            {
                timers.Remove(t);
                if (ReferenceEquals(t.owner, null) || t.owner) Guard(t.action);
            }
            foreach (var b in list) if (b.started && b.onEnabled && !b.destroyed) b.Send("LateUpdate");
            foreach (var t in tickers.ToArray()) Guard(t);
            foreach (var b in list) foreach (var c in b.coroutines.ToArray()) if (c.endOfFrame && c.Due) c.Advance();
            // Delayed destroys run last, after the end-of-frame coroutines, whereas Unity
            // documents destruction as done before rendering, so in Unity those coroutines already
            // see the objects gone.
            foreach (var d in destroyQueue.Where(d => d.at <= Time.timeD).ToArray())
            {
                destroyQueue.Remove(d);
                Object.DestroyImmediate(d.obj);
            }
            Input.EndFrame();
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        sealed class PlayerContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback cb, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal readonly AutoResetEvent signal = new AutoResetEvent(false);

            public override void Post(SendOrPostCallback d, object state) { queue.Enqueue((d, state)); signal.Set(); }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == mainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;

            internal void RunPosted()
            {
                for (var n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
                    Guard(() => item.cb(item.state));
            }
        }
    }
}
