using System;

namespace BrineRex.DtoModels
{
    /// <summary>
    /// One gift-card transaction. Amount is negative for a redeem and positive for a reload.
    /// </summary>
    public class GiftCardTranDto
    {
        public string CardNumber { get; set; }
        public DateTime Time { get; set; }
        public string GiftCardTransType { get; set; }
        public string CustomerName { get; set; }
        public long CustomerId { get; set; }
        public decimal Amount { get; set; }
        public string Ref { get; set; }
        public long RefId { get; set; }
        public string GiftCardRefType { get; set; }
        public string Note { get; set; }
    }
}
