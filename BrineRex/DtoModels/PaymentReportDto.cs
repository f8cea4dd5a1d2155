/*
 * Summary row for one payment method in a report, with its totals and the payments behind them.
 * Payments starts as an empty set.
 */
using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    public class PaymentReportDto
    {
        public PaymentReportDto()
        {
            this.Payments = new HashSet<ReportPaymentDto>();
        }
        public string PaymentMethod { get; set; }
        public decimal TotalSales { get; set; }
        public decimal Sales { get; set; }
        public decimal Tips { get; set; }
        public decimal Cashback { get; set; }
        public decimal Surcharge { get; set; }
        public decimal TotalReturns { get; set; }
        public decimal NetAmount
        {
            get
            {
                // Adds the two totals, so TotalSales 500 with TotalReturns -40 gives 460, while a
                // positive 40 would give 540.
                return this.TotalSales + this.TotalReturns;
            }
        }

        public virtual ICollection<ReportPaymentDto> Payments { get; set; }

    }
}
