using System;
using System.IO;
using System.Linq;
using AndroidHost;
using BrineRex.Stubs.Devices;
using Xunit;

namespace BrineRex.Tests
{
    /// <summary>Payments from the payment-method page, and the PAX frame rules behind them.</summary>
    public class PaymentTests
    {
        /// <summary>
        /// The two-coffee order splits into two payments of $4.22, so its total is $8.44. Checkout
        /// has already given the coffees seats S1 and S2 by the time Split Order runs, and two
        /// orders are left on the server.
        /// </summary>
        [Fact]
        public void PaymentMethodPageButtonsPrintsAndSplits()
        {
            using var s = new Session();
            Start(s);
            Checkout(s, null, "LATTE LARGE", "ESPRESSO DOUBLE");
            var screen = s.App.Screen();
            Assert.Contains("(REDEEM POINTS) (disabled)", screen);     // no customer
            Assert.Contains("(CLOSE BAR-TAB) (disabled)", screen);     // no pre-auth
            var jobs = s.Printer.JobCount;
            s.App.Tap("Print");
            s.App.Tap("Kitchen");
            s.App.WaitFor(() => s.Printer.JobCount >= jobs + 2);
            Assert.Contains("Total due: ", Printed(s));
            s.App.Tap("Split Payment");
            s.App.Answer("Split 2");
            // The dialog shows the share per payment, $8.44 / 2 = $4.22, and has to be closed with
            // OK before Edit can be tapped.
            s.App.WaitFor("Each payment will be : $4.22");
            s.App.Answer("OK");
            s.App.Tap("Edit");
            s.App.WaitFor("[shopping_cart.png]  2");
            s.App.Tap("shopping_cart.png");
            s.App.Tap("CHECK-OUT");
            s.App.WaitFor("(STAND-ALONE TERMINAL)");
            s.App.Tap("Split Order");
            s.App.Answer("YES");
            s.App.WaitFor("Split Order Completed");
            Assert.Equal(2, s.Server.Store.Orders.Count);
        }

        [Fact]
        public void CardPaymentTipPartialThenFullOnPax()
        {
            using var s = new Session();
            // The callback runs on the TERMINAL/RECEIPTS page before Save Connection, so its
            // switch taps and the "15" typed into #1 are saved with the terminal settings.
            Start(s, "Pax_A_Series_EX", t => { t.Tap("switch 3"); t.Tap("switch 4"); t.Type("#1", "15"); t.Tap("switch 5"); t.Tap("switch 12"); t.Tap("switch 15"); });
            Checkout(s, "2175550456", "LATTE LARGE");
            s.App.Tap("CREDIT/DEBIT");
            s.App.WaitFor("MAKE PAYMENT");
            s.App.Type("#1", "2.00");
            s.App.Tap("15.00%");
            // The 15.00% button applied to the $2.00 typed into #1 gives the $0.30 tip shown.
            s.App.WaitFor("$0.30");
            s.App.Type("#3", "2000");                           // $20.00 cash back: the order still owes $2.90
            // The first sale charges 2.00 + 0.30 + 20.00 = $22.30, which the payment record below
            // confirms, yet only the $2.00 comes off the $4.90 order.
            s.App.Tap("MAKE PAYMENT");
            s.App.WaitFor("BALANCE DUE: $2.90");
            s.App.Answer("Done");
            var order = s.Server.Store.Orders.Single();
            Assert.Equal(2.90m, order.BalanceDue);
            var first = order.Payments.Single();
            Assert.Equal(("BankCard", 22.30m, 0.30m, "1111"), (first.PaymentMethod, first.Amount, first.Gratuity, first.AcctNo));
            s.App.WaitFor(() => Printed(s).Contains("Balance Due: $2.90"));     // the tip is not paid on the order
            s.App.Type("#3", "2000");                           // $20.00 cash back on the debit sale of the rest
            s.App.Tap("MAKE PAYMENT");
            s.App.WaitFor("Customer copy");
            s.App.Answer("YES");
            s.App.WaitFor("ADJUST TIPS");
            // The same total per sale: the first sale's $22.30 plus the second's $2.90 + $20.00 =
            // $22.90 gives $45.20.
            s.App.WaitFor(() => Printed(s).Contains("Total: $45.20"));    // $4.90, the $0.30 tip and both cash backs
            Assert.True(order.Paid);
            Assert.Equal((20m, 0m), (order.Payments.Last().Cashback, order.BalanceDue));
            // Among the frames whose first field is T00 or T02, both sales sent T02 and neither
            // sent T00.
            Assert.Equal(new[] { "T02", "T02" }, s.Pax.Requests.Select(f => f[0]).Where(c => c == "T00" || c == "T02"));
            Assert.NotEmpty(s.Pax.Printouts);
            // Exactly one text message is recorded on the server store across both sales, and no
            // outside call is recorded.
            Assert.Single(s.Server.Store.SmsSent);
            Assert.Empty(s.OutsideCalls);
        }

