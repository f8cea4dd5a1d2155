// Stand-in for the app's layout resources (Resources/layout/*.xml, which the first commit does not
// have): what views a layout id inflates to, as the app's head declares them, e.g.
//   Layouts.Define (Resource.Layout.HpDisplayPalette, () => new View [] {
//       new TextView { Id = Resource.Id.HpCFDCompanyText }, ..., new ImageView { Id = Resource.Id.HpCFDImage } });
using System;
using System.Collections.Generic;
using Android.Views;

namespace Android.StandIn
{
	public static class Layouts
	{
		static readonly Dictionary<int, Func<View []>> layouts = new Dictionary<int, Func<View []>> ();

		/// <summary>
		/// Declares a layout: inflate makes new views for it, each with its Id.
		/// </summary>
		public static void Define (int layoutResId, Func<View []> inflate)
		{
			lock (layouts)
				layouts [layoutResId] = inflate;
		}

		internal static IList<View> Inflate (int layoutResId)
		{
			Func<View []> inflate;
			lock (layouts)
				layouts.TryGetValue (layoutResId, out inflate);
			if (inflate == null) {
				DeviceLog.Write ("app", "no layout", "#" + layoutResId + " (declare it with Android.StandIn.Layouts.Define)");
				return new View [0];
			}
			return inflate ();
		}
	}
}
