using System;
using System.IO;
using System.Threading;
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
        public AppDriver App { get; private set; }

        public Session()
        {
            Home = Directory.CreateTempSubdirectory("brinerex-").FullName;
            // SqliteService and FileOperation keep the app's files under SpecialFolder.ApplicationData.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            Server = StoreServer.Start(0);
            Pax = PaxTerminalStandIn.Start(0);
            // The app prints to port 9100 of the printer addresses set on its settings page.
            Printer = PrinterStandIn.Start(9100, Home);
            App = AppDriver.Start(typeof(MainActivity));
        }

        /// <summary>The QR text the first-run page takes: server;store;user;password.</summary>
        public string SetupCode => $"127.0.0.1:{Server.Port};local;storeuser;storepass";

        /// <summary>Starts the app again, as a user does after it closed itself.</summary>
        public void Restart()
        {
            App.Dispose();
            App = AppDriver.Start(typeof(MainActivity));
        }

        /// <summary>A1: links the device to the store server through the first-run page, then restarts.</summary>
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

        /// <summary>A3: signs in on the pass-code page that the sales screen opens.</summary>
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
