// Stand-in for the store's REST server: reports, summed from the stored orders and payments for the dates asked
// (sales, payments by method, items sold, technicians/servers, end of period, a customer's items). Shapes are the
// app's SaleReportDto, PaymentReportDto/ReportPaymentDto, SaleItemReportWrapper, ProviderReportWrapper/
// ProviderReportDto, EndOfDayReportDto and CustomerSaleItemReportDto.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BrineRex.Stubs.Server
{
    /// <summary>ProviderReportDto.</summary>
    public class ProviderReport
    {
        public string ProviderName { get; set; }
        public decimal Sales { get; set; }
        public decimal StandardCost { get; set; }
        public decimal Tips { get; set; }
        public decimal Commission { get; set; }
        public decimal CashCollected { get; set; }
        public decimal TaxableCashPaymentRate { get; set; }
        public List<WorkRecord> WorkRecords { get; set; }
        public List<object> DaySaleReports { get; set; }
        public List<Item> OrderItems { get; set; }
    }

    public sealed partial class Store
    {
        internal static void MapReports(WebApplication app, Store s)
        {
            app.MapGet("/api/salereports", (HttpRequest r) =>
            {
                lock (s.Gate)
                    return Reply.Json(s.SaleReport(Period(r.Query["StartDate"], r.Query["EndDate"]), Reply.Is(r.Query["ShowDetails"], "true")));
            });

            // By method (a list), one method (?PaymentMethod=), or the payment a tip adjust looks for (?transId=...).
            app.MapGet("/api/paymentreports", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    if (r.Query.ContainsKey("transId"))
                    {
                        long.TryParse(r.Query["orderId"], out var orderId);
                        var p = s.MatchPayment(r.Query["transId"], null, r.Query["authCode"], orderId, r.Query["ipAddress"]);
                        return p == null ? Reply.Text("Payment not found", 404) : Reply.Json(p);
                    }
                    string method = r.Query["PaymentMethod"], user = r.Query["OperatorId"];
                    var period = Period(r.Query["StartDate"], r.Query["EndDate"]);
                    var payments = s.PaymentsIn(period).Where(p => user == null || Reply.Is(p.OperatorId, user)).ToList();
                    return method != null
                        ? Reply.Json(PaymentReport(method, payments.Where(p => Reply.Is(p.PaymentMethod, method))))
                        : Reply.Json(s.PaymentReports(payments));
                }
            });

            app.MapGet("/api/ItemSaleReports", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    var items = s.Live(Period(r.Query["StartDate"], r.Query["EndDate"])).SelectMany(o => o.SaleOrderItems).ToList();
                    return Reply.Json(new
                    {
                        SaleItems = items.GroupBy(i => i.Name).OrderBy(g => g.Key)
                                         .Select(g => new { Name = g.Key, SaleQuantity = g.Sum(i => i.Quantity), SaleValue = g.Sum(i => i.SubtotalBeforeTax) }),
                        ItemCount = items.Sum(i => i.Quantity),
                        SaleValue = items.Sum(i => i.SubtotalBeforeTax),
                    });
                }
            });

            app.MapGet("/api/EndOfDayReports", (HttpRequest r) =>
            {
                lock (s.Gate)
                {
                    var period = Period(r.Query["startDate"], r.Query["endDate"]);
                    return Reply.Json(new
                    {
                        SaleReport = s.SaleReport(period, false),
                        PaymentReport = s.PaymentReports(s.PaymentsIn(period).ToList()),
                        ProviderReport = s.ProviderReports(period),
                        DeviceUserReport = s.Live(period).GroupBy(o => o.CreatedBy ?? "").Select(g => new
                        {
                            DeviceUserName = g.Key,
                            SalesAmount = g.Sum(o => o.SubtotalBeforeTax),
                            TipAmount = g.Sum(o => Math.Max(o.Tips, o.GratuityPaid)),
                            CashAmount = g.SelectMany(o => o.Payments).Where(p => p.PaymentMethod == "Cash").Sum(p => p.Amount),
                        }),
                    });
                }
            });

            app.MapGet("/api/customerreports/{id:long}", (long id, HttpRequest r) =>
            {
                lock (s.Gate)
                    return Reply.Json(new
                    {
                        SaleItems = s.Live(Period(r.Query["StartDate"], r.Query["EndDate"]))
                                     .Where(o => o.CustomerId == id).SelectMany(o => o.SaleOrderItems),
                    });
            });
        }

        /// <summary>Orders of the period that count (not cancelled).</summary>
        public IEnumerable<Order> Live((DateTime From, DateTime To) period) =>
            Orders.Where(o => !o.Cancelled && o.OrderDate >= period.From && o.OrderDate < period.To);

        public IEnumerable<Payment> PaymentsIn((DateTime From, DateTime To) period) =>
            AllPayments().Where(p => p.At >= period.From && p.At < period.To);

        public object SaleReport((DateTime From, DateTime To) period, bool details)
        {
            var live = Live(period).ToList();
            var items = live.SelectMany(o => o.SaleOrderItems).ToList();
            var returns = items.Where(i => i.Quantity < 0).ToList();
            return new
            {
                Start = period.From,
                End = period.To.AddDays(-1),
                OrderCount = live.Count,
                GrandTotal = live.Sum(o => o.GrandTotal),
                Sales = live.Sum(o => o.SubtotalBeforeTax),
                Discount = live.Sum(o => o.Discount),
                ReturnItemCount = -returns.Sum(i => i.Quantity),
                ReturnValue = returns.Sum(i => i.SubtotalBeforeTax),
                SaleTax = live.Sum(o => o.SaleTax),
                ReturnSaleTax = returns.Sum(i => i.SaleTax),
                Tips = live.Sum(o => Math.Max(o.Tips, o.GratuityPaid)),
                Cashback = live.Sum(o => o.Cashback),
                DiscountOrderCount = live.Count(o => o.Discount != 0),
                DiscountItemCount = items.Count(i => i.Discount != 0),
                DiscountValue = live.Sum(o => o.Discount),
                DaySaleReports = DayReports(live.Select(o => (o, o.SaleOrderItems.AsEnumerable())), true),
                // Every order of the period, cancelled ones too (the app shows and filters them); items with details.
                SaleOrders = Orders.Where(o => o.OrderDate >= period.From && o.OrderDate < period.To).Select(o => new
                {
                    o.Id, o.OrderDate, o.Status, o.OrderNumber, o.TerminalId, o.TableName, o.TableId, o.CreatedBy,
                    o.SaleTax, o.GrandTotal, Tips = Math.Max(o.Tips, o.GratuityPaid), o.Cashback, DiscountValue = o.Discount,
                    o.PaidAmount, o.BalanceDue,
                    SaleOrderItems = details ? o.SaleOrderItems.Select(i => new
                    {
                        i.CreatedOn, i.ProductId, i.Name, i.ProviderId, i.Location, i.Quantity, i.UnitPrice, i.SaleTax, i.Tip,
                        i.Discount, i.Notes, Modifiers = i.Field("Modifiers"),
                    }) : null,
                }),
            };
        }

        /// <summary>DaySaleReport rows (note the app's "Grandtotal"); cash back belongs to whole orders only.</summary>
        static List<object> DayReports(IEnumerable<(Order Order, IEnumerable<Item> Items)> lines, bool wholeOrders) =>
            lines.GroupBy(x => x.Order.OrderDate.Date).OrderBy(g => g.Key).Select(g => (object)new
            {
                Date = g.Key,
                OrderCount = g.Select(x => x.Order).Distinct().Count(),
                Subtotal = g.Sum(x => x.Items.Sum(i => i.SubtotalBeforeTax)),
                SaleTax = g.Sum(x => x.Items.Sum(i => i.SaleTax)),
                Grandtotal = g.Sum(x => x.Items.Sum(i => i.GrandTotal)),
                Tip = g.Sum(x => x.Items.Sum(i => i.Tip)),
                Cashback = wholeOrders ? g.Sum(x => x.Order.Cashback) : 0,
                DiscountValue = g.Sum(x => x.Items.Sum(i => i.Discount)),
            }).ToList();

        public List<object> PaymentReports(List<Payment> payments) =>
            payments.GroupBy(p => p.PaymentMethod ?? "").OrderBy(g => g.Key).Select(g => PaymentReport(g.Key, g)).ToList();

        static object PaymentReport(string method, IEnumerable<Payment> payments)
        {
            var list = payments.ToList();
            return new
            {
                PaymentMethod = method,
                TotalSales = list.Where(p => p.Amount > 0).Sum(p => p.Amount),
                Sales = list.Sum(p => p.Sales),
                Tips = list.Sum(p => p.Gratuity),
                Cashback = list.Sum(p => p.Cashback),
                Surcharge = list.Sum(p => p.Surcharge),
                TotalReturns = list.Where(p => p.Amount < 0).Sum(p => p.Amount),
                // ReportPaymentDto: the payment as stored, its Time a date.
                Payments = list.Select(p =>
                {
                    var row = JsonSerializer.SerializeToNode(p, Reply.Options).AsObject();
                    row["Time"] = JsonSerializer.SerializeToNode(p.At, Reply.Options);
                    return row;
                }).ToList(),
            };
        }

        public object ProviderReports((DateTime From, DateTime To) period)
        {
            var reports = Providers.Select(p => ProviderReport(p, period)).Where(x => x.Sales != 0 || x.WorkRecords.Any()).ToList();
            return new
            {
                SalesAmount = reports.Sum(x => x.Sales),
                TipAmount = reports.Sum(x => x.Tips),
                CommissionAmount = reports.Sum(x => x.Commission),
                ProviderReports = reports,
            };
        }

        /// <summary>A provider's lines: commission on sales less cost, cash collected = the provider's share of the
        /// cash paid on those orders.</summary>
        public ProviderReport ProviderReport(Provider provider, (DateTime From, DateTime To) period)
        {
            var lines = Live(period).Select(o => (Order: o, Items: o.SaleOrderItems.Where(i => i.ProviderId == provider.Id).ToList()))
                                    .Where(x => x.Items.Any()).ToList();
            var items = lines.SelectMany(x => x.Items).ToList();
            var sales = items.Sum(i => i.SubtotalBeforeTax);
            var cost = items.Sum(i => i.StandardCost * i.Quantity);
            return new ProviderReport
            {
                ProviderName = provider.Name,
                Sales = sales,
                StandardCost = cost,
                Tips = items.Sum(i => i.Tip),
                Commission = Math.Round((sales - cost) * provider.CommissionRate, 2),
                CashCollected = Math.Round(lines.Sum(x => x.Order.Payments.Where(p => p.PaymentMethod == "Cash").Sum(p => p.Amount)
                                                          * (x.Order.GrandTotal == 0 ? 0 : x.Items.Sum(i => i.GrandTotal) / x.Order.GrandTotal)), 2),
                TaxableCashPaymentRate = provider.TaxableCashPaymentRate,
                WorkRecords = WorkRecordsOf(provider.Id, period),
                DaySaleReports = DayReports(lines.Select(x => (x.Order, x.Items.AsEnumerable())), false),
                OrderItems = items,
            };
        }
    }
}
