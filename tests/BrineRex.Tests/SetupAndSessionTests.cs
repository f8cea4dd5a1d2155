/*
 * Drives the app through its first-run, sign-in, supervisor, About and settings pages, each test
 * on its own Session. Helpers build common starting points: Owner links, signs in the owner and
 * opens a menu page; CashierTicket leaves a cashier with one espresso on the shown ticket;
 * AddEspresso picks that item through the category pages. Checks read screen text and toasts, the
 * app's static App state through App.Invoke, the store server's records under its Gate lock, and
 * the https CONNECT lines the session records. Flows that end with the app closing itself call
 * WaitForEnd before Restart.
 */
using System;
using System.Linq;
using System.Text;
using Autofac;
using BrineRex.Payment;
using Xunit;

namespace BrineRex.Tests
{
    /// <summary>Jobs A (setup, sign-in, session, About) and F (settings).</summary>
    public class SetupAndSessionTests
    {
        [Fact]
        public void FirstRunSetupLinksTheStoreAndTheMenuShowsAfterRestart()
        {
            using var s = new Session();
            // A server address where nothing listens first: the page's message; the right text then links.
            s.App.WaitFor("SETTINGS");
            s.App.Type("Business Name", "Brine Bistro");
            // Nothing listens on port 1 of loopback, so the link fails and the refused toast
            // shows; Link then enters the working code on the same page.
            s.App.Type("Scan QR code here", DeadSetupCode);
            s.App.Enter("Scan QR code here");
            s.App.WaitFor(() => s.App.Toasts.Contains(Refused));
            s.Link("Brine Bistro");
            s.App.Tap("menu");
            s.App.WaitFor("Brine Bistro");
            Assert.Contains("- Sales", s.App.Screen());
            Assert.Contains("- Settings", s.App.Screen());
        }

        /// <summary>
        /// The exact toast the first-run page shows when a link fails; tests compare it whole.
        /// </summary>
        const string Refused = "Incorrect settings or unable to contact cloud servers. Please try again";
        const string DeadSetupCode = "127.0.0.1:1;local;storeuser;storepass";

        // The plain fields reach the stand-in (server 127.0.10.1:PORT, store local) but carry the page's default
        // login, which the store refuses: the page's own message, nothing stored. An empty field keeps Save off.
        [Fact]
        public void PlainFieldsLoginIsRefusedAndAnEmptyFieldKeepsSaveOff()
        {
            using var s = new Session();
            s.App.WaitFor("SETTINGS");
            // The server field gets the store's address and port while the login fields keep the
            // page's defaults.
            s.App.Type("myserver", s.Server.Address + ":" + s.Server.Port);
            s.App.Type("mystore", "local");
            // Save stays disabled while Business Name is still empty.
            Assert.Contains("(Save) (disabled)", s.App.Screen());
            s.App.Type("Business Name", "Brine Bistro");
            s.App.Tap("Save");
            s.App.WaitFor(() => s.App.Toasts.Contains(Refused));
            // The store's login at an address where nothing listens is refused too, and stores nothing.
            s.App.Type("Scan QR code here", DeadSetupCode);
            s.App.Enter("Scan QR code here");
            // Counting to two proves the second failure raised a toast of its own rather than the
            // first one being seen again.
            s.App.WaitFor(() => s.App.Toasts.Count(t => t == Refused) == 2);
            s.Restart();
            // The first-run page shows again after restart, so neither failed attempt stored a
            // link.
            s.App.WaitFor("Business Name");
        }

        [Fact]
        public void StartUpLoadsTheStoredSettingsAndTheCardPayment()
        {
            using var s = new Session();
            s.Link("Brine Bistro");
            // All values are read inside the app in one call; the card-payment class is resolved
            // from the app's container.
            var loaded = s.App.Invoke(() => new object[] { App.ServerURL, App.BusinessName, App.TerminalType, App.TerminalIpAddress,
                App.TerminalPort, App.BusinessType, App.IoCContainer.Resolve<ICardPayment>().GetType().Name });
            // The joined text compares the server's API URL, the name typed at link time, the
            // terminal and business settings the linked store holds, and the name of the resolved
            // card-payment class.
            Assert.Equal(s.Server.ApiUrl + "|Brine Bistro|Pax_S_Series|192.168.1.99|10009|NativeRestaurant|Pax", string.Join("|", loaded));
        }

