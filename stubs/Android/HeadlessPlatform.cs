// Stand-in for the Forms Android platform's main thread: a dedicated "main" thread pumping a queue, with a
// SynchronizationContext so that await continuations started there come back to it. Device.BeginInvokeOnMainThread,
// Device.StartTimer and the animation ticker post onto it. Hosts and tests use Run/RunAsync to do work there,
// WaitIdle/WaitUntil to let the app settle, and Quit/WaitForQuit for the end of the app.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Headless
{
    public static class HeadlessPlatform
    {
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Exception> errors = new List<Exception>();
        static readonly ManualResetEventSlim quit = new ManualResetEventSlim();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static Thread thread;
        static bool busy;
        static long lastWork;

        /// <summary>The main thread's SynchronizationContext.</summary>
        public static SynchronizationContext Context { get; } = new MainContext();

        public static Thread MainThread { get { Start(); return thread; } }

        public static bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Exceptions that escaped work on the main thread (an app crash on a device), oldest first.</summary>
        public static IReadOnlyList<Exception> Errors { get { lock (gate) return errors.ToArray(); } }

        public static event Action<Exception> UnhandledException;

        /// <summary>Starts the main thread if it is not running yet (Forms.Init does this too).</summary>
        public static void Start()
        {
            lock (gate)
            {
                if (thread != null)
                    return;
                thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                thread.Start();
            }
        }

        /// <summary>Queues the action on the main thread and returns at once.</summary>
        public static void Post(Action action)
        {
            Start();
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on the main thread and waits for it; its exception is thrown here.</summary>
        public static void Run(Action action) => Run<bool>(() => { action(); return true; });

        public static T Run<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Starts the async function on the main thread; the task ends when it ends (its awaits resume there).</summary>
        public static Task RunAsync(Func<Task> func) => RunAsync(async () => { await func(); return true; });

        public static Task<T> RunAsync<T>(Func<Task<T>> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try { done.SetResult(await func()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }

        /// <summary>
        /// Waits (off the main thread) until the main thread has had nothing to do for <paramref name="quietMs"/>
        /// milliseconds. Work still running elsewhere (a download, a Task.Delay) is not seen until it posts back.
        /// </summary>
        public static void WaitIdle(int quietMs = 100, TimeSpan? timeout = null)
        {
            if (IsMainThread)
                throw new InvalidOperationException("WaitIdle blocks the main thread; call it from the host or test thread.");
            Start();
            var end = clock.Elapsed + (timeout ?? TimeSpan.FromSeconds(30));
            while (true)
            {
                lock (gate)
                {
                    if (queue.Count == 0 && !busy && clock.ElapsedMilliseconds - lastWork >= quietMs)
                        return;
                }
                if (clock.Elapsed > end)
                    throw new TimeoutException("The main thread did not become idle.");
                Thread.Sleep(10);
            }
        }

        /// <summary>Waits until the condition, checked on the main thread, holds.</summary>
        public static void WaitUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            var end = clock.Elapsed + (timeout ?? TimeSpan.FromSeconds(30));
            while (!Run(condition))
            {
                if (clock.Elapsed > end)
                    throw new TimeoutException("The condition did not hold in time.");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// What FormsAppCompatActivity.LoadApplication does: makes the application current, shows it on the
        /// screen stand-in and starts it (Application.OnStart) after the main thread's current work.
        /// Forms.Init must have run first (the Application constructor needs it).
        /// </summary>
        public static void LoadApplication(Application application)
        {
            Run(() =>
            {
                Application.Current = application;
                Screen.Attach(application);
            });
            Post(application.SendStart);
        }

        /// <summary>The app asked to end (Application.Quit, or its last activity finished). The loop keeps running.</summary>
        public static void Quit() => quit.Set();

        public static bool QuitRequested => quit.IsSet;

        public static bool WaitForQuit(TimeSpan? timeout = null) => quit.Wait(timeout ?? Timeout.InfiniteTimeSpan);

        /// <summary>Runs the callback on the main thread after each interval, for as long as it returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                Post(() =>
                {
                    bool again;
                    lock (timers) timers.Remove(timer);
                    again = callback();
                    if (again)
                        StartTimer(interval, callback);
                });
            });
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (queue.Count == 0)
                        Monitor.Wait(gate);
                    next = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    next();
                }
                catch (Exception ex)
                {
                    Report(ex);
                }
                finally
                {
                    lock (gate)
                    {
                        busy = false;
                        lastWork = clock.ElapsedMilliseconds;
                    }
                }
            }
        }

        static void Report(Exception ex)
        {
            lock (gate) errors.Add(ex);
            Console.Error.WriteLine("[main] unhandled exception: " + ex);
            UnhandledException?.Invoke(ex);
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => HeadlessPlatform.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
