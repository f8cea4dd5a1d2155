using System;
using System.IO;
using System.Linq;
using BrineRex.Stubs.Devices;
using BrineRex.Stubs.Server;
using Xamarin.Forms;
using Xunit;

namespace BrineRex.Tests
{
    /// <summary>Jobs B: sales and tickets, from the sales screen of a linked, signed-in device.</summary>
    public class SalesTests
    {
        [Fact]
        public void BuildTicketWithTechModifiersAndInventoryItem()
        {
            using var s = new Session();
            // SwitchNumber turns the switch labels into numbers from the APP SETTINGS screen.
            // SignInProvider adds an active work record for provider 1 with pass code 5001.
            Ready(s, null, "Modifier required", "Technician required", "Realtime Technician Info");
            SignInProvider(s, 1, "5001");

            s.App.Tap("Coffee");
            s.App.WaitFor("Latte");
            s.App.Tap("Latte");
            s.App.WaitFor("LATTE LARGE");
            s.App.Tap("LATTE LARGE");
            s.App.WaitFor("Anna");                      // TechPage: the providers signed in today
            s.App.Tap("Anna");
            s.App.WaitFor("Oat milk");                  // the category's modifiers
            s.App.Tap("switch 2");
            s.App.Tap("DONE");
            s.App.WaitFor("Food");
            s.App.Tap("Food");
            s.App.WaitFor("Croissant");
            s.App.Tap("Croissant");                     // stock-tracked: no technician, quantity on hand shown
            // The croissant is added without a technician page. Its quantity on hand is shown in a
            // dialog that has to be answered before DONE.
            s.App.WaitFor("Current Qty: 24");
            s.App.Answer("OK");
            s.App.Tap("DONE");
            s.App.WaitFor("Coffee");
            s.App.Tap("shopping_cart.png");
            s.App.WaitFor("TICKET");

            var screen = s.App.Screen();
            Assert.Contains("LATTE LARGE   * Oat milk  + $0.60", screen);
            Assert.Contains("Croissant", screen);
            Assert.Contains("SubTotal:   $8.10", screen);
            // Between SubTotal $8.10 and Total $8.82 lie $0.72 of tax.
            Assert.Contains("Total: $8.82", screen);
        }

        [Fact]
        public void SubmitPrintsKitchenTicketsByPrinterAndCheckoutOpensPayment()
        {
            using var s = new Session();
            using var bar = SecondPrinter(s, out var barIp);
            // The menu routes the croissant to a second kitchen printer.
            s.Server.Store.Seed.Categories[1]["ListProducts"][0]["Products"][0]["PrinterName"] = barIp;
            Ready(s, s.PrinterIp);
            AddItem(s, "Coffee", "Latte", "LATTE SMALL", 1);
            AddItem(s, "Food", "Croissant", null, 2);
            s.App.Tap("shopping_cart.png");
            s.App.WaitFor("TICKET");

            s.App.Tap("SUBMIT");
            // SUBMIT prints one job on each printer: the latte goes to the default kitchen printer
            // set by Ready, the croissant to the second printer.
            s.App.WaitFor(() => s.Printer.JobCount > 0 && bar.JobCount > 0);
            var order = s.Server.Store.Orders.Single();
            // The first order saved on the server is numbered 1001, which is also the number on
            // the kitchen ticket.
            Assert.Equal("1001", order.OrderNumber);
            var kitchen = File.ReadAllText(s.Printer.TextPath);
            Assert.Contains("#1001", kitchen);
            Assert.Contains("LATTE SMALL", kitchen);
            Assert.DoesNotContain("Croissant", kitchen);
            Assert.Contains("Croissant", File.ReadAllText(bar.TextPath));
            // After the submit, SUBMIT shows as disabled.
            s.App.WaitFor("( SUBMIT ) (disabled)");

            AddItem(s, "Coffee", "Espresso", "ESPRESSO SINGLE", 1);
            s.App.Tap("shopping_cart.png");
            s.App.WaitFor("TICKET");
            s.App.Tap("CHECK-OUT");
            s.App.WaitFor("(STAND-ALONE TERMINAL)");     // SelectPaymentMethodPage
            // Checking out after the espresso was added leaves two orders on the server.
            Assert.Equal(2, s.Server.Store.Orders.Count);
        }