        [Fact]
        public void SwipedPassCodeSignsInAndTheToastNamesTheUser()
        {
            using var s = new Session();
            s.Link();
            // The code wrapped in % and ? marks, as a card reader sends it, must sign in the
            // cashier.
            s.SignIn("%1111?");
            s.App.WaitFor("login user: CASHIER");
            Assert.Contains("CASHIER logged in.", s.App.Toasts);
        }

        [Fact]
        public void ThreeWrongCodesCloseTheApp()
        {
            using var s = new Session();
            s.Link();
            // Four tries: the first three leave the three warnings asserted below, and after the
            // fourth the app closes itself.
            for (int i = 0; i < 4; i++)
                s.SignIn("9999");
            s.WaitForEnd();
            Assert.Equal(new[] { "Invalid. You have 2 times left", "Invalid. You have 1 times left", "Invalid. This is your last try" },
                s.App.Toasts.Where(t => t.StartsWith("Invalid")));
        }

        [Fact]
        public void LogoutWithTicketItemsOnlyForASupervisor()
        {
            using var s = new Session();
            s.Link();
            s.SignIn("1234");
            s.App.WaitFor("login user: OWNER");
            AddEspresso(s);
            s.App.Tap("Log out");
            s.SignIn("1111");
            s.App.WaitFor("login user: CASHIER");
            // With the espresso still on the ticket, the cashier's log out is refused while the
            // owner's went through.
            s.App.Tap("Log out");
            s.App.WaitFor("Unable To Logout");
        }

        [Fact]
        public void DiscountEditAsksForASupervisorThenHandsBack()
        {
            using var s = CashierTicket();
            // A cashier typing a discount is sent to the pass-code page, where 2222 signs in the
            // manager.
            s.App.Type("#5", "10");
            s.SignIn("2222");
            s.App.WaitFor(() => s.App.Toasts.Contains("MANAGER logged in."));
            s.App.Type("#5", "10");
            s.App.Enter("#5");
            // $2.72 is the ticket total before the discount; waiting until it changes shows that
            // the 10 was applied.
            s.App.WaitFor(() => !s.App.Screen().Contains("Total: $2.72"));
            // After the one edit the signed-in user is the cashier again.
            Assert.Equal("cashier", s.App.Invoke(() => App.TerminalUser.UserName));
            Assert.Contains("SUPERVISOR's permission required", s.App.Toasts);
        }

        // The line's price entry: a cashier is sent to sign in a supervisor, whose "10%" takes 10 % off the
        // line price; then the cashier is back.
        [Fact]
        public void PriceEditAsksForASupervisor()
        {
            using var s = CashierTicket();
            s.App.WaitFor("[#4 : $2.50] | ESPRESSO SINGLE");
            s.App.Type("#4", "10%");
            s.SignIn("2222");
            s.App.WaitFor(() => s.App.Toasts.Contains("MANAGER logged in."));
            s.App.Type("#4", "10%");
            s.App.Enter("#4");
            // 10 % off the $2.50 line price gives $2.25.
            s.App.WaitFor("SubTotal:   $2.25");
            Assert.Equal("cashier", s.App.Invoke(() => App.TerminalUser.UserName));
            Assert.Contains("SUPERVISOR's permission required", s.App.Toasts);
        }

        // The version check goes to a fixed host: here it only reaches the session's local proxy, fails, and
        // the page stays without an update offer.
        [Fact]
        public void AboutShowsVersionAndDeviceIdAndLivesThroughTheFailedVersionCheck()
        {
            using var s = Owner("About");
            s.App.WaitFor("Powered by PRINOZO® v1.0.0.0");
            var (id, qr) = s.App.Invoke(() => ((Current<ContactsPage>().FindByName("DeviceInfoLabel") as Xamarin.Forms.Label)?.Text,
                (Current<ContactsPage>().FindByName("QrCodeImageView") as ZXing.Net.Mobile.Forms.ZXingBarcodeImageView)?.BarcodeValue));
            // The device id is three hex digits, a dash and more hex digits; the QR image must
            // encode the same text.
            Assert.Matches("^[0-9A-F]{3}-[0-9A-F]+$", id);
            Assert.Equal(id, qr);
            Assert.Contains("Serial Number\n" + id, s.App.Screen().Replace("\r", ""));
            // Three CONNECT lines to the fixed version-check host must reach the session's proxy
            // before the settings menu is checked for an update offer.
            s.App.WaitFor(() => s.OutsideCalls.Count(c => c.StartsWith("CONNECT www.pos-vendor.example:443")) == 3);
            s.OpenMenu("Settings");
            Assert.DoesNotContain("Software Update", s.App.Screen());
        }

