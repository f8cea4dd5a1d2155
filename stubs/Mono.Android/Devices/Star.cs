// Stand-in for the Java side of the Star Micronics SDKs (004 StarIO, 005 StarIO Extension) with one
// Star printer paired over Bluetooth and a cash drawer on its peripheral port: SearchPrinter finds
// it on "BT:", GetPort opens it, its status is online, WritePort takes StarPRNT bytes and
// ReleasePort closes it; the command builder turns the appends into those bytes. Only the Java
// methods that 003's StarMicronicService reaches are here. The port records into DeviceLog what
// the bytes do: printed lines and cuts ("star-printer"), drawer pulses ("star-drawer").
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Android.StandIn.Devices
{
	/// <summary>
	/// com/mivadex/stario/StarIOPort: the static search/open/release, and an open port.
	/// </summary>
	public sealed class StarPort : JavaObject
	{
		public const string PairedPortName = "BT:Star Micronics";

		readonly string portName, portSettings;

		StarPort (string portName, string portSettings)
			: base ("com/mivadex/stario/StarIOPort")
		{
			this.portName = portName;
			this.portSettings = portSettings;
		}

		/// <summary>
		/// The printers found for a target ("BT:", "TCP:", "USB:" ...): the paired one for "BT:".
		/// </summary>
		public static List<object> SearchPrinter (string target)
		{
			var found = new List<object> ();
			if (PairedPortName.StartsWith (target))
				found.Add (new StarPortInfo (PairedPortName));
			return found;
		}

		public static List<object> SearchPrinter (string target, object context) => SearchPrinter (target);

		public static StarPort GetPort (string portName, string portSettings, int timeoutMillis)
		{
			if (portName != PairedPortName)
				throw new IOException ("Failed to open port " + portName);
			DeviceLog.Write ("star-printer", "port open", portName, portSettings);
			return new StarPort (portName, portSettings);
		}

		public static StarPort GetPort (string portName, string portSettings, int timeoutMillis, object context) =>
			GetPort (portName, portSettings, timeoutMillis);

		public static void ReleasePort (object port)
		{
			if (port != null)
				DeviceLog.Write ("star-printer", "port release", ((StarPort) port).portName);
		}

		public string GetPortName () => portName;

		public string GetPortSettings () => portSettings;

		public JavaObject BeginCheckedBlock () => Status ();

		public JavaObject EndCheckedBlock () => Status ();

		public JavaObject RetreiveStatus () => Status ();

		public void SetEndCheckedBlockTimeoutMillis (int timeoutMillis)
		{
		}

		public int ReadPort (byte[] buffer, int offset, int size) => 0;

		/// <summary>
		/// Text up to LF is a printed line; ESC d n cuts (0/2 full, 1/3 partial); BEL pulses
		/// drawer 1 and SUB drawer 2; ESC @ (initialize) is dropped.
		/// </summary>
		public void WritePort (byte[] data, int offset, int size)
		{
			var line = new List<byte> ();
			for (int i = offset; i < offset + size; i++) {
				var b = data [i];
				if (b == 0x1B && i + 2 < offset + size && data [i + 1] == (byte) 'd') {
					DeviceLog.Write ("star-printer", "cut", data [i + 2] % 2 == 1 ? "partial" : "full");
					i += 2;
				} else if (b == 0x1B && i + 1 < offset + size && data [i + 1] == (byte) '@') {
					i += 1;
				} else if (b == 0x07 || b == 0x1A) {
					DeviceLog.Write ("star-drawer", "open", b == 0x07 ? "drawer 1" : "drawer 2");
				} else if (b == 0x0A) {
					DeviceLog.Write ("star-printer", "print", Encoding.UTF8.GetString (line.ToArray ()));
					line.Clear ();
				} else {
					line.Add (b);
				}
			}
			if (line.Count > 0)
				DeviceLog.Write ("star-printer", "print", Encoding.UTF8.GetString (line.ToArray ()));
		}

		// com/mivadex/stario/StarPrinterStatus, read by 004 through its fields: online and ready.
		static JavaObject Status ()
		{
			var status = new JavaObject ("com/mivadex/stario/StarPrinterStatus");
			status.Fields ["offline"] = false;
			return status;
		}
	}

	/// <summary>
	/// com/mivadex/stario/PortInfo.
	/// </summary>
	public sealed class StarPortInfo : JavaObject
	{
		readonly string portName;

		internal StarPortInfo (string portName)
			: base ("com/mivadex/stario/PortInfo")
		{
			this.portName = portName;
		}

		public string GetPortName () => portName;
	}

	/// <summary>
	/// com/mivadex/starioextension/StarIoExt.
	/// </summary>
	public static class StarIoExt
	{
		public static StarCommandBuilder CreateCommandBuilder (JavaEnum emulation) => new StarCommandBuilder (emulation.Name);
	}

	/// <summary>
	/// The StarPRNT command builder (com/mivadex/starioextension/ICommandBuilder): the bytes of
	/// each append, in order.
	/// </summary>
	public sealed class StarCommandBuilder : JavaObject
	{
		readonly MemoryStream commands = new MemoryStream ();

		internal StarCommandBuilder (string emulation)
			: base ("com/mivadex/starioextension/StarPRNTBuilder")
		{
			Emulation = emulation;
		}

		public string Emulation { get; }

		public void BeginDocument () => Append (0x1B, (byte) '@');

		public void EndDocument ()
		{
		}

		public void AppendRaw (byte[] data) => Append (data);

		public void AppendLineFeed () => Append (0x0A);

		public void AppendCutPaper (JavaEnum action)
		{
			switch (action.Name) {
			case "FullCut": Append (0x1B, (byte) 'd', 0); break;
			case "PartialCut": Append (0x1B, (byte) 'd', 1); break;
			case "FullCutWithFeed": Append (0x1B, (byte) 'd', 2); break;
			default: Append (0x1B, (byte) 'd', 3); break;
			}
		}

		public void AppendPeripheral (JavaEnum channel) => Append (channel.Name == "No2" ? (byte) 0x1A : (byte) 0x07);

		public byte[] GetCommands () => commands.ToArray ();

		void Append (params byte[] data) => commands.Write (data, 0, data.Length);
	}
}