        [Fact]
        public void DeclinedCardSaleShowsTheTerminalCode()
        {
            using var s = new Session();
            Start(s);
            Checkout(s, null, "LATTE LARGE");
            s.App.Tap("CREDIT/DEBIT");
            s.Pax.RefuseNext = "000100";
            s.App.Tap("MAKE PAYMENT");
            s.App.WaitFor("PAYMENT WAS NOT APPROVED.\nReturn message: Payment Declined. Error code: 000100");
            // A declined sale adds no payment to the order.
            Assert.Empty(s.Server.Store.Orders.Single().Payments);
        }

        [Fact]
        public void ExternalCardPaymentIsRecordedAndFinishes()
        {
            using var s = new Session();
            Start(s, terminal: t => t.Tap("switch 1"));
            Checkout(s, null, "LATTE LARGE");
            s.App.Tap("CREDIT/DEBIT");
            s.App.Tap("MAKE PAYMENT");
            s.App.WaitFor("Customer copy");
            var p = s.Server.Store.Orders.Single().Payments.Single();
            Assert.Equal(("External", 4.90m), (p.TerminalIPAddress, p.Amount));
            Assert.DoesNotContain(s.Pax.Requests, f => f[0] == "T00");
        }

        [Fact]
        public void CardSaleThroughPoslinkBridge()
        {
            using var s = new Session();
            Start(s, "Pax_A_Series");
            Checkout(s, null, "LATTE LARGE");
            s.App.Tap("CREDIT/DEBIT");
            s.App.Tap("MAKE PAYMENT");
            s.App.WaitFor("Customer copy");
            var p = s.Server.Store.Orders.Single().Payments.Single();
            Assert.Equal(("BankCard", 4.90m), (p.PaymentMethod, p.Amount));
            Assert.Contains(Android.StandIn.DeviceLog.Entries, e => e.Device == "poslink" && e.Action.StartsWith("PAYMENT"));
        }

        [Fact]
        public void CouponThenCashOpensDrawerAndShowsChange()
        {
            using var s = new Session();
            Start(s, terminal: t => t.Tap("switch 12"));        // receipts on the network printer
            Checkout(s, null, "LATTE LARGE");
            s.App.Tap("CASH/COUPON");
            s.App.WaitFor("CASH PAYMENT");
            // Coupon codes are parts separated by semicolons. This one differs from the accepted
            // code below only in its first part, and the app answers Invalid Coupon.
            s.App.Type("#3", "XYZ;HALF;pct;50");
            s.App.Enter("#3");
            s.App.WaitFor("Invalid Coupon");                     // another store's key
            s.App.Answer("OK");
            s.App.Type("#3", "BRX;HALF;pct;50");
            s.App.Enter("#3");
            // The HALF coupon at 50 takes $2.45 off the $4.90, leaving $2.45.
            s.App.WaitFor("BALANCE :   $2.45");
            s.App.Type("#1", "1000");
            s.App.Tap("CASH");
            // $10.00 tendered against the $2.45 left gives $7.55 in change.
            s.App.WaitFor("CHANGE AMOUNT: $7.55");
            s.App.Answer("YES");
            s.App.WaitFor("- Coffee");
            var pays = s.Server.Store.Orders.Single().Payments;
            // The coupon and the cash payment each record $2.45; the Ref holds the coupon's name
            // only for the coupon.
            Assert.Equal(new[] { ("Coupon", 2.45m, "HALF"), ("Cash", 2.45m, null) }, pays.Select(p => (p.PaymentMethod, p.Amount, p.Ref)));
            Assert.Equal((10m, 7.55m), (pays[1].Tender, pays[1].Change));
            s.App.WaitFor(() => Printed(s).Contains("Change: $7.55"));
            Assert.Contains("[DRAWER]", Printed(s));
        }

