// Stand-in for Android's main thread as Xamarin.Forms sees it (the main Looper and its Handler): one
// queue of work, with delayed work for timers, run by the thread that starts the app. Forms.Init
// installs it as that thread's SynchronizationContext, so awaits in UI code come back to it. An
// exception thrown by queued work (an async void handler's too) leaves Run: it is never swallowed.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
	public sealed class MainQueue : SynchronizationContext
	{
		readonly object gate = new object ();
		readonly Queue<Action> work = new Queue<Action> ();
		readonly List<KeyValuePair<DateTime, Action>> delayed = new List<KeyValuePair<DateTime, Action>> ();
		readonly Thread thread;
		bool quit, ranSinceIdle;

		MainQueue ()
		{
			thread = Thread.CurrentThread;
		}

		/// <summary>
		/// The queue of the app's main thread (the last one prepared).
		/// </summary>
		public static MainQueue Main { get; private set; }

		/// <summary>
		/// Raised on the main thread each time the queue has run work and has none left.
		/// </summary>
		public event Action Idle;

		public bool IsMainThread => Thread.CurrentThread == thread;

		/// <summary>
		/// Makes a queue for the calling thread, the app's main thread from now on.
		/// </summary>
		public static MainQueue Prepare ()
		{
			Main = new MainQueue ();
			SetSynchronizationContext (Main);
			return Main;
		}

		public override void Post (SendOrPostCallback d, object state) => Post (() => d (state));

		public override void Send (SendOrPostCallback d, object state)
		{
			if (IsMainThread) {
				d (state);
				return;
			}
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim ()) {
				Post (() => {
					try {
						d (state);
					} catch (Exception e) {
						error = ExceptionDispatchInfo.Capture (e);
					} finally {
						done.Set ();
					}
				});
				done.Wait ();
			}
			error?.Throw ();
		}

		public override SynchronizationContext CreateCopy () => this;

		public void Post (Action action)
		{
			lock (gate) {
				work.Enqueue (action);
				Monitor.PulseAll (gate);
			}
		}

		public void PostDelayed (TimeSpan delay, Action action)
		{
			lock (gate) {
				var due = DateTime.UtcNow + delay;
				int i = delayed.FindIndex (d => d.Key > due);
				delayed.Insert (i < 0 ? delayed.Count : i, new KeyValuePair<DateTime, Action> (due, action));
				Monitor.PulseAll (gate);
			}
		}

		/// <summary>
		/// Device.StartTimer: the callback runs on the queue every interval while it returns true.
		/// </summary>
		public void StartTimer (TimeSpan interval, Func<bool> callback)
		{
			PostDelayed (interval, () => {
				if (callback ())
					StartTimer (interval, callback);
			});
		}

		public void Quit ()
		{
			lock (gate) {
				quit = true;
				Monitor.PulseAll (gate);
			}
		}

		/// <summary>
		/// Runs the queue on the calling (main) thread until Quit.
		/// </summary>
		public void Run ()
		{
			SetSynchronizationContext (this);
			while (true) {
				Action next = null;
				lock (gate) {
					while (next == null) {
						if (quit)
							return;
						var now = DateTime.UtcNow;
						while (delayed.Count > 0 && delayed [0].Key <= now) {
							work.Enqueue (delayed [0].Value);
							delayed.RemoveAt (0);
						}
						if (work.Count > 0)
							next = work.Dequeue ();
						else if (ranSinceIdle)
							break;
						else if (delayed.Count > 0)
							Monitor.Wait (gate, delayed [0].Key - now);
						else
							Monitor.Wait (gate);
					}
					ranSinceIdle = next != null;
				}
				if (next == null)
					Idle?.Invoke ();
				else
					next ();
			}
		}
	}
}