        [Fact]
        public void ServerErrorReplyIsShownAndTicketKept()
        {
            using var s = new Session();
            Ready(s, null);
            // Order puts order 1001 straight into the server store, and EDIT loads it into the
            // sales screen.
            var order = Order(s, ("Club Sandwich", 7.95m, null));
            s.App.Tap("Pending Tickets");
            Ticket(s, "#1001", "EDIT");                         // back on the sales screen with the ticket
            s.App.WaitFor("login user:");
            OpenTicket(s);
            s.App.WaitFor("Club Sandwich");
            // The status changes under Store.Gate. On the next submit the server's refusal is
            // shown in quotes in the dialog.
            lock (s.Server.Store.Gate)
                order.Status = "Cancelled";                     // meanwhile, on another till
            s.App.Tap("SUBMIT");
            s.App.WaitFor("Unable to submit to database server::\"Error: order #1001 was cancelled\"");
            s.App.Answer("DONE");
            OpenTicket(s);
            s.App.WaitFor("Club Sandwich");                     // the ticket is kept for another try
        }

        [Fact]
        public void EditTicketLines()
        {
            using var s = new Session();
            Ready(s, s.PrinterIp);
            AddItem(s, "Food", "Sandwich", null, 1);
            AddItem(s, "Coffee", "Espresso", "ESPRESSO DOUBLE", 2);
            OpenTicket(s);
            // Line taps the ticket line and answers its action sheet. SELECT SEAT then asks for
            // the seat.
            Line(s, "Club Sandwich", "SELECT SEAT");
            s.App.Answer("S2");
            s.App.WaitFor("Club Sandwich   . Seat: S2");
            Line(s, "Club Sandwich", "MODIFY");                 // the category's modifiers, from the server
            s.App.WaitFor("Extra cheese");
            s.App.Tap("switch 3");
            s.App.Tap("DONE");
            OpenTicket(s);
            // Seat and modifier show together on the line; the extra cheese at $1.00 brings the
            // sandwich to $8.95.
            s.App.WaitFor("Club Sandwich   . Seat: S2   * Extra cheese  + $1.00");
            Line(s, "Club Sandwich", "ON HOLD");
            // A held line is marked by 🕒 right after its price.
            s.App.WaitFor("$1.00🕒");
            Line(s, "Club Sandwich", "RELEASE HOLD");
            s.App.WaitFor(() => !s.App.Screen().Contains("🕒"));
            Line(s, "ESPRESSO DOUBLE", "CLONE");
            // Quantity counts every item on the ticket: the sandwich and two espressos make 3
            // after CLONE, and 2 after REMOVE.
            s.App.WaitFor("Quantity:   3");
            Line(s, "ESPRESSO DOUBLE", "REMOVE");
            s.App.WaitFor("Quantity:   2");
            s.App.Type("#3", "2");                              // the sandwich: quantity 2
            s.App.Enter("#3");
            s.App.WaitFor("SubTotal:   $21.15");                // 2 x 8.95 + 3.25
            s.App.Type("#7", "10");                             // ticket discount 10 %
            s.App.Enter("#7");
            // 10% off $21.15 is $19.035, which would show as $19.04. The discount is applied line
            // by line instead, as the log checked next shows for the sandwich: $8.95 → $8.06.
            s.App.WaitFor("SubTotal:   $19.05");
            s.App.WaitFor(() => s.Server.Store.Logs.Any(l => l.Notes.Contains("Club Sandwich change price from $8.95 to $8.06")));
            Line(s, "Club Sandwich", "MODIFY");
            s.App.WaitFor("Extra cheese");
            s.App.Tap("switch 1");                              // kitchen print not required
            s.App.Tap("DONE");
            OpenTicket(s);
            s.App.Tap("SUBMIT");
            s.App.WaitFor(() => s.Printer.JobCount > 0);
            var kitchen = File.ReadAllText(s.Printer.TextPath);
            Assert.Contains("ESPRESSO DOUBLE", kitchen);
            // With kitchen print not required on the sandwich, only the espresso reaches the
            // kitchen printer.
            Assert.DoesNotContain("Club Sandwich", kitchen);
        }