        // With the centralized gift-card system on, opening About must not touch any card.
        [Fact]
        public void AboutLeavesCentralizedGiftCardsAlone()
        {
            using var s = Owner("Settings");
            s.App.Tap("APP SETTINGS");
            s.App.WaitFor("App Function");
            // Switch 21 turns the centralized gift-card system on; entries 5 and 6 take its login.
            s.App.Tap("switch 21");   // centralized GC system
            s.App.Type("#5", "giftcards");
            s.App.Type("#6", "giftcards-pass");
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            var store = s.Server.Store;
            // A card holding a 25 reload is put into the server's central card list under its
            // lock, so About has a card it could change.
            lock (store.Gate)
                store.CentralGiftCards["4049349997"] = new Stubs.Server.GiftCard { CardNumber = "4049349997", Transactions = { new Stubs.Server.GiftCardTran { CardNumber = "4049349997", GiftCardTransType = "Reload", Amount = 25m, Time = DateTime.Now } } };
            s.Restart();
            s.SignIn("1234");
            s.App.WaitFor("logged in");
            s.OpenMenu("About");
            s.App.WaitFor(() => s.OutsideCalls.Count(c => c.StartsWith("CONNECT www.pos-vendor.example:443")) == 3);
            // The balance must still be 25 once About has finished its outside calls.
            lock (store.Gate)
                Assert.Equal(25m, store.CentralGiftCards["4049349997"].CurrentBalance);
        }

        [Fact]
        public void ServerSettingsLoadFromTheServerAndSave()
        {
            using var s = Owner("Settings");
            s.App.Tap("SERVER/HOST");
            s.App.Tap("Load from cloud");
            // The store's name from the server shows after loading; the edited business name must
            // be stored as Store_Slogan and shown in the menu after restart.
            s.App.WaitFor("BrineRex Test Store");
            s.App.Type("business name", "Brine Bar");
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            lock (s.Server.Store.Gate)
                Assert.Contains(s.Server.Store.Settings, x => x.Name == "Store_Slogan" && x.Value == "Brine Bar");
            s.App.Answer("OK");
            s.Restart();
            s.App.Tap("menu");
            s.App.WaitFor("Brine Bar");
        }

        [Fact]
        public void ResetClearsTheConnectionAndTheFirstRunPageReturns()
        {
            using var s = Owner("Settings");
            s.App.Tap("SERVER/HOST");
            s.App.Tap("Reset");
            s.App.Answer("YES. Delete all.");
            // Reset closes the app; after restart the first-run page must show again.
            s.WaitForEnd();
            s.Restart();
            s.App.WaitFor("Scan QR code here");
        }

        [Fact]
        public void TerminalSaveHandshakesWithThePaxStandIn()
        {
            using var s = Owner("Settings");
            s.App.Tap("TERMINAL/RECEIPTS");
            s.App.Pick("Select Terminal", "Pax_S_Series");
            s.App.Type("#5", "127.0.0.1");
            s.App.Type("#6", s.Pax.Port.ToString());
            s.App.Tap("Save Connection");
            // The terminal's serial number showing proves the app reached the PAX terminal at the
            // typed address and port.
            s.App.WaitFor("Terminal S/N: " + s.Pax.SerialNo);
        }

        [Fact]
        public void AppSettingsAreStoredSentAndFollowedAfterRestart()
        {
            using var s = Owner("Settings");
            s.App.Tap("APP SETTINGS");
            // Switch 11 is the report menu, on at first; turning it off must hide Reports from the
            // menu after restart.
            s.App.WaitFor("Report Menu  <switch 11: on>");
            s.App.Tap("switch 11");
            s.App.Type("#3", s.PrinterIp);
            s.App.Type("cash amount before sales", "150");
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            lock (s.Server.Store.Gate)
                Assert.Contains(s.Server.Store.Settings, x => x.Name == "AppSettings" && x.Value.Contains(s.PrinterIp) && x.Value.Contains("150"));
            s.Restart();
            s.App.Tap("menu");
            s.App.WaitFor("- Settings");
            Assert.DoesNotContain("- Reports", s.App.Screen());
            // The printer address and a beginning cash of 150 are read back from the app's static
            // state.
            Assert.Equal((s.PrinterIp, 150m), s.App.Invoke(() => (App.ReceiptPrinterIpAddress, App.BeginningCash)));
        }

