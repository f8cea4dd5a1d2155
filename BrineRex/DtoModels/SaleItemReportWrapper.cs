using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// The item sale report of the store server ("ItemSaleReports"): the totals and one row per item.
    /// </summary>
    public class SaleItemReportWrapper
    {
        public decimal ItemCount { get; set; }
        public decimal SaleValue { get; set; }
        public ICollection<SaleItemDto> SaleItems { get; set; }
    }
}