        [Fact]
        public void RemoveTheTappedOfTwoLinesOfOneProduct()
        {
            using var s = new Session();
            Ready(s, null);
            AddItem(s, "Coffee", "Espresso", "ESPRESSO DOUBLE", 1);
            OpenTicket(s);
            Line(s, "ESPRESSO DOUBLE", "CLONE");
            s.App.WaitFor("Quantity:   2");
            // The seat goes to the first matching line. REMOVE below takes off the line without a
            // seat, and the seated line remains.
            Line(s, "ESPRESSO DOUBLE", "SELECT SEAT");          // the first line
            s.App.Answer("S2");
            s.App.WaitFor("ESPRESSO DOUBLE   . Seat: S2");
            Line(s, "ESPRESSO DOUBLE", "REMOVE");               // the other line, without a seat
            s.App.WaitFor("Quantity:   1");
            Assert.Contains("ESPRESSO DOUBLE   . Seat: S2", s.App.Screen());
        }

        [Fact]
        public void CashierDiscountAsksForSupervisorThenRestoresCashier()
        {
            using var s = new Session();
            s.Link();
            s.SignIn("1111");
            AddItem(s, "Coffee", "Latte", "LATTE SMALL", 1);
            OpenTicket(s);
            s.App.Type("#5", "10");                             // the ticket discount entry
            // A cashier's discount needs a supervisor. The 2222 sign-in approves this step, and
            // Back brings the cashier back as the login user.
            s.App.WaitFor("SUPERVISOR's permission required");
            s.SignIn("2222");                                   // a manager approves
            s.App.WaitFor("( CHECK-OUT )");
            s.App.Enter("#5");
            s.App.WaitFor("SubTotal:   $3.38");
            s.App.Back();
            s.App.WaitFor("login user: CASHIER");
        }

        [Fact]
        public void UnknownPhoneCreatesCustomer()
        {
            using var s = new Session();
            Ready(s, null);
            OpenTicket(s);
            s.App.Type("#1", "2175550999");
            s.App.Enter("#1");
            // An unknown phone opens NEW CUSTOMER, and Done saves the typed names and email to the
            // server.
            s.App.WaitFor("NEW CUSTOMER");
            s.App.Type("#1", "Zoe");
            s.App.Type("#2", "Quinn");
            s.App.Type("#3", "zoe@example.com");
            s.App.Tap("Done");
            s.App.WaitFor("Zoe Quinn");
            var c = s.Server.Store.Customers.Single(x => x.Phone == "2175550999");
            Assert.Equal(("Zoe", "Quinn", "zoe@example.com"), (c.FirstName, c.LastName, c.EmailAddress));
        }

