using DorvaLix.Core.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DorvaLix.Core
{
	/// <summary>
	/// Simple class that specifies one or more times to run a routine in the background. Optimized for accuracy rather than memory.
	/// </summary>
	public abstract class ThreadController : IDisposable
	{
		private bool _disposedValue = false; // To detect redundant calls
		protected Timer _timer;
		// ReSharper disable once InconsistentNaming (legacy code)
		protected bool _hasBeenRunOnStartup;
		/// <summary>
		/// List of times when the thread should run
		/// </summary>
		public List<DateTime> TimesToRun { get; } = new List<DateTime>();

		/// <summary>
		/// Executes the process when TimesToRun is reached.
		/// </summary>
		public abstract void Process();

		/// <summary>
		/// Constructor just creates a few basic tasks and holds a reference. Does
		/// not actually start the thread.
		/// </summary>
		public ThreadController(ILogger logger)
		{
			Log = logger;
			ProcessOnStartup = false;
			// A thread object can be started only once, so Start after Stop throws
			// ThreadStateException.
			Thread = new Thread(Run);
			MillisecondsToWaitBetweenTimeChecks = 60000;
			MillisecondsToWaitForStop = 2000;
			ThreadName = GetType().Name;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposedValue)
			{
				if (disposing)
					_timer?.Dispose();

				_disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		public Thread Thread { get; }
		public string ThreadName { get; }
		public bool ProcessOnStartup { get; set; }
		public bool IsRunning { get; protected set; }
		public int MillisecondsToWaitBetweenTimeChecks { get; set; }
		public int MillisecondsToWaitForStop { get; set; }

		public ILogger Log { get; }

		public virtual void Start()
		{
			if (IsRunning)
				return;
			IsRunning = true;
			Thread.Start();
			Log?.WriteLine(ThreadName + " Thread Started.", LogEntryTypes.Information);
		}

		public virtual void Stop()
		{
			if (!IsRunning)
				return;
			Log?.WriteLine(ThreadName + " Thread Stopping.", LogEntryTypes.Information);
			IsRunning = false;
			// Wait for thread to stop gracefully
			Thread.Join(MillisecondsToWaitForStop);
			// Abort runs even after a successful Join. On .NET Core, Thread.Abort throws
			// PlatformNotSupportedException.
			Thread.Abort();
			Log?.WriteLine(ThreadName + " Thread Stopped.", LogEntryTypes.Information);
		}

		public virtual void Run()
		{
			// This gets rid of the issue of ignoring extra timer requests
			// until the complete thread is done.
			var autoResetEvent = new AutoResetEvent(false);
			var stateTimerCallback = new TimerCallback(CheckTime);
			// A due time of 0 makes the first time check run immediately.
			_timer = new
				Timer(stateTimerCallback, autoResetEvent, 0, MillisecondsToWaitBetweenTimeChecks);
			while (IsRunning)
			{
				autoResetEvent.WaitOne(); // Check for collisions
				// The timer is paused while Process runs, so a long run cannot queue extra
				// signals; it is restarted right after.
				_timer.Change(-1, 0);  // Turn off the timer completely until we return from Process()
				try
				{
					Log?.WriteLine(ThreadName + " Processing.", LogEntryTypes.Information);
					Process();
					if (IsRunning)
						Log?.WriteLine(ThreadName + " Processing Complete.", LogEntryTypes.Information);
				}
				catch (Exception ex)
				{
					Log?.WriteException(ex);
				}
				// Restarting waits a full interval before the next check. Scheduled times are matched to
				// the minute, so the wait keeps one scheduled minute from triggering repeated runs.
				_timer.Change(MillisecondsToWaitBetweenTimeChecks, MillisecondsToWaitBetweenTimeChecks);
			}
		}

		/// <summary>
		/// Checks the time against the list of allowable time to see if it is
		/// time to run.
		/// </summary>
		/// <param name="state"></param>
		public virtual void CheckTime(object state)
		{
			var autoResetEvent = (AutoResetEvent)state;
			// The startup run happens once, on the first check after Start.
			if (ProcessOnStartup && !_hasBeenRunOnStartup)
			{
				_hasBeenRunOnStartup = true;
				autoResetEvent.Set();
				return;
			}
			// If the list is empty, run every MillisecondsToWaitBetweenTimeChecks
			if (TimesToRun.Count == 0)
			{
				autoResetEvent.Set();
				return;
			}
			// Otherwise, trip to see if we got one of our times
			var now = DateTime.Now;
			foreach (var t in TimesToRun)
				if ((now.Hour == t.Hour) && (now.Minute == t.Minute))
				{
					autoResetEvent.Set();
					return;
				}
		}
	}
}
