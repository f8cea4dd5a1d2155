namespace BrineRex.DtoModels
{
    /// <summary>
    /// One row of the item sale report. SaleQuantity can be fractional.
    /// </summary>
    public class SaleItemDto
    {
        public string Name { get; set; }
        public decimal SaleQuantity { get; set; }
        public decimal SaleValue { get; set; }
    }
}