        [Fact]
        public void ChosenTableGoesWithTheOrder()
        {
            using var s = new Session();
            Ready(s, null);
            AddItem(s, "Coffee", "Latte", "LATTE SMALL", 1);
            OpenTicket(s);
            // Without table mapping, the table is picked from a list; the Notes entry is sent as
            // the order's Notes field.
            s.App.Pick("select table", "Patio 1");              // from the list of GET tables
            s.App.Type("Notes", "Window");
            s.App.Tap("car.png");
            s.App.Answer("Cancel");                             // no vehicle colour: the notes stay
            s.App.Tap("SUBMIT");
            s.App.WaitFor(() => s.Server.Store.Orders.Count == 1);
            Assert.Equal(("Patio 1", "Window"), (s.Server.Store.Orders[0].TableName, s.Server.Store.Orders[0].Field("Notes")?.GetString()));

            // Settings taps the "Use table mapping" switch, after which SELECT TABLE opens the map
            // page.
            Settings(s, null, "Use table mapping");            // now with the table map
            s.App.Tap("SELECT TABLE");
            s.App.WaitFor("[link: Patio 1]");
            s.App.Tap("Patio 1");                               // the page hands it on as Patio%201
            s.App.WaitFor("login user:");
            AddItem(s, "Coffee", "Latte", "LATTE SMALL", 1);
            OpenTicket(s);
            s.App.Tap("SUBMIT");
            s.App.WaitFor(() => s.Server.Store.Orders.Count == 2);
            // The second order carries the table from the map page, with the name unescaped and id
            // 5.
            Assert.Equal(("Patio 1", 5L), (s.Server.Store.Orders[1].TableName, s.Server.Store.Orders[1].TableId));
        }

        [Fact]
        public void OrderOnlyKioskShowsTheOrderAndItsTable()
        {
            using var s = new Session();
            Ready(s, null);
            s.OpenMenu("Settings");
            s.App.Tap("APP SETTINGS");
            s.App.WaitFor("App Function");
            // #1 on APP SETTINGS is App Function. The kiosk mode shows after Restart and sign-in,
            // which ask for DINE-IN.
            s.App.Pick("#1", "KIOSK_OrderOnly");
            s.App.Type("Table Name", "Patio 1");                // the kiosk's own table
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            s.Restart();
            s.SignIn();
            s.App.Answer("DINE-IN");
            AddItem(s, "Coffee", "Latte", "LATTE SMALL", 1);
            OpenTicket(s);
            s.App.Type("#1", "2175550456");                     // a kiosk asks for the phone
            s.App.Enter("#1");
            s.App.Answer("CHECK OUT");
            // The confirmation shows the order number and the table saved in the kiosk settings.
            s.App.WaitFor("Order #: 1001");
            Assert.Contains("Table: Patio 1", s.App.Screen());
        }

        [Fact]
        public void TableMapReopensOrder()
        {
            using var s = new Session(Session.Tablet);
            Ready(s, null, "Use table mapping");
            var order = Order(s, ("Club Sandwich", 7.95m, "S1"));
            s.App.Tap("View-Tables");
            // The table map lists each open order as a link named "Order " plus its number.
            s.App.WaitFor("[link: Order ");
            s.App.Tap("Order " + order.OrderNumber);
            s.App.WaitFor("Club Sandwich");                     // in the ticket panel beside the menu
        }

        [Fact]
        public void PendingTicketsViewCombineSplitCloseCancel()
        {
            using var s = new Session();
            Ready(s, s.PrinterIp);
            // a has two items on seats S1 and S2; b has one item with no seat.
            var a = Order(s, ("Latte Small", 3.75m, "S1"), ("Croissant", 3.00m, "S2"));
            var b = Order(s, ("Espresso Single", 2.50m, null));
            s.App.Tap("Pending Tickets");
            s.App.WaitFor("#1002");
            Ticket(s, "#1001", "VIEW");
            s.App.WaitFor("1x Croissant");
            s.App.Answer("OK");
            Ticket(s, "#1001", "COMBINE");
            Ticket(s, "#1002", "COMBINE");
            s.App.WaitFor("Order Combine Completed");
            s.App.Answer("OK");
            // COMBINE on 1001 and then 1002 moves b's item into 1001: 2 + 1 = 3 items.
            Assert.Equal(3, s.Server.Store.ByNumber("1001").SaleOrderItems.Count);
            s.App.WaitFor(() => !s.App.Screen().Contains("#1002 "));   // the list reloaded
            Ticket(s, "#1001", "SPLIT");                        // by seat: S1, S2 and the seatless item
            s.App.Answer("YES");
            s.App.WaitFor("Split Order ");
            s.App.Answer("OK");
            // After the split, three orders are neither paid nor cancelled.
            Assert.Equal(3, s.Server.Store.Orders.Count(o => !o.Cancelled && !o.Paid));
            s.App.WaitFor("login user:");                       // back at the root after a split
            s.App.Tap("Pending Tickets");
            Ticket(s, "#1001", "CLOSE");
            s.App.Answer("YES");
            // CLOSE marks 1001 paid on the server.
            s.App.WaitFor(() => s.Server.Store.ByNumber("1001").Paid);
            s.App.WaitFor(() => !s.App.Screen().Contains("#1001 "));   // the list reloaded
            // The last open order left by the split is the one cancelled.
            var other = s.Server.Store.Orders.Last(o => !o.Paid && !o.Cancelled).OrderNumber;
            Ticket(s, "#" + other, "CANCEL");
            s.App.Answer("YES, I AM SURE");
            s.App.WaitFor(() => s.Server.Store.ByNumber(other).Cancelled);
        }

