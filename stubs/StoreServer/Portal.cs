// Stand-in for the store's web portal that the app shows in a WebView (/portal/embeddedview.htm, also under /api/portal/,
// which a browser opens without the API's Basic auth): originalUrl is the base64 of a /boltOn/... route; each route gets
// a plain page of the store's data whose links are the app's callbacks (prinozo://scope/...), which its pages handle in
// their Navigating handlers: the table map (tableLayout), the web POS (providerTurns/register) and the calendar.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    public sealed partial class Store
    {
        internal static void MapPortal(WebApplication app, Store s)
        {
            foreach (var path in new[] { "/portal/embeddedview.htm", "/api/portal/embeddedview.htm" })
                app.MapGet(path, (HttpRequest r) =>
                {
                    string route;
                    try { route = Encoding.UTF8.GetString(Convert.FromBase64String(r.Query["originalUrl"].ToString())); }
                    catch (FormatException) { return Results.BadRequest(); }
                    // The sign-in link names the page too: the calendar's and turns' handlers read a fourth part of the URL.
                    var page = new StringBuilder();
                    Link(page, "prinozo://getauth/" + route.Split('?')[0].Split('/').Last(), "Sign in");
                    lock (s.Gate)
                    {
                        var open = s.Orders.Where(o => !o.Paid && !o.Cancelled).ToList();
                        if (route.StartsWith("/boltOn/prinozoTableLayout/tableLayout"))
                        {
                            foreach (var t in s.Seed.Tables.Where(t => t.Active))
                                Link(page, $"prinozo://settable/{t.Id}/{Uri.EscapeDataString(t.Name)}", t.Name);
                            foreach (var o in open)
                                Link(page, $"prinozo://openorder/{o.Id}", $"Order {o.OrderNumber} {o.TableName} {Reply.Money(o.GrandTotal)}");
                        }
                        else if (route.StartsWith("/boltOn/prinozoProviderTurns/"))
                        {
                            Link(page, "prinozo://neworder", "New order");
                            foreach (var o in open)
                            {
                                Link(page, $"prinozo://checkoutorder/{o.OrderNumber}", $"Check out {o.OrderNumber} {Reply.Money(o.BalanceDue)}");
                                Link(page, $"prinozo://printorder/{o.OrderNumber}", $"Print {o.OrderNumber}");
                            }
                            // A turn ticket per provider signed in, to the receipt printer the app saved in the store's settings.
                            var settings = s.Settings.FirstOrDefault(x => x.Name == "AppSettings")?.Value;
                            var ip = settings == null ? null : JsonDocument.Parse(settings).RootElement.TryGetProperty("ReceiptPrinterIpAddress", out var v) ? v.GetString() : null;
                            int turn = 0;
                            foreach (var p in s.Providers.Where(p => p.Active).Select(p => s.ProviderOfDay(p, DateTime.Today)).Where(p => p.SignedIn).OrderBy(p => p.LastSignedInTime))
                            {
                                var job = JsonSerializer.Serialize(new { ip, lines = new[] { new { align = "center", text = $"TURN {++turn} {p.Name.ToUpperInvariant()}" } } });
                                Link(page, "prinozo://customprint/" + Convert.ToBase64String(Encoding.UTF8.GetBytes(job)), $"Turn ticket {turn} {p.Name}");
                            }
                        }
                        else if (route.StartsWith("/boltOn/prinozoCalendar/calendar"))
                        {
                            foreach (var a in s.SignIns.Where(x => x.IsAppointment).OrderBy(x => x.SignInTime))
                                page.Append(WebUtility.HtmlEncode($"{a.SignInTime:g} {a.FullName} {a.ProviderName} {a.Request}")).Append("<br>\n");
                        }
                        else
                            return Results.NotFound();
                    }
                    return Results.Content($"<html><body>\n{page}</body></html>\n", "text/html", Encoding.UTF8);
                });
        }

        static void Link(StringBuilder page, string href, string text) =>
            page.Append($"<a href=\"{WebUtility.HtmlEncode(href)}\">{WebUtility.HtmlEncode(text)}</a><br>\n");
    }
}
