using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
    /// <summary>The reports, from the Reports menu, on sales posted through the app's own client.</summary>
    public class ReportTests
    {
        /// <summary>
        /// One paid order (4) and one order left unpaid (6). The unpaid one must show as Pending in
        /// the list before the details switch is turned on and the report is run.
        /// </summary>
        [Fact]
        public void SalesReportShowsDetailsPrintsAndLeadsToOrderActions()
        {
            using var s = Start();
            var paid = Sell(4m);
            var pending = Sell(6m, method: null);
            Open(s, "SALES");
            s.App.WaitFor("| " + pending.OrderNumber + " | Pending");
            s.App.Tap("switch 1");
            s.App.Tap("GO");
            s.App.WaitFor("SALE REPORTS ==");
            s.App.Tap("Print Full");
            WaitPrinted(s, "#" + paid.OrderNumber);
            // The full printout lists items, so the croissant line must appear in the printer's
            // text.
            Assert.Contains("x Croissant", Printed(s));
            // The unpaid order's options include tip allocation and cancel, and changing its
            // customer leads to the phone prompt.
            s.App.Tap(pending.OrderNumber);
            s.App.WaitFor("[CUSTOM TIP ALLOCATION] [CANCEL ORDER]");
            s.App.Answer("ADD/CHANGE CUSTOMER");
            s.App.WaitFor("Customer Phone #");
        }

        /// <summary>
        /// A cash sale of 4 and a card sale of 10 are posted. The card total is 10 plus 8.875% tax
        /// = 10.8875, shown as $10.89.
        /// </summary>
        [Fact]
        public void PaymentReportByMethodDetailsPrintAndCardActions()
        {
            using var s = Start();
            Sell(4m);
            var card = Sell(10m, "BankCard");
            Open(s, "PAYMENTS");
            s.App.Tap("GO");
            s.App.WaitFor("- Cash | ");
            s.App.WaitFor("- BankCard | $10.89");
            s.App.Tap("BankCard");
            // The id comes from the order as Pay read it back, so its first payment is the card
            // one.
            s.App.WaitFor("(" + card.Payments[0].PaymentId + ")");
            s.App.Tap("Print");
            WaitPrinted(s, "BANKCARD PAYMENT REPORT");
            s.App.Tap(card.Payments[0].PaymentId.ToString());
            s.App.WaitFor("[Adjust Tips] [Void Sale] [Refund]");
            s.App.Answer("Refund");
            s.App.WaitFor("REFUND");
        }

        /// <summary>
        /// A mail address is saved first so that settlement has somewhere to send its report.
        /// </summary>
        [Fact]
        public void SettlementWaitsForPendingOrdersThenClosesTheBatchPrintsAndMails()
        {
            using var s = Start(terminal: true);
            s.OpenMenu("Settings");
            s.App.Tap("SERVER/HOST");
            s.App.Type("you@domain.com", "owner@brine.example");
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            // A card sale on the terminal through the app's terminal client (the batch to settle).
            var card = new EMVSaleRequest(false);
            card.Transaction.Amount.Purchase = 12m;
            card.Transaction.OperatorID = "owner";
            Task.Run(() => BrineRex.App.IoCContainer.Resolve<ICardPayment>().EMVSale(card)).Wait();
            Assert.Equal(1, s.Pax.OpenBatchCount);
            // An unpaid order blocks settlement with a toast until it is paid in cash. The second
            // try then shows the batch summary with its single card sale.
            var open = Sell(5m, method: null);
            Open(s, "PAYMENTS");
            s.App.Tap("END OF DAY SETTLEMENT");
            s.App.WaitFor(() => s.App.Toasts.Contains("You need to clear out pending orders"));
            Task.Run(() => Pay(open, "Cash")).Wait();
            s.App.Tap("END OF DAY SETTLEMENT");
            s.App.WaitFor("Credit sale count: 1");
            s.App.Answer("CLOSE BATCH");
            s.App.WaitFor("Closing complete.");
            // Closing must empty the terminal's open batch, print the close report and leave a
            // mail for the saved address in the store.
            Assert.Equal(0, s.Pax.OpenBatchCount);
            WaitPrinted(s, "BATCH CLOSE");
            s.App.WaitFor(() => Kept(s, s.Server.Store.Emails, m => m.EmailAddress == "owner@brine.example" && m.Subject.StartsWith("Batch Close Report")));
        }

        [Fact]
        public void TerminalFunctionsOpenTheTerminalsMenu()
        {
            using var s = Start(terminal: true);
            Open(s, "PAYMENTS");
            s.App.Tap("TERMINAL FUNCTIONS");
            // Terminal functions must send the terminal a request that has a "menu" field.
            s.App.WaitFor(() => s.Pax.Requests.Any(r => r[0] == "T00" && r.Contains("menu")));
        }

        [Fact]
        public void CustomerReportIndexesPagesShowsItemsAndSendsSms()
        {
            // Cloud SMS is switched on. The sale carries a phone number, so its customer has an
            // order to show.
            using var s = Start(terminal: true, "Use Cloud SMS");
            Sell(3m, phone: "2175550123");
            Open(s, "CUSTOMERS");
            // The customer report first offers to index the data. Only after the success toast are
            // sorting and paging used; pages count from 0, so one page reads "page 0 of 1".
            s.App.WaitFor("Run data indexing?");
            s.App.Answer("YES");
            s.App.WaitFor(() => s.App.Toasts.Contains("Customer data indexed successfully"));
            s.App.Pick("Sort by", "First name");
            s.App.WaitFor("3 customers in page 0 of 1");
            s.App.Tap("Maria Lopez");
            s.App.WaitFor("| Croissant | $3.00");
            s.App.Back();
            s.App.Tap("Send SMS");
            s.App.Type("#1", "Happy hour at five");
            s.App.Tap("Send SMS");
            // Only customers who take coupons get it (Maria and Aiko).
            s.App.WaitFor(() => Kept(s, s.Server.Store.SmsSent, m => m.MessageBody.StartsWith("Dear Maria,\nHappy hour at five")));
            // Two messages in all, one for each customer who takes coupons.
            Assert.Equal(2, s.Server.Store.SmsSent.Count);
        }

        [Fact]
        public void TechnicianReportForAllAndOnePrintsEditsAndLogsOut()
        {
            // The merchant-copy switch is on for the technician printout. The sale is credited to
            // provider 1.
            using var s = Start(terminal: true, "PRINOZO Merchant Copy");
            Sell(20m, providerId: 1);
            // Before 02:00 two hours ago falls on yesterday, so midnight is taken instead. At
            // 01:00, for example, the start is 00:00 today.
            var start = new[] { DateTime.Now.AddHours(-2), DateTime.Today }.Max();   // begun today at any hour
            Task.Run(() => new PrinozoApi<ProviderWorkRecordDto>().PostAsync("ProviderWorkRecords",
                new ProviderWorkRecordDto { ProviderId = 1, StartTime = start, PassCode = "5001" })).Wait();
            Open(s, "SERVER/TECH");
            s.App.WaitFor("SERVER/TECH REPORTS ==");
            s.App.Pick("Select Server/Tech", "All Providers");
            s.App.Tap("GO");
            s.App.WaitFor("Sales:  $20.00");
            s.App.Pick("Select Server/Tech", "Anna");
            s.App.Tap("GO");
            s.App.WaitFor("| Croissant | $20.00");
            s.App.Tap("Print Full");
            WaitPrinted(s, "ANNA'S REPORT");
            // The shift line shows its start in this format, so the same text is used to tap it.
            var shift = start.ToString("MM/dd/yyyy hh:mm tt");
            s.App.Tap(shift);
            s.App.Answer("LOGOUT");
            s.App.WaitFor(() => s.App.Toasts.Any(t => t.StartsWith("Anna logged out")));
            // After logout the line shows the start and today's date as its end.
            s.App.WaitFor(shift + " | " + DateTime.Today.ToString("MM/dd/yyyy"));
            s.App.Tap(shift);
            s.App.Answer("EDIT");
            s.App.WaitFor("EDIT WORK RECORDS");
            // The first date picker of the edit page is moved to yesterday, so the record must
            // then be found in the range from yesterday to today.
            s.App.Pick("#1", DateTime.Today.AddDays(-1).ToString("d"));
            s.App.Tap("Update");
            s.App.WaitFor(() => s.App.Toasts.Any(t => t.Contains("updated")));
            Assert.True(s.Server.Store.WorkRecordsOf(1, (DateTime.Today.AddDays(-1), DateTime.Today)).Any());
        }

        /// <summary>
        /// Two sales of the same item must add up to one line with count 2.
        /// </summary>
        [Fact]
        public void ItemsSoldListsAndPrints()
        {
            using var s = Start();
            Sell(3m);
            Sell(3m);
            Open(s, "ITEMS SOLD");
            s.App.WaitFor("- Croissant | 2");
            s.App.Tap("Print Full");
            WaitPrinted(s, "ITEMS SOLD'S REPORT");
        }

        [Fact]
        public void EndOfPeriodPrintsSummaryAndFullAndMailsIt()
        {
            using var s = Start(terminal: true, "PRINOZO Merchant Copy");
            Sell(8m);
            Open(s, "END OF PERIOD");
            s.App.WaitFor(() => s.App.Toasts.Contains("End of day report loaded. Ready to print"));
            s.App.Tap("Print Summary");
            s.App.WaitFor(() => s.Printer.JobCount == 1);
            s.App.Tap("Print");
            s.App.WaitFor(() => s.Printer.JobCount == 2);
            s.App.Tap("Email");
            // The address is typed in two fields, name and domain. The sent mail must go to both
            // joined with '@' and must carry the sale's $8.00.
            s.App.Type("#1", "boss");
            s.App.Type("#2", "brine.example");
            s.App.Tap("SEND");
            s.App.WaitFor(() => Kept(s, s.Server.Store.Emails, m => m.EmailAddress == "boss@brine.example" && m.Body.Contains("$8.00")));
        }

        /// <summary>
        /// No sale is made here: the card, its $50 balance and its reload come from the store's
        /// seeded data.
        /// </summary>
        [Fact]
        public void GiftCardReportFindsACardAndShowsItsHistory()
        {
            using var s = Start();
            Open(s, "GIFT CARDS");
            s.App.WaitFor("- 6000000000000001 | ");
            s.App.Type("#1", "6000000000000001");
            s.App.WaitFor("GIFT CARD: #6000000000000001 | $50.00");
            s.App.WaitFor("| Reload | $50.00");
        }

        [Fact]
        public void LogsShowWhatTheAppLoggedToday()
        {
            using var s = Start();
            var order = Sell(5m, method: null);
            // The log is posted through the app's own log helper, so the report shows it under the
            // signed-in user.
            Task.Run(() => LogHelpers.PostLogAsync("** Cancelled order #" + order.OrderNumber)).Wait();
            Open(s, "LOGS");
            s.App.WaitFor("| owner | ** Cancelled order #" + order.OrderNumber);
        }

        [Fact]
        public void CashDrawerOpensAndShowsThisDevicesCash()
        {
            using var s = Start();
            s.OpenMenu("Settings");
            s.App.Tap("APP SETTINGS");
            // A beginning cash of 100 is saved in the app settings before any sale.
            s.App.Type("cash amount before sales", "100");
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            Sell(10m);
            // A card payment of 5 plus tax with 20 cash back: Pay posts GrandTotal + 20 as the
            // amount and 20 as cashback.
            Task.Run(() => Pay(Sell(5m, method: null), "BankCard", 20m)).Wait();
            Open(s, "CASH DRAWER");
            s.App.WaitFor("Cash balance:");
            WaitPrinted(s, "[DRAWER]");
            // 100 + 10.89 cash received − 20 cash back = 90.89. Opening the drawer also prints its
            // drawer command.
            Assert.Contains("Beginning Cash: $100.00 \nCash received: $10.89\nCash back: $20.00\nCash balance: $90.89", s.App.Screen());
        }

        /// <summary>
        /// With passcode 1234 both buttons are enabled, while with 1111 both are shown disabled. No
        /// printers are set, so only the screen is checked.
        /// </summary>
        [Theory]
        [InlineData("1234", "(SALES)  (PAYMENTS)")]
        [InlineData("1111", "(SALES) (disabled)  (PAYMENTS) (disabled)")]
        public void ReportsNeedAController(string passCode, string buttons)
        {
            using var s = Start(passCode: passCode, printers: false);
            s.OpenMenu("Reports");
            s.App.WaitFor("REPORTS ==");
            Assert.Contains(buttons, s.App.Screen());
        }

        // Linked and signed in (the user given), the printer stand-in and, for the tests that use it, the PAX stand-in with
        // the terminal page's switches named on.
        static Session Start(bool terminal = false, params string[] switches) => Start("1234", true, terminal, switches);

        /// <summary>
        /// Here the sign-in flag is reset before Link.
        /// </summary>
        static Session Start(string passCode, bool printers, bool terminal = false, params string[] switches)
        {
            var s = new Session();
            // App's statics outlive a start in this process: a user an earlier test signed in would still be.
            typeof(App).GetProperty(nameof(App.TerminalAuthenticated)).SetValue(null, false);
            s.Link();
            s.SignIn(passCode);
            // Sign-in must finish before any settings page is opened.
            s.App.WaitFor("logged in.");
            if (printers)
                s.SetPrinters();
            if (terminal)
                s.SetTerminal();
            // The terminal/receipt page lists each switch as its label, two spaces and "<switch
            // N:". Each named label is looked up in the screen text and "switch N" is tapped, so
            // "Use Cloud SMS  <switch 3:" taps "switch 3".
            if (switches.Length > 0)
            {
                s.OpenMenu("Settings");
                s.App.Tap("TERMINAL/RECEIPTS");
                s.App.WaitFor("Save Connection");
                foreach (var label in switches)
                    s.App.Tap("switch " + Regex.Match(s.App.Screen(), Regex.Escape(label) + @"  <switch (\d+):").Groups[1].Value);
                // Saving ends in a prompt that has to be answered OK before the next step can use
                // the app.
                s.App.Tap("Save Connection");
                s.App.WaitFor("Click OK to go back");
                s.App.Answer("OK");
            }
            return s;
        }

        /// <summary>
        /// Reports is opened again from the menu each time, so a report can be opened from any
        /// page.
        /// </summary>
        static void Open(Session s, string report)
        {
            s.OpenMenu("Reports");
            s.App.Tap(report);
        }

        // A sale as the payment pages leave it: the order (one croissant at the price, 8.875% tax) and, unless no
        // method, its payment in full from this device.
        static SaleOrderDto Sell(decimal price, string method = "Cash", long providerId = 0, string phone = null) => Task.Run(async () =>
        {
            // ComputeValues works out the line's amounts from price and tax rate before the order
            // is posted.
            var item = new SaleOrderItemDto { ProductId = 211, Name = "Croissant", Quantity = 1, UnitPrice = price, SaleTaxRate = 8.875m, ProviderId = providerId };
            item.ComputeValues();
            var order = new SaleOrderDto { CreatedBy = "owner", TableName = "T1", CustomerPhone = phone };
            order.SaleOrderItems.Add(item);
            // The number comes back in quotes. The order is then read back so the caller gets its
            // id and server totals, and with method null it stays unpaid.
            var number = (await new PrinozoApi<SaleOrderDto>().PostAsync("saleorders", order)).Trim('"');
            order = await new PrinozoApi<SaleOrderDto>().GetAsync("saleorders?ordernumber=" + number);
            return method == null ? order : await Pay(order, method);
        }).Result;

        /// <summary>
        /// The payment is GrandTotal plus any cash back, tendered at GrandTotal. The order is then
        /// read back by id so its Payments include the new one.
        /// </summary>
        static async Task<SaleOrderDto> Pay(SaleOrderDto order, string method, decimal cashback = 0m)
        {
            await new PrinozoApi<PaymentDto>().PostAsync("payments", new PaymentDto
            {
                OrderId = order.Id, InvoiceNo = order.OrderNumber, PaymentMethod = method, Amount = order.GrandTotal + cashback, Cashback = cashback, Tender = order.GrandTotal,
                OperatorId = "owner", Time = DateTime.Now.ToString(), TerminalId = DependencyService.Get<IDeviceInfo>().GetUniqueIdentifier()?.ToUpper(),
            });
            return await new PrinozoApi<SaleOrderDto>().GetAsync("saleorders/" + order.Id);
        }

        /// <summary>
        /// Nothing printed yet means no file, which gives an empty string, so WaitPrinted keeps
        /// polling instead of throwing.
        /// </summary>
        static string Printed(Session s) => File.Exists(s.Printer.TextPath) ? File.ReadAllText(s.Printer.TextPath) : "";

        static void WaitPrinted(Session s, string text) => s.App.WaitFor(() => Printed(s).Contains(text));

        static bool Kept<T>(Session s, System.Collections.Generic.List<T> list, Func<T, bool> match)
        {
            lock (s.Server.Store.Gate)
                return list.Any(match);
        }
    }
}