        [Fact]
        public void GiftCardBalanceRedeemAndPayment()
        {
            using var s = new Session();
            Start(s);
            Checkout(s, null, "LATTE LARGE");
            s.App.Tap("GIFT CARD");
            // Entering the number in #2 looks up the card. A card the store does not know reads as
            // a $0.00 balance, so even $4.90 is refused.
            s.App.Type("#2", "6000000000000009");               // no such card: balance 0
            s.App.Enter("#2");
            s.App.WaitFor("Insufficent fund. Only $0.00 is available on card");
            s.App.Answer("OK");
            s.App.Type("#2", "6000000000000001");
            s.App.Enter("#2");
            s.App.WaitFor("Your current amount on card is $50.00");
            s.App.Answer("Agree");
            s.App.WaitFor("Customer copy");
            var p = s.Server.Store.Orders.Single().Payments.Single();
            Assert.Equal(("GiftCard", 4.90m, "6000000000000001"), (p.PaymentMethod, p.Amount, p.Ref));
            // $50.00 − $4.90 = $45.10 is left on the card after Agree.
            Assert.Equal(45.10m, s.Server.Store.GiftCards["6000000000000001"].CurrentBalance);
        }

        [Fact]
        public void RewardPointsOnlyWithinTheCustomersPoints()
        {
            using var s = new Session();
            Start(s);
            Checkout(s, "2175550456", "LATTE LARGE");          // John Smith, 80 points
            s.App.Tap("REDEEM POINTS");
            s.App.Type("#1", "100");
            s.App.Tap("REDEEM NOW");
            // 100 points is more than the 80 the customer holds, so a toast is shown and nothing
            // is taken off.
            s.App.WaitFor(() => s.App.Toasts.Contains("Insufficient!. The customer currently has 80 points."));
            s.App.Type("#1", "50");
            s.App.Tap("REDEEM NOW");
            // 50 points took $0.50 off the $4.90, which sets the rate at 1 point = $0.01.
            s.App.WaitFor("BALANCE DUE: $  4.40");
            BrineRex.Stubs.Server.Order order;
            // The order is removed under Store.Gate so that other users of the store never see the
            // list half changed. It is put back under the same lock below.
            lock (s.Server.Store.Gate)
            {
                order = s.Server.Store.Orders.Single();
                s.Server.Store.Orders.Clear();                  // for a while the server has no such order
            }
            s.App.Type("#1", "10");
            s.App.Tap("REDEEM NOW");
            s.App.WaitFor("not found");                         // the refusal is shown and nothing is taken off
            Assert.Contains("BALANCE DUE: $  4.40", s.App.Screen());
            s.App.Answer("Done");
            lock (s.Server.Store.Gate)
                s.Server.Store.Orders.Add(order);
            s.App.Type("#1", "30");                             // a second redemption on the same page
            s.App.Tap("REDEEM NOW");
            // 30 more points take $0.30 off, $4.40 → $4.10, and each redemption is stored as its
            // own Reward payment.
            s.App.WaitFor("BALANCE DUE: $  4.10");
            var p = s.Server.Store.Orders.Single().Payments;
            Assert.Equal(new[] { ("Reward", 0.50m), ("Reward", 0.30m) }, p.Select(x => (x.PaymentMethod, x.Amount)));
        }

        [Fact]
        public void RewardThatPaysTheWholeOrderEndsThePayment()
        {
            using var s = new Session();
            Start(s);
            Checkout(s, "2175550123", "LATTE LARGE", "ESPRESSO SINGLE");    // Maria Lopez, 1250 points
            s.App.Tap("REDEEM POINTS");
            s.App.Type("#1", "800");                            // more than is due: the whole $7.62
            s.App.Tap("REDEEM NOW");
            s.App.Answer("NO");                                 // "Customer copy", then back to the start
            s.App.WaitFor("- Coffee");
            var order = s.Server.Store.Orders.Single();
            // At the rate seen above, 800 points would make $8.00, but the single Reward payment
            // is capped at the $7.62 due, and the order is paid.
            Assert.Equal((7.62m, true), (order.Payments.Single().Amount, order.Paid));
        }

        [Fact]
        public void RewardSlipOnThePaxCountsThePaymentOnce()
        {
            using var s = new Session();
            Start(s, "Pax_A_Series_EX");
            Checkout(s, "2175550123", "LATTE LARGE", "ESPRESSO SINGLE");    // Maria Lopez, 1250 points
            s.App.Tap("REDEEM POINTS");
            s.App.Type("#1", "800");
            s.App.Tap("REDEEM NOW");
            s.App.WaitFor(() => s.Pax.Printouts.Any(p => p.Contains("REDEEM AMOUNT:")));
            // The slip printed on the PAX shows the whole $7.62 as paid.
            Assert.Contains(s.Pax.Printouts, p => p.Contains("PAID:\\R$7.62"));
        }

