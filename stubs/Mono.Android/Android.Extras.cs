// Stand-in for the Android platform (Mono.Android): the members that 003's DeviceInfo (toasts aside)
// calls, written from those callers; only what they use. Finishing an activity is recorded into
// DeviceLog ("app"; FormsAppCompatActivity then ends the app's main queue); a notification is
// recorded into DeviceLog ("notification"); the device's ANDROID_ID is a fixed 16-hex-digit value;
// the app's external files folder is "external" (plus the type) under the app-data folder
// (Environment.SpecialFolder.ApplicationData, where 003 keeps its files), created when asked for.
using System;
using System.IO;
using Android.StandIn;

namespace Android.App
{
	public partial class Activity
	{
		public virtual void Finish ()
		{
			DeviceLog.Write ("app", "finish", GetType ().Name);
		}
	}

	public class Notification : Java.Lang.Object
	{
		string title, text;

		public class Builder : Java.Lang.Object
		{
			readonly Notification notification = new Notification ();

			public Builder (Android.Content.Context context)
			{
			}

			public virtual Builder SetContentTitle (string title)
			{
				notification.title = title;
				return this;
			}

			public virtual Builder SetContentText (string text)
			{
				notification.text = text;
				return this;
			}

			public virtual Builder SetSmallIcon (int icon) => this;

			public virtual Notification Build () => notification;
		}

		internal string Describe () => string.IsNullOrEmpty (title) ? text : title + ": " + text;
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal static NotificationManager Instance { get; } = new NotificationManager ();

		NotificationManager ()
		{
		}

		public virtual void Notify (int id, Notification notification)
		{
			DeviceLog.Write ("notification", "show", notification.Describe ());
		}
	}
}

namespace Android.Content
{
	public partial class Context
	{
		public const string NotificationService = "notification";

		public virtual ContentResolver ContentResolver => ContentResolver.Instance;

		public virtual Java.IO.File GetExternalFilesDir (string type)
		{
			var path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), "external", type ?? "");
			Directory.CreateDirectory (path);
			return new Java.IO.File (path);
		}
	}

	public class ContentResolver : Java.Lang.Object
	{
		internal static ContentResolver Instance { get; } = new ContentResolver ();

		ContentResolver ()
		{
		}
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			/// <summary>
			/// The device's ANDROID_ID for AndroidId; null for other settings.
			/// </summary>
			public static string GetString (Android.Content.ContentResolver resolver, string name) => name == AndroidId ? "5f3c9a1e7b2d4086" : null;
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File (string pathname)
		{
			AbsolutePath = Path.GetFullPath (pathname);
		}

		public virtual string AbsolutePath { get; }
	}
}
