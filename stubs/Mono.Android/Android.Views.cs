// Stand-in for the Android platform (Mono.Android), namespaces Android.Views, Android.Widget and
// Android.Media. Written from the callers in 003; only the members they use. A shown toast raises
// Toast.Shown and is recorded into DeviceLog ("toast"); the media router's live-video route has a
// presentation display, the device's second screen (an HP customer-facing screen); views keep what
// is set on them (an image view is shown by its drawable's name in the app's R.txt).
using Android.StandIn;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public int Id { get; set; }

		internal virtual string Describe () => "#" + Id;
	}

	public class Display : Java.Lang.Object
	{
		internal Display (string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class Toast : Java.Lang.Object
	{
		/// <summary>
		/// Raised with the text of each toast shown: the host prints it, tests read it.
		/// </summary>
		public static event System.Action<string> Shown;

		string text;

		public static Toast MakeText (Android.Content.Context context, string text, ToastLength duration) => new Toast { text = text };

		public virtual void Show ()
		{
			DeviceLog.Write ("toast", "show", text);
			Shown?.Invoke (text);
		}
	}

	public class TextView : Android.Views.View
	{
		public string Text { get; set; }

		internal override string Describe () => "\"" + Text + "\"";
	}

	public class ImageView : Android.Views.View
	{
		int resId;

		public virtual void SetImageResource (int resId)
		{
			this.resId = resId;
		}

		internal override string Describe () => "image " + AppResources.Name (resId);
	}
}

namespace Android.Media
{
	[System.Flags]
	public enum MediaRouteType
	{
		LiveVideo = 2,
	}

	public class MediaRouter : Java.Lang.Object
	{
		internal static MediaRouter Instance { get; } = new MediaRouter ();

		readonly RouteInfo liveVideo = new RouteInfo (new Android.Views.Display ("HP second screen"));

		MediaRouter ()
		{
		}

		public virtual RouteInfo GetSelectedRoute (MediaRouteType type) => (type & MediaRouteType.LiveVideo) != 0 ? liveVideo : null;

		public class RouteInfo : Java.Lang.Object
		{
			readonly Android.Views.Display display;

			internal RouteInfo (Android.Views.Display display)
			{
				this.display = display;
			}

			public virtual Android.Views.Display PresentationDisplay => display;
		}
	}
}
