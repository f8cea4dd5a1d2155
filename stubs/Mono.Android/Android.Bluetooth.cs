// Stand-in for the Android platform (Mono.Android), namespace Android.Bluetooth. Written from the
// callers in 003 (PosxService); only the members they use. The default adapter is on and has one
// bonded device, the printer of Devices/BluetoothPrinter.cs; a socket to it connects at once and
// its OutputStream goes to that printer.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.StandIn.Devices;

namespace Android.Bluetooth
{
	public class BluetoothAdapter : Java.Lang.Object
	{
		public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter ();

		public virtual bool IsEnabled => true;

		public virtual ICollection<BluetoothDevice> BondedDevices => new List<BluetoothDevice> { new BluetoothDevice (BluetoothPrinter.Name) };
	}

	public class BluetoothDevice : Java.Lang.Object
	{
		readonly string name;

		internal BluetoothDevice (string name)
		{
			this.name = name;
		}

		public virtual string Name => name;

		public virtual BluetoothSocket CreateRfcommSocketToServiceRecord (Java.Util.UUID uuid) => new BluetoothSocket ();
	}

	public class BluetoothSocket : Java.Lang.Object
	{
		Stream outputStream;

		internal BluetoothSocket ()
		{
		}

		public virtual bool IsConnected => outputStream != null;

		public virtual Stream OutputStream => outputStream;

		public virtual Task ConnectAsync ()
		{
			outputStream = BluetoothPrinter.OpenStream ();
			return Task.CompletedTask;
		}

		public virtual void Close ()
		{
			outputStream?.Dispose ();
			outputStream = null;
		}
	}
}
