using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using BrineRex.Droid;
using BrineRex.Stubs.Devices;
using BrineRex.Stubs.Server;

// The app's Forms and platform state is per process: one app at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BrineRex.Tests
{
    /// <summary>
    /// A fresh device with the app installed (its own data folder), started through MainActivity as the
    /// host starts it, with the store server, the PAX terminal and a network printer on this machine.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public StoreServer Server { get; }
        public PaxTerminalStandIn Pax { get; }
        public PrinterStandIn Printer { get; }
        public string Home { get; }
        /// <summary>The loopback address the printer stand-in listens on (port 9100).</summary>
        public string PrinterIp { get; private set; }
        public AppDriver App { get; private set; }

        // Nothing may leave this machine: https requests (the fixed hosts in the code: version check, Dejavoo
        // cloud ...; the stand-ins are http) go to this local proxy, which notes the CONNECT line and refuses it.
        // Set before the first HttpClient of the process reads HTTPS_PROXY.
        static readonly List<string> Outside = StartOutsideProxy();
        readonly int outsideMark;

        static List<string> StartOutsideProxy()
        {
            var list = new List<string>();
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            Task.Run(async () =>
            {
                while (true)
                    using (var client = await proxy.AcceptTcpClientAsync())
                        try
                        {
                            var line = new StreamReader(client.GetStream()).ReadLine();
                            lock (list) list.Add(line);
                            client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\n\r\n"));
                        }
                        catch (IOException)
                        {
                            // A client that went away (its session ended mid-request) must not end the loop for the others.
                        }
            });
            return list;
        }

        // A device starts the app in a new process; here the app's static state (App.*) starts over at each
        // launch: its fields back to their first values, objects made anew (the initialisers' `new T()`).
        static readonly (FieldInfo Field, object Value)[] FirstState = typeof(BrineRex.App)
            .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

        static AppDriver Launch()
        {
            foreach (var (field, value) in FirstState)
                field.SetValue(null, value == null || value is string || value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType()));
            return AppDriver.Start(typeof(MainActivity));
        }

        /// <summary>The https requests this session's app tried to send out (CONNECT host:port lines).</summary>
        public string[] OutsideCalls { get { lock (Outside) return Outside.Skip(outsideMark).ToArray(); } }

        /// <summary>A POS tablet's screen (1280 units wide), for DEVICE_SCREEN; the device is a phone by default.</summary>
        public const string Tablet = "1920x1200@1.5";

        public Session(string screen = null)
        {
            outsideMark = Outside.Count;
            Environment.SetEnvironmentVariable("DEVICE_SCREEN", screen);
            Home = Directory.CreateTempSubdirectory("brinerex-").FullName;
            // SqliteService and FileOperation keep the app's files under SpecialFolder.ApplicationData.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            // A 10.1.x.x LAN address to the app: it loads the store's web portal over http.
            Server = StoreServer.Start(0, address: "127.0.10.1");
            Pax = PaxTerminalStandIn.Start(0);
            // The app prints to port 9100 of the printer addresses set on its settings page: 127.0.0.1, or the
            // next free loopback address while another run holds it (see PrinterIp).
            for (int i = 1; Printer == null; i++)
                try { Printer = PrinterStandIn.Start(9100, Home, PrinterIp = i == 1 ? "127.0.0.1" : "127.0.9." + i); }
                catch (SocketException) when (i < 254) { }
            App = Launch();
        }

        /// <summary>The QR text the first-run page takes: server;store;user;password.</summary>
        public string SetupCode => $"{Server.Address}:{Server.Port};local;storeuser;storepass";

        /// <summary>The address of the page the screen's web view shows.</summary>
        public string WebUrl()
        {
            var screen = App.Screen();
            var start = screen.IndexOf("[web: ") + 6;
            return screen.Substring(start, screen.IndexOf(']', start) - start);
        }

        /// <summary>Starts the app again, as a user does after it closed itself.</summary>
        public void Restart()
        {
            App.Dispose();
            App = Launch();
        }

        /// <summary>Links the device to the store server through the first-run page, then restarts.</summary>
        public void Link(string businessName = "Brine Bistro")
        {
            App.WaitFor("SETTINGS");
            App.Type("Business Name", businessName);
            App.Type("Scan QR code here", SetupCode);
            App.Enter("Scan QR code here");
            App.WaitFor("Settings saved successfully");
            App.Answer("OK");
            WaitForEnd();
            Restart();
        }

        /// <summary>Opens an item of the slide-out menu (Sales, Settings, About ...).</summary>
        public void OpenMenu(string item)
        {
            App.Tap("menu");
            App.WaitFor("- " + item);
            App.Tap(item);
        }

        /// <summary>Points the card terminal at the PAX stand-in (Settings, TERMINAL/RECEIPTS; a manager signed in).</summary>
        public void SetTerminal(string type = "Pax_S_Series")
        {
            OpenMenu("Settings");
            App.Tap("TERMINAL/RECEIPTS");
            App.Pick("Select Terminal", type);
            App.Type("#5", "127.0.0.1");
            App.Type("#6", Pax.Port.ToString());
            App.Tap("Save Connection");
            App.WaitFor("Click OK to go back");
            App.Answer("OK");
        }

        /// <summary>Receipt, kitchen and label printer at the printer stand-in, printing on (Settings, APP SETTINGS).</summary>
        public void SetPrinters()
        {
            OpenMenu("Settings");
            App.Tap("APP SETTINGS");
            App.WaitFor("Receipt printer IP address");
            if (App.Screen().Contains("network printer  <switch 17: off>"))
                App.Tap("switch 17");
            foreach (var entry in new[] { "#3", "#7", "#8" })
                App.Type(entry, PrinterIp);
            App.Tap("Save");
            App.WaitFor("Setting updated");
            App.Answer("OK");
        }

        /// <summary>Waits until the app has closed itself (IDeviceInfo.CloseApp).</summary>
        public void WaitForEnd()
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (App.Running)
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("the app did not close; the screen:\n" + App.Screen());
                Thread.Sleep(20);
            }
        }

        /// <summary>Signs in on the pass-code page that the sales screen opens.</summary>
        public void SignIn(string passCode = "1234")
        {
            App.WaitFor("Pass Code");
            App.Type("Pass Code", passCode);
            App.Enter("Pass Code");
        }

        public void Dispose()
        {
            App?.Dispose();
            Printer.Dispose();
            Pax.Dispose();
            Server.Dispose();
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
