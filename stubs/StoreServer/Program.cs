// Stand-in for the store's REST server that the app reaches through its own settings (ServerConnection.ApiServerUrl,
// e.g. first-run setup with store "local" and server "127.0.0.1:PORT" gives http://127.0.0.1:PORT/api/).
// Listens on a loopback address, 127.0.0.1 unless another is given. Standalone:
//   dotnet run --project stubs/StoreServer -- --port 5080 [--address 127.0.10.1] [--seed path/to/seed.json]     (or just: -- 5080)
//   [--data path/to/store.json]: the store is kept in that file after each change and starts from it when it exists.
// Tests: using var server = StoreServer.Start(0); then server.ApiUrl, server.Store (kept SMS, e-mails, logs ...).
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace BrineRex.Stubs.Server
{
    public sealed class StoreServer : IDisposable
    {
        public WebApplication App { get; }
        public Store Store { get; }
        public int Port { get; }
        public string Address { get; }
        /// <summary>What the app's ServerURL must be to reach this server.</summary>
        public string ApiUrl => $"http://{Address}:{Port}/api/";

        StoreServer(WebApplication app, Store store, int port, string address)
        {
            Address = address;
            App = app;
            Store = store;
            Port = port;
        }

        /// <summary>Starts on address:port (0 = a free port) with the seed file (default: seed.json beside the
        /// assembly). Requests, and the SMS / e-mails it keeps, are written to log when one is given.</summary>
        public static StoreServer Start(int port, string seedPath = null, TextWriter log = null, string dataPath = null, string address = "127.0.0.1")
        {
            var store = new Store(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), log, dataPath);
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://{address}:{port}");
            var app = builder.Build();

            app.Use(async (context, next) =>
            {
                var request = context.Request;
                var path = request.Path.Value ?? "";
                if (path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase) && !path.StartsWith("/api/portal/", StringComparison.OrdinalIgnoreCase)
                    && !store.Authorized(request.Headers.Authorization, path.StartsWith("/api/CentralGiftCards", StringComparison.OrdinalIgnoreCase)))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    context.Response.Headers.WWWAuthenticate = "Basic realm=\"store\"";
                }
                else
                    await next();
                if (!HttpMethods.IsGet(request.Method))
                    store.Save();
                store.Say($"{request.Method} {path}{request.QueryString} -> {context.Response.StatusCode}");
            });

            Store.MapOrders(app, store);
            Store.MapPayments(app, store);
            Store.MapReports(app, store);
            Store.MapStaff(app, store);
            Store.MapCustomers(app, store);
            Store.MapGiftCards(app, store);
            Store.MapSettings(app, store);
            Store.MapPortal(app, store);

            app.StartAsync().GetAwaiter().GetResult();
            var bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new StoreServer(app, store, new Uri(bound).Port, address);
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            App.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = -1;
            string seed = null, data = null, address = "127.0.0.1";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) int.TryParse(args[++i], out port);
                else if (args[i] == "--seed" && i + 1 < args.Length) seed = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--address" && i + 1 < args.Length) address = args[++i];
                else if (port < 0) int.TryParse(args[i], out port);
            }
            if (port < 0)
            {
                Console.Error.WriteLine("usage: StoreServer --port <port> [--address <127.x.x.x>] [--seed <seed.json>] [--data <store.json>]");
                return 2;
            }

            using var server = StoreServer.Start(port, seed, Console.Out, data, address);
            Console.WriteLine($"Store server stand-in on {server.ApiUrl} (user \"{server.Store.Seed.UserName}\"); Ctrl+C stops it");
            server.App.WaitForShutdown();
            return 0;
        }
    }
}
