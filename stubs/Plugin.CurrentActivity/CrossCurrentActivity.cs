// Stand-in for the Plugin.CurrentActivity package: compile surface only, written from the callers
// in 003 (CrossCurrentActivity.Current.Activity) and the MainActivity it expects (Init). Init keeps
// the activity it is given; Activity is null until then.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
	public interface ICurrentActivity
	{
		Activity Activity { get; }

		void Init (Activity activity, Bundle bundle);
	}

	public static class CrossCurrentActivity
	{
		public static ICurrentActivity Current { get; } = new CurrentActivityImplementation ();
	}

	class CurrentActivityImplementation : ICurrentActivity
	{
		public Activity Activity { get; private set; }

		public void Init (Activity activity, Bundle bundle)
		{
			Activity = activity;
		}
	}
}
