/*
 * End-to-end tests that drive the app through its screen with Session.App, seed or inspect the
 * server's Store, and check what reaches the receipt printer's text file, the PAX printouts, SMS,
 * email and gift-card records. Every test begins with Start, which links and signs in, sets the
 * terminal and app settings, restarts the app and signs in again. Helpers then tap through pages
 * (Go), enter pass codes, pay in cash, or write work records and waiting check-ins straight into
 * the store. The tests touch store collections only while holding Store.Gate.
 */
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using BrineRex.Stubs.Server;
using Xunit;

namespace BrineRex.Tests
{
    /// <summary>Jobs G (staff), H (check-in, marketing) and I (gift cards).</summary>
    public class StaffAndCustomerTests
    {
        [Fact]
        public void ProviderClockInPrintsTicketAfterWrongPassCodeIsRefused()
        {
            // CHECK_IN as the app function gives the menu its provider sign-in and sign-out
            // entries.
            using var s = Start("CHECK_IN");
            Go(s, "menu", "Provider Sign_in", "Anna");
            PassCode(s, "9999");
            s.App.WaitFor("Authentication Failed");
            Assert.Contains("Wrong pass code", s.App.Screen());
            // The failure dialog has to be dismissed before PassCode can wait for the prompt
            // again.
            s.App.Answer("OK");
            PassCode(s, "5001");
            WaitForPrint(s, "ANNA'S CHECK IN");
            // Single also proves the refused 9999 attempt added no work record for provider 1.
            lock (s.Server.Store.Gate)
                Assert.Single(s.Server.Store.WorkRecords, w => w.ProviderId == 1 && w.Active);
        }

        [Fact]
        public void ProviderClockOutPrintsSignOutReport()
        {
            using var s = Start("CHECK_IN");
            // Seeds an active record for provider 1 so the sign-out has something to close.
            Working(s, 1);
            Go(s, "menu", "Provider Sign_out", "Anna");
            PassCode(s, "5001");
            WaitForPrint(s, "ANNA'S REPORT");
            // The printed report is not enough: no record in the store may still be active.
            lock (s.Server.Store.Gate)
                Assert.DoesNotContain(s.Server.Store.WorkRecords, w => w.Active);
        }

        [Fact]
        public void SupervisorSignsEveryProviderOut()
        {
            using var s = Start("CHECK_IN");
            // Two providers are seeded, so the confirmation below must count 2.
            Working(s, 1, 2);
            Go(s, "menu", "Provider Sign_out");
            // Waiting for Ben ensures the list of working providers has loaded before Sign-all-out
            // is tapped.
            s.App.WaitFor("Ben");
            s.App.Tap("Sign-all-out");
            s.App.WaitFor("Are you sure");
            s.App.Answer("YES");
            s.App.WaitFor("2 provider(s) signed out");
            lock (s.Server.Store.Gate)
                Assert.DoesNotContain(s.Server.Store.WorkRecords, w => w.Active);
        }

        [Fact]
        public void ViewTechShowsWhoIsWorking()
        {
            // A tablet: the sales page shows View-Tech on screens wider than 720.
            using var s = Start("POS", "NativeSalon", screen: Session.Tablet);
            // Only provider 2 is working, so the list must show Ben and leave out Anna.
            Working(s, 2);
            Go(s, "menu", "Sales", "View-Tech");
            s.App.WaitFor("Ben");
            Assert.DoesNotContain("Anna", s.App.Screen());
        }

