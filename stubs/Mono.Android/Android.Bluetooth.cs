// Stand-in for the Android platform (Mono.Android), namespace Android.Bluetooth: compile surface
// only. Written from the callers in 003 (PosxService); only the members they use. For now there is
// no adapter (DefaultAdapter is null), so nothing connects.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Android.Bluetooth
{
	public class BluetoothAdapter : Java.Lang.Object
	{
		public static BluetoothAdapter DefaultAdapter => null;

		public virtual bool IsEnabled => false;

		public virtual ICollection<BluetoothDevice> BondedDevices => new List<BluetoothDevice> ();
	}

	public class BluetoothDevice : Java.Lang.Object
	{
		public virtual string Name => null;

		public virtual BluetoothSocket CreateRfcommSocketToServiceRecord (Java.Util.UUID uuid) => null;
	}

	public class BluetoothSocket : Java.Lang.Object
	{
		public virtual bool IsConnected => false;

		public virtual Stream OutputStream => null;

		public virtual Task ConnectAsync () => Task.CompletedTask;
	}
}
