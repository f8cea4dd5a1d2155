// Stand-in for the store's REST server: customers (look-up by phone or id, new records, the paged customer report with
// visits / spending / last purchase worked out from the paid orders, reward points) and customer check-in, whose
// open check-ins form the waiting list.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    public sealed partial class Store
    {
        /// <summary>
        /// Each handler holds s.Gate across its whole read and update of the customer, order and
        /// check-in lists. Figures writes a customer's count, total and last purchase, taken from
        /// their paid orders, back into the stored record, so each customer lookup refreshes them.
        /// The list refreshes all customers, sorts by sortCode and pages 20 at a time, with
        /// PageCount at least 1: 41 customers give 3, none give 1. A check-in is refused with 409
        /// while that phone has a Waiting or Serving one today. Otherwise an unknown customer is
        /// created with initialRewardPoints, and DELETE cancels open check-ins of any day.
        /// </summary>
        const int CustomersPerPage = 20;

        internal static void MapCustomers(WebApplication app, Store s)
        {
            // ?cid=, ?update=true (re-works every customer's figures; the app wants exactly "Updated"), ?page=&sortCode=.
            app.MapGet("/api/customers", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    if (r.Query.ContainsKey("cid"))
                    {
                        long.TryParse(r.Query["cid"], out var id);
                        var c = s.Customers.FirstOrDefault(x => x.Id == id);
                        return c == null ? Reply.Text($"Customer {id} not found", 404) : Reply.Json(s.Figures(c));
                    }
                    s.Customers.ForEach(c => s.Figures(c));
                    if (Reply.Is(r.Query["update"], "true"))
                        return Reply.Text("Updated");
                    int.TryParse(r.Query["page"], out var page);
                    int.TryParse(r.Query["sortCode"], out var sort);
                    var sorted = Sort(s.Customers, sort).ToList();
                    var list = sorted.Skip(page * CustomersPerPage).Take(CustomersPerPage).ToList();
                    return Reply.Json(new
                    {
                        Customers = list,
                        CustomersInPage = list.Count,
                        CurrentPage = page,
                        PageCount = Math.Max(1, (sorted.Count + CustomersPerPage - 1) / CustomersPerPage),
                    });
                }
            });

            app.MapGet("/api/customers/{phone}", (string phone) =>
            {
                lock (s.Gate)
                {
                    var c = s.FindCustomer(phone);
                    return c == null ? Reply.Text($"No customer with phone {phone}", 404) : Reply.Json(s.Figures(c));
                }
            });

            // A phone already on file updates that customer.
            app.MapPost("/api/Customers", async (HttpRequest r) =>
            {
                var body = await Reply.Body<Customer>(r);
                lock (s.Gate)
                {
                    var c = s.FindCustomer(body.Phone);
                    if (c != null)
                    {
                        c.FirstName = body.FirstName;
                        c.LastName = body.LastName;
                        c.EmailAddress = body.EmailAddress ?? c.EmailAddress;
                        return Reply.Json(s.Figures(c), 201);
                    }
                    return Reply.Json(s.Figures(s.AddCustomer(body, 0)), 201);
                }
            });

            // The waiting list: today's check-ins still waiting (and, with withServing=true, being served).
            app.MapGet("/api/signins", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    var serving = Reply.Is(r.Query["withServing"], "true");
                    return Reply.Json(s.SignIns.Where(x => x.SignInTime.Date == DateTime.Today
                                                           && (x.Status == "Waiting" || serving && x.Status == "Serving")).ToList());
                }
            });

            // 201 + "Success{number}" (the app prints the text after its 8th character as the check-in number).
            app.MapPost("/api/signins", async (HttpRequest r) =>
            {
                var x = await Reply.Body<SignIn>(r);
                lock (s.Gate)
                {
                    x.Phone = Reply.Digits(x.Phone);
                    if (s.SignIns.Any(y => y.Phone == x.Phone && y.SignInTime.Date == DateTime.Today && (y.Status == "Waiting" || y.Status == "Serving")))
                        return Reply.Text("This customer is already signed in", 409);
                    decimal.TryParse(r.Query["initialRewardPoints"], out var points);
                    var c = s.FindCustomer(x.Phone) ?? s.AddCustomer(new Customer { Phone = x.Phone, FirstName = x.FirstName, LastName = x.LastName, EmailAddress = x.EmailAddress }, points);
                    c.LastVisit = DateTime.Now;
                    x.Id = s.NextId("signin");
                    x.Status = "Waiting";
                    x.SignInTime = x.SignInTime == default ? DateTime.Now : x.SignInTime;
                    x.CurrentRewardPoints = c.RewardPoints;
                    s.SignIns.Add(x);
                    return Reply.Text("Success" + x.Id, 201);
                }
            });

            // Serving (with the provider), Complete or Cancelled.
            app.MapPut("/api/signins", async (HttpRequest r) =>
            {
                var x = await Reply.Body<SignIn>(r);
                lock (s.Gate)
                {
                    var y = s.SignIns.FirstOrDefault(z => z.Id == x.Id);
                    if (y == null)
                        return Reply.Text($"Check-in {x.Id} not found", 404);
                    y.Status = x.Status;
                    y.ProviderId = x.ProviderId;
                    y.ProviderName = x.ProviderName;
                    return Reply.Text($"Check-in #{y.Id} {y.Status}");
                }
            });

            app.MapDelete("/api/signins", () =>
            {
                lock (s.Gate)
                {
                    var open = s.SignIns.Where(x => x.Status == "Waiting" || x.Status == "Serving").ToList();
                    open.ForEach(x => x.Status = "Cancelled");
                    return Reply.Text($"{open.Count} check-in(s) cancelled");
                }
            });
        }

        public Customer FindCustomer(string phone)
        {
            var digits = Reply.Digits(phone);
            return digits.Length == 0 ? null : Customers.FirstOrDefault(c => Reply.Digits(c.Phone) == digits);
        }

        Customer AddCustomer(Customer c, decimal rewardPoints)
        {
            c.Id = NextId("customer");
            c.Phone = Reply.Digits(c.Phone);
            c.JoinedDate = c.JoinedDate == default ? DateTime.Now : c.JoinedDate;
            c.RewardPoints = rewardPoints;
            c.RewardPointRate = c.RewardPointRate == 0 ? 1 : c.RewardPointRate;
            c.ReceiveCoupon = true;
            Customers.Add(c);
            return c;
        }

        /// <summary>Visits, spending, last purchase and its items from the customer's paid orders.</summary>
        Customer Figures(Customer c)
        {
            var orders = Orders.Where(o => o.CustomerId == c.Id && o.Paid).OrderBy(o => o.OrderDate).ToList();
            c.SalesCount = orders.Count;
            c.TotalSales = orders.Sum(o => o.GrandTotal);
            c.LastPurchase = orders.LastOrDefault()?.OrderDate;
            c.LastSaleOrderItems = orders.LastOrDefault()?.SaleOrderItems ?? new List<Item>();
            if (c.LastPurchase > (c.LastVisit ?? default))
                c.LastVisit = c.LastPurchase;
            return c;
        }

        /// <summary>The report's sort codes 0-11 (first name, phone, last purchase, amount spent, reward points,
        /// visits, reward rate; odd codes descending after phone).</summary>
        static IEnumerable<Customer> Sort(List<Customer> all, int code)
        {
            switch (code)
            {
                case 0: return all.OrderBy(c => c.FirstName);
                case 1: return all.OrderBy(c => c.Phone);
                case 2: return all.OrderBy(c => c.LastPurchase);
                case 3: return all.OrderByDescending(c => c.LastPurchase);
                case 4: return all.OrderBy(c => c.TotalSales);
                case 5: return all.OrderByDescending(c => c.TotalSales);
                case 6: return all.OrderBy(c => c.RewardPoints);
                case 7: return all.OrderByDescending(c => c.RewardPoints);
                case 8: return all.OrderBy(c => c.SalesCount);
                case 9: return all.OrderByDescending(c => c.SalesCount);
                case 10: return all.OrderBy(c => c.RewardPointRate);
                case 11: return all.OrderByDescending(c => c.RewardPointRate);
                default: return all.OrderBy(c => c.Id);
            }
        }
    }
}
