/*
 * Checks business rules of the app through a Session: some tests drive the running app's screen,
 * some call the app's own database or cloud client, and some talk to the store server directly.
 * RuleSteps holds the shared setup: linking and signing in as the owner, optionally after writing
 * to the local database, and a fixed two-croissant order whose totals several assertions depend
 * on. Each test owns one Session and disposes it with using, so the device folder, server and
 * printer end with the test. Database and Forms objects are created and read inside App.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace BrineRex.Tests
{
    /// <summary>
    /// Shared steps for the tests below; none of them keeps state between calls.
    /// </summary>
    static class RuleSteps
    {
        /// <summary>Linked to the store, signed in as the owner on the sales page.</summary>
        public static void LinkAndSignIn(Session s, Action<PrinozoDatabase> stored = null)
        {
            s.Link();
            // The callback writes to the app's local database from inside the app, and the restart
            // that follows makes the app start again on that data before sign-in.
            if (stored != null)
            {
                s.App.Invoke(() => stored(new PrinozoDatabase()));
                s.Restart();
            }
            s.SignIn();
            // Sign-in counts as done only once the owner's toast text shows.
            s.App.WaitFor("OWNER logged in.");
        }

        /// <summary>An order of the seeded menu as the app builds it: two croissants at $3.00, 8.875% tax.</summary>
        public static SaleOrderDto Croissants()
        {
            var item = new SaleOrderItemDto { ProductId = 211, Name = "Croissant", Quantity = 2, UnitPrice = 3.00m, SaleTaxRate = 8.875m };
            // ComputeValues fills the line's derived amounts; the store tests expect 2 × 3.00 =
            // 6.00 plus 8.875 % tax (0.5325) to give a grand total of 6.53.
            item.ComputeValues();
            var order = new SaleOrderDto { CreatedBy = "owner", TableName = "T9" };
            order.SaleOrderItems.Add(item);
            return order;
        }

        /// <summary>
        /// One cash payment with tender equal to amount, so no change is due; the order must
        /// already carry the Id and OrderNumber the server gave it.
        /// </summary>
        public static PaymentDto Cash(SaleOrderDto order, decimal amount) =>
            new PaymentDto { OrderId = order.Id, InvoiceNo = order.OrderNumber, PaymentMethod = "Cash", Amount = amount, Tender = amount, OperatorId = "owner" };
    }

    /// <summary>Rules carried by the types the first commit lacked.</summary>
    public class NewTypeRuleTests
    {
        [Fact]
        public void BusinessHoursOfTodaySetTheStartOfWork()
        {
            using var s = new Session();
            var today = DateTime.Today.DayOfWeek.ToString();
            var hours = s.Server.Store.Settings.First(x => x.Name == "Business_Hours");
            // A JSON list with one entry for today's weekday name, set on the server before
            // linking so the app gets it as it links; "7:45" should become today at 07:45.
            hours.Value = "[{\"day\":\"" + today + "\",\"start\":\"7:45\"}]";
            s.Link();
            // The sales page's view model reads the store policy when it opens.
            s.App.WaitFor(() => App.StartWorkTime == DateTime.Today.AddHours(7).AddMinutes(45));
        }

        [Fact]
        public void OrderWithUnderOneCentDueIsStoredPaidAndLeavesThePendingList()
        {
            using var s = new Session();
            s.App.Invoke(() =>
            {
                var db = new PrinozoDatabase();
                // Both orders are stored as Pending with the order serialized as JSON, and each
                // keeps the local id the save returns so it can be updated and read back.
                int Save(SaleOrderDto o) => db.SaveSaleOrder(new SqliteSaleOrder
                {
                    OrderStatus = SqliteOrderStatus.Pending, OrderDate = DateTime.Now, JsonStringProperty = JsonConvert.SerializeObject(o),
                });
                var settled = RuleSteps.Croissants();
                var open = RuleSteps.Croissants();
                settled.LocalId = Save(settled);
                open.LocalId = Save(open);
                // Due amounts: 0.004 for settled, under a cent, so it is stored as paid; exactly
                // 0.01 for open, which must stay pending.
                settled.PaidAmount = settled.GrandTotal - 0.004m;
                open.PaidAmount = open.GrandTotal - 0.01m;
                db.UpdateSaleOrder(settled, true);
                db.UpdateSaleOrder(open, true);

                Assert.Equal(SqliteOrderStatus.Paid, db.GetSaleOrder(settled.LocalId).OrderStatus);
                // In this fresh database only the open order's local id may remain in the pending
                // list.
                Assert.Equal(new[] { open.LocalId }, db.GetPendingSaleOrders().Select(x => x.ID).ToArray());
            });
        }
    }

    /// <summary>A page merged from its variant files builds the controls its code-behind uses.</summary>
    public class MergedPageTests
    {
        [Fact]
        public void CategoryPageHoldsTheNamedControlsAndTicketTemplate()
        {
            using var s = new Session();
            RuleSteps.LinkAndSignIn(s);
            s.App.Invoke(() =>
            {
                var page = new CategoryPage();
                // Reads a private instance field by name; if no such field exists GetField gives
                // null and the call throws, failing the test.
                object Control(string name) => typeof(CategoryPage).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
                foreach (var name in new[] { "keyfobInput", "SearchCustomerKey", "refreshCategories", "shoppingCart", "CustomerPhoneEntry",
                                             "OrderNotesEntry", "carSelect", "resetTicket", "DiscountEntry", "listView", "ticketListView" })
                {
                    // Walks the Parent chain; a control counts only if the chain reaches this
                    // page, so one built but never attached fails.
                    var parent = Control(name) as Element;
                    while (parent != null && parent != page)
                        parent = parent.Parent;
                    Assert.True(parent == page, name + " is not on the page");
                }

                // A ticket line: the quantity and price entries the handlers tell apart by StyleId, and the line's text.
                var cell = (ViewCell)((ListView)Control("ticketListView")).ItemTemplate.CreateContent();
                cell.BindingContext = RuleSteps.Croissants().SaleOrderItems[0];
                // Flattens one level: the children of nested layouts plus the grid's direct
                // non-layout views; anything nested deeper would not be found.
                var views = ((Grid)cell.View).Children.SelectMany(v => v is Layout<View> l ? l.Children : new[] { v }).ToList();
                Assert.Equal("2", views.OfType<Entry>().Single(e => e.StyleId == "Quantity").Text);
                // The price is shown in the current culture's currency format, so the expected
                // text is built the same way.
                Assert.Equal(3.00m.ToString("c"), views.OfType<Entry>().Single(e => e.StyleId == "Price").Text);
                Assert.Contains("Croissant", views.OfType<Label>().Single(l => l.StyleId == "nameNotesLabel").Text);
            });
        }
    }

    /// <summary>The pages the first commit lacked open from the place that names them.</summary>
    public class AddedPageTests
    {
        [Fact]
        public void CheckInMenuShowsTheWaitingList()
        {
            using var s = new Session();
            RuleSteps.LinkAndSignIn(s);
            // The waiting-list entry is posted with the app's own API client, outside the screen;
            // its reply must contain Success before the menu is opened.
            var reply = new PrinozoApi<SignInDto>().PostAsync("signins?initialRewardPoints=0",
                new SignInDto { FirstName = "Dana", LastName = "Wait", Phone = "2175550199" }).Result;
            Assert.Contains("Success", reply);
            s.OpenMenu("Check-in");
            s.App.WaitFor("Dana Wait");
        }

        [Fact]
        public void GiftCardReportOpensTheCardsTransactions()
        {
            using var s = new Session();
            RuleSteps.LinkAndSignIn(s);
            s.OpenMenu("Reports");
            s.App.Tap("GIFT CARDS");
            // The report lists this card number; tapping it opens that card's transaction page,
            // which must offer Reload.
            s.App.WaitFor("6000000000000001");
            s.App.Tap("6000000000000001");
            s.App.WaitFor("GIFT CARD: #6000000000000001");
            Assert.Contains("Reload", s.App.Screen());
        }

        [Fact]
        public void AppSettingsShowsTheStoredValues()
        {
            using var s = new Session();
            // Values written to the local database before the restart must show on the app
            // settings page.
            RuleSteps.LinkAndSignIn(s, db =>
            {
                var settings = db.GetAllAppSettings().First();
                settings.BusinessType = "NativeSalon";
                settings.ReceiptPrinterIpAddress = "127.0.0.1";
                db.SaveAppSetting(settings);
            });
            s.OpenMenu("Settings");
            s.App.Tap("APP SETTINGS");
            s.App.WaitFor("NativeSalon");
            Assert.Contains("127.0.0.1", s.App.Screen());
        }

        [Fact]
        public void StandAloneTicketsListThePendingLocalOrders()
        {
            using var s = new Session();
            // The stand-alone business type and a pending local order for table T9 are saved
            // before restart; the Tickets page must list that table.
            RuleSteps.LinkAndSignIn(s, db =>
            {
                var settings = db.GetAllAppSettings().First();
                settings.BusinessType = "StandAloneQuickServiceRestaurant";
                db.SaveAppSetting(settings);
                db.SaveSaleOrder(new SqliteSaleOrder
                {
                    OrderStatus = SqliteOrderStatus.Pending, OrderDate = DateTime.Now, JsonStringProperty = JsonConvert.SerializeObject(RuleSteps.Croissants()),
                });
            });
            s.App.Tap("Tickets");
            s.App.WaitFor("PENDING TICKETS");
            s.App.WaitFor("T9");
        }
    }

    /// <summary>The store rules the jobs rest on, through the app's own client (PrinozoApi) and settings.</summary>
    public class StoreClientRuleTests
    {
        [Fact]
        public async Task SubmittedOrdersGetSuccessiveNumbers()
        {
            using var s = new Session();
            // Linking sets the server address the app's cloud client then uses outside the screen.
            s.Link();
            var cloud = new PrinozoCloudService();
            var first = await cloud.SubmitOrderAsync(RuleSteps.Croissants());
            var second = await cloud.SubmitOrderAsync(RuleSteps.Croissants());
            // Order numbers come back as text; the second must be the first plus one.
            Assert.Equal(long.Parse(first.OrderNumber) + 1, long.Parse(second.OrderNumber));
            Assert.Equal(6.53m, second.GrandTotal);
        }

        [Fact]
        public async Task PartialPaymentLeavesTheRestDue()
        {
            using var s = new Session();
            s.Link();
            var cloud = new PrinozoCloudService();
            var order = await cloud.SubmitOrderAsync(RuleSteps.Croissants());
            Assert.Contains(order.OrderNumber, await cloud.PostPayment(RuleSteps.Cash(order, 5.00m)));
            var after = await new PrinozoApi<SaleOrderDto>().GetAsync($"saleorders/{order.Id}");
            // 6.53 due minus 5.00 paid leaves 1.53.
            Assert.Equal(1.53m, after.BalanceDue);
        }

        [Fact]
        public async Task PaymentReportSumsTheDaysPayments()
        {
            using var s = new Session();
            s.Link();
            var cloud = new PrinozoCloudService();
            var order = await cloud.SubmitOrderAsync(RuleSteps.Croissants());
            await cloud.PostPayment(RuleSteps.Cash(order, 2.00m));
            await cloud.PostPayment(RuleSteps.Cash(order, 4.53m));
            var today = DateTime.Today;
            // The dates go into the query in the current culture's default DateTime text.
            var report = await new PrinozoApi<List<PaymentReportDto>>().GetAsync($"paymentreports?StartDate={today}&EndDate={today}&ShowDetails=True");
            // 2.00 + 4.53 = 6.53 on the single cash line of today's report.
            Assert.Equal(6.53m, report.Single(r => r.PaymentMethod == "Cash").TotalSales);
        }

        [Fact]
        public async Task GiftCardBalanceFollowsReloadAndRedeem()
        {
            using var s = new Session();
            s.Link();
            const string card = "6000000000000001";
            var api = new PrinozoApi<List<GiftCardDto>>();
            GiftCardDto Tran(string type, decimal amount) => new GiftCardDto
            {
                CardNumber = card,
                Transactions = new List<GiftCardTranDto> { new GiftCardTranDto { CardNumber = card, GiftCardTransType = type, Amount = amount, Time = DateTime.Now } },
            };
            // The reply text contains complete when a transaction is accepted.
            Assert.Contains("complete", await api.PostAsync("GiftCards", new List<GiftCardDto> { Tran("Reload", 25m) }));
            Assert.Contains("complete", await api.PostAsync("GiftCards", new List<GiftCardDto> { Tran("Redeem", -30m) }));
            // After +25 and −30 the closing balance of 45 means the card held 50 first; redeeming
            // 45.01 is one cent more than is left, so it is refused and the balance stays at 45.
            Assert.DoesNotContain("complete", await api.PostAsync("GiftCards", new List<GiftCardDto> { Tran("Redeem", -45.01m) }));
            Assert.Equal(45m, (await new PrinozoApi<GiftCardDto>().GetAsync("GiftCards/" + card)).CurrentBalance);
        }
    }
}
