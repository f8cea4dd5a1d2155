// Runs the device stand-ins standalone (tests start them in-process instead):
//   dotnet run --project stubs/Devices -- pax <port>                       PAX terminal on 127.0.0.1:<port>, frames logged to the console
//   dotnet run --project stubs/Devices -- printer <port> <dir> [address]   printer/drawer on <address>:<port> (default 127.0.0.1), files in <dir>
// Stops on Ctrl+C or SIGTERM.
using System;
using System.Threading;

namespace BrineRex.Stubs.Devices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            IDisposable device;
            int port;
            if (args.Length >= 2 && args[0] == "pax" && int.TryParse(args[1], out port))
            {
                var pax = PaxTerminalStandIn.Start(port, Console.Out);
                Console.WriteLine($"PAX terminal stand-in on http://127.0.0.1:{pax.Port}/ (serial {pax.SerialNo})");
                device = pax;
            }
            else if (args.Length >= 3 && args[0] == "printer" && int.TryParse(args[1], out port))
            {
                var printer = PrinterStandIn.Start(port, args[2], args.Length > 3 ? args[3] : "127.0.0.1");
                Console.WriteLine($"Printer stand-in on port {printer.Port}, writing {printer.BinPath} and {printer.TextPath}");
                device = printer;
            }
            else
            {
                Console.Error.WriteLine("usage: pax <port> | printer <port> <dir> [address]");
                return 2;
            }

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            device.Dispose();
            return 0;
        }
    }
}
