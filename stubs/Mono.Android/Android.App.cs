// Stand-in for the Android platform (Mono.Android), namespaces Android.App, Android.Content,
// Android.Content.PM, Android.OS and Android.Net: compile surface only. Written from the callers in
// 003 (and the MainActivity that 003 expects); only the members they use. Bodies are minimal:
// starting activities and services does nothing yet, and lookups return null.
using System;
using System.Collections.Generic;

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

	public class Activity : Android.Content.Context
	{
		protected virtual void OnCreate (Android.OS.Bundle savedInstanceState)
		{
		}

		protected virtual void OnActivityResult (int requestCode, Result resultCode, Android.Content.Intent data)
		{
		}

		public virtual void StartActivityForResult (Android.Content.Intent intent, int requestCode)
		{
		}
	}

	public class Dialog : Java.Lang.Object
	{
		public Dialog (Android.Content.Context context)
		{
		}

		protected virtual void OnCreate (Android.OS.Bundle savedInstanceState)
		{
		}

		public virtual void SetContentView (int layoutResID)
		{
		}

		public virtual Android.Views.View FindViewById (int id) => null;

		public virtual void Show ()
		{
		}

		public virtual void Dismiss ()
		{
		}
	}

	public class Presentation : Dialog
	{
		public Presentation (Android.Content.Context outerContext, Android.Views.Display display)
			: base (outerContext)
		{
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

	public abstract class Context : Java.Lang.Object
	{
		public const string MediaRouterService = "media_router";

		public virtual Android.Content.PM.PackageManager PackageManager => null;

		public virtual void StartActivity (Intent intent)
		{
		}

		public virtual Java.Lang.Object GetSystemService (string name) => null;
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
