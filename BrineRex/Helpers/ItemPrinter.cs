/*
 * Holds one sale order item together with a printer string.
 */
using BrineRex.DtoModels;

namespace BrineRex.Helpers
{
    class ItemPrinter
    {
        public SaleOrderItemDto Item { get; set; }
        public string Printer { get; set; }
    }
}