        [Fact]
        public void CustomerChecksInAfterConsenting()
        {
            using var s = Start("CHECK_IN");
            // The phone field is found by its placeholder text.
            s.App.WaitFor("(XXX) XXX-XXXX");
            s.App.Type("(XXX) XXX-XXXX", "2175550123");
            s.App.WaitFor("Maria Lopez");   // a known customer: the names come from the server
            s.App.Type("#2", "2");   // group of
            s.App.Type("technician/service", "Haircut");
            // The check-in button stays disabled until the consent switch is turned on.
            Assert.Contains("C H E C K  I N ) (disabled)", s.App.Screen());
            s.App.Tap("switch 1");   // consent
            s.App.Tap("C H E C K  I N");
            s.App.WaitFor("PLEASE TAKE A SEAT");
            // The check-in slip is matched in the PAX printouts rather than in the receipt
            // printer's text file.
            s.App.WaitFor(() => s.Pax.Printouts.Any(p => p.Contains("CHECK - IN") && p.Contains("Maria Lopez")));
            lock (s.Server.Store.Gate)
                Assert.Single(s.Server.Store.SignIns, x => x.FullName == "Maria Lopez" && x.Request == "Haircut for 2");
        }

        [Fact]
        public void CustomerAlreadyWaitingIsTurnedAway()
        {
            using var s = Start("CHECK_IN");
            // A Waiting sign-in for the same phone makes the customer count as already queued.
            CheckedIn(s, "2175550123", "Maria");
            s.App.WaitFor("(XXX) XXX-XXXX");
            s.App.Type("(XXX) XXX-XXXX", "2175550123");
            s.App.WaitFor("Maria Lopez");
            s.App.Tap("switch 1");
            s.App.Tap("C H E C K  I N");
            s.App.WaitFor("YOU HAVE ALREADY CHECKED IN");
            // Single confirms the refused check-in stored no second row.
            lock (s.Server.Store.Gate)
                Assert.Single(s.Server.Store.SignIns);
        }

        [Fact]
        public void WaitingListServesWithTechAndChecksOutIntoTicket()
        {
            using var s = Start();
            Working(s, 1);
            // The returned object is the one kept in the store, so its Status and ProviderName can
            // be watched as the app changes them.
            var zed = CheckedIn(s, "2175559999", "Zed");
            Go(s, "Waiting List", "Zed");
            s.App.WaitFor("Proceed Zed Quinn?");
            s.App.Answer("SERVING");
            // After SERVING the app asks for a technician; Anna, provider 1, is the only one
            // working.
            Go(s, "Anna");
            s.App.WaitFor(() => { lock (s.Server.Store.Gate) return zed.Status == "Serving" && zed.ProviderName == "Anna"; });
            Go(s, "Waiting List", "Zed");
            s.App.Answer("CHECKOUT");
            s.App.WaitFor(() => { lock (s.Server.Store.Gate) return zed.Status == "Complete"; });
            // After checkout, Zed's ticket should appear in the shopping cart.
            Go(s, "shopping_cart.png");
            s.App.WaitFor("Zed Quinn");
        }

        [Fact]
        public void CheckInMenuDeletesAndCancelsAll()
        {
            using var s = Start();
            // Amy is deleted on her own, which leaves Zed as the only check-in that Cancel-All
            // counts.
            var zed = CheckedIn(s, "2175559999", "Zed");
            var amy = CheckedIn(s, "2175558888", "Amy");
            s.OpenMenu("Check-in");
            Go(s, "Amy");
            s.App.Answer("DELETE");
            s.App.WaitFor(() => { lock (s.Server.Store.Gate) return amy.Status == "Cancelled"; });
            s.OpenMenu("Check-in");
            s.App.WaitFor("Zed");
            s.App.Tap("Cancel-All");
            s.App.Answer("YES");
            // The count is 1 because Amy was already cancelled.
            s.App.WaitFor("1 check-in(s) cancelled");
            lock (s.Server.Store.Gate)
                Assert.Equal("Cancelled", zed.Status);
        }

