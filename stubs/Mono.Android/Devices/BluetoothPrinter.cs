// Stand-in for the Bluetooth receipt printer paired with the device (the POSX printer that 003's
// PosxService finds among the bonded devices by "printer" in its name), with a cash drawer behind
// it. What is written to its socket is recorded into DeviceLog: text lines ("bt-printer") and the
// drawer kick DLE DC4 or ESC p ("bt-drawer"); other control bytes are dropped.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Android.StandIn.Devices
{
	public static class BluetoothPrinter
	{
		public const string Name = "InnerPrinter";

		/// <summary>
		/// Every byte the printer received, in order.
		/// </summary>
		public static byte[] Received {
			get {
				lock (received)
					return received.ToArray ();
			}
		}

		static readonly MemoryStream received = new MemoryStream ();

		internal static Stream OpenStream () => new PrinterStream ();

		sealed class PrinterStream : Stream
		{
			readonly List<byte> line = new List<byte> ();

			public override bool CanRead => false;
			public override bool CanSeek => false;
			public override bool CanWrite => true;
			public override long Length => throw new System.NotSupportedException ();
			public override long Position { get => throw new System.NotSupportedException (); set => throw new System.NotSupportedException (); }

			public override void Flush ()
			{
			}

			public override int Read (byte[] buffer, int offset, int count) => throw new System.NotSupportedException ();
			public override long Seek (long offset, SeekOrigin origin) => throw new System.NotSupportedException ();
			public override void SetLength (long value) => throw new System.NotSupportedException ();

			public override void Write (byte[] buffer, int offset, int count)
			{
				lock (received)
					received.Write (buffer, offset, count);
				for (int i = offset; i < offset + count; i++) {
					var b = buffer [i];
					if (b == 0x10 && i + 1 < offset + count && buffer [i + 1] == 0x14) {        // DLE DC4 n m t: real-time pulse
						DeviceLog.Write ("bt-drawer", "open");
						i += 4;
					} else if (b == 0x1B && i + 1 < offset + count && buffer [i + 1] == (byte) 'p') {   // ESC p m t1 t2
						DeviceLog.Write ("bt-drawer", "open");
						i += 4;
					} else if (b == 0x0A) {
						if (line.Count > 0)
							DeviceLog.Write ("bt-printer", "print", Encoding.UTF8.GetString (line.ToArray ()));
						line.Clear ();
					} else if (b >= 0x20) {
						line.Add (b);
					}
				}
			}
		}
	}
}
