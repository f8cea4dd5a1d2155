/*
 * Prints plain text lines to a paired Bluetooth printer over an RFCOMM socket. PrintAsync connects
 * lazily on first use through ConnectAsync, which stores the socket in _socket only after a
 * successful connect. Once _socket is set, later calls reuse it and skip connecting. Connection
 * problems are swallowed, so a call with no printer prints nothing and raises no error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using BrineRex.Interfaces;
using Java.Util;
using System.Text;

namespace BrineRex.Droid.Helpers
{
    public class PosxService : IPosxService
    {
        private BluetoothSocket _socket;

        private async Task ConnectAsync()
        {
            var adapter = BluetoothAdapter.DefaultAdapter;
            if (adapter != null && adapter.IsEnabled)
            {
                // Picks the first bonded device whose name contains "printer" in any letter case;
                // the UUID below is the standard Serial Port Profile id. A missing or disabled
                // adapter returns without setting _socket.
                var device =
                    adapter.BondedDevices.Where(x => x.Name.ToLower().Contains("printer"))
                        .FirstOrDefault(); // try to use Bluetooth pairing name here
                if (device == null)
                {
                    throw new Exception("innerPrinter not found.");
                }


                var socket = device.CreateRfcommSocketToServiceRecord(UUID.FromString("00001101-0000-1000-8000-00805f9b34fb"));
                try
                {
                    await socket.ConnectAsync();
                }
                catch
                {
                    socket.Close();
                    throw;
                }
                _socket = socket;
            }
        }

        public async Task PrintAsync(IList<string> printLines)
        {
            if (_socket == null)
            {
                try
                {
                    await ConnectAsync();
                    await Task.Delay(500);

                }
                catch
                {
                    // ignored
                }
            }

            if (_socket != null)
            {
                List<Byte> outputList = new List<Byte>();
                foreach (String inputLine in printLines)
                {
                    string sendToPrint = inputLine;
                    // Each line is cut to 50 characters before UTF-8 encoding and ended with a
                    // line feed (0x0A). For example, "Hi" becomes the bytes 48 69 0A.
                    if (sendToPrint.Length > 50)
                    {
                        sendToPrint = sendToPrint.Substring(0, 50);
                    }

                    outputList.AddRange(Encoding.UTF8.GetBytes(sendToPrint));
                    outputList.Add(0x0A);
                }
                var outputBytes = outputList.ToArray();


                if (_socket.IsConnected)
                    await _socket.OutputStream.WriteAsync(outputBytes, 0, outputBytes.Length);
            }
        }
    }
}
