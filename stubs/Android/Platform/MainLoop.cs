// Stand-in for the Android UI thread's Looper/Handler (Mono.Android) as Xamarin.Forms.Platform.Android uses it:
// a one-thread main loop with a SynchronizationContext. Device.BeginInvokeOnMainThread, Device.StartTimer,
// Activity.RunOnUiThread and await continuations started on the loop all run here. The host (the console phone)
// drives it with RunUntilIdle / Pump / RunUntilQuiet / RunUntil / Run from the loop's own thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class MainLoop : SynchronizationContext
    {
        private static MainLoop s_current;

        private readonly object _gate = new object();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<Timer> _timers = new List<Timer>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _lastWorkMs;

        private MainLoop(Thread thread)
        {
            Thread = thread;
        }

        /// <summary>The app's main loop (the last one created), or null before any.</summary>
        public static new MainLoop Current => Volatile.Read(ref s_current);

        /// <summary>
        /// Makes a new main loop owned by the calling thread, installs it as that thread's SynchronizationContext
        /// and as <see cref="Current"/>. Work queued on a previous loop stays there.
        /// </summary>
        public static MainLoop Create()
        {
            var loop = new MainLoop(Thread.CurrentThread);
            SetSynchronizationContext(loop);
            Volatile.Write(ref s_current, loop);
            return loop;
        }

        /// <summary>The thread that owns the loop (the app's UI thread).</summary>
        public Thread Thread { get; }

        public bool IsLoopThread => Thread.CurrentThread == Thread;

        /// <summary>Number of posted actions not yet run (timers not counted).</summary>
        public int PendingCount
        {
            get
            {
                lock (_gate)
                {
                    return _queue.Count;
                }
            }
        }

        /// <summary>Number of live timers (Device.StartTimer callbacks still returning true).</summary>
        public int TimerCount
        {
            get
            {
                lock (_gate)
                {
                    return _timers.Count;
                }
            }
        }

        /// <summary>
        /// Raised on the loop thread when a posted action or timer throws (an unhandled UI-thread exception; on a
        /// phone the app would crash). With no handler the exception propagates out of the Run/Pump call.
        /// </summary>
        public event EventHandler<Exception> UnhandledException;

        /// <summary>Queues an action to run on the loop; safe from any thread.</summary>
        public void Post(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            lock (_gate)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        /// <summary>Runs now on the loop thread; from another thread, posts and blocks until the loop has run it.</summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsLoopThread)
            {
                d(state);
            }
            else
            {
                InvokeAsync(() => d(state)).GetAwaiter().GetResult();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the loop; the task completes (or faults) when it has run.</summary>
        public Task InvokeAsync(Action action)
        {
            return InvokeAsync(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>Runs the function on the loop; the task completes with its result.</summary>
        public Task<T> InvokeAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Calls the callback on the loop every interval until it returns false (Device.StartTimer). Disposing the
        /// result stops it.
        /// </summary>
        public IDisposable StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            var ms = Math.Max(1L, (long)interval.TotalMilliseconds);
            var timer = new Timer(this, ms, callback);
            lock (_gate)
            {
                timer.DueMs = _clock.ElapsedMilliseconds + ms;
                _timers.Add(timer);
                Monitor.PulseAll(_gate);
            }
            return timer;
        }

        /// <summary>
        /// Runs everything that is ready (posted actions, including ones they post, and due timers) until nothing is
        /// ready, without waiting. Returns how many actions and timer callbacks ran. Loop thread only.
        /// </summary>
        public int RunUntilIdle()
        {
            CheckThread();
            var count = 0;
            while (true)
            {
                var ranThisPass = 0;
                while (TryDequeue(out var action))
                {
                    Execute(action);
                    ranThisPass++;
                }
                foreach (var timer in TakeDueTimers())
                {
                    RunTimer(timer);
                    ranThisPass++;
                }
                if (ranThisPass == 0)
                {
                    return count;
                }
                count += ranThisPass;
            }
        }

        /// <summary>
        /// Waits up to <paramref name="timeout"/> for something to become ready, then runs until idle. Returns true
        /// when anything ran. Loop thread only.
        /// </summary>
        public bool Pump(TimeSpan timeout)
        {
            CheckThread();
            var ran = RunUntilIdle();
            if (ran > 0)
            {
                return true;
            }
            WaitForWork(_clock.ElapsedMilliseconds + (long)timeout.TotalMilliseconds);
            return RunUntilIdle() > 0;
        }

        /// <summary>
        /// Pumps until nothing has run on the loop for <paramref name="quiet"/> (background work that posts back
        /// keeps it busy), or until <paramref name="timeout"/>. Returns true when it went quiet. Loop thread only.
        /// </summary>
        public bool RunUntilQuiet(TimeSpan quiet, TimeSpan timeout)
        {
            CheckThread();
            var deadline = _clock.ElapsedMilliseconds + (long)timeout.TotalMilliseconds;
            var quietMs = (long)quiet.TotalMilliseconds;
            RunUntilIdle();
            while (true)
            {
                var now = _clock.ElapsedMilliseconds;
                var quietUntil = Interlocked.Read(ref _lastWorkMs) + quietMs;
                if (now >= quietUntil)
                {
                    return true;
                }
                if (now >= deadline)
                {
                    return false;
                }
                WaitForWork(Math.Min(quietUntil, deadline));
                RunUntilIdle();
            }
        }

        /// <summary>Pumps until the condition (checked on the loop) holds or the timeout passes. Loop thread only.</summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            CheckThread();
            var deadline = _clock.ElapsedMilliseconds + (long)timeout.TotalMilliseconds;
            while (true)
            {
                RunUntilIdle();
                if (condition())
                {
                    return true;
                }
                if (_clock.ElapsedMilliseconds >= deadline)
                {
                    return false;
                }
                WaitForWork(Math.Min(deadline, _clock.ElapsedMilliseconds + 50));
            }
        }

        /// <summary>Runs the loop until the token is cancelled (as Android's Looper.loop). Loop thread only.</summary>
        public void Run(CancellationToken cancellationToken)
        {
            CheckThread();
            using (cancellationToken.Register(() =>
            {
                lock (_gate)
                {
                    Monitor.PulseAll(_gate);
                }
            }))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    RunUntilIdle();
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    WaitForWork(long.MaxValue, cancellationToken);
                }
            }
        }

        private void CheckThread()
        {
            if (!IsLoopThread)
            {
                throw new InvalidOperationException("The main loop runs only on the thread that created it.");
            }
        }

        private bool TryDequeue(out Action action)
        {
            lock (_gate)
            {
                if (_queue.Count > 0)
                {
                    action = _queue.Dequeue();
                    return true;
                }
            }
            action = null;
            return false;
        }

        private List<Timer> TakeDueTimers()
        {
            var due = new List<Timer>();
            lock (_gate)
            {
                var now = _clock.ElapsedMilliseconds;
                foreach (var timer in _timers)
                {
                    if (timer.DueMs <= now)
                    {
                        due.Add(timer);
                    }
                }
                due.Sort((a, b) => a.DueMs.CompareTo(b.DueMs));
            }
            return due;
        }

        private void RunTimer(Timer timer)
        {
            if (timer.Stopped)
            {
                return;
            }
            var again = false;
            Execute(() => again = timer.Callback());
            lock (_gate)
            {
                if (again && !timer.Stopped)
                {
                    timer.DueMs = _clock.ElapsedMilliseconds + timer.IntervalMs;
                }
                else
                {
                    timer.Stopped = true;
                    _timers.Remove(timer);
                }
            }
        }

        private void RemoveTimer(Timer timer)
        {
            lock (_gate)
            {
                timer.Stopped = true;
                _timers.Remove(timer);
            }
        }

        /// <summary>Blocks until an action is posted, a timer falls due, or the clock reaches untilMs.</summary>
        private void WaitForWork(long untilMs, CancellationToken cancellationToken = default)
        {
            lock (_gate)
            {
                while (_queue.Count == 0 && !cancellationToken.IsCancellationRequested)
                {
                    var now = _clock.ElapsedMilliseconds;
                    var wakeAt = untilMs;
                    foreach (var timer in _timers)
                    {
                        wakeAt = Math.Min(wakeAt, timer.DueMs);
                    }
                    if (wakeAt <= now)
                    {
                        return;
                    }
                    var wait = wakeAt - now;
                    Monitor.Wait(_gate, wait > int.MaxValue ? int.MaxValue : (int)wait);
                }
            }
        }

        private void Execute(Action action)
        {
            // await continuations started by the action come back to this loop.
            if (SynchronizationContext.Current != this)
            {
                SetSynchronizationContext(this);
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var handler = UnhandledException;
                if (handler == null)
                {
                    ExceptionDispatchInfo.Capture(ex).Throw();
                }
                handler(this, ex);
            }
            finally
            {
                Interlocked.Exchange(ref _lastWorkMs, _clock.ElapsedMilliseconds);
            }
        }

        private sealed class Timer : IDisposable
        {
            private readonly MainLoop _loop;

            public Timer(MainLoop loop, long intervalMs, Func<bool> callback)
            {
                _loop = loop;
                IntervalMs = intervalMs;
                Callback = callback;
            }

            public long IntervalMs { get; }
            public Func<bool> Callback { get; }
            public long DueMs { get; set; }
            public bool Stopped { get; set; }

            public void Dispose() => _loop.RemoveTimer(this);
        }
    }
}
