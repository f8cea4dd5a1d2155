/*
 * One order line for reports, holding stored quantity, unit price, tax, tip, discount and notes
 * with no computed totals. Modifiers starts as an empty set, so it can be added to without a null
 * check.
 */
using System;
using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    public class ReportSaleOrderItemDto
    {
        public ReportSaleOrderItemDto()
        {
            this.Modifiers = new HashSet<ReportModifierDto>();
        }

        public DateTime CreatedOn { get; set; }

        public long ProductId { get; set; }
        public string Name { get; set; }
        public long ProviderId { get; set; }
        public string Location { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal SaleTax { get; set; }
        public decimal Tip { get; set; }
        public decimal Discount { get; set; }
        public string Notes { get; set; }

        public virtual ICollection<ReportModifierDto> Modifiers { get; set; }

    }
}
