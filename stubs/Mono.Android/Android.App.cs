// Stand-in for the Android platform (Mono.Android), namespaces Android.App, Android.Content,
// Android.Content.PM, Android.OS and Android.Net. Written from the callers in 003 (and the
// MainActivity that 003 expects); only the members they use. An intent goes to the other apps of
// StandIn/OtherApps.cs (an activity result comes back later, on the starting thread's
// SynchronizationContext); the media router service is the one of the second screen; a
// Presentation shows on that screen and is recorded into DeviceLog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
	}

	public class Application : Android.Content.Context
	{
		/// <summary>
		/// The application-wide context.
		/// </summary>
		public static Android.Content.Context Context { get; set; }
	}

	public partial class Activity : Android.Content.Context
	{
		/// <summary>
		/// Marks the activity as running (StartActivity of an intent for its class brings it to
		/// front).
		/// </summary>
		protected virtual void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			OtherApps.Created (this);
		}

		protected virtual void OnActivityResult (int requestCode, Result resultCode, Android.Content.Intent data)
		{
		}

		/// <summary>
		/// Starts the app that answers the intent's action; its answer comes later through
		/// OnActivityResult. With no such app: ActivityNotFoundException.
		/// </summary>
		public virtual void StartActivityForResult (Android.Content.Intent intent, int requestCode)
		{
			OtherApps.Start (intent, this, requestCode);
		}

		internal void DeliverResult (int requestCode, Result resultCode, Android.Content.Intent data)
		{
			OnActivityResult (requestCode, resultCode, data);
		}
	}

	public class Dialog : Java.Lang.Object
	{
		bool created;

		public Dialog (Android.Content.Context context)
		{
		}

		internal IList<Android.Views.View> Content { get; private set; } = new Android.Views.View [0];

		protected virtual void OnCreate (Android.OS.Bundle savedInstanceState)
		{
		}

		/// <summary>
		/// The views of the layout that the app ships (res/layout/*.xml beside it; none for an
		/// unknown layout).
		/// </summary>
		public virtual void SetContentView (int layoutResID)
		{
			Content = AppResources.Inflate (layoutResID);
		}

		public virtual Android.Views.View FindViewById (int id) => Content.FirstOrDefault (v => v.Id == id);

		/// <summary>
		/// The first Show runs OnCreate.
		/// </summary>
		public virtual void Show ()
		{
			if (!created) {
				created = true;
				OnCreate (null);
			}
		}

		public virtual void Dismiss ()
		{
		}
	}

	/// <summary>
	/// Shown on its display, the device's second screen: each Show and Dismiss is recorded into
	/// DeviceLog ("second-screen") with the texts and images of its views.
	/// </summary>
	public class Presentation : Dialog
	{
		public Presentation (Android.Content.Context outerContext, Android.Views.Display display)
			: base (outerContext)
		{
		}

		public override void Show ()
		{
			base.Show ();
			DeviceLog.Write ("second-screen", "show", string.Join (" | ", Content.Select (v => v.Describe ())));
		}

		public override void Dismiss ()
		{
			base.Dismiss ();
			DeviceLog.Write ("second-screen", "dismiss");
		}
	}
}

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		ReorderToFront = 0x00020000,
		NewTask = 0x10000000,
	}

	public abstract partial class Context : Java.Lang.Object
	{
		public const string MediaRouterService = "media_router";

		public virtual Android.Content.PM.PackageManager PackageManager => OtherApps.PackageManager;

		/// <summary>
		/// Starts the app that answers the intent (see Activity.StartActivityForResult), with no
		/// result.
		/// </summary>
		public virtual void StartActivity (Intent intent)
		{
			OtherApps.Start (intent, null, null);
		}

		/// <summary>
		/// The media router (of the second screen), the notification manager; null for other services.
		/// </summary>
		public virtual Java.Lang.Object GetSystemService (string name) => name == MediaRouterService ? Android.Media.MediaRouter.Instance : name == NotificationService ? Android.App.NotificationManager.Instance : (Java.Lang.Object) null;
	}

	/// <summary>
	/// No installed app answers the intent.
	/// </summary>
	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException (string message)
			: base (message)
		{
		}
	}

	/// <summary>
	/// Keeps what callers put in, so the intent can be read back.
	/// </summary>
	public class Intent : Java.Lang.Object
	{
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ExtraText = "android.intent.extra.TEXT";

		string action;
		string type;
		ActivityFlags flags;
		Android.Net.Uri data;
		Type component;
		readonly Dictionary<string, string> extras = new Dictionary<string, string> ();

		public Intent ()
		{
		}

		public Intent (string action)
		{
			this.action = action;
		}

		public Intent (Context packageContext, Type type)
		{
			component = type;
		}

		public virtual Intent SetAction (string action)
		{
			this.action = action;
			return this;
		}

		public virtual Intent SetType (string type)
		{
			this.type = type;
			return this;
		}

		public virtual Intent SetData (Android.Net.Uri data)
		{
			this.data = data;
			return this;
		}

		public virtual Intent AddFlags (ActivityFlags flags)
		{
			this.flags |= flags;
			return this;
		}

		public virtual Intent PutExtra (string name, string value)
		{
			extras [name] = value;
			return this;
		}

		public virtual string GetStringExtra (string name)
		{
			string value;
			return extras.TryGetValue (name, out value) ? value : null;
		}

		public virtual string Action => action;

		public virtual Android.Net.Uri Data => data;

		internal string Package { get; set; }

		internal Type ComponentType => component;

		public override string ToString ()
		{
			var what = component != null ? component.Name : action;
			if (Package != null)
				what += " " + Package;
			if (type != null)
				what += " type " + type;
			if (data != null)
				what += " data " + data;
			if (flags != 0)
				what += " flags " + flags;
			foreach (var extra in extras)
				what += $" {extra.Key}={extra.Value}";
			return what;
		}
	}
}

namespace Android.Content.PM
{
	public abstract class PackageManager : Java.Lang.Object
	{
		public abstract Android.Content.Intent GetLaunchIntentForPackage (string packageName);
	}
}

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string uriString;

		Uri (string uriString)
		{
			this.uriString = uriString;
		}

		public static Uri Parse (string uriString) => new Uri (uriString);

		public override string ToString () => uriString;
	}
}
