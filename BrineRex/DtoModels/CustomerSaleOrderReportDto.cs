using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// The orders of one customer in a period ("customerreports/{id}?reporttype=orders").
    /// </summary>
    public class CustomerSaleOrderReportDto
    {
        public IEnumerable<SaleOrderDto> SaleOrders { get; set; }
    }
}
