using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using Xamarin.Forms;
using Xunit;

namespace BrineRex.Tests
{
    /// <summary>Corrections after the sale, on sales set up through the app's own server client and terminal.</summary>
    public class CorrectionTests
    {
        /// <summary>
        /// The payment is found by its terminal record number and card number, and the typed tip
        /// must reach both the terminal and the stored payment.
        /// </summary>
        [Fact]
        public void AdjustTipsFromCheckoutSearch()
        {
            using var s = Start();
            var paid = CardSale(s);
            s.App.Tap("Pending Tickets");
            s.App.Tap("Adj Tips");
            s.App.Type("Trans No", paid.RecordNo);
            s.App.Type("Card No", paid.AcctNo);
            s.App.Tap("SEARCH PAYMENT");
            s.App.WaitFor("Submit");
            s.App.Type("#1", "3.50");
            s.App.Tap("Submit");
            s.App.WaitFor("Tip adjusted to 3.50 on order #" + paid.InvoiceNo);
            // Each recorded request is an array of fields. This one must carry "06" in field 2 and
            // the tip as whole cents in field 3, so 3.50 becomes "350".
            Assert.Contains(s.Pax.Requests, f => f[0] == "T00" && f[2] == "06" && f[3] == "350");
            Assert.Equal(3.50m, s.Server.Store.FindPayment(paid.PaymentId).Item2.Gratuity);
        }

        /// <summary>
        /// Only the auth code is filled in, with a value no payment has, so the search ends in a
        /// toast and leaves the app on the same page.
        /// </summary>
        [Fact]
        public void AdjustTipsSearchOfAnUnknownPaymentSaysNotFound()
        {
            using var s = Start();
            s.App.Tap("Pending Tickets");
            s.App.Tap("Adj Tips");
            s.App.Type("Auth Code", "NOSUCH");
            s.App.Tap("SEARCH PAYMENT");
            // Toasts are kept apart from the screen text, so the wait uses a predicate over them,
            // not WaitFor(string).
            s.App.WaitFor(() => s.App.Toasts.Contains("Payment not found"));
        }

        /// <summary>
        /// Answer picks the "Adjust Tips" button from the options OpenPayment left open. The tip
        /// page's first field then takes 2.00.
        /// </summary>
        [Fact]
        public void AdjustTipsFromPaymentReport()
        {
            using var s = Start();
            var paid = CardSale(s);
            OpenPayment(s, "BankCard", paid.PaymentId);
            s.App.Answer("Adjust Tips");
            s.App.WaitFor("Submit");
            s.App.Type("#1", "2.00");
            s.App.Tap("Submit");
            s.App.WaitFor("Tip adjusted to 2.00");
            Assert.Equal(2m, s.Server.Store.FindPayment(paid.PaymentId).Item2.Gratuity);
        }

        /// <summary>
        /// The order from Order has two lines, so two tip fields are shown, and the card tip of 3
        /// is what they must add up to. Entering 2 + 2 = 4 is refused with the mismatch message,
        /// while 2 + 1 = 3 is saved line by line.
        /// </summary>
        [Fact]
        public void AllocateTipsAmongTechnicians()
        {
            using var s = Start();
            var paid = CardSale(s, tip: 3m);
            s.App.Tap("Pending Tickets");
            s.App.Tap("Tip Allocation");
            s.App.Type("Order Number", paid.InvoiceNo);
            s.App.Enter("Order Number");
            s.App.WaitFor("UPDATE TIPS");
            s.App.Type("#1", "2.00");
            s.App.Enter("#1");
            s.App.Type("#2", "2.00");
            s.App.Enter("#2");
            s.App.Tap("UPDATE TIPS");
            s.App.WaitFor("Total tip NOT match");
            s.App.Answer("OK");
            s.App.Type("#2", "1.00");
            s.App.Enter("#2");
            s.App.Tap("UPDATE TIPS");
            s.App.WaitFor("Tips Updated");
            var order = s.Server.Store.ByNumber(paid.InvoiceNo);
            // The tips are compared in item order: the first line gets 2 and the second gets 1.
            Assert.Equal(new[] { 2m, 1m }, order.SaleOrderItems.Select(i => i.Tip));
        }

        [Fact]
        public void VoidCardSaleOnTheTerminal()
        {
            using var s = Start();
            var paid = CardSale(s);
            OpenPayment(s, "BankCard", paid.PaymentId);
            // The void is chosen, then confirmed with VOID. The terminal must get a request with
            // "17" in field 2, and the order's payments must then net to zero.
            s.App.Answer("Void Sale");
            s.App.Tap("VOID");
            s.App.WaitFor("Void Sale");
            Assert.Contains(s.Pax.Requests, f => f[0] == "T00" && f[2] == "17");
            Assert.Equal(0m, s.Server.Store.ByNumber(paid.InvoiceNo).Payments.Sum(p => p.Amount));
            // The customer receipt on the terminal shows the sale and its void.
            s.App.WaitFor(() => s.Pax.Printouts.Any(p => p.Contains("TICKET #: " + paid.InvoiceNo) && p.Contains("Transaction #:\\R2")));
        }

