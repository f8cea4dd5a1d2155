// Stand-in for the other apps installed on the device and Android's activity manager between
// them: an intent is answered by the app registered for its action (the PAX bridge, the print
// app, the customer-display apps, the store; Devices/IntentApps.cs), a launch intent by an
// installed package, an intent for an activity class of this app by that activity. The answer to
// StartActivityForResult is computed on another thread and delivered later through the asking
// activity's OnActivityResult, on the SynchronizationContext of the thread that asked (the main
// queue), never inside the call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
	public static class OtherApps
	{
		static readonly object gate = new object ();
		static readonly Dictionary<string, Func<Intent, Intent>> apps = new Dictionary<string, Func<Intent, Intent>> ();
		static readonly HashSet<string> packages = new HashSet<string> ();
		static readonly List<WeakReference<Activity>> created = new List<WeakReference<Activity>> ();

		static OtherApps ()
		{
			Devices.IntentApps.Install ();
		}

		internal static Android.Content.PM.PackageManager PackageManager { get; } = new InstalledPackages ();

		/// <summary>
		/// Installs an app answering intents with this action: answer gets the intent and returns
		/// the result data (Result.Ok) or null (Result.Canceled). It runs on a worker thread.
		/// Replaces an app registered before for the action.
		/// </summary>
		public static void Register (string action, Func<Intent, Intent> answer)
		{
			lock (gate)
				apps [action] = answer;
		}

		/// <summary>
		/// Installs a package that can be launched (PackageManager.GetLaunchIntentForPackage).
		/// </summary>
		public static void InstallPackage (string packageName)
		{
			lock (gate)
				packages.Add (packageName);
		}

		internal static void Created (Activity activity)
		{
			lock (gate)
				created.Add (new WeakReference<Activity> (activity));
		}

		internal static void Start (Intent intent, Activity caller, int? requestCode)
		{
			if (intent.ComponentType != null) {
				bool running;
				lock (gate)
					running = created.Any (r => r.TryGetTarget (out var a) && intent.ComponentType.IsInstanceOfType (a));
				DeviceLog.Write ("app", running ? "to front" : "not running", intent.ToString ());
				return;
			}
			if (intent.Package != null) {
				DeviceLog.Write ("app", "launch", intent.Package);
				return;
			}
			Func<Intent, Intent> answer;
			lock (gate)
				apps.TryGetValue (intent.Action ?? "", out answer);
			if (answer == null) {
				DeviceLog.Write ("intent", "no app", intent.ToString ());
				throw new ActivityNotFoundException ("No Activity found to handle Intent { " + intent + " }");
			}
			var context = SynchronizationContext.Current;
			Task.Run (() => {
				Intent data = null;
				try {
					data = answer (intent);
				} catch (Exception e) {
					DeviceLog.Write ("intent", "app failed", intent.Action + ": " + e.Message);
				}
				if (caller == null || requestCode == null)
					return;
				Action deliver = () => caller.DeliverResult (requestCode.Value, data == null ? Result.Canceled : Result.Ok, data);
				if (context != null)
					context.Post (_ => deliver (), null);
				else
					deliver ();
			});
		}

		sealed class InstalledPackages : Android.Content.PM.PackageManager
		{
			public override Intent GetLaunchIntentForPackage (string packageName)
			{
				lock (gate)
					if (!packages.Contains (packageName))
						return null;
				return new Intent ("android.intent.action.MAIN") { Package = packageName };
			}
		}
	}
}
