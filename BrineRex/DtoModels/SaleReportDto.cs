/*
 * Holds the totals of a sales report for a Start to End range, along with a per-day breakdown and
 * the orders behind it. Every total is a plain settable value, so nothing here keeps GrandTotal
 * consistent with Sales, SaleTax or Tips.
 */
using System;
using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    public class SaleReportDto
    {
        public SaleReportDto()
        {
            // Only SaleOrders starts as an empty set, and DaySaleReports stays null until it is
            // assigned.
            SaleOrders = new HashSet<ReportSaleOrderDto>();
        }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int OrderCount { get; set; }
        public decimal GrandTotal { get; set; }
        public decimal Sales { get; set; }
        public decimal Discount { get; set; }
        public decimal ReturnItemCount { get; set; }
        public decimal ReturnValue { get; set; }
        public decimal SaleTax { get; set; }
        public decimal ReturnSaleTax { get; set; }
        public decimal Tips { get; set; }
        public decimal Cashback { get; set; }
        public decimal DiscountOrderCount { get; set; }
        public decimal DiscountItemCount { get; set; }
        public decimal DiscountValue { get; set; }
        public ICollection<DaySaleReport> DaySaleReports { get; set; }
        public virtual ICollection<ReportSaleOrderDto> SaleOrders { get; set; }



    }
}
