// Stand-in for the app's packaged resources (the APK's resources.arsc and res/): what the app's build
// copies beside it under res/, aapt's R.txt ("int <type> <name> <id>" a line) and the layout files
// named as aapt knows them (res/layout/<name>.xml). A layout inflates to new views for its elements
// that have an android:id ("@+id/<name>"): TextView, ImageView, else a plain View.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Views;

namespace Android.StandIn
{
	static class AppResources
	{
		static readonly string dir = Path.Combine (AppContext.BaseDirectory, "res");
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		static readonly Lazy<Dictionary<int, (string Type, string Name)>> ids = new Lazy<Dictionary<int, (string, string)>> (() =>
			File.ReadLines (Path.Combine (dir, "R.txt")).Select (line => line.Split (' ')).Where (f => f [0] == "int")
				.ToDictionary (f => Convert.ToInt32 (f [3], 16), f => (f [1], f [2])));

		/// <summary>
		/// The resource's name in R.txt, e.g. "qr_code" for a drawable.
		/// </summary>
		internal static string Name (int resId) => ids.Value.TryGetValue (resId, out var res) ? res.Name : "#" + resId;

		internal static IList<View> Inflate (int layoutResId)
		{
			if (!ids.Value.TryGetValue (layoutResId, out var layout) || layout.Type != "layout") {
				DeviceLog.Write ("app", "no layout", "#" + layoutResId);
				return new View [0];
			}
			var byName = ids.Value.Where (r => r.Value.Type == "id").ToDictionary (r => r.Value.Name, r => r.Key);
			return XDocument.Load (Path.Combine (dir, "layout", layout.Name + ".xml")).Descendants ()
				.Where (e => e.Attribute (android + "id") != null)
				.Select (e => {
					var view = e.Name.LocalName == "TextView" ? new Android.Widget.TextView () : e.Name.LocalName == "ImageView" ? new Android.Widget.ImageView () : new View ();
					view.Id = byName [e.Attribute (android + "id").Value.Split ('/') [1]];
					return view;
				}).ToList ();
		}
	}
}