        [Fact]
        public void PrintPickupDeliveredAndSwitchWaiter()
        {
            using var s = new Session();
            Ready(s, null);
            s.OpenMenu("Settings");
            s.App.Tap("APP SETTINGS");
            s.App.WaitFor("Receipt printer IP address");
            // #3 on this page is the receipt printer's IP address.
            s.App.Type("#3", s.PrinterIp);
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            var web = Order(s, ("Club Sandwich", 7.95m, null));
            Order(s, ("Latte Small", 3.75m, null));
            lock (s.Server.Store.Gate)
                web.IsMobile = true;
            s.OpenMenu("Sales");
            s.App.Tap("Pending Tickets");
            Ticket(s, "#1001", "PRINT");                        // unpaid receipt, and a kitchen copy of a web order
            // PRINT makes two jobs here: the unpaid receipt and the kitchen copy of the web order.
            s.App.WaitFor(() => Printed(s).Contains("Club Sandwich") && s.Printer.JobCount == 2);
            Ticket(s, "#1001", "READY FOR PICKUP");
            // READY FOR PICKUP sets the server status to RFP.
            s.App.WaitFor(() => web.Status == "RFP");
            lock (s.Server.Store.Gate)
            {
                // Paid online: only print, pickup and delivered are offered.
                s.Server.Store.AddPayment(web, new BrineRex.Stubs.Server.Payment { PaymentMethod = "BankCard", Amount = web.GrandTotal });
                s.Server.Store.Recalc(web);
            }
            // Going back and opening Pending Tickets again loads the list anew, with the order now
            // paid.
            s.App.Back();
            s.App.Tap("Pending Tickets");
            Ticket(s, "#1001", "DELIVERED");
            s.App.WaitFor(() => web.Status == "DELIVERED");
            Ticket(s, "#1002", "SWITCH WAITER");
            s.App.WaitFor("SWITCH WAITER");
            s.App.Answer("manager");
            // SWITCH WAITER with "manager" sets CreatedBy on the server order.
            s.App.WaitFor(() => s.Server.Store.ByNumber("1002").CreatedBy == "manager");
        }

        [Fact]
        public void WebOrdersPrintToKitchenAndTextTheCustomer()
        {
            using var s = new Session();
            // The "Web Order" switch is turned on together with the kitchen printer.
            Ready(s, s.PrinterIp, "Web Order");
            var web = Order(s, ("Club Sandwich", 7.95m, null));
            lock (s.Server.Store.Gate)
            {
                web.IsMobile = true;
                web.CustomerPhone = "2175550123";
            }
            s.Restart();                                        // the timer prints web orders at start, then every 5 minutes
            s.App.WaitFor(() => s.Server.Store.SmsSent.Any());
            // The first text sent tells the customer the order is now processing.
            Assert.Contains("is now processing", s.Server.Store.SmsSent[0].MessageBody);
            s.App.WaitFor(() => File.Exists(s.Printer.TextPath) && File.ReadAllText(s.Printer.TextPath).Contains("Club Sandwich"));
        }

