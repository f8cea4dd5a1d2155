/*
 * Builds an end-of-period report as a list of text lines, using business details held on App and
 * an EndOfDayReportDto for a date range. Lines go in a fixed order: a header, the date range,
 * sales totals, a net total with a breakdown per payment method, an optional per-provider section,
 * and a creation timestamp last. Some lines carry their own "\n" to add blank spacing when the
 * caller joins or prints them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrineRex.DtoModels;

namespace BrineRex.Helpers
{
    public class EmailContentService
    {
        /// <summary>
        /// Any exception, such as a null report or sub-report, is rethrown as a plain Exception.
        /// Its message starts with "Printing Exception: " and carries only the original message
        /// over.
        /// </summary>
        public static List<string> GetEndEndOfPeriodReport(DateTime StartDate, DateTime EndDate, EndOfDayReportDto EndOfDayReport)
        {
            List<string> ret = new List<string>();

            try
            {
                ret.Add("END OF PERIOD REPORT");
                // BusinessName always gets a line, empty when null. The address, city/state and
                // phone lines below are added only when non-empty.
                ret.Add((App.BusinessName ?? ""));

                if (!string.IsNullOrEmpty(App.BusinessAddress))
                {
                    ret.Add((App.BusinessAddress ?? ""));
                }

                if (!string.IsNullOrEmpty(App.BusinessCityState))
                {
                    ret.Add((App.BusinessCityState ?? ""));
                }

                if (!string.IsNullOrEmpty(App.BusinessPhone))
                {
                    ret.Add(App.BusinessPhone + "\n");
                }
                ret.Add("\n");

                ret.Add($"{StartDate:d} - {EndDate:d}\n");

                ret.Add($"SALES REPORT\n");
                // Net sales subtract returns and add the returned tax back. Example: Sales 100,
                // ReturnValue 12 and ReturnSaleTax 2 print 90, formatted by :c as currency in the
                // current culture.
                ret.Add($"Sales: {EndOfDayReport.SaleReport.Sales - EndOfDayReport.SaleReport.ReturnValue + EndOfDayReport.SaleReport.ReturnSaleTax:c} \n");
                // Tax net of returned tax: SaleTax 8 and ReturnSaleTax 2 print 6.
                ret.Add($"SalesTax: {EndOfDayReport.SaleReport.SaleTax - EndOfDayReport.SaleReport.ReturnSaleTax:c}");
                ret.Add($"Tips: {EndOfDayReport.SaleReport.Tips:c}");
                ret.Add($"Cash back: {EndOfDayReport.SaleReport.Cashback:c}");
                ret.Add($"Discount: {EndOfDayReport.SaleReport.Discount:c}\n");
                // Unlike the sales line, this subtracts ReturnValue alone, with no tax added back.
                ret.Add($"TOTAL: {EndOfDayReport.SaleReport.GrandTotal - EndOfDayReport.SaleReport.ReturnValue:c}\n");
                ret.Add($"PAYMENT REPORT\n");
                // Sums NetAmount across all payment methods, and an empty PaymentReport prints 0.
                ret.Add($"Net received: {EndOfDayReport.PaymentReport.Sum(x => x.NetAmount):c} \n");

                foreach (var r in EndOfDayReport.PaymentReport)
                {
                    ret.Add(r.PaymentMethod ?? "");
                    ret.Add($"Received: {r.TotalSales:c}");
                    ret.Add($"Refunded: {r.TotalReturns:c}\n");
                }

                // The single & evaluates both sides, so ProviderReport is read even when
                // TechRequired is false. Providers whose Payable is zero or less are skipped
                // inside.
                if (App.TechRequired & EndOfDayReport.ProviderReport.SalesAmount > 0)
                {
                    ret.Add($"SERVER/TECH REPORT\n");
                    foreach (var r in EndOfDayReport.ProviderReport.ProviderReports)
                    {
                        if (r.Payable > 0)
                        {
                            ret.Add(r.ProviderName ?? "");
                            ret.Add($"Sales: {r.Sales:c}");
                            ret.Add($"Commission: {r.Commission:c}");
                            ret.Add($"Tips: {r.Tips:c}");
                            ret.Add($"Payable: {r.Payable:c}\n");
                            ret.Add($"Work hours: {r.TotalWorkHours:N2}\n");
                        }
                    }
                }

                // Local time in 12-hour form with AM/PM.
                ret.Add($"Report created: {DateTime.Now:MM/dd/yyyy hh:mm tt}");

                return ret;
            }
            catch (Exception ex)
            {
                throw new Exception("Printing Exception: " + ex.Message);
            }
        }

    }
}
