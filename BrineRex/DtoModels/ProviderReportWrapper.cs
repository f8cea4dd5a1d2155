using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// Totals over all providers, with one ProviderReportDto each.
    /// </summary>
    public class ProviderReportWrapper
    {
        public decimal SalesAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal CommissionAmount { get; set; }
        public ICollection<ProviderReportDto> ProviderReports { get; set; }
    }
}