        [Fact]
        public void MarketingSmsGoesToCouponCustomersAndToThePhoneApp()
        {
            // The three nulls fill businessType, appPage and screen, so both switches land in
            // terminalSwitches.
            using var s = Start("POS", null, null, null, "switch 15", "switch 16");   // cloud SMS, phone SMS
            // Taking the count first lets the wait below detect a new message whatever was
            // composed earlier.
            int composed = Xamarin.Essentials.Sms.Composed.Count;
            s.OpenMenu("Reports");
            Go(s, "CUSTOMERS");
            s.App.WaitFor("Run data indexing?");
            // Declining indexing goes straight to the customer list.
            s.App.Answer("NO");
            s.App.Pick("Sort by", "First name");
            s.App.WaitFor("Maria");
            Go(s, "Send SMS");
            s.App.WaitFor("enter your message");
            s.App.Type("#1", "Half price on Tuesday");
            s.App.Tap("Send SMS");
            s.App.WaitFor(() => Xamarin.Essentials.Sms.Composed.Count > composed);
            // The cloud sends are compared as sorted phone numbers, so their order does not
            // matter.
            lock (s.Server.Store.Gate)
                Assert.Equal(new[] { "2175550123", "2175550789" }, s.Server.Store.SmsSent.Select(x => x.ToPhone).OrderBy(x => x));
            Assert.Equal(3, Xamarin.Essentials.Sms.Composed.Last().Recipients.Count);
            // No toast may start with the error prefix, even though both sends completed.
            Assert.DoesNotContain(s.App.Toasts, t => t.StartsWith("Something went wrong"));
        }

        [Fact]
        public void CashPaymentSendsSmsReceipt()
        {
            using var s = Start("POS", null, null, null, "switch 15");   // cloud SMS
            PayCash(s, "2175550123", "500", "Food", "Croissant");
            // The receipt SMS is matched both by the customer's phone and by order number 1001.
            s.App.WaitFor(() => { lock (s.Server.Store.Gate) return s.Server.Store.SmsSent.Any(x => x.ToPhone == "2175550123" && x.OrderNumber == "1001"); });
        }

