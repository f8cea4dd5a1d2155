/*
 * Plain data holder for one card transaction: card number, time, type, customer, amount, a
 * reference with its type, and a note; both type fields are free strings.
 */
using System;

namespace BrineRex.PrinozoGiftCard
{
    public class GiftCardTran
    {
        public string CardNumber { get; set; }
        public DateTime Time { get; set; }
        public string GiftCardTransType { get; set; }
        public string CustomerName { get; set; }
        public int CustomerId { get; set; }
        public decimal Amount { get; set; }
        public string Ref { get; set; }
        public string GiftCardRefType { get; set; }
        public string Note { get; set; }
    }
}
