// Plain stand-in for the phone's UI thread: one thread with a work queue, a SynchronizationContext
// (so awaits come back to it), timers (Device.StartTimer) and the animation ticker's beat.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Dortevel.Host
{
    /// <summary>
    /// Runs posted callbacks, then due timers, then a roughly 15 ms beat, one at a time on a single
    /// background thread, and reports to IsQuiet when it has gone idle.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        readonly object gate = new object();
        readonly Queue<(SendOrPostCallback cb, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<(long due, TimeSpan interval, Func<bool> cb)> timers = new List<(long, TimeSpan, Func<bool>)>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        bool executing, stopped;
        int asyncOps;
        long lastActivity;

        /// <summary>Called on the loop about every 15 ms while set (the animation ticker).</summary>
        public Action Beat;

        /// <summary>Errors thrown by queued work (the phone would crash; here they are reported).</summary>
        public Action<Exception> Error = e => Console.WriteLine("[error] " + e);

        public UiLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsOnThread => Thread.CurrentThread == thread;
        long Now => clock.ElapsedMilliseconds;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                queue.Enqueue((d, state));
                lastActivity = Now;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Unlike the base SynchronizationContext, which runs the callback on the calling thread,
        /// this runs it on the loop thread and waits for it, wrapping any failure in an
        /// AggregateException.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsOnThread) { d(state); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null) throw new AggregateException(error);
        }

        /// <summary>
        /// The base class returns a fresh context and ignores operation counts; here the same loop
        /// is shared and open async void operations are counted.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() { lock (gate) asyncOps++; }
        public override void OperationCompleted() { lock (gate) { asyncOps--; lastActivity = Now; } }

        public void Invoke(Action a) => Send(_ => a(), null);
        public T Invoke<T>(Func<T> f) { T r = default; Send(_ => r = f(), null); return r; }
        public void BeginInvoke(Action a) => Post(_ => a(), null);

        public void StartTimer(TimeSpan interval, Func<bool> cb)
        {
            lock (gate)
            {
                timers.Add((Now + (long)interval.TotalMilliseconds, interval, cb));
                Monitor.PulseAll(gate);
            }
        }

        public void Stop() { lock (gate) { stopped = true; Monitor.PulseAll(gate); } }

        void Run()
        {
            SetSynchronizationContext(this);
            long nextBeat = 0;
            while (true)
            {
                Action work = null;
                bool isBeat = false;
                lock (gate)
                {
                    while (work == null)
                    {
                        if (stopped) return;
                        if (queue.Count > 0)
                        {
                            var (cb, st) = queue.Dequeue();
                            work = () => cb(st);
                            break;
                        }
                        long now = Now;
                        int t = timers.FindIndex(x => x.due <= now);
                        if (t >= 0)
                        {
                            var timer = timers[t];
                            timers.RemoveAt(t);
                            work = () =>
                            {
                                if (timer.cb())
                                    lock (gate) timers.Add((Now + Math.Max(1, (long)timer.interval.TotalMilliseconds), timer.interval, timer.cb));
                            };
                            break;
                        }
                        if (Beat != null && now >= nextBeat)
                        {
                            nextBeat = now + 15;
                            var beat = Beat;
                            work = beat;
                            isBeat = true;
                            break;
                        }
                        long wait = 1000;
                        foreach (var x in timers) wait = Math.Min(wait, x.due - now);
                        if (Beat != null) wait = Math.Min(wait, nextBeat - now);
                        Monitor.Wait(gate, (int)Math.Max(1, wait));
                    }
                    executing = true;
                }
                try { work(); }
                catch (Exception e) { Error(e); }
                finally { lock (gate) { executing = false; if (!isBeat) lastActivity = Now; } }
            }
        }

        /// <summary>
        /// True when nothing is queued or running and no timer is due within 500 ms; also the
        /// number of async void operations still open and the time since the last activity.
        /// </summary>
        internal bool IsQuiet(out int openAsync, out long quietMs)
        {
            lock (gate)
            {
                long now = Now;
                openAsync = asyncOps;
                quietMs = now - lastActivity;
                return queue.Count == 0 && !executing && !timers.Exists(x => x.due <= now + 500);
            }
        }
    }
}