        [Fact]
        public void RefundCardPayment()
        {
            using var s = Start();
            var paid = CardSale(s);
            OpenPayment(s, "BankCard", paid.PaymentId);
            // A partial refund of 5.00 of the 20.00 sale is added to the order as a second
            // payment.
            s.App.Answer("Refund");
            s.App.WaitFor("REFUND");
            s.App.Type("#1", "5.00");
            s.App.Tap("REFUND");
            s.App.WaitFor(() => s.Server.Store.ByNumber(paid.InvoiceNo).Payments.Count == 2);
            // Field 3 holds the amount in cents, "500", followed by the 0x1F separator character
            // and further data.
            Assert.Contains(s.Pax.Requests, f => f[0] == "T00" && f[2] == "02" && f[3].StartsWith("500\x1f"));
            Assert.Equal(-5m, s.Server.Store.ByNumber(paid.InvoiceNo).Payments.Last().Amount);
        }

        [Fact]
        public void VoidCashPayment()
        {
            using var s = Start();
            // A cash payment needs no terminal. Sale posts it straight to the server with a tender
            // equal to the amount.
            var paid = Sale(s, new PaymentDto { PaymentMethod = "Cash", Amount = 20m, Tender = 20m, OperatorId = "owner" });
            OpenPayment(s, "Cash", paid.PaymentId);
            s.App.Answer("Void Payment");
            s.App.WaitFor(() => s.App.Toasts.Contains("Payment cancelled"));
            Assert.Empty(s.Server.Store.ByNumber(paid.InvoiceNo).Payments);
            // The payment line is still on the report after the void. A second try must give the
            // refusal toast, and Assert.Single checks that the success toast appeared exactly
            // once.
            s.App.Tap(paid.PaymentId.ToString());              // still listed: a second void is refused
            s.App.Answer("Void Payment");
            s.App.WaitFor(() => s.App.Toasts.Contains("Unable to void this payment"));
            Assert.Single(s.App.Toasts, "Payment cancelled");
        }

        /// <summary>
        /// Cancelling takes two answers: the option, then the confirmation. Both the order's flag
        /// and a log note must show up on the server.
        /// </summary>
        [Fact]
        public void CancelOrderFromSaleReport()
        {
            using var s = Start();
            var number = Order(s).OrderNumber;
            OpenOrder(s, number);
            s.App.Answer("CANCEL ORDER");
            s.App.Answer("YES, I AM SURE");
            s.App.WaitFor(() => s.Server.Store.ByNumber(number).Cancelled);
            s.App.WaitFor(() => s.Server.Store.Logs.Any(l => l.Notes.Contains("Cancelled order #" + number)));
        }

        [Fact]
        public void ChangeCustomerOfPastOrder()
        {
            using var s = Start();
            var number = Order(s).OrderNumber;
            OpenOrder(s, number);
            s.App.Answer("ADD/CHANGE CUSTOMER");
            // The phone is typed into the field shown by its mask text. Enter runs the lookup,
            // which must show the customer the server has for that number (id 2).
            s.App.Type("(XXX) XXX-XXXX", "2175550456");
            s.App.Enter("(XXX) XXX-XXXX");
            s.App.WaitFor("Customer: John Smith");
            s.App.Answer("OK");
            s.App.WaitFor(() => s.Server.Store.ByNumber(number).CustomerId == 2);
        }

        /// <summary>
        /// Reprinting from the sale report must give the first printout and no other. "Last ticket"
        /// on the sales screen must then add a second one that shows the card sale.
        /// </summary>
        [Fact]
        public void ReprintReceiptsAndLastTicket()
        {
            using var s = Start();
            var paid = CardSale(s);
            OpenOrder(s, paid.InvoiceNo);
            s.App.Answer("REPRINT RECEIPTS");
            s.App.WaitFor(() => s.Pax.Printouts.Count == 1 && s.Pax.Printouts[0].Contains("TICKET #: " + paid.InvoiceNo));
            s.App.Back();
            s.App.Tap("Last ticket");
            s.App.Answer("REPRINT-TICKET");
            s.App.WaitFor(() => s.Pax.Printouts.Count == 2 && s.Pax.Printouts[1].Contains("CREDIT SALE"));
        }

        // Linked, signed in and the PAX stand-in set on the terminal settings page (a PAX A-series EX, which also prints
        // receipts); back on the sales screen.
        static Session Start()
        {
            // Link runs first here, and the static sign-in flag is reset before SignIn. This
            // leaves the login step for SignIn to go through.
            var s = new Session();
            s.Link();
            // App's statics outlive a start in this process: a user an earlier test signed in would still be.
            typeof(BrineRex.App).GetProperty(nameof(BrineRex.App.TerminalAuthenticated)).SetValue(null, false);
            s.SignIn();
            // The sign-in must land on the sales screen before SetTerminal picks the terminal
            // model. Sales is then opened again so that every test begins on the same screen.
            s.App.WaitFor("Pending Tickets");
            s.SetTerminal("Pax_A_Series_EX");
            s.OpenMenu("Sales");
            s.App.WaitFor("Pending Tickets");
            return s;
        }