        // Table setup and SMS credit open web pages: the URL the code builds is checked; the table setup's portal page calls back through its links.
        [Fact]
        public void TableSetupOpensThePortalEditorForThisStore()
        {
            using var s = Owner("Settings");
            s.App.Tap("TABLES/STATIONS");
            s.App.WaitFor("[link: T3]");
            var url = s.WebUrl();
            Assert.StartsWith($"http://{s.Server.Address}:{s.Server.Port}/portal/embeddedview.htm?originalUrl=", url);
            // The originalUrl value is URL-escaped Base64 of the editor address; undoing both
            // gives the inner URL with the API URL, store id and edit flag.
            var inner = Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(url.Substring(url.IndexOf('=') + 1))));
            Assert.Contains($"apiUrl={s.Server.ApiUrl}&storeid=local", inner);
            Assert.EndsWith("enableedit=true", inner);
            // The token goes only to the portal's own host, which the page was loaded from; a table set closes it.
            s.App.Tap("Sign in");
            // Signing in makes the page run the setAuth script; tapping a table returns to the
            // settings page with that table chosen.
            s.App.WaitFor("script: callfunc('setAuth'");
            s.App.Tap("Patio 1");
            s.App.WaitFor("TABLES/STATIONS");
            // The chosen table's id and name must end up in App.
            Assert.Equal((5L, "Patio 1"), s.App.Invoke(() => (App.TableId, App.TableName)));
        }

        [Fact]
        public void SmsCreditShowsTheBalanceAndOpensThePaymentPage()
        {
            using var s = Owner("Settings");
            s.App.Tap("Order SMS credit");
            s.App.Answer("YES");
            s.App.WaitFor("Your current SMS credit: 500");
            s.App.Answer("order 500 sms $25.00");
            s.App.WaitFor("[web: ");
            // Amount and memo come from the chosen offer of 500 messages for $25.00, with the
            // memo's spaces URL-escaped.
            Assert.StartsWith("https://mxmerchant.com/mxcustomer/d/MERCHANT_ID_PLACEHOLDER/v3?Amt=25.00&Memo=500%20text%20msg%20credit", s.WebUrl());
        }

        static void AddEspresso(Session s)
        {
            // Waits for the category, then the espresso group, then the item; Back returns to the
            // sales page, whose cart badge must show one item.
            s.App.WaitFor("- Coffee");
            s.App.Tap("Coffee");
            s.App.WaitFor("Latte");
            s.App.Tap("Espresso");
            s.App.WaitFor("ESPRESSO SINGLE");
            s.App.Tap("ESPRESSO SINGLE");
            s.App.WaitFor("Latte");
            s.App.Back();
            s.App.WaitFor("[shopping_cart.png]  1");
        }

        /// <summary>A cashier signed in with an espresso on the ticket, the ticket shown.</summary>
        static Session CashierTicket()
        {
            var s = new Session();
            // The caller's using does not hold this session until it is returned, so a failing
            // step must dispose it here, or its server, printer and temp folder would stay.
            try
            {
                s.Link();
                s.SignIn("1111");
                s.App.WaitFor("login user: CASHIER");
                AddEspresso(s);
                s.App.Tap("shopping_cart.png");
                s.App.WaitFor("ESPRESSO SINGLE");
                return s;
            }
            catch
            {
                s.Dispose();
                throw;
            }
        }

        /// <summary>A linked device with the owner signed in, on a page of the menu.</summary>
        static Session Owner(string menuItem)
        {
            var s = new Session();
            s.Link();
            s.SignIn("1234");
            s.App.WaitFor("logged in");
            s.OpenMenu(menuItem);
            return s;
        }

        static T Current<T>() where T : Xamarin.Forms.Page
        {
            // Assumes the main page is a master-detail page with a navigation page as its detail;
            // any other shape throws an invalid cast. Call it inside App.Invoke.
            var detail = (Xamarin.Forms.NavigationPage)((Xamarin.Forms.MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail;
            return (T)detail.CurrentPage;
        }
    }
}
