// Stand-in for Xamarin.Forms' Android platform assembly (Xamarin.Forms.Platform.Android): compile
// surface only, for the MainActivity that 003 expects (map android.md 2.3). Bodies are minimal for
// now: Forms.Init sets up nothing and LoadApplication only keeps the application.

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		Xamarin.Forms.Application application;

		protected void LoadApplication (Xamarin.Forms.Application application)
		{
			this.application = application;
		}
	}
}

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static void Init (global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
		}
	}
}