        [Fact]
        public void BarTabPreAuthThenCaptureWithTip()
        {
            using var s = new Session();
            Start(s);
            Checkout(s, null, "LATTE LARGE");
            s.App.Tap("OPEN BAR-TAB");
            s.App.Type("#1", "John");
            // "5000" in cents pre-authorises $50.00 for the tab named John.
            s.App.Type("#3", "5000");
            s.App.Tap("PROCESS NOW");
            s.App.WaitFor("PreAuth $50.00 for ticket");
            s.App.Answer("Done");
            s.App.Tap("Pending Tickets");
            s.App.WaitFor("#1001");
            s.App.Tap("#1001");
            s.App.Answer("CHECKOUT");
            s.App.Tap("CLOSE BAR-TAB");
            s.App.WaitFor("Post Auth (Capture) Amount");
            // "100" is a $1.00 tip on the capture, so the payment is $4.90 + $1.00 = $5.90.
            s.App.Type("#2", "100");
            s.App.Tap("PROCESS NOW");
            s.App.WaitFor("Payment completed");
            // The two T00 frames carry 03 and then 04 in their third field, one for each step of
            // the tab, in that order.
            Assert.Equal(new[] { "03", "04" }, s.Pax.Requests.Where(f => f[0] == "T00").Select(f => f[2]));
            var order = s.Server.Store.Orders.Single();
            var p = order.Payments.Single();
            Assert.Equal(("BankCard", 5.90m, 1.00m), (p.PaymentMethod, p.Amount, p.Gratuity));
            Assert.True(order.Paid);
        }

        [Fact]
        public void StandAloneTerminalPaymentBehindSupervisorPassCode()
        {
            using var s = new Session();
            Start(s);
            Checkout(s, null, "LATTE LARGE");
            s.App.Tap("STAND-ALONE TERMINAL");
            // The pass code decides access: 1111 is refused as UNAUTHORIZED and 2222 opens the
            // page below.
            s.App.Type("Pass Code", "1111");                   // cashier: not a supervisor
            s.App.Enter("Pass Code");
            s.App.WaitFor("UNAUTHORIZED");
            s.App.Answer("OK");
            s.App.Type("Pass Code", "2222");
            s.App.Enter("Pass Code");
            s.App.WaitFor("STAND-ALONE PAYMENT");
            s.App.Type("#2", "77");
            s.App.Type("#3", "4242");
            s.App.Type("#4", "OK1234");
            s.App.Tap("PROCESS NOW");
            s.App.WaitFor("Customer copy");
            var p = s.Server.Store.Orders.Single().Payments.Single();
            // The auth code typed into #4 is stored on the payment, together with the full $4.90.
            Assert.Equal(("BankCard", 4.90m, "OK1234"), (p.PaymentMethod, p.Amount, p.AuthCode));
        }

        [Fact]
        public void DirectPayThenTipAdjustOnTheTerminal()
        {
            using var s = new Session();
            Start(s, "Pax_A_Series_EX");
            s.OpenMenu("Direct Pay");
            // "1000" is a $10.00 sale. After approval the page resets its entry to $0.00, which
            // the test waits for.
            s.App.Type("#1", "1000");
            s.App.Tap("MAKE PAYMENT");
            s.App.WaitFor(() => s.Pax.Printouts.Any(p => p.Contains("CREDIT SALE")));
            s.App.WaitFor("[#1 : $0.00]");
            s.App.Type("#1", "1000");                           // a second sale on the same page
            s.App.Tap("MAKE PAYMENT");
            s.App.WaitFor(() => s.Pax.Printouts.Count(p => p.Contains("CREDIT SALE")) == 2);
            // The ticket is the sixth field of the last T00 frame, the one from the second sale.
            // View Trans shows it, and MAKE ADJUST is aimed at it.
            var ticket = s.Pax.Requests.Last(f => f[0] == "T00")[5];
            s.App.Tap("Adjust Tip");
            s.App.Tap("View Trans");
            s.App.WaitFor("Ticket No: " + ticket);
            s.App.Answer("DONE");
            s.App.Type("#1", "200");
            s.App.Type("#2", "1");
            s.App.Type("#3", ticket);
            s.App.Tap("MAKE ADJUST");
            // The $2.00 tip typed into #1 on the $10.00 sale gives $12.00 approved.
            s.App.WaitFor("Approved: $12.00");
            // Direct Pay sales make no order on the server.
            Assert.Empty(s.Server.Store.Orders);
        }

