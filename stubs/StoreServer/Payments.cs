// Stand-in for the store's REST server: payments. A payment (card, cash, coupon, gift card, reward, external; voids and
// refunds as negative amounts) lands on its order and changes the balance; tip adjust, void of a non-card payment,
// last payment of a device and the search by transaction / card / auth code.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    public sealed partial class Store
    {
        internal static void MapPayments(WebApplication app, Store s)
        {
            // 201 + "{orderNumber};{paymentId}": the card page reads the id after ';', the others look for the order
            // (or invoice) number.
            app.MapPost("/api/payments", async (HttpRequest r) =>
            {
                var p = await Reply.Body<Payment>(r);
                lock (s.Gate)
                {
                    var o = s.Orders.FirstOrDefault(x => x.Id == p.OrderId)
                            ?? (p.OrderId == 0 && !string.IsNullOrEmpty(p.InvoiceNo) ? s.ByNumber(p.InvoiceNo) : null);
                    if (o == null)
                        return Reply.Text($"Order {p.OrderId} not found", 404);
                    var customer = s.Customers.FirstOrDefault(c => c.Id == o.CustomerId);
                    if (p.PaymentMethod == "Reward" && p.Amount > 0 && (customer == null || customer.RewardPoints < p.Amount * 100))
                        return Reply.Text("Not enough reward points", 400);
                    s.AddPayment(o, p);
                    s.SpreadTips(o);
                    s.Recalc(o);
                    s.Say($"payment #{p.PaymentId} {p.PaymentMethod} {Reply.Money(p.Amount)} on order #{o.OrderNumber}, balance {Reply.Money(o.BalanceDue)}");
                    var reply = o.OrderNumber + ";" + p.PaymentId;
                    if (!string.IsNullOrEmpty(p.InvoiceNo) && !reply.Contains(p.InvoiceNo))
                        reply += ";" + p.InvoiceNo;
                    return Reply.Text(reply, 201);
                }
            });

            // Tip adjust (body PaymentAdjustDto): the payment takes the new authorised amount and tip.
            app.MapPut("/api/payments/{id:long}", async (long id, HttpRequest r) =>
            {
                var adjust = await Reply.Body<Payment>(r);
                lock (s.Gate)
                {
                    var (o, p) = s.FindPayment(id);
                    if (p == null)
                        return Reply.Text($"Payment {id} not found", 404);
                    p.Amount = adjust.Amount;
                    p.Gratuity = adjust.Gratuity;
                    p.AuthCode = string.IsNullOrEmpty(adjust.AuthCode) ? p.AuthCode : adjust.AuthCode;
                    p.RecordNo = string.IsNullOrEmpty(adjust.RecordNo) ? p.RecordNo : adjust.RecordNo;
                    s.SpreadTips(o);
                    s.Recalc(o);
                    return Reply.Text($"Tip adjusted to {Reply.Money(p.Gratuity)} on order #{o.OrderNumber}");
                }
            });

            // Void of a non-card payment: plain text (not a JSON string) "orderNumber;count", the count saved after ';':
            // the caller splits the raw reply and tests the count for "0".
            app.MapPut("/api/payments", async (HttpRequest r) =>
            {
                var body = await Reply.Body<Payment>(r);
                lock (s.Gate)
                {
                    var (o, p) = s.FindPayment(body.PaymentId);
                    if (p == null)
                        return Results.Text($"{body.InvoiceNo};0");
                    o.Payments.Remove(p);
                    p.CancelledBy = r.Query["cancelledBy"];
                    o.Voided.Add(p);
                    if (p.PaymentMethod == "Reward")
                        foreach (var c in s.Customers.Where(c => c.Id == o.CustomerId))
                            c.RewardPoints += p.Amount * 100;
                    s.SpreadTips(o);
                    s.Recalc(o);
                    return Results.Text($"{o.OrderNumber};1");
                }
            });

            app.MapGet("/api/payments", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    string device = r.Query["deviceId"];
                    var found = device != null
                        ? s.AllPayments().Where(p => Reply.Is(p.TerminalId, device)).OrderBy(p => p.PaymentId).LastOrDefault()
                        : s.MatchPayment(r.Query["transno"], r.Query["cardno"], r.Query["authcode"], 0, null);
                    return found == null ? Reply.Text("Payment not found", 404) : Reply.Json(found);
                }
            });
        }

        public IEnumerable<Payment> AllPayments() => Orders.SelectMany(o => o.Payments);

        public (Order, Payment) FindPayment(long id)
        {
            foreach (var o in Orders)
                foreach (var p in o.Payments.Where(p => p.PaymentId == id))
                    return (o, p);
            return (null, null);
        }

        /// <summary>The newest payment matching every criterion given (transaction = terminal record no., card =
        /// last digits); none without a transaction, card or auth code.</summary>
        public Payment MatchPayment(string transNo, string card, string authCode, long orderId, string terminalIp) =>
            string.IsNullOrEmpty(transNo) && string.IsNullOrEmpty(card) && string.IsNullOrEmpty(authCode) ? null :
            AllPayments().Where(p => (string.IsNullOrEmpty(transNo) || p.RecordNo == transNo)
                                     && (string.IsNullOrEmpty(card) || (p.AcctNo ?? "").EndsWith(card))
                                     && (string.IsNullOrEmpty(authCode) || Reply.Is(p.AuthCode, authCode))
                                     && (orderId == 0 || p.OrderId == orderId)
                                     && (string.IsNullOrEmpty(terminalIp) || p.TerminalIPAddress == terminalIp))
                         .OrderBy(p => p.PaymentId).LastOrDefault();

        public void AddPayment(Order o, Payment p)
        {
            p.PaymentId = NextId("payment");
            p.OrderId = o.Id;
            p.At = Reply.Date(p.Time) ?? DateTime.Now;
            o.Payments.Add(p);
            if (p.PaymentMethod == "Reward")
                foreach (var c in Customers.Where(c => c.Id == o.CustomerId))
                    c.RewardPoints -= p.Amount * 100;
        }
    }
}