        [Fact]
        public void ViewTerminalTransactionsStepsBack()
        {
            using var s = new Session();
            Ready(s, null);
            s.SetTerminal();
            foreach (var amount in new[] { "5.00", "7.00" })
            {
                s.OpenMenu("Direct Pay");
                s.App.WaitFor("MAKE PAYMENT");
                s.App.Type("#1", amount);
                s.App.Tap("MAKE PAYMENT");
                // The entry resetting to $0.00 is how the page shows the terminal approved the
                // sale.
                s.App.WaitFor("[#1 : $0.00]");                  // approved on the terminal
            }
            s.App.Tap("View Trans");
            // View Trans opens on the latest sale, $7.00, and Previous steps back to $5.00.
            s.App.WaitFor("Approved Amount: $7.00");
            s.App.Answer("Previous");
            s.App.WaitFor("Approved Amount: $5.00");
        }

        [Fact]
        public void SalonWebPosCallbacks()
        {
            using var s = new Session(Session.Tablet);
            Ready(s, null);
            s.OpenMenu("Settings");
            s.App.Tap("APP SETTINGS");
            s.App.WaitFor("Business Type");
            // #2 picks the business type, and #3 on this page is the receipt printer's IP.
            s.App.Pick("#2", "HybridSalon");
            s.App.Type("#3", s.PrinterIp);                      // receipt printer
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            var order = Order(s, ("Haircut", 25.00m, null));
            SignInProvider(s, 1, "5001");
            s.OpenMenu("Sales");
            s.App.Tap("Pending Tickets");
            Ticket(s, "#1001", "EDIT");                         // salons edit in the web POS
            s.App.WaitFor("[link: Sign in]");
            // WebUrl is the page the web view shows. The originalUrl parameter carries the route
            // URL-escaped and Base64-encoded, which the next lines undo in that order.
            var url = s.WebUrl();
            Assert.StartsWith($"http://{s.Server.Address}:{s.Server.Port}/portal/embeddedview.htm?originalUrl=", url);
            var route = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(url.Split("originalUrl=")[1])));
            // The route names the store, the owner, order 1001 and the order's server id.
            Assert.StartsWith($"/boltOn/prinozoProviderTurns/register?apiUrl={s.Server.ApiUrl}&storeid=local&user=owner&orderNumber=1001&orderId={order.Id}&deviceId=", route);

