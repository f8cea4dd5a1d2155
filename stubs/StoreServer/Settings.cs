// Stand-in for the store's REST server: store settings, the menu (categories with their products and modifiers, stock
// on hand), tables (occupied while an open order sits on them), product images under /images/, and the messages the
// store would send for the app (SMS, e-mail: kept and written to the log, never sent), its logs and appointment
// reminders.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    public sealed partial class Store
    {
        internal static void MapSettings(WebApplication app, Store s)
        {
            app.MapGet("/api/settings", () => { lock (s.Gate) return Reply.Json(s.Settings); });

            app.MapPut("/api/settings", async (HttpRequest r) =>
            {
                var list = await Reply.Body<List<Setting>>(r);
                lock (s.Gate)
                {
                    foreach (var x in list)
                    {
                        s.Settings.RemoveAll(y => y.Name == x.Name);
                        s.Settings.Add(x);
                    }
                    return Reply.Text($"{list.Count} setting(s) updated");
                }
            });

            app.MapGet("/api/categories", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    var menu = (JsonArray)s.Seed.Categories.DeepClone();
                    if (Reply.Is(r.Query["activeOnly"], "true"))
                    {
                        Inactive(menu);
                        foreach (var c in menu)
                        {
                            Inactive(c["ListProducts"]);
                            foreach (var lp in c["ListProducts"]?.AsArray() ?? new JsonArray())
                                Inactive(lp["Products"]);
                        }
                    }
                    return Reply.Json(menu);
                }
            });

            app.MapGet("/api/categories/{id:long}", (long id) =>
            {
                lock (s.Gate)
                {
                    var c = s.Seed.Categories.FirstOrDefault(x => (long)x["Id"] == id);
                    return c == null ? Reply.Text($"Category {id} not found", 404) : Reply.Json(c);
                }
            });

            app.MapGet("/api/products/{id:long}", (long id) =>
            {
                lock (s.Gate)
                {
                    var p = s.Product(id);
                    return p == null ? Reply.Text($"Product {id} not found", 404) : Reply.Json(p);
                }
            });

            app.MapGet("/api/tables", () =>
            {
                lock (s.Gate)
                {
                    foreach (var t in s.Seed.Tables)
                        t.IsOccupied = s.Orders.Any(o => o.TableId == t.Id && !o.Paid && !o.Cancelled);
                    return Reply.Json(s.Seed.Tables);
                }
            });

            // Product images (server root, not /api): a tile drawn for each image the menu names.
            app.MapGet("/images/{file}", (string file) =>
            {
                lock (s.Gate)
                    return s.Products().Concat(s.Seed.Categories.SelectMany(c => c["ListProducts"]?.AsArray() ?? new JsonArray()))
                            .Any(p => Reply.Is((string)p["ImageUri"], file))
                        ? Results.Bytes(Tile(file), "image/png") : Results.NotFound();
            });

            app.MapGet("/api/SmsService", () => { lock (s.Gate) return Reply.Text(s.SmsCredit.ToString()); });

            // A list of messages, or one message for an order (its receipt is added). Each uses one credit.
            app.MapPost("/api/SmsService", async (HttpRequest r) =>
            {
                var body = await Reply.Body<JsonElement>(r);
                var list = body.ValueKind == JsonValueKind.Array
                    ? body.Deserialize<List<SmsMessage>>(Reply.Options)
                    : new List<SmsMessage> { body.Deserialize<SmsMessage>(Reply.Options) };
                string number = r.Query["orderNumber"];
                lock (s.Gate)
                {
                    if (list.Count > s.SmsCredit)
                        return Reply.Text($"Not enough SMS credit ({s.SmsCredit} left)", 402);
                    var order = number == null ? null : s.ByNumber(number);
                    foreach (var m in list)
                    {
                        m.ToPhone = Reply.Digits(m.ToPhone);
                        m.Time = DateTime.Now;
                        m.OrderNumber = number;
                        if (order != null)
                            m.MessageBody += $"\nOrder #{order.OrderNumber}: total {Reply.Money(order.GrandTotal)}, paid {Reply.Money(order.PaidAmount)}";
                        s.SmsSent.Add(m);
                        s.SmsCredit--;
                        s.Say($"SMS kept for {m.ToPhone}: {m.MessageBody}");
                    }
                    return Reply.Text($"{list.Count} SMS queued, {s.SmsCredit} credit(s) left", 201);
                }
            });

            app.MapPost("/api/EmailService", async (HttpRequest r) =>
            {
                var mail = await Reply.Body<Email>(r);
                lock (s.Gate)
                {
                    s.Emails.Add(mail);
                    s.Say($"E-mail kept for {mail.EmailAddress}: {mail.Subject}");
                    return Reply.Text($"E-mail queued for {mail.EmailAddress}", 201);
                }
            });

            app.MapPost("/api/Logs", async (HttpRequest r) =>
            {
                var entry = await Reply.Body<LogEntry>(r);
                entry.Device = r.Headers["device"];
                lock (s.Gate)
                {
                    s.Logs.Add(entry);
                    return Reply.Text("Logged", 201);
                }
            });

            // The logs posted on the day asked (?date=).
            app.MapGet("/api/Logs", (HttpRequest r) =>
            {
                var day = Period(r.Query["date"], null);
                lock (s.Gate)
                    return Reply.Json(s.Logs.Where(l => l.Time >= day.From && l.Time < day.To).ToList());
            });

            // Reminders for the day's appointments; this store books none, so none are due.
            app.MapGet("/api/appointments", (HttpRequest r) =>
                Reply.Json(new { Time = DateTime.Now, CashRegisterName = (string)r.Query["smsUser"], Notes = "0 appointment reminder(s) queued" }));
        }

        static void Inactive(JsonNode list)
        {
            if (list is JsonArray a)
                foreach (var n in a.Where(n => n?["Active"]?.GetValue<bool>() == false).ToList())
                    a.Remove(n);
        }

        IEnumerable<JsonNode> Products() =>
            Seed.Categories.SelectMany(c => c["ListProducts"]?.AsArray() ?? new JsonArray())
                           .SelectMany(lp => lp["Products"]?.AsArray() ?? new JsonArray());

        public JsonObject Product(long id) => Products().FirstOrDefault(p => (long)p["Id"] == id)?.AsObject();

        /// <summary>Products take their list product's and first category's ids, and show on the app unless told not to.</summary>
        void PrepareCatalog()
        {
            foreach (var c in Seed.Categories)
                foreach (var lp in c["ListProducts"]?.AsArray() ?? new JsonArray())
                    foreach (var p in lp["Products"]?.AsArray() ?? new JsonArray())
                    {
                        p["ListProductId"] = (long)lp["Id"];
                        p["FirstCategoryId"] ??= (long)c["Id"];
                        p["ShowOnApp"] ??= true;
                        p["IsGiftCard"] ??= lp["IsGiftCard"]?.GetValue<bool>() ?? false;
                        p["NonInventory"] ??= lp["NonInventory"]?.GetValue<bool>() ?? true;
                    }
        }

        /// <summary>A plain PNG tile whose colour comes from the file name.</summary>
        static byte[] Tile(string name)
        {
            const int size = 96;
            var hash = name.Aggregate(17, (h, ch) => h * 31 + char.ToLowerInvariant(ch));
            var raw = new byte[size * (1 + size * 3)];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    var at = y * (1 + size * 3) + 1 + x * 3;
                    raw[at] = (byte)(hash >> 16 | 0x40);
                    raw[at + 1] = (byte)(hash >> 8 | 0x40);
                    raw[at + 2] = (byte)(hash | 0x40);
                }
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                z.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(size).Concat(BigEndian(size)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length));
            png.Write(body);
            png.Write(BigEndian((int)~crc));
        }
    }
}
