using System.Collections.Generic;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// The items one customer bought in a period ("customerreports/{id}?reporttype=items").
    /// </summary>
    public class CustomerSaleItemReportDto
    {
        public IEnumerable<SaleOrderItemDto> SaleItems { get; set; }
    }
}
