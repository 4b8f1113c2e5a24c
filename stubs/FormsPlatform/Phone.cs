// Stand-in for the phone's Xamarin.Forms platform (what Xamarin.Forms.Platform.Android and
// Forms.Init do on a device): platform services, device info, system resources and the
// main-thread loop, so Application, pages and views run off a phone on net10.0.
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    /// <summary>The phone: Init, then the main-thread loop (Pump, RunUntil, Settle, RunLoop).</summary>
    public static class Phone
    {
        class PendingTimer { public DateTime Due; public TimeSpan Interval; public Func<bool> Callback; }

        static readonly object Gate = new object();
        static readonly Queue<Action> Queue = new Queue<Action>();
        static readonly List<PendingTimer> Timers = new List<PendingTimer>();
        static int _mainThreadId;
        static bool _initialized;
        static volatile bool _quit;

        /// <summary>The screen in device-independent units (a 1080x1920 phone at density 3).</summary>
        public static double ScreenWidth { get; set; } = 360;
        public static double ScreenHeight { get; set; } = 640;
        public static double Density { get; set; } = 3;

        /// <summary>Receives exceptions thrown by work run on the loop; when null they are rethrown.</summary>
        public static Action<Exception> Error { get; set; }

        /// <summary>Where the platform writes what it would hand to the system (opened URIs).</summary>
        public static System.IO.TextWriter Log { get; set; } = Console.Error;

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == _mainThreadId;

        /// <summary>Sets up Xamarin.Forms as Forms.Init does on Android; the calling thread becomes the main thread.
        /// Safe to call again (e.g. from each test): it only moves the main thread to the caller.</summary>
        public static void Init()
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(LoopContext.Instance);
            if (_initialized)
                return;
            _initialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Screen.Init();
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            lock (Gate)
            {
                Queue.Enqueue(action);
                Monitor.PulseAll(Gate);
            }
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (Gate)
            {
                Timers.Add(new PendingTimer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback });
                Monitor.PulseAll(Gate);
            }
        }

        static bool RunOne()
        {
            Action action = null;
            lock (Gate)
            {
                if (Queue.Count > 0)
                    action = Queue.Dequeue();
                else
                {
                    PendingTimer due = null;
                    foreach (var t in Timers)
                        if (t.Due <= DateTime.UtcNow && (due == null || t.Due < due.Due))
                            due = t;
                    if (due != null)
                    {
                        Timers.Remove(due);
                        action = () =>
                        {
                            if (due.Callback())
                                StartTimer(due.Interval, due.Callback);
                        };
                    }
                }
            }
            if (action == null)
                return false;
            try
            {
                action();
            }
            catch (Exception e) when (Error != null)
            {
                Error(e);
            }
            return true;
        }

        /// <summary>Runs the queued work and due timers on the calling thread until none is left, and shows
        /// (Appearing) the page that is now current. Returns the number of work items run.</summary>
        public static int Pump()
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(LoopContext.Instance);
            int count = 0;
            do
            {
                while (RunOne())
                    count++;
            } while (Screen.SyncAppearing());
            return count;
        }

        /// <summary>Pumps until the condition holds or the time is up; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                Pump();
                if (condition())
                    return true;
                if (DateTime.UtcNow >= end)
                    return false;
                WaitForWork(50);
            }
        }

        /// <summary>Pumps until no work has arrived for quietMs (background work posting back counts), at most maxMs.</summary>
        public static void Settle(int quietMs = 300, int maxMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                if (Pump() > 0)
                    quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs)
                    return;
                WaitForWork(25);
            }
        }

        /// <summary>Runs the loop on the calling thread until Quit (or QuitApplication).</summary>
        public static void RunLoop()
        {
            _quit = false;
            while (!_quit)
            {
                Pump();
                WaitForWork(100);
            }
        }

        public static void Quit()
        {
            _quit = true;
            lock (Gate)
                Monitor.PulseAll(Gate);
        }

        static void WaitForWork(int ms)
        {
            lock (Gate)
            {
                if (Queue.Count > 0)
                    return;
                var wait = TimeSpan.FromMilliseconds(ms);
                foreach (var t in Timers)
                    if (t.Due - DateTime.UtcNow < wait)
                        wait = t.Due - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                    Monitor.Wait(Gate, wait);
            }
        }

        /// <summary>Posts continuations of awaits made on the main thread back to the loop, as Android's looper does.</summary>
        class LoopContext : SynchronizationContext
        {
            public static readonly LoopContext Instance = new LoopContext();

            public override void Post(SendOrPostCallback d, object state) => BeginInvokeOnMainThread(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    BeginInvokeOnMainThread(() =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