        // PaxTerminal against the stand-in: frames carry a valid LRC (the stand-in drops others), an approved
        // reply is split into its fields, any other response code is a decline with that code.
        [Theory]
        [InlineData(null, "000000", "1111")]
        [InlineData("100002", "100002", "")]
        public void PaxSaleReplyFieldsOrDecline(string refuse, string code, string account)
        {
            using var pax = PaxTerminalStandIn.Start(0);
            typeof(BrineRex.App).GetProperty("TerminalIpAddress").SetValue(null, "127.0.0.1");
            typeof(BrineRex.App).GetProperty("TerminalPort").SetValue(null, pax.Port);
            pax.RefuseNext = refuse;
            // Result blocks until the sale's task finishes.
            var r = new BrineRex.Payment.PaxTerminal().DoCreditDebitSale("1.26", 4.90m, 0.50m, "1001", "127.0.0.1", pax.Port).Result;
            // The T00 frame's amount field holds cents separated by the 0x1F character: $4.90
            // becomes 490 and the $0.50 tip becomes 50.
            Assert.Equal(new[] { "490", "50" }, pax.Requests.Single(f => f[0] == "T00")[3].Split('\x1f'));
            Assert.Equal(code, r.ResponseCode);
            Assert.Equal(account, r.AccountInfo.AccountNo);
            if (refuse == null)
                Assert.Equal((540m, 50m, "A00001", "1001"), (r.AmountInfo.ApproveAmount, r.AmountInfo.TipAmount, r.HostInfo.AuthCode, r.TraceInfo.RefNo));
            else
                Assert.Equal("Payment Declined. Error code: 100002", r.ResponseMessage);
        }

        // --- helpers ---

        /// <summary>Links, signs in, sets the printers and points the terminal at the PAX stand-in, with the terminal page's switches and entries set as given.</summary>
        static void Start(Session s, string type = "Pax_S_Series", Action<AppDriver> terminal = null)
        {
            // Every test begins by linking and signing in, then waits for the sales screen's
            // Coffee category before it sets the devices.
            s.Link();
            s.SignIn();
            s.App.WaitFor("- Coffee");
            s.SetPrinters();
            s.SetTerminal(type);
            // Without a callback, the terminal page is never opened.
            if (terminal == null)
                return;
            s.App.Tap("TERMINAL/RECEIPTS");
            s.App.WaitFor("Save Connection");
            terminal(s.App);
            s.App.Tap("Save Connection");
            // After Save Connection the app waits for OK before it goes back.
            s.App.WaitFor("Click OK to go back");
            s.App.Answer("OK");
        }

        /// <summary>Coffees on a ticket (with the customer of the phone), checked out to the payment-method page.</summary>
        static void Checkout(Session s, string phone, params string[] coffees)
        {
            s.OpenMenu("Sales");
            foreach (var coffee in coffees)
            {
                s.App.WaitFor("- Coffee");
                s.App.Tap("Coffee");
                // The list product is chosen by the product's first word: LATTE goes to Latte,
                // anything else to Espresso.
                var kind = coffee.StartsWith("LATTE") ? "Latte" : "Espresso";
                s.App.WaitFor(kind);
                s.App.Tap(kind);
                s.App.WaitFor(coffee);
                s.App.Tap(coffee);
                // Back is pressed only once the tapped product's name has left the screen, after
                // the app has moved on from that list.
                s.App.WaitFor(() => !s.App.Screen().Contains(coffee));
                s.App.Back();
            }
            // The cart badge shows how many coffees were added.
            s.App.WaitFor("[shopping_cart.png]  " + coffees.Length);
            s.App.Tap("shopping_cart.png");
            s.App.WaitFor("CHECK-OUT");
            if (phone != null)
            {
                s.App.Type("#1", phone);
                s.App.Enter("#1");
                // Entering the phone in #1 looks up the customer, and ADD in the points dialog
                // attaches them to the ticket.
                s.App.WaitFor("Current reward points");
                s.App.Answer("ADD");
            }
            // Seats S1, S2, … are given line by line only when the ticket has more than one
            // coffee.
            if (coffees.Length > 1)
                for (int i = 0; i < coffees.Length; i++)
                {
                    s.App.Tap(coffees[i]);
                    s.App.Answer("SELECT SEAT");
                    s.App.Answer("S" + (i + 1));
                    s.App.WaitFor(coffees[i] + "   . Seat: S" + (i + 1));
                }
            s.App.Tap("CHECK-OUT");
            s.App.WaitFor("(STAND-ALONE TERMINAL)");
        }

        /// <summary>
        /// Returns an empty string before the first print job, so callers can use Contains without
        /// checking for the file first.
        /// </summary>
        static string Printed(Session s) => File.Exists(s.Printer.TextPath) ? File.ReadAllText(s.Printer.TextPath) : "";
    }
}
