// Stand-in for the Java side of the Obsalin peripherals SDK (001) on an Elo PayPoint: the device
// manager and inventory (a printer, a two-line customer display and a cash drawer, all present),
// the printer, the customer display (CFD) and the cash drawer. Only the Java methods that 003's
// EloPaypointService reaches through 001 are here. Each records into DeviceLog: printed lines with
// their alignment, boldness and font size ("elo-printer"), display lines ("elo-display"), drawer
// opens ("elo-drawer").

namespace Android.StandIn.Devices
{
	/// <summary>
	/// com/obsalin/device/DeviceManager.
	/// </summary>
	public sealed class ObsalinDeviceManager : JavaObject
	{
		static readonly ObsalinDeviceManager instance = new ObsalinDeviceManager ();
		static readonly ObsalinInventory inventory = new ObsalinInventory ();

		readonly ObsalinPrinter printer = new ObsalinPrinter ();
		readonly ObsalinCfd cfd = new ObsalinCfd ();
		readonly ObsalinCashDrawer cashDrawer = new ObsalinCashDrawer ();

		ObsalinDeviceManager ()
			: base ("com/obsalin/device/DeviceManager")
		{
		}

		public static ObsalinInventory GetInventory (object context) => inventory;

		public static ObsalinDeviceManager GetInstance (object context) => instance;

		public ObsalinPrinter GetPrinter () => printer;

		/// <summary>
		/// The same printer, at the given baud rate.
		/// </summary>
		public ObsalinPrinter GetPrinter (int baudRate) => printer;

		public ObsalinCfd GetCfd () => cfd;

		public ObsalinCashDrawer GetCashDrawer () => cashDrawer;
	}

	/// <summary>
	/// com/obsalin/device/inventory/Inventory.
	/// </summary>
	public sealed class ObsalinInventory : JavaObject
	{
		internal ObsalinInventory ()
			: base ("com/obsalin/device/inventory/Inventory")
		{
		}

		public bool HasPrinter () => true;

		public bool HasCfd () => true;

		public bool HasCashDrawer () => true;

		public JavaEnum GetPrinterConnectionType () => JavaVM.EnumConstant ("com/obsalin/device/enums/ConnectionType", "USB");

		public object GetPrinterDeviceType () => "PAYPOINT_REFRESH";
	}

	/// <summary>
	/// com/obsalin/device/peripherals/Printer: each Print is one line, with the settings made
	/// before it.
	/// </summary>
	public sealed class ObsalinPrinter : JavaObject
	{
		string alignment = "LEFT";
		bool bold;
		string fontSize = "default size";

		internal ObsalinPrinter ()
			: base ("com/obsalin/device/peripherals/Printer")
		{
		}

		public void Print (string text) => DeviceLog.Write ("elo-printer", "print", text, Format ());

		public void SetAlignment (JavaEnum alignment) => this.alignment = alignment.Name;

		public void SetBold (bool bold) => this.bold = bold;

		public void SetFontSize (int width, int height) => fontSize = width + "x" + height;

		public void PrintBarcode (string data, bool showText, int width, int height) =>
			DeviceLog.Write ("elo-printer", "barcode", data, Format () + $" {width}x{height}" + (showText ? " with text" : ""));

		public void Feed (int lines) => DeviceLog.Write ("elo-printer", "feed", lines.ToString ());

		string Format () => alignment.ToLowerInvariant () + (bold ? " bold " : " ") + fontSize;
	}

	/// <summary>
	/// com/obsalin/device/peripherals/CFD: a two-line customer display.
	/// </summary>
	public sealed class ObsalinCfd : JavaObject
	{
		internal ObsalinCfd ()
			: base ("com/obsalin/device/peripherals/CFD")
		{
		}

		public void SetEnabled (bool enabled) => DeviceLog.Write ("elo-display", enabled ? "on" : "off");

		public void Clear () => DeviceLog.Write ("elo-display", "clear");

		public void SetLine (int line, string text) => DeviceLog.Write ("elo-display", "line " + line, text);

		public int GetLineCount () => 2;
	}

	/// <summary>
	/// com/obsalin/device/peripherals/CashDrawer.
	/// </summary>
	public sealed class ObsalinCashDrawer : JavaObject
	{
		internal ObsalinCashDrawer ()
			: base ("com/obsalin/device/peripherals/CashDrawer")
		{
		}

		public void Open () => DeviceLog.Write ("elo-drawer", "open");

		public bool IsOpen () => false;
	}
}
