/*
 * Per-provider report totals with the work records, daily reports and order items behind them. The
 * constructor makes all three collections empty sets.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrineRex.DtoModels
{
    public class ProviderReportDto
    {
        public ProviderReportDto()
        {
            this.OrderItems = new HashSet<SaleOrderItemDto>();
            this.DaySaleReports = new HashSet<DaySaleReport>();
            this.WorkRecords = new HashSet<ProviderWorkRecordDto>();
        }
        public string ProviderName { get; set; }
        public decimal Sales { get; set; }
        public decimal StandardCost { get; set; }
        public decimal Tips { get; set; }
        public decimal Commission { get; set; }
        public decimal CashCollected { get; set; }
        public decimal TaxableCashPaymentRate { get; set; }
        /// <summary>
        /// Payable is commission plus tips; CashCollected and TaxableCashPaymentRate do not enter
        /// it.
        /// </summary>
        public decimal Payable { get { return this.Commission + this.Tips; } }
        public double TotalWorkHours
        {
            get
            {
                // Sums each record's WorkingTime in hours, so 2h30m and 1h15m give 3.75; no
                // records give 0.
                return WorkRecords.Sum(x => x.WorkingTime.TotalHours);
            }
        }

        public virtual ICollection<ProviderWorkRecordDto> WorkRecords { get; set; }
        public ICollection<DaySaleReport> DaySaleReports { get; set; }
        public virtual ICollection<SaleOrderItemDto> OrderItems { get; set; }

    }
}