        // The payment report's line of a payment, with its options open.
        static void OpenPayment(Session s, string method, long paymentId)
        {
            // The payment report lists one line per method, headed "- method". Tapping the method
            // lists its payments as "(id)", and tapping the id opens options whose text ends in
            // "Cancel]".
            s.App.Tap("menu");
            s.App.Tap("Reports");
            s.App.Tap("PAYMENTS");
            s.App.Tap("GO");
            s.App.WaitFor("- " + method);
            s.App.Tap(method);
            s.App.WaitFor("(" + paymentId + ")");
            s.App.Tap(paymentId.ToString());
            s.App.WaitFor("Cancel]");
        }

        // The sale report's line of an order, with its options open.
        static void OpenOrder(Session s, string number)
        {
            // The sales report lists orders by number. Tapping one opens its options, and "DO
            // NOTHING" shows that they are open.
            s.App.Tap("menu");
            s.App.Tap("Reports");
            s.App.Tap("SALES");
            s.App.WaitFor(number);
            s.App.Tap(number);
            s.App.WaitFor("DO NOTHING");
        }

        /// <summary>
        /// The order has two lines, 12 and 8, each with its own provider (1 and 2). The server
        /// answers with the new order number in quotes, so the quotes are trimmed before the order
        /// is read back with its id and totals.
        /// </summary>
        static SaleOrderDto Order(Session s) => Task.Run(async () =>
        {
            var order = new SaleOrderDto { CreatedBy = "owner" };
            order.SaleOrderItems.Add(new SaleOrderItemDto { ProductId = 311, Name = "Haircut", Quantity = 1, UnitPrice = 12m, ProviderId = 1, ProviderName = "Anna" });
            order.SaleOrderItems.Add(new SaleOrderItemDto { ProductId = 321, Name = "Manicure", Quantity = 1, UnitPrice = 8m, ProviderId = 2, ProviderName = "Ben" });
            var number = (await new PrinozoApi<SaleOrderDto>().PostAsync("saleorders", order)).Trim('"');
            return await new PrinozoApi<SaleOrderDto>().GetAsync($"saleorders?ordernumber={number}");
        }).Result;

        // A paid sale as a payment page leaves it: an order on the server and the payment posted on it.
        static PaymentDto Sale(Session s, PaymentDto p) => Task.Run(async () =>
        {
            // The order is made first, so its id and number can tie the payment to it. The
            // terminal id is the device id upper-cased.
            var order = Order(s);
            p.OrderId = order.Id;
            p.InvoiceNo = order.OrderNumber;
            p.TerminalId = DependencyService.Get<IDeviceInfo>().GetUniqueIdentifier()?.ToUpper();
            p.Time = DateTime.Now.ToString();
            // The server answers with a quoted pair separated by ';', and the part after it is the
            // new payment's id. For example, an answer ending in ";42" gives 42.
            p.PaymentId = long.Parse((await new PrinozoApi<PaymentDto>().PostAsync("payments", p)).Trim('"').Split(';')[1]);
            return p;
        }).Result;

        // A card sale: the sale run on the PAX stand-in through the app's terminal client, then the card payment with
        // the terminal's record posted as the card payment page posts it.
        static PaymentDto CardSale(Session s, decimal tip = 0m) => Task.Run(async () =>
        {
            var req = new EMVSaleRequest(false);
            // The invoice and reference number is the store's order count plus 1001, so "1001"
            // when the store has no orders yet. The terminal's record carries it back as Ref.
            req.Transaction.InvoiceNo = req.Transaction.RefNo = (s.Server.Store.Orders.Count + 1001).ToString();
            req.Transaction.Amount.Purchase = 20m;
            req.Transaction.Amount.Gratuity = tip;
            req.Transaction.OperatorID = "owner";
            var resp = await BrineRex.App.IoCContainer.Resolve<ICardPayment>().EMVSale(req);
            var t = resp.TranResponse;
            return Sale(s, new PaymentDto
            {
                PaymentMethod = "BankCard", Amount = t.Amount.Authorize, Gratuity = t.Amount.Gratuity, AcctNo = t.AcctNo,
                AuthCode = t.AuthCode, RecordNo = t.RecordNo, Ref = t.InvoiceNo, CardType = t.CardType, TranCode = t.TranCode,
                ServerCmdStatus = resp.CmdResponse.CmdStatus, OperatorId = "owner",
                TerminalIPAddress = BrineRex.App.TerminalIpAddress, TerminalPort = BrineRex.App.TerminalPort.ToString()
            });
        }).Result;
    }
}
