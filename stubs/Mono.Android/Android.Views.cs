// Stand-in for the Android platform (Mono.Android), namespaces Android.Views, Android.Widget and
// Android.Media: compile surface only. Written from the callers in 003; only the members they use.
// Bodies are minimal: toasts show nothing, and no media route or display is found yet.

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
	}

	public class Display : Java.Lang.Object
	{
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
		public static Toast MakeText (Android.Content.Context context, string text, ToastLength duration) => new Toast ();

		public virtual void Show ()
		{
		}
	}

	public class TextView : Android.Views.View
	{
		public string Text { get; set; }
	}

	public class ImageView : Android.Views.View
	{
		public virtual void SetImageResource (int resId)
		{
		}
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
		public virtual RouteInfo GetSelectedRoute (MediaRouteType type) => null;

		public class RouteInfo : Java.Lang.Object
		{
			public virtual Android.Views.Display PresentationDisplay => null;
		}
	}
}
