/*
 * Order header row for reports, with stored totals and its item rows. The constructor starts
 * SaleOrderItems as an empty list.
 */
using System;
using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    public class ReportSaleOrderDto
    {
        public ReportSaleOrderDto()
        {
            this.SaleOrderItems = new List<ReportSaleOrderItemDto>();
        }
        public long Id { get; set; }
        public DateTime OrderDate { get; set; }

        public string Status { get; set; }
        public string OrderNumber { get; set; }
        public string TerminalId { get; set; }
        public string TableName { get; set; }
        public long TableId { get; set; }
        public virtual List<ReportSaleOrderItemDto> SaleOrderItems { get; set; }

        public decimal SaleTax { get; set; }
        public decimal GrandTotal { get; set; }
        public decimal Tips { get; set; }
        public decimal Cashback { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal PaidAmount { get; set; }
        public decimal BalanceDue { get; set; }
        /// <summary>
        /// Backs the subtotal out of the stored total, so GrandTotal 130, SaleTax 8, Tips 12 and
        /// Cashback 10 give 100. DiscountValue is not part of it.
        /// </summary>
        public decimal SubTotal { get { return this.GrandTotal - this.SaleTax - this.Tips - this.Cashback; } }
        public string CreatedBy { get; set; }
    }
}
