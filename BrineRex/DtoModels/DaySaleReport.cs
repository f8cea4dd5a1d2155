using System;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// Totals of one day inside a sale or provider report.
    /// </summary>
    public class DaySaleReport
    {
        public DateTime Date { get; set; }
        public int OrderCount { get; set; }
        public decimal Subtotal { get; set; }
        public decimal SaleTax { get; set; }
        public decimal Grandtotal { get; set; }
        public decimal Tip { get; set; }
        public decimal Cashback { get; set; }
        public decimal DiscountValue { get; set; }
    }
}