        [Fact]
        public void EndOfPeriodReportIsEmailed()
        {
            using var s = Start();
            s.OpenMenu("Reports");
            Go(s, "END OF PERIOD", "GO");
            // The Email button is tapped only once the "Please wait" text has gone.
            s.App.WaitFor(() => !s.App.Screen().Contains("Please wait"));
            Go(s, "Email");
            s.App.WaitFor("Please enter email address");
            s.App.Type("#1", "boss");
            s.App.Type("#2", "example.com");
            s.App.Tap("SEND");
            s.App.WaitFor(() => { lock (s.Server.Store.Gate) return s.Server.Store.Emails.Any(x => x.EmailAddress == "boss@example.com"); });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PayingForGiftCardActivatesIt(bool centralized)
        {
            // In centralized mode the extra page step turns on switch 21 and fills fields #5 and
            // #6 before Save; otherwise null leaves the page as Start sets it.
            using var s = Start("POS", null, !centralized ? null : app =>
            {
                app.Tap("switch 21");   // centralized GC system
                app.Type("#5", "giftcards");
                app.Type("#6", "giftcards-pass");
            });
            // A null phone sells the card with no customer attached.
            PayCash(s, null, "2500", "Gift Cards", "Gift Card", "GIFT CARD $25");
            Go(s, "Use Scanner");
            s.App.WaitFor("Please scan/enter gift card number");
            s.App.Type(null, "600000000000777");
            s.App.Answer("OK");
            s.App.WaitFor("Gift Card Transaction");
            var store = s.Server.Store;
            lock (store.Gate)
                Assert.Equal(25m, (centralized ? store.CentralGiftCards : store.GiftCards)["600000000000777"].CurrentBalance);
            // The gift-card receipt is checked only in the non-centralized mode.
            if (!centralized)
                WaitForPrint(s, "Amount: $25.00");   // the gift-card receipt
        }

        /// <summary>Sells what the taps pick (for the customer with that phone, if any) and pays it in cash.</summary>
        static void PayCash(Session s, string phone, string tender, params string[] taps)
        {
            // The taps name the path through the sales page in order, such as Food then Croissant.
            Go(s, taps);
            Go(s, "shopping_cart.png");
            // With a null phone the cart goes straight to check-out.
            if (phone != null)
            {
                s.App.WaitFor("customer's phone");
                s.App.Type("customer's phone", phone);
                s.App.Enter("customer's phone");
                s.App.WaitFor("Customer: ");
                // ADD attaches the customer found by phone to the ticket.
                s.App.Answer("ADD");
            }
            Go(s, "CHECK-OUT", "CASH/COUPON");
            s.App.WaitFor("TENDER");
            s.App.Type("#1", tender);
            s.App.Tap("CASH");
        }

        static SignIn CheckedIn(Session s, string phone, string firstName)
        {
            var store = s.Server.Store;
            lock (store.Gate)
            {
                // Every seeded sign-in gets the last name Quinn, so Zed shows as "Zed Quinn"; the
                // Id comes from the store's signin sequence.
                var x = new SignIn { Id = store.NextId("signin"), Phone = phone, FirstName = firstName, LastName = "Quinn", Request = "Haircut for 1", SignInTime = DateTime.Now, Status = "Waiting" };
                store.SignIns.Add(x);
                return x;
            }
        }

        static void PassCode(Session s, string code)
        {
            // Waiting for the prompt each time lets the helper be called again after a refused
            // code has been dismissed.
            s.App.WaitFor("Enter Pass Code");
            s.App.Type("Enter Pass Code", code);
            s.App.Enter("Enter Pass Code");
        }

        /// <summary>Links and signs in, points the terminal at the PAX stand-in with tickets on the receipt printer
        /// (plus the given terminal switches), sets the app function, restarts and signs in again.</summary>
        static Session Start(string appFunction = "POS", string businessType = null, Action<AppDriver> appPage = null, string screen = null, params string[] terminalSwitches)
        {
            var s = new Session(screen);
            s.Link();
            s.SignIn();
            Go(s, "menu", "Settings", "TERMINAL/RECEIPTS");
            s.App.WaitFor("Terminal IP");
            s.App.Type("#5", "127.0.0.1");
            s.App.Type("#6", s.Pax.Port.ToString());
            // Switch 12 is tapped first, then each given switch in the order passed.
            foreach (var toggle in terminalSwitches.Prepend("switch 12"))   // 12: PRINOZO merchant copy
                s.App.Tap(toggle);
            s.App.Tap("Save Connection");
            s.App.WaitFor("Terminal S/N");
            // OK dismisses the dialog that shows the terminal's serial number.
            s.App.Answer("OK");
            Go(s, "APP SETTINGS");
            s.App.WaitFor("App Function");
            s.App.Pick("#1", appFunction);
            if (businessType != null)
                s.App.Pick("#2", businessType);
            s.App.Type("#3", s.PrinterIp);   // receipt printer
            // The optional step runs after the standard fields and before Save, so its entries are
            // saved with them.
            appPage?.Invoke(s.App);
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            // Tests start from the restarted, signed-in app with the saved settings.
            s.Restart();
            s.SignIn();
            return s;
        }

        /// <summary>Waits for each text on the screen and taps it.</summary>
        static void Go(Session s, params string[] taps)
        {
            // Each text is waited for before it is tapped, so a tap that opens a new page holds
            // back the next one.
            foreach (var text in taps)
            {
                s.App.WaitFor(text);
                s.App.Tap(text);
            }
        }

        static void Working(Session s, params long[] providerIds)
        {
            var store = s.Server.Store;
            lock (store.Gate)
                foreach (var id in providerIds)
                    store.WorkRecords.Add(new WorkRecord { Id = store.NextId("work"), ProviderId = id, StartTime = DateTime.Now.AddHours(-1), Active = true });
        }

        static void WaitForPrint(Session s, string text) =>
            s.App.WaitFor(() => File.Exists(s.Printer.TextPath) && File.ReadAllText(s.Printer.TextPath).Contains(text));
    }
}
