// Stand-in hook, no Android API: what the device's stand-ins were sent (printers, customer
// displays, cash drawers, the second screen, toasts, intents to other apps and their answers),
// kept in order for the host to show and tests to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.StandIn
{
	public sealed class DeviceLogEntry
	{
		internal DeviceLogEntry (string device, string action, string text, string format)
		{
			Device = device;
			Action = action;
			Text = text;
			Format = format;
		}

		/// <summary>
		/// Which stand-in: "elo-printer", "elo-display", "elo-drawer", "star-printer",
		/// "star-drawer", "bt-printer", "bt-drawer", "second-screen", "toast", "intent", "poslink",
		/// "pax-printer", "pax-drawer", "print-app", "vfd", "vice-vfd", "store", "app".
		/// </summary>
		public string Device { get; }

		/// <summary>
		/// What happened: "print" (one printed line), "cut", "open", "line 1", "show", ...
		/// </summary>
		public string Action { get; }

		public string Text { get; }

		/// <summary>
		/// For a printed line, how it was printed (e.g. "center bold 14x14"); else null.
		/// </summary>
		public string Format { get; }

		public override string ToString () => $"[{Device}] {Action}" + (Text == null ? "" : " " + Text) + (Format == null ? "" : "  (" + Format + ")");
	}

	public static class DeviceLog
	{
		static readonly object gate = new object ();
		static readonly List<DeviceLogEntry> entries = new List<DeviceLogEntry> ();

		/// <summary>
		/// Raised on the thread that wrote the entry.
		/// </summary>
		public static event Action<DeviceLogEntry> Written;

		public static IReadOnlyList<DeviceLogEntry> Entries {
			get {
				lock (gate)
					return entries.ToArray ();
			}
		}

		/// <summary>
		/// The texts one device printed or showed with one action, in order.
		/// </summary>
		public static IReadOnlyList<string> Texts (string device, string action = "print") =>
			Entries.Where (e => e.Device == device && e.Action == action).Select (e => e.Text).ToArray ();

		public static void Clear ()
		{
			lock (gate)
				entries.Clear ();
		}

		public static void Write (string device, string action, string text = null, string format = null)
		{
			var entry = new DeviceLogEntry (device, action, text, format);
			lock (gate)
				entries.Add (entry);
			Written?.Invoke (entry);
		}
	}
}
