// Stand-in for an Android device running the app, driven as a user would: starts the activity on a
// main thread of its own that runs the main queue, reads the screen as text, taps, types, picks and
// answers dialogs. The host program and the tests use it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
	public sealed class AppDriver : IDisposable
	{
		readonly object gate = new object ();
		readonly List<string> notes = new List<string> ();
		readonly List<string> toasts = new List<string> ();
		Thread main;
		MainQueue queue;
		Exception crash;
		bool stopped;
		int notesMark, urisSeen;
		string lastScreen;
		long changes, idles;

		AppDriver ()
		{
		}

		public FormsAppCompatActivity Activity { get; private set; }

		/// <summary>
		/// False once the app has ended (quit, or crashed: then each call throws with the crash inside).
		/// </summary>
		public bool Running => !stopped;

		/// <summary>
		/// What crashed the app, if it crashed (null while it runs, and when it ended itself or was quit).
		/// </summary>
		public Exception Crash => crash;

		/// <summary>
		/// Raised on the main thread with the screen's text each time it changes.
		/// </summary>
		public event Action<string> ScreenChanged;

		/// <summary>
		/// Every toast shown since the start, oldest first.
		/// </summary>
		public IReadOnlyList<string> Toasts {
			get {
				lock (gate)
					return toasts.ToList ();
			}
		}

		/// <summary>
		/// The activity marked [Activity(MainLauncher = true)] in the app's assembly.
		/// </summary>
		public static Type FindMainLauncher (Assembly app)
		{
			return app.GetTypes ().FirstOrDefault (t => t.GetCustomAttribute<ActivityAttribute> ()?.MainLauncher == true)
				?? throw new ArgumentException ($"no [Activity(MainLauncher = true)] in {app.GetName ().Name}");
		}

		/// <summary>
		/// Starts the activity as Android does: on a new main thread, OnCreate(null), then the main queue.
		/// </summary>
		public static AppDriver Start (Type activityType)
		{
			var driver = new AppDriver ();
			var created = new ManualResetEventSlim ();
			// The device's locale, a US store's: money, dates and numbers read and show as there.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo ("en-US");
			Android.Widget.Toast.Shown += driver.OnToast;
			Xamarin.Essentials.Sms.ComposeRequested += driver.OnSms;
			WebPage.Ran += driver.OnScript;
			driver.main = new Thread (() => {
				try {
					driver.queue = MainQueue.Prepare ();
					if (Android.App.Application.Context == null)
						Android.App.Application.Context = new Android.App.Application ();
					driver.urisSeen = Forms.OpenedUris.Count;
					var activity = (FormsAppCompatActivity)Activator.CreateInstance (activityType);
					driver.Activity = activity;
					try {
						typeof (Activity).GetMethod ("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke (activity, new object [] { null });
					} catch (TargetInvocationException e) {
						ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
					}
					driver.queue.Idle += driver.OnIdle;
					created.Set ();
					driver.queue.Run ();
				} catch (Exception e) {
					driver.crash = e;
				} finally {
					lock (driver.gate) {
						driver.stopped = true;
						Monitor.PulseAll (driver.gate);
					}
					created.Set ();
				}
			}) { Name = "main", IsBackground = true };
			driver.main.Start ();
			created.Wait ();
			driver.ThrowIfStopped ();
			return driver;
		}

		/// <summary>
		/// Runs code on the main thread and waits for it; an exception it throws comes back here.
		/// </summary>
		public T Invoke<T> (Func<T> func)
		{
			ThrowIfStopped ();
			if (Thread.CurrentThread == main)
				return func ();
			T result = default;
			ExceptionDispatchInfo error = null;
			bool done = false;
			queue.Post (() => {
				try {
					result = func ();
				} catch (Exception e) {
					error = ExceptionDispatchInfo.Capture (e);
				} finally {
					lock (gate) {
						done = true;
						Monitor.PulseAll (gate);
					}
				}
			});
			lock (gate)
				while (!done && !stopped)
					Monitor.Wait (gate);
			if (!done)
				ThrowIfStopped ();
			error?.Throw ();
			return result;
		}

		public void Invoke (Action action) => Invoke (() => {
			action ();
			return true;
		});

		/// <summary>
		/// The screen as text: title path, toolbar, controls, open dialogs, toasts since the last action.
		/// </summary>
		public string Screen () => Invoke (() => lastScreen = Read ().Text);

		/// <summary>
		/// Waits until the condition (checked on the main thread) holds, as long as the timeout (30 s by default).
		/// </summary>
		public void WaitFor (Func<bool> condition, TimeSpan? timeout = null)
		{
			var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds (30));
			while (true) {
				long seen = Interlocked.Read (ref changes);
				if (Invoke (condition))
					return;
				var left = deadline - DateTime.UtcNow;
				if (left <= TimeSpan.Zero)
					throw new TimeoutException ("condition not met in time; the screen:\n" + Screen ());
				// Checked again when the screen changes, and at least every 100 ms for other state.
				lock (gate)
					if (changes == seen && !stopped)
						Monitor.Wait (gate, left < TimeSpan.FromMilliseconds (100) ? left : TimeSpan.FromMilliseconds (100));
			}
		}

		/// <summary>
		/// Waits until the screen shows the text.
		/// </summary>
		public void WaitFor (string text, TimeSpan? timeout = null) => WaitFor (() => Read ().Text.Contains (text), timeout);

		public void Tap (string text) => Act (screen => {
			if (screen.Dialog != null) {
				Answer (screen, text);
				return;
			}
			var item = Find (screen.Items.Where (i => i.Tap != null), text, "nothing to tap");
			item.Tap ();
		});

		/// <summary>
		/// Types into an entry named by placeholder or number (#n), or into an open prompt (entry null).
		/// </summary>
		public void Type (string entry, string text) => Act (screen => {
			if (screen.Dialog?.Kind == "prompt" && entry == null) {
				screen.Dialog.Text = text;
				return;
			}
			var input = Select (screen.Inputs, entry, "entry");
			input.Focus ();
			input.Text = text;
		});

		/// <summary>
		/// The keyboard's return key on an entry: Completed (and its ReturnCommand), then the focus leaves.
		/// </summary>
		public void Enter (string entry) => Act (screen => {
			var input = Select (screen.Inputs, entry, "entry");
			(input as Entry)?.SendCompleted ();
			input.Unfocus ();
		});

		public void Pick (string picker, string item) => Act (screen => {
			switch (Select (screen.Pickers, picker, "picker")) {
			case Picker p:
				int index = p.Items.ToList ().FindIndex (i => string.Equals (i?.Trim (), item.Trim (), StringComparison.OrdinalIgnoreCase));
				if (index < 0)
					throw new Missing ($"no \"{item}\" in picker {p.Title}: {string.Join (", ", p.Items)}");
				p.SelectedIndex = index;
				break;
			case DatePicker d:
				d.Date = DateTime.Parse (item, CultureInfo.CurrentCulture);
				break;
			case TimePicker t:
				t.Time = TimeSpan.Parse (item, CultureInfo.CurrentCulture);
				break;
			}
		});

		/// <summary>
		/// Answers the newest open alert, action sheet or prompt with one of its buttons.
		/// </summary>
		public void Answer (string button) => Act (screen => Answer (screen, button));

		public void Back () => Act (screen => Activity.OnBackPressed ());

		/// <summary>
		/// The navigation bar's back arrow: pops the shown page off its navigation stack, as on a device also where
		/// the page keeps the back button to itself (OnBackButtonPressed).
		/// </summary>
		public void Up () => Act (screen => {
			Page page = Activity.TopPage;
			NavigationPage bar = null;
			while (page is FlyoutPage || page is NavigationPage) {
				bar = page as NavigationPage ?? bar;
				page = page is FlyoutPage flyout ? flyout.Detail : bar.CurrentPage;
			}
			if (bar == null || bar.StackDepth < 2 || !NavigationPage.GetHasBackButton (page))
				throw new InvalidOperationException ("no back arrow on this page");
			bar.PopAsync ();
		});

		/// <summary>
		/// Runs one typed command (see Program.cs); returns what to print, if anything.
		/// </summary>
		public string Do (string command)
		{
			var output = Run (command);
			// Until the queue has run what the command started, so its screen shows before the next one.
			long seen = Invoke (() => idles);
			lock (gate)
				while (idles == seen && !stopped)
					Monitor.Wait (gate);
			return output;
		}

		string Run (string command)
		{
			var parts = command.Trim ().Split (new [] { ' ' }, 2);
			var rest = parts.Length > 1 ? parts [1].Trim () : "";
			switch (parts [0].ToLowerInvariant ()) {
			case "tap": Tap (rest); return null;
			case "answer": Answer (rest); return null;
			case "back": Back (); return null;
			case "up": Up (); return null;
			case "show": return Screen ();
			case "wait": WaitFor (rest); return null;
			case "enter": Enter (rest); return null;
			case "type":
				var prompt = Invoke (() => Read ().Dialog?.Kind == "prompt");
				if (prompt) {
					Type (null, rest);
					return null;
				}
				var (entry, text) = Invoke (() => Split (rest, Read ().Inputs));
				Type (entry, text);
				return null;
			case "pick":
				var (picker, item) = Invoke (() => Split (rest, Read ().Pickers));
				Pick (picker, item);
				return null;
			case "":
				return null;
			default:
				throw new ArgumentException ("commands: tap <text> | type <entry> <text> | enter <entry> | pick <picker> <item> | answer <button> | back | up | show | wait <text> | quit");
			}
		}

		public void Dispose ()
		{
			Android.Widget.Toast.Shown -= OnToast;
			Xamarin.Essentials.Sms.ComposeRequested -= OnSms;
			WebPage.Ran -= OnScript;
			if (!stopped)
				queue.Quit ();
			main.Join ();
		}

		// What a command names and the screen does not show (or enable) yet is waited for, as WaitFor waits; then it fails as before.
		void Act (Action<Screen> action)
		{
			Missing missing = null;
			try {
				WaitFor (() => {
					var screen = Read ();
					lock (gate)
						notesMark = notes.Count;
					try {
						action (screen);
						return true;
					} catch (Missing e) {
						missing = e;
						return false;
					}
				});
			} catch (TimeoutException) when (missing != null) {
				throw missing;
			}
		}

		internal sealed class Missing : ArgumentException
		{
			public Missing (string message) : base (message) { }
		}

		Screen Read ()
		{
			lock (gate) {
				for (; urisSeen < Forms.OpenedUris.Count; urisSeen++)
					notes.Add ("opened: " + Forms.OpenedUris [urisSeen]);
				return new Screen (Activity, notes.Skip (notesMark).ToList ());
			}
		}

		void OnIdle ()
		{
			var text = Read ().Text;
			if (text != lastScreen) {
				lastScreen = text;
				lock (gate)
					changes++;
				ScreenChanged?.Invoke (text);
			}
			lock (gate) {
				idles++;
				Monitor.PulseAll (gate);
			}
		}

		void OnToast (string text)
		{
			lock (gate)
				toasts.Add (text);
			Note ("toast: " + text);
		}

		// The device's SMS app opened with the message, shown as a toast is.
		void OnSms (Xamarin.Essentials.SmsMessage message) => Note ($"sms to {string.Join (", ", message.Recipients)}: {message.Body}");

		void Note (string note)
		{
			lock (gate)
				notes.Add (note);
			if (!stopped)
				queue.Post (() => { });
		}

		// Script the app runs in a web page: noted as toasts are.
		void OnScript (string script) => Note ("script: " + script);

		void ThrowIfStopped ()
		{
			if (crash != null)
				throw new InvalidOperationException ("the app crashed: " + crash.Message, crash);
			if (stopped)
				throw new InvalidOperationException ("the app has ended");
		}

		static void Answer (Screen screen, string button)
		{
			if (screen.Dialog == null)
				throw new Missing ("no dialog is open");
			var match = screen.Dialog.Buttons.FirstOrDefault (b => string.Equals (b?.Trim (), button.Trim (), StringComparison.OrdinalIgnoreCase))
				?? throw new Missing ($"no button \"{button}\"; the dialog has: {string.Join (", ", screen.Dialog.Buttons)}");
			screen.Dialog.Answer (match);
		}

		// Exact key first, then exact text, then the first that contains it.
		static Item Find (IEnumerable<Item> items, string text, string none)
		{
			var list = items.ToList ();
			return list.FirstOrDefault (i => string.Equals (i.Key, text, StringComparison.OrdinalIgnoreCase))
				?? list.FirstOrDefault (i => string.Equals (i.Text, text, StringComparison.OrdinalIgnoreCase))
				?? list.FirstOrDefault (i => (i.Key ?? i.Text).IndexOf (text, StringComparison.OrdinalIgnoreCase) >= 0)
				?? throw new Missing ($"{none} named \"{text}\"; the screen:\n" + string.Join ("\n", list.Where (i => !i.Hidden).Select (i => i.Text)));
		}

		// An entry or picker by number (#n or n), placeholder or title, or AutomationId.
		static T Select<T> (List<T> views, string name, string kind) where T : VisualElement
		{
			return views.Where ((v, i) => Names (v, i).Any (n => string.Equals (n, name?.Trim (), StringComparison.OrdinalIgnoreCase))).FirstOrDefault ()
				?? throw new Missing ($"no {kind} \"{name}\" on the screen ({views.Count} there)");
		}

		static IEnumerable<string> Names (VisualElement view, int index)
		{
			yield return "#" + (index + 1);
			yield return (index + 1).ToString ();
			yield return view.AutomationId;
			yield return (view as InputView)?.Placeholder ?? (view as Picker)?.Title;
			if (view is DatePicker)
				yield return "date";
			if (view is TimePicker)
				yield return "time";
		}

		// "<name> <value>": the longest leading words (or a "quoted" name) that name a view.
		static (string, string) Split<T> (string rest, List<T> views) where T : VisualElement
		{
			if (rest.StartsWith ("\"")) {
				int end = rest.IndexOf ('"', 1);
				if (end > 0)
					return (rest.Substring (1, end - 1), rest.Substring (end + 1).Trim ());
			}
			var words = rest.Split (' ');
			for (int k = words.Length; k > 0; k--) {
				var name = string.Join (" ", words.Take (k));
				if (views.Where ((v, i) => Names (v, i).Any (n => string.Equals (n, name, StringComparison.OrdinalIgnoreCase))).Any ())
					return (name, string.Join (" ", words.Skip (k)));
			}
			return (words [0], string.Join (" ", words.Skip (1)));
		}
	}
}
