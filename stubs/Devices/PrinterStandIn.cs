// Stand-in for the ESC/POS network printers (receipt, kitchen, label) and the cash drawer wired to the receipt
// printer, which the app reaches through the platform's IPrintService.PrintAsync(ip, 9100, lines): raw TCP,
// UTF-8 lines ending in LF, connection closed after sending, no reply read. A TCP listener on a loopback address
// that appends all bytes of each connection to <dir>/printer-<address>-<port>.bin, and the same with the ESC/POS
// control sequences taken out (drawer pulses and cuts shown as [DRAWER] / [CUT]) to the matching .txt.
// The app's port is fixed at 9100, so printers are told apart by address (127.0.0.1, 127.0.0.2 ... are all loopback).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BrineRex.Stubs.Devices
{
    public sealed class PrinterStandIn : IDisposable
    {
        const char ESC = '\x1b', GS = '\x1d', FSC = '\x1c', DLE = '\x10', LF = '\n';

        readonly TcpListener listener;
        readonly object gate = new object();
        int jobs;

        public int Port { get; }
        public string BinPath { get; }
        public string TextPath { get; }
        /// <summary>Connections received and written so far.</summary>
        public int JobCount => Volatile.Read(ref jobs);

        PrinterStandIn(IPAddress address, int port, string dir)
        {
            listener = new TcpListener(address, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Directory.CreateDirectory(dir);
            BinPath = Path.Combine(dir, $"printer-{address}-{Port}.bin");
            TextPath = Path.ChangeExtension(BinPath, ".txt");
            Task.Run(Loop);
        }

        /// <summary>Listens on address:port (default 127.0.0.1; port 0 picks a free one, see Port).</summary>
        public static PrinterStandIn Start(int port, string dir, string address = "127.0.0.1")
        {
            return new PrinterStandIn(IPAddress.Parse(address), port, dir);
        }

        public void Dispose()
        {
            try { listener.Stop(); } catch { }
        }

        async Task Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch { return; }
                await Receive(client);   // one job at a time, in the order they come, like the printer
            }
        }

        async Task Receive(TcpClient client)
        {
            using (client)
            {
                var buffer = new MemoryStream();
                try { await client.GetStream().CopyToAsync(buffer); }
                catch { }
                var bytes = buffer.ToArray();
                lock (gate)
                {
                    using (var bin = new FileStream(BinPath, FileMode.Append, FileAccess.Write))
                        bin.Write(bytes, 0, bytes.Length);
                    File.AppendAllText(TextPath, Readable(bytes));
                    jobs++;
                }
            }
        }

        /// <summary>
        /// The text of a job without its ESC/POS commands. The app builds its commands as UTF-8 strings, so they are
        /// taken out of the decoded text: ESC/GS/FS + command + its fixed parameters, or the length its pL pH / n
        /// bytes give; other control characters are dropped.
        /// </summary>
        static string Readable(byte[] bytes)
        {
            var s = Encoding.UTF8.GetString(bytes);
            var sb = new StringBuilder();
            int i = 0;
            while (i < s.Length)
            {
                var c = s[i];
                if ((c == ESC || c == GS || c == FSC) && i + 1 < s.Length)
                {
                    var cmd = s[i + 1];
                    if (cmd == '(' && i + 4 < s.Length)                 // ( fn pL pH data
                    {
                        i += 5 + s[i + 3] + s[i + 4] * 256;
                        continue;
                    }
                    if (c == ESC && cmd == 'p')                           // drawer pulse: ESC p m t1 t2
                    {
                        sb.Append("[DRAWER]").Append(LF);
                        i += 5;
                        continue;
                    }
                    if (c == GS && cmd == 'V')                            // cut: GS V m
                    {
                        sb.Append("[CUT]").Append(LF);
                        i += 3;
                        continue;
                    }
                    if (c == GS && cmd == 'k' && i + 3 < s.Length)        // barcode: GS k m n data
                    {
                        i += 4 + s[i + 3];
                        continue;
                    }
                    // ESC @ and ESC 2 have no parameter, the others used here (a - G M E R t J 3 ! d, GS ! B H h w) one.
                    i += (cmd == '@' || cmd == '2') ? 2 : 3;
                    continue;
                }
                if (c == DLE)                                             // DLE DC4 fn ...: real-time commands
                {
                    i += (i + 2 < s.Length && s[i + 2] == '\x03') ? 8 : 5;
                    continue;
                }
                if (c == LF || (c >= ' ' && c != '\uFFFD'))
                    sb.Append(c);
                i++;
            }
            return sb.ToString();
        }
    }
}
