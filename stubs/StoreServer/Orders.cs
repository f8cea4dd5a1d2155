// Stand-in for the store's REST server: sale orders (tickets). Orders get an id and a number, their items ids and
// totals (the app's own formulas), their balance from the payments; combine, split by seat, status, pre-auth, web orders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    public sealed partial class Store
    {
        internal static void MapOrders(WebApplication app, Store s)
        {
            app.MapGet("/api/saleorders", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    string number = r.Query["ordernumber"], user = r.Query["userName"];
                    if (number != null)
                    {
                        var o = s.ByNumber(number);
                        return o == null ? Reply.Text($"Order #{number} not found", 404) : Reply.Json(o);
                    }
                    // Pending tickets: everything not paid (or a paid web order not yet delivered) and not cancelled, or only the
                    // ones this user opened.
                    return Reply.Json(s.Orders.Where(o => (!o.Paid || o.IsMobile && o.Status != "DELIVERED") && !o.Cancelled && (user == null || Reply.Is(o.CreatedBy, user))).ToList());
                }
            });

            app.MapGet("/api/saleorders/{key}", (string key) =>
            {
                lock (s.Gate)
                {
                    var o = s.FindOrder(key);
                    return o == null ? Reply.Text($"Order {key} not found", 404) : Reply.Json(o);
                }
            });

            // New order (or, from the stand-alone flows, a whole order with its payments): 201 + the quoted order number.
            app.MapPost("/api/saleorders", async (HttpRequest r) =>
            {
                var body = await Reply.Body<Order>(r);
                lock (s.Gate)
                {
                    var o = s.SaveOrder(body, true);
                    s.Say($"order #{o.OrderNumber}: {o.SaleOrderItems.Count} item(s), total {Reply.Money(o.GrandTotal)}, balance {Reply.Money(o.BalanceDue)}");
                    return Reply.Text(o.OrderNumber, 201);
                }
            });

            // Update (the reply is the quoted order number), "?id=&status=" (no body) or "?preAuth={json}".
            app.MapPut("/api/saleorders", async (HttpRequest r) =>
            {
                string id = r.Query["id"], status = r.Query["status"];
                if (id != null && status != null)
                    lock (s.Gate)
                    {
                        var o = s.FindOrder(id);
                        if (o == null)
                            return Reply.Text($"Order {id} not found", 404);
                        o.Status = status;
                        o.LastUpdate = DateTime.Now;
                        return Reply.Text($"Order #{o.OrderNumber} is now {status}");
                    }

                // The pre-auth JSON is put in the query unescaped, so it is everything after "preAuth=".
                var raw = r.QueryString.Value ?? "";
                var at = raw.IndexOf("preAuth=", StringComparison.OrdinalIgnoreCase);
                var preAuth = at < 0 ? null : Uri.UnescapeDataString(raw.Substring(at + 8));
                var body = await Reply.Body<Order>(r);
                lock (s.Gate)
                {
                    if (preAuth != null)
                        body.PreAuth = preAuth;
                    // A cancelled ticket takes no more changes (e.g. one still open on another till).
                    if (s.ByNumber(body.OrderNumber)?.Cancelled == true)
                        return Reply.Text($"Error: order #{body.OrderNumber} was cancelled", 409);
                    var o = s.SaveOrder(body, false);
                    return Reply.Text(o.OrderNumber);
                }
            });

            app.MapDelete("/api/saleorders/{key}", (string key) =>
            {
                lock (s.Gate)
                {
                    var o = s.FindOrder(key);
                    if (o == null)
                        return Reply.Text($"Order {key} not found", 404);
                    o.Status = "Cancelled";
                    s.Recalc(o);
                    return Reply.Text($"Order #{o.OrderNumber} cancelled");
                }
            });

            // Combine: the second ticket's items and payments move to the first; the reply holds the first's number.
            app.MapGet("/api/SaleOrderOptions", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    var a = s.FindOrder(r.Query["saleOrderId1"]);
                    var b = s.FindOrder(r.Query["saleOrderId2"]);
                    if (a == null || b == null || a == b || a.Paid || b.Paid || a.Cancelled || b.Cancelled)
                        return Reply.Text("Tickets not qualified");
                    foreach (var i in b.SaleOrderItems)
                        i.OrderNumber = a.OrderNumber;
                    foreach (var p in b.Payments)
                        p.OrderId = a.Id;
                    a.SaleOrderItems.AddRange(b.SaleOrderItems);
                    a.Payments.AddRange(b.Payments);
                    b.SaleOrderItems.Clear();
                    b.Payments.Clear();
                    b.Status = "Cancelled";
                    s.Recalc(a);
                    s.Recalc(b);
                    return Reply.Text(a.OrderNumber);
                }
            });

            // Split by seat: the first seat stays on the order, each other seat becomes a new order.
            app.MapPut("/api/SaleOrderOptions", async (HttpRequest r) =>
            {
                var body = await Reply.Body<Order>(r);
                lock (s.Gate)
                {
                    var o = s.SaveOrder(body, false);
                    var seats = o.SaleOrderItems.GroupBy(i => i.Location ?? "").ToList();
                    if (seats.Count < 2)
                        return Reply.Text($"Order #{o.OrderNumber} has only one seat");
                    var made = seats.Skip(1).Select(seat =>
                    {
                        o.SaleOrderItems.RemoveAll(seat.Contains);
                        var split = JsonSerializer.Deserialize<Order>(JsonSerializer.Serialize(o, Reply.Options), Reply.Options);
                        split.Id = 0;
                        split.OrderNumber = null;
                        split.PreAuth = null;
                        split.Payments.Clear();
                        split.SaleOrderItems = seat.ToList();
                        return s.SaveOrder(split, true).OrderNumber;
                    }).ToList();
                    s.Recalc(o);
                    return Reply.Text($"Success: #{o.OrderNumber} split into #{o.OrderNumber}, #{string.Join(", #", made)}");
                }
            });

            // Orders placed away from the till (kiosk/mobile) that no device has printed yet; each is handed out once.
            app.MapGet("/api/WebOrders", () =>
            {
                lock (s.Gate)
                {
                    var list = s.Orders.Where(o => o.IsMobile && !o.WebPrinted && !o.Cancelled).ToList();
                    foreach (var o in list)
                    {
                        o.WebPrinted = true;
                        if (o.Status == "Pending")
                            o.Status = "Processing";
                    }
                    return Reply.Json(list);
                }
            });
        }

        public Order ByNumber(string number) => Orders.LastOrDefault(o => o.OrderNumber == number?.Trim());

        /// <summary>By id, or "orderNumber=N" (the path the payment-method page builds without a '?').</summary>
        public Order FindOrder(string key)
        {
            if (key != null && key.StartsWith("orderNumber=", StringComparison.OrdinalIgnoreCase))
                return ByNumber(key.Substring(12));
            return long.TryParse(key, out var id) ? Orders.FirstOrDefault(o => o.Id == id) : null;
        }

        /// <summary>Inserts a new order or replaces an existing one (by id, else by number) while keeping what the
        /// server owns: id, number, date, status and payments. A POST also takes payments it does not have yet.</summary>
        public Order SaveOrder(Order body, bool post)
        {
            var incoming = body.Payments ?? new List<Payment>();
            body.Payments = new List<Payment>();
            body.SaleOrderItems ??= new List<Item>();
            var old = (body.Id > 0 ? Orders.FirstOrDefault(o => o.Id == body.Id) : null)
                      ?? (string.IsNullOrEmpty(body.OrderNumber) ? null : ByNumber(body.OrderNumber));
            if (old == null)
            {
                body.Id = NextId("order");
                body.OrderNumber = NextOrderNumber().ToString();
                body.Status = "Pending";
                if (body.OrderDate == default)
                    body.OrderDate = DateTime.Now;
                Orders.Add(body);
            }
            else
            {
                body.Id = old.Id;
                body.OrderNumber = old.OrderNumber;
                body.OrderDate = old.OrderDate;
                body.Status = old.Status;
                body.Payments = old.Payments;
                body.Voided = old.Voided;
                body.Settled = old.Settled;
                body.WebPrinted = old.WebPrinted;
                body.PreAuth ??= old.PreAuth;
                Orders[Orders.IndexOf(old)] = body;
            }

            foreach (var i in body.SaleOrderItems)
            {
                if (i.Id == 0)
                    i.Id = NextId("item");
                if (i.CreatedOn == default)
                    i.CreatedOn = DateTime.Now;
                i.OrderNumber = body.OrderNumber;
                i.Compute();
            }
            if (body.CustomerId == 0 && !string.IsNullOrEmpty(body.CustomerPhone))
                body.CustomerId = FindCustomer(body.CustomerPhone)?.Id ?? 0;
            body.LastUpdate = DateTime.Now;

            var added = false;
            if (post)
                foreach (var p in incoming.Where(p => !body.Payments.Any(q => q.PaymentId == p.PaymentId && p.PaymentId > 0
                                                                             || q.Amount == p.Amount && q.PaymentMethod == p.PaymentMethod && q.Time == p.Time)))
                {
                    AddPayment(body, p);
                    added = true;
                }
            if (added)
                SpreadTips(body);
            Recalc(body);
            return body;
        }

        /// <summary>Paid amount, cash back and state from the payments; a first full payment settles the order
        /// (reward points, stock).</summary>
        public void Recalc(Order o)
        {
            o.PaidAmount = o.Payments.Sum(p => p.Amount);
            o.Cashback = o.Payments.Sum(p => p.Cashback);
            o.HasCardPayment = o.Payments.Any(p => p.PaymentMethod == "BankCard");
            o.Paid = !o.Cancelled && o.Payments.Any() && o.BalanceDue < 0.01m;
            if (o.Status == null || o.Status == "Pending" || o.Status == "Paid")
                o.Status = o.Paid ? "Paid" : "Pending";
            if (o.Paid && !o.Settled)
                Settle(o);
        }

        /// <summary>The card tips on the payments go on the items (in proportion to their amounts), where tip
        /// allocation and the technician reports read them.</summary>
        public void SpreadTips(Order o)
        {
            var items = o.SaleOrderItems;
            if (items.Count == 0 || o.GratuityPaid == o.Tips)
                return;
            var total = items.Sum(i => i.SubtotalBeforeTax);
            decimal left = o.GratuityPaid;
            for (int k = 0; k < items.Count; k++)
            {
                var share = k == items.Count - 1 ? left
                    : Math.Round(o.GratuityPaid * (total != 0 ? items[k].SubtotalBeforeTax / total : 1m / items.Count), 2);
                items[k].Tip = share;
                left -= share;
                items[k].Compute();
            }
        }

        void Settle(Order o)
        {
            o.Settled = true;
            var c = Customers.FirstOrDefault(x => x.Id == o.CustomerId);
            if (c != null)
                c.RewardPoints += Math.Floor(o.SubtotalBeforeTax * c.RewardPointRate);
            foreach (var i in o.SaleOrderItems)
            {
                var product = Product(i.ProductId);
                if (product != null && product["NonInventory"]?.GetValue<bool>() == false)
                    product["QOH"] = (product["QOH"]?.GetValue<decimal>() ?? 0) - i.Quantity;
            }
        }
    }
}