            s.App.Tap("Sign in");
            // The app answers Sign in by running setAuth with "storeuser:storepass" in Base64.
            // WebPage only reports the script; it does not run it.
            s.App.WaitFor("script: callfunc('setAuth','" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("storeuser:storepass")) + "')");
            s.App.Tap("Print " + order.OrderNumber);
            s.App.WaitFor(() => Printed(s).Contains("Haircut"));
            // The turn ticket goes to the receipt printer saved with the settings above.
            s.App.Tap("Turn ticket 1 Anna");                    // to the receipt printer saved with the settings
            s.App.WaitFor(() => Printed(s).Contains("TURN 1 ANNA"));
            s.App.Tap("Check out " + order.OrderNumber);
            s.App.WaitFor("(STAND-ALONE TERMINAL)");            // SelectPaymentMethodPage
        }

        [Fact]
        public void SchedulerPageUrlAndAuthCallback()
        {
            // A tablet: the sales page offers Scheduler on screens wider than 720.
            using var s = new Session(Session.Tablet);
            Ready(s, null);
            s.OpenMenu("Settings");
            s.App.Tap("APP SETTINGS");
            s.App.WaitFor("Business Type");
            s.App.Pick("#2", "NativeSalon");
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            s.OpenMenu("Sales");
            s.App.Tap("Scheduler");
            s.App.WaitFor("[link: Sign in]");
            var url = s.WebUrl();
            Assert.StartsWith($"http://{s.Server.Address}:{s.Server.Port}/portal/embeddedview.htm?originalUrl=", url);
            var route = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(url.Split("originalUrl=")[1])));
            // The scheduler route has no order fields: only the API URL, the store and the device.
            Assert.StartsWith($"/boltOn/prinozoCalendar/calendar?apiUrl={s.Server.ApiUrl}&storeid=local&deviceId=", route);
            s.App.Tap("Sign in");
            s.App.WaitFor("script: callfunc('setAuth'");
        }

        [Fact]
        public void StandAloneQuickServiceSaleIsPostedWhenPaid()
        {
            using var s = new Session();
            Ready(s, null);
            // This business type is only read from the stored app settings (no settings page offers it).
            s.App.Invoke(() =>
            {
                var db = new BrineRex.Models.PrinozoDatabase();
                var settings = db.GetAllAppSettings().First();
                settings.BusinessType = "StandAloneQuickServiceRestaurant";
                db.SaveAppSetting(settings);
            });
            s.Restart();
            s.SignIn();
            s.App.WaitFor("* CATEGORIES");
            AddItem(s, "Coffee", "Latte", "LATTE SMALL", 1);
            OpenTicket(s);                                      // Ticket2Page
            s.App.Tap("CHECK-OUT");
            s.App.WaitFor("* Select Payment Method");
            s.App.Tap("CASH/COUPON");
            s.App.WaitFor("BALANCE :   $4.08");
            s.App.Type("#1", "100");                            // $1.00 typed in cents
            s.App.Tap("CASH");
            // $4.08 − $1.00 = $3.08 left.
            s.App.WaitFor("BALANCE :   $3.08");
            Assert.Empty(s.Server.Store.Orders);                // kept on the device until paid
            // 308 cents pays the $3.08 left exactly, so the balance reaches zero.
            s.App.Type("#1", "308");
            s.App.Tap("CASH");
            s.App.WaitFor("Customer copy");
            s.App.Answer("NO");
            var order = s.Server.Store.Orders.Single();
            Assert.Equal((4.08m, 0m), (order.GrandTotal, order.BalanceDue));
            var local = s.App.Invoke(() => new BrineRex.Models.PrinozoDatabase().GetAllSaleOrders().Single());
            // The local order takes the server's order number and is marked posted.
            Assert.Equal((order.OrderNumber, true), (local.OrderNumber, local.IsPosted));
        }

        // ---- helpers ----

        /// <summary>Links the device, signs in the owner and sets the app settings on the APP SETTINGS page.</summary>
        static void Ready(Session s, string kitchenIp, params string[] switches)
        {
            s.Link();
            s.SignIn();
            s.App.WaitFor("login user: OWNER");
            // Settings is skipped when there is nothing to set, which saves the trip through the
            // menu.
            if (kitchenIp != null || switches.Length > 0)
                Settings(s, kitchenIp, switches);
        }

        /// <summary>
        /// Must start from the owner's sales screen. It taps each named switch once, types the
        /// kitchen printer IP into #7, saves, and returns to Sales.
        /// </summary>
        static void Settings(Session s, string kitchenIp, params string[] switches)
        {
            s.App.Tap("menu");
            s.App.Tap("Settings");
            s.App.WaitFor("APP SETTINGS");
            s.App.Tap("APP SETTINGS");
            s.App.WaitFor("Default kitchen printer IP address");
            foreach (var name in switches)
                s.App.Tap("switch " + SwitchNumber(s, name));
            if (kitchenIp != null)
                s.App.Type("#7", kitchenIp);
            s.App.Tap("Save");
            s.App.WaitFor("Setting updated");
            s.App.Answer("OK");
            s.App.Tap("menu");
            s.App.Tap("Sales");
            s.App.WaitFor("login user: OWNER");
        }

        static string SwitchNumber(Session s, string label)
        {
            // Finds the line "label  <switch N:…" and returns the text between "<switch " (8
            // characters) and the next colon; for example "X  <switch 12: on" gives "12". First
            // throws when no line starts with the label.
            var line = s.App.Screen().Split('\n').First(l => l.StartsWith(label + "  <switch "));
            return line.Substring(line.IndexOf("<switch ") + 8).Split(':')[0];
        }

        /// <summary>Category → list product → product (null: a list product with one product), no technician or
        /// modifiers asked; back on the sales screen with the cart badge at count.</summary>
        static void AddItem(Session s, string category, string listProduct, string product, int count)
        {
            // Backs out to the sales screen first, whatever page the last step left open.
            while (!s.App.Screen().Contains("login user:"))
                s.App.Back();
            s.App.Tap(category);
            s.App.WaitFor(listProduct);
            s.App.Tap(listProduct);
            if (product != null)
            {
                s.App.WaitFor(product);
                s.App.Tap(product);
                // The product page's "Price:" text leaving the screen shows the item was taken.
                s.App.WaitFor(() => !s.App.Screen().Contains("Price:"));
            }
            while (!s.App.Screen().Contains("login user:"))
                s.App.Back();
            // count is the cart badge's total for the ticket, not how many items this call adds.
            s.App.WaitFor("shopping_cart.png]  " + count);
        }

        static void OpenTicket(Session s)
        {
            // Backs out to the sales screen so the cart icon is there to tap.
            while (!s.App.Screen().Contains("login user:"))
                s.App.Back();
            s.App.Tap("shopping_cart.png");
            s.App.WaitFor("( CHECK-OUT )");
        }

        /// <summary>Taps a ticket line and picks an action from its sheet.</summary>
        static void Line(Session s, string item, string action)
        {
            // Both Line and Ticket wait for the action sheet before answering, so the answer never
            // lands on the page before it.
            s.App.Tap(item);
            s.App.WaitFor("Please select an action:");
            s.App.Answer(action);
        }

        /// <summary>Taps a pending ticket and picks an action from its sheet.</summary>
        static void Ticket(Session s, string number, string action)
        {
            // Waits for the ticket to be listed first, since the list may still be loading.
            s.App.WaitFor(number);
            s.App.Tap(number);
            s.App.WaitFor("Please select ");
            s.App.Answer(action);
        }

        /// <summary>An order another till opened (items with their seats), on the server.</summary>
        static Order Order(Session s, params (string Name, decimal Price, string Seat)[] items)
        {
            // Each item has quantity 1, an 8.875% tax rate and its seat as Location. The saved
            // order is returned so tests can change it later under the same lock.
            lock (s.Server.Store.Gate)
                return s.Server.Store.SaveOrder(new Order
                {
                    CreatedBy = "owner",
                    SaleOrderItems = items.Select(i => new Item { Name = i.Name, Quantity = 1, UnitPrice = i.Price, SaleTaxRate = 8.875m, Location = i.Seat }).ToList()
                }, true);
        }

        /// <summary>Another network printer, on the next loopback address that is free.</summary>
        static PrinterStandIn SecondPrinter(Session s, out string ip)
        {
            for (int i = 100; ; i++)
                try { return PrinterStandIn.Start(9100, s.Home, ip = "127.0.0." + i); }
                catch (System.Net.Sockets.SocketException) when (i < 254) { }
        }

        /// <summary>
        /// Returns an empty string before the first print job, so callers can use Contains without
        /// checking for the file.
        /// </summary>
        static string Printed(Session s) => File.Exists(s.Printer.TextPath) ? File.ReadAllText(s.Printer.TextPath) : "";

        /// <summary>A provider signs in for work at the store (a clock-in done on another device).</summary>
        static void SignInProvider(Session s, long id, string passCode)
        {
            // The record starts now and is active, for the provider id and pass code given.
            lock (s.Server.Store.Gate)
                s.Server.Store.WorkRecords.Add(new WorkRecord { ProviderId = id, PassCode = passCode, StartTime = DateTime.Now, Active = true });
        }
    }
}
