// Stand-in for the other apps on the device that 003 starts through intents (OtherApps): the PAX
// POSLink bridge ("com.prinozo.paxrequest", PoslinkBridge.cs), the print app taking ACTION_SEND
// text, the customer-display apps "com.prinozo.displaylcd" (two lines "top|bottom") and
// "com.prinozo.displayvicelcd" (JSON), and the store opened by ACTION_VIEW. Each records what it
// got into DeviceLog; none gives a result back (Result.Canceled) except the PAX bridge.
namespace Android.StandIn.Devices
{
	static class IntentApps
	{
		const string ExtraText = "android.intent.extra.TEXT";

		internal static void Install ()
		{
			OtherApps.Register (PoslinkBridge.Action, PoslinkBridge.Answer);
			OtherApps.Register ("android.intent.action.SEND", intent => {
				DeviceLog.Write ("print-app", "print", intent.GetStringExtra (ExtraText));
				return null;
			});
			OtherApps.Register ("com.prinozo.displaylcd", intent => {
				var lines = (intent.GetStringExtra (ExtraText) ?? "").Split (new [] { '|' }, 2);
				DeviceLog.Write ("vfd", "line 1", lines [0]);
				DeviceLog.Write ("vfd", "line 2", lines.Length > 1 ? lines [1] : "");
				return null;
			});
			OtherApps.Register ("com.prinozo.displayvicelcd", intent => {
				DeviceLog.Write ("vice-vfd", "show", intent.GetStringExtra (ExtraText));
				return null;
			});
			OtherApps.Register ("android.intent.action.VIEW", intent => {
				DeviceLog.Write ("store", "open", intent.Data?.ToString ());
				return null;
			});
		}
	}
}
